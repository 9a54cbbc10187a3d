/*
 * Shows the landing screen for one vocation and sends each button to its next step. The ratings
 * and calculations paths build a selection view model from the vocation and push a
 * RatingSpecificationTemplatePage, but only once RatingsAccess holds ratings. Media and
 * calculations first need the vocation to be tracked and marked downloaded in Settings. Otherwise
 * media calls DownloadAssets, and calculations asks the user, starts tracking and asks the app to
 * check for content updates.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Threading.Tasks;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MarketingMobileApp.ViewModels;
using MarketingMobileApp.Helpers;

namespace MarketingMobileApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VocationLandingView : NavigationBarPage
    {
        private VocationLandingViewModel viewModel;
        /// <summary>
        /// Setting this also sets BindingContext, so the XAML bindings always follow the current
        /// view model.
        /// </summary>
        private VocationLandingViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

		public VocationLandingView (Vocation vocation)
		{
            // Hides the navigation bar for this page before the XAML is loaded.
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent ();
            ViewModel = new VocationLandingViewModel
            {
                Vocation = vocation
            };
		}

        private async void RatingsButton_Click(object sender, EventArgs e)
        {
            await LoadDataForNextPage();
        }

        private async Task LoadDataForNextPage()
        {
            // With no ratings loaded, an alert is shown and no page is pushed.
            if (RatingsAccess.AllRatings == null)
            {
                await DisplayAlert(Strings.MissingRatingsAlertTitle, Strings.MissingRatingsAlertMessage, Strings.Ok);
                return;
            }

            var ratingViewModel = new VehicleSelectionViewModel(ViewModel.Vocation);
            ratingViewModel.LoadOptions();

            // The push is queued on the main thread and not awaited, so this method returns before
            // navigation finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new RatingSpecificationTemplatePage(ratingViewModel));
            });
        }

        private async Task LoadVehiclesForCalculations()
        {
            if (RatingsAccess.AllRatings == null)
            {
                await DisplayAlert(Strings.MissingRatingsAlertTitle, Strings.MissingRatingsAlertMessage, Strings.Ok);
                return;
            }

            // Same flow as the ratings path, but with a calculation selection model shown on the
            // same page type.
            var ratingViewModel = new CalculationSelectionViewModel(ViewModel.Vocation);
            ratingViewModel.LoadOptions();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new RatingSpecificationTemplatePage(ratingViewModel));
            });
        }

        private async void MediaButton_Click(object sender, EventArgs e)
        {
            // Both checks must pass. A tracked vocation that was never downloaded still goes to
            // DownloadAssets.
            if (ViewModel.Vocation.IsTracked() && Settings.GetHasVocationBeenDownloaded(ViewModel.Vocation))
            {
                await Navigation.PushAsync(new ContentTypeSelectionView(ViewModel.Vocation));
            }
            else
            {
                await DownloadAssets(ViewModel.Vocation);
            }
        }

        private async void CalculationsButton_Click(object sender, EventArgs e)
        {
            if (ViewModel.Vocation.IsTracked() && Settings.GetHasVocationBeenDownloaded(ViewModel.Vocation))
            {
                await LoadVehiclesForCalculations();
            }
            else
            {
                // Choosing Later returns false, so the vocation is not tracked and no update check
                // starts.
                if (!await DisplayAlert(
                    Strings.DownloadNewVocationTitle,
                    Strings.DownloadNewVocationPrompt,
                    Strings.Ok,
                    Strings.Later))
                {
                    return;
                }

                ViewModel.Vocation.StartTracking();

                // Moves the last update time back by one day more than the polling interval, for
                // example 8 days for a 7-day interval, so it is older than that interval.
                Settings.LastContentUpdateUtc =
                    Settings.LastContentUpdateUtc.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));

                var app = Application.Current as App;
                // If the current application is not an App, no update check is requested.
                if (app != null)
                {
                    app.CheckForContentUpdates(true);
                }
            }
        }

        private async void CantFindButton_Click(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri(new SalesAndServiceLocator("AfterMarket").Url));
        }
	}
}
