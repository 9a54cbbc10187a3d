/*
 * Runs the app's startup and its content update flow, moving between the vocation selection page,
 * a loading screen and the main tabbed page. The constructor picks the first page, registers the
 * background update service and loads ratings and cleans favorites off the UI thread.
 * CheckForContentUpdates sends a poll request, and OnContentUpdatePollComplete takes the result,
 * prompts the user or skips the prompt, then starts a download and waits for its completion
 * message. The hasRequestedForcefulUpdate flag and the current cancellation token are the state
 * shared across these steps.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.DependencyServiceInterfaces;
using MarketingMobileApp.Resources;
using MarketingMobileApp.UpdateService;
using MarketingMobileApp.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using MarketingMobileApp.Models;

namespace MarketingMobileApp
{
    /// <summary>
    /// Message names shared by senders and subscribers; four come from the update service's message
    /// types so both sides use the same name, the rest are literal strings that any subscriber must
    /// match exactly.
    /// </summary>
    public static class MessagingCenterConstants
    {
        public static string BeginCheckForContentUpdatesMessage = "BeginContentUpdatePollMessage";
        public static string BeginDownloadContentUpdatesMessage = BeginContentUpdateDownloadMessage.MessagingCenterName;
        public static string ContentUpdateDownloadProgressMessage = UpdateService.ContentUpdateDownloadProgressMessage.MessagingCenterName;
        public static string ContentUpdateDownloadCompleteMessage = UpdateService.ContentUpdateDownloadCompleteMessage.MessagingCenterName;
        public static string ContentUpdatePollCompleteMessage = UpdateService.ContentUpdatePollCompleteMessage.MessagingCenterName;
        public static string SkipDownloadsBackdoorMessage = "SkipDownloadsBackdoorMessage";
        public static string FavoritesEditedCompleteMessage = "FavoritesEditedCompleteMessage";
    }

    public partial class App : Application
    {
        public static Size ScreenSize { get; set; }

        #region AppCenter Secrets
        private const string ANDROID_SECRET = "<android-app-secret>";
        private const string IOS_SECRET = "<ios-app-secret>";
        private const string UWP_SECRET = "<uwp-app-secret>";
        #endregion

        //Margins on either side of the horizontal collection views (in percentage of the screen width)
        public const double PageGutterPerSidePercentage = 0.05;

        /// <summary>
        /// Set while a prompt-free update is under way; until it is cleared, poll results from
        /// prompted requests are ignored.
        /// </summary>
        private bool hasRequestedForcefulUpdate = false;
        /// <summary>
        /// Token for the latest poll request; replaced on each call to CheckForContentUpdates after
        /// the previous one is cancelled.
        /// </summary>
        private System.Threading.CancellationTokenSource currentUpdateToken;
        public App()
        {
            InitializeComponent();

            // Until the user has picked vocations the selection page is shown, and no content
            // updates are checked.
            if (!Settings.UserHasSelectedInitialVocations)
            {
                MainPage = new DownloadVocationSelectionPage();
            }
            else
            {
                MainPage = new RootTabbedPage();
            }

            // The service is registered and the poll result subscription is made here, before any
            // poll request can be sent, so no completion message is missed.
            BackgroundUpdateService.RegisterSingleton();
            MessagingCenter.Subscribe<BackgroundUpdateService, ContentUpdatePollCompleteMessage>(this, MessagingCenterConstants.ContentUpdatePollCompleteMessage, OnContentUpdatePollComplete);

            // Ratings loading and removal of broken favorites run on a worker task so the
            // constructor does not block the UI thread.
            Task.Factory.StartNew(() => {
                PopulateAllRatings();
                ClearInvalidFavorites();
            });           
        }

        protected override void OnStart()
        {
            // One combined string carries the secret for each platform, and AppCenter enables the
            // Analytics and Crashes modules with it.
            AppCenter.Start($"uwp={UWP_SECRET};" + $"android={ANDROID_SECRET};" + $"ios={IOS_SECRET}",
                  typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public void CheckForContentUpdates(bool skipUserPrompt = false)
        {
            if (!Settings.UserHasSelectedInitialVocations)
            {
                return;
            }

            // A prompt-free request shows the loading screen at once and marks itself forced, so
            // later prompted results cannot interrupt it.
            if (skipUserPrompt)
            {
                this.hasRequestedForcefulUpdate = true;
                this.DisplayLoadingScreen();
            }

            if (this.currentUpdateToken != null)
            {
                // Cancel any previous update in progress, we only need to check for the latest
                currentUpdateToken.Cancel();
            }
            currentUpdateToken = new System.Threading.CancellationTokenSource();

            // The flag is passed along in the request so it comes back on the poll result and
            // tells OnContentUpdatePollComplete which path to take.
            var message = new BeginCheckForContentUpdatesMessage() 
            { 
                RequestSkipUserAcceptancePrompt = skipUserPrompt,
                CancelUpdateToken = currentUpdateToken.Token
            };

            MessagingCenter.Send<App, BeginCheckForContentUpdatesMessage>(this, MessagingCenterConstants.BeginCheckForContentUpdatesMessage, message);
        }

        private void DisplayLoadingScreen()
        {
            CynonoAnalytics.TrackEvent("Loading", "Began", "App - Displaying Loading Screen");

            // The page swap is posted to the main thread, so this can be called from any thread,
            // including message callbacks.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.MainPage = new LoadingScreenPage();
            });
        }

        private void RemoveLoadingScreen()
        {
            CynonoAnalytics.TrackEvent("Loading", "End", "App - Removing Loading Screen");

            Device.BeginInvokeOnMainThread(() =>
            {
                // A new tabbed page is built each time rather than restoring an earlier one, so it
                // shows the content as it is after the update.
                this.MainPage = new RootTabbedPage();
            });
        }

        protected virtual async void OnContentUpdatePollComplete(BackgroundUpdateService service, ContentUpdatePollCompleteMessage message)
        {
            // While a forced update is pending, a result from an ordinary prompted poll is dropped
            // so it cannot prompt the user or start a second download.
            if (this.hasRequestedForcefulUpdate && !message.RequestSkipUserAcceptancePrompt)
            {
                return;
            }

            if (message.Status == ContentUpdateStatus.Success &&
                message.PendingUpdateOperations != null &&
                message.PendingUpdateOperations.Any())
            {
                if (!message.RequestSkipUserAcceptancePrompt)
                {
                    bool userClickedUpdate = await this.MainPage.DisplayAlert(Strings.UpdateContentTitle,
                                                                              Strings.UpdateContentPrompt,
                                                                              Strings.Ok,
                                                                              Strings.Later);
                    // For a non-optional update, choosing Later shows the prompt again, so the
                    // loop ends only when the user picks OK; an optional update accepts Later on
                    // the first answer.
                    while(!userClickedUpdate && !message.Optional)
                    {
                        userClickedUpdate = await this.MainPage.DisplayAlert(Strings.UpdateContentTitle,
                                                              Strings.UpdateContentPrompt,
                                                              Strings.Ok,
                                                              Strings.Later);
                    }

                    // Only an optional update the user declined reaches this return, leaving the
                    // current page and content unchanged.
                    if (!userClickedUpdate)
                    {
                        return;
                    }

                    this.DisplayLoadingScreen();
                }

                // The completion handler is subscribed before the download request is sent so a
                // fast completion is still received; it unsubscribes first thing, so it runs once
                // per download.
                MessagingCenter.Subscribe<BackgroundUpdateService, ContentUpdateDownloadCompleteMessage>(this, MessagingCenterConstants.ContentUpdateDownloadCompleteMessage,
                    async (updateService, completeMessage) =>
                    {
                        MessagingCenter.Unsubscribe<BackgroundUpdateService, ContentUpdateDownloadProgressMessage>(this, MessagingCenterConstants.ContentUpdateDownloadProgressMessage);
                        MessagingCenter.Unsubscribe<BackgroundUpdateService, ContentUpdateDownloadCompleteMessage>(this, MessagingCenterConstants.ContentUpdateDownloadCompleteMessage);

                        // A network failure is tracked and shown as an alert; on either outcome
                        // the handler still goes on to remove the loading screen.
                        if (completeMessage.Status == ContentUpdateStatus.NetworkFailure)
                        {
                            CynonoAnalytics.TrackEvent("Download", "Failed", "App - Network Failure During Download", new Dictionary<string, string>
                            {
                                { "Title", Strings.UpdateContentNetworkFailedTitle },
                                { "Messsage", Strings.UpdateContentNetworkFailed }
                            });

                            await this.MainPage.DisplayAlert(Strings.UpdateContentNetworkFailedTitle, Strings.UpdateContentNetworkFailed, Strings.Ok);
                        }

                        if (completeMessage.Status == ContentUpdateStatus.Success)
                        {
                            CynonoAnalytics.TrackEvent("Download", "Success", "App - Download Success!!!");
                        }

                        // Clearing the flag only for the forced request lets prompted polls be
                        // handled again once that request has finished.
                        if (message.RequestSkipUserAcceptancePrompt)
                        {
                            this.hasRequestedForcefulUpdate = false;
                        }

                        this.RemoveLoadingScreen();
                    });

                CynonoAnalytics.TrackEvent("Download", "In Progess", "App - Downloading");

                // The pending operations from the poll result are passed on unchanged, so the
                // service downloads exactly what the poll found.
                MessagingCenter.Send<App, BeginContentUpdateDownloadMessage>(this, MessagingCenterConstants.BeginDownloadContentUpdatesMessage, new BeginContentUpdateDownloadMessage()
                {
                    PendingUpdateOperations = message.PendingUpdateOperations
                });
            }
            else
            {
                // This branch covers a failed poll and a successful poll with no pending
                // operations; statuses other than the two failures show no alert.
                switch (message.Status)
                {
                    case ContentUpdateStatus.NetworkFailure:
                        await this.MainPage.DisplayAlert(Strings.UpdateContentNetworkFailedTitle, Strings.UpdateContentNetworkFailed, Strings.Ok);
                        break;

                    case ContentUpdateStatus.ContentUpdateFailed:
                        await this.MainPage.DisplayAlert(Strings.UpdateContentFailedTitle, Strings.UpdateContentFailed, Strings.Ok);
                        break;
                }

                // Only a forced request has put up the loading screen by this point, so only then
                // is it taken down, and prompted polls are handled again.
                if(message.RequestSkipUserAcceptancePrompt)
                {
                    this.hasRequestedForcefulUpdate = false;
                    this.RemoveLoadingScreen();
                }
            }
        }

        private async void PopulateAllRatings()
        {
            try
            {
                // ratings.json is read through the platform asset service and deserialized as a
                // list of ratings.
                using (Stream stream = await DependencyService.Get<IAssetReaderService>().OpenAssetForReadAsync("ratings.json"))
                using (StreamReader sr = new StreamReader(stream))
                {
                    string jsonData = sr.ReadToEnd();

                    // Ratings are grouped by vocation display name; for example three ratings, two
                    // for vocation A and one for B, give two keys, A with two entries and B with
                    // one.
                    RatingsAccess.AllRatings = JsonConvert.DeserializeObject<List<Rating>>(jsonData).GroupBy(
                        r => r.Vocation.DisplayName
                    ).ToDictionary(group => group.Key, group => (IList<Rating>)group.ToList());
                }
            }
            catch (Exception e)
            {
                // A failure is reported as a non-fatal error and AllRatings is not set by this
                // method.
                CynonoAnalytics.TrackError(e, false, new Dictionary<string, string>
                {
                    { "Method", "PopulateAllRatings" },
                    { "Unable to Load Ratings", "Unable to load ratings, will cause crash if user navigates to ratings." }
                });
            }
        }

        internal void ClearInvalidFavorites()
        {
            using (var db = new LocalDatabase())
            {
                // A favorite is removed when it has a rating model but no rating vehicle;
                // favorites with neither set are kept.
                var invalidFavorites = db.GetAll<Favorite>().Where(f => !string.IsNullOrEmpty(f.RatingModel) && string.IsNullOrEmpty(f.RatingVehicle));

                foreach (var f in invalidFavorites)
                {
                    db.Delete<Favorite>(f);
                }
            }
        }
    }
}
