/*
 * Runs the app on a static headless phone for one test at a time, acting as a user. The
 * constructor resets the phone's shared state and the settings, gives the run its own data folder
 * and copies the sample content into a temporary folder served by a local content server, then
 * starts the app unless told not to. Every user action, such as a tap, a row tap, an answer or
 * Back, ends by running the app until idle, so the next check sees the settled screen. Waits poll
 * the phone under one time limit and fail the test with an assertion when it runs out. Stop and
 * Dispose detach the current App from the update messages, and Dispose shuts down the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MarketingMobileApp;
using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.UpdateService;
using MarketingMobileApp.ViewModels;
using MarketingMobileApp.Views;
using Platform;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace MarketingMobileApp.Tests
{
    /// <summary>
    /// One run of the app on the headless phone, with a fresh data folder, acting as a user would.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Static and shared by every session, so the constructor must reset its outbox, device
        /// flags and platform.
        /// </summary>
        public static readonly HeadlessPhone Phone = new HeadlessPhone(Console.WriteLine);
        /// <summary>
        /// The limit for every RunUntil and WaitFor.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Resolved once, at first use of the class, by searching upward for the stubs folder.
        /// </summary>
        private static readonly string SampleContent = Path.Combine(FindRepositoryRoot(), "stubs", "ContentServer", "content");

        public Session(bool selectionSaved = false, bool withServer = true, bool start = true)
        {
            // Each session points the data folder variable at a new temporary folder, so nothing
            // from an earlier test is found there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("app-data").FullName);
            // Static caches and recorders are cleared, as the phone and these statics outlive a
            // single test.
            RatingsAccess.AllRatings = null;
            Launcher.OpenedAddresses.Clear();
            Phone.DeviceServices.Outbox.Clear();
            Phone.DeviceServices.EmailEnabled = Phone.DeviceServices.TextMessagingEnabled = Phone.DeviceServices.PrintingEnabled = true;
            Phone.RuntimePlatform = Device.Android;
            DeviceExtensions.DisableModals = false;
            Settings.Language = "en";
            if (withServer)
            {
                // The server serves a copy, so a test may add, change or delete files without
                // touching the sample content.
                ContentFolder = Directory.CreateTempSubdirectory("content").FullName;
                foreach (var file in Directory.GetFiles(SampleContent, "*", SearchOption.AllDirectories))
                {
                    // Keeps each file's relative path, such as the language, vocation and content
                    // type folders.
                    var copy = Path.Combine(ContentFolder, Path.GetRelativePath(SampleContent, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                Server = new ContentServer.ContentServer(ContentFolder);
                Settings.ContentServerAddress = Server.Address;
            }
            else
            {
                // Nothing listens on port 9 here, so the server cannot be reached.
                Settings.ContentServerAddress = "http://127.0.0.1:9/";
            }
            if (selectionSaved)
            {
                // A saved selection and a recent update time let the app open the tabs without the
                // first-run page or an update prompt.
                Settings.UserHasSelectedInitialVocations = true;
                Settings.LastContentUpdateUtc = DateTime.UtcNow;
            }
            // With start false the test can prepare the database or settings before calling Start.
            if (start)
            {
                Start();
            }
        }

        public App App { get; private set; }

        public ContentServer.ContentServer Server { get; }

        public string ContentFolder { get; }

        public Page Shown => Phone.ShownPage;

        public List<string> Outbox => Phone.DeviceServices.Outbox;

        public void Start()
        {
            // Stops an earlier App first, so a restart within one session leaves only one App
            // listening for update messages.
            Stop();
            App = new App();
            App.SendStart();
            Run();
        }

        /// <summary>
        /// Lets the app work until it waits for nothing.
        /// </summary>
        public void Run() => Phone.RunUntilIdle();

        /// <summary>
        /// Fails with an assertion, not a timeout exception, when the condition is not met within
        /// the limit.
        /// </summary>
        public void RunUntil(Func<bool> condition) => Assert.True(Phone.RunUntil(condition, Wait), "The app did not get there in time.");

        public T WaitFor<T>() where T : Page
        {
            // After the page appears, the app runs until idle so its loading has finished before
            // the caller inspects it.
            RunUntil(() => Shown is T);
            var page = (T)Shown;
            Run();
            return page;
        }

        /// <summary>
        /// Waits for an alert or action sheet and returns its text.
        /// </summary>
        public string Prompt()
        {
            RunUntil(() => Phone.Pending != null);
            // Any pending prompt that is not an alert is taken to be an action sheet; another type
            // makes the cast throw.
            return Phone.Pending is AlertArguments alert ? alert.Title : ((ActionSheetArguments)Phone.Pending).Title;
        }

        public void Answer(object answer)
        {
            // Waits for the prompt first, so an answer is never sent before the app asks.
            Prompt();
            Phone.Answer(answer);
            Run();
        }

        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            // Goes depth first through the logical children and, for a ListView, also its header,
            // footer and rendered cells, which are not among its logical children; the header and
            // footer are skipped when they are not elements.
            foreach (var child in ((IElementController)root).LogicalChildren.Concat(root is ListView list ? new[] { list.HeaderElement, list.FooterElement }.OfType<Element>().Concat(list.TemplatedItems) : Enumerable.Empty<Element>()))
            {
                if (child is T match)
                {
                    yield return match;
                }
                foreach (var descendant in All<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        public T Find<T>(Func<T, bool> condition) where T : Element => All<T>(Shown).First(condition);

        public void Tap(string text)
        {
            // A visible image button wins; its tap goes to the gesture control inside it.
            var imageTextButton = All<ImageTextButton>(Shown).FirstOrDefault(d => d.Text == text && d.IsVisible);
            if (imageTextButton != null)
            {
                var gestures = (GestureControl)imageTextButton.Content;
                ((TapGestureRecognizer)gestures.GestureRecognizers[0]).SendTapped(gestures);
            }
            else
            {
                // Otherwise the first Button with that text is clicked, visible or not; if none
                // exists, First throws.
                var button = All<Button>(Shown).First(b => b.Text == text);
                ((IButtonController)button).SendClicked();
            }
            Run();
        }

        /// <summary>
        /// The first-run page: picks the content language and the vocations, then Start; waits
        /// for the downloads and the tabs.
        /// </summary>
        public HomePage FirstRun(int languageIndex, params string[] vocations)
        {
            var page = WaitFor<DownloadVocationSelectionPage>();
            page.FindByName<Picker>("LanguagePicker").SelectedIndex = languageIndex;
            // Tiles are matched by their view model's title, not by any text on screen.
            foreach (var tile in All<VocationSelectionItem>(page).Where(t => vocations.Contains(((VocationSelectionItemViewModel)t.BindingContext).Title)))
            {
                ((TapGestureRecognizer)tile.GestureRecognizers[0]).SendTapped(tile);
            }
            TapAngleButton("StartButton");
            return WaitFor<HomePage>();
        }

        /// <summary>
        /// The phone's back button.
        /// </summary>
        public void Back()
        {
            App.MainPage.SendBackButtonPressed();
            Run();
        }

        public static List<MediaFile> Stored()
        {
            using (var db = new LocalDatabase())
            {
                // Sorted by display name, so tests can compare whole lists of names.
                return db.GetAll<MediaFile>().OrderBy(f => f.DisplayName).ToList();
            }
        }

        public void TapAngleButton(string name)
        {
            var button = Shown.FindByName<AngleButton>(name);
            ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button);
            Run();
        }

        public void TapImageButton(string name)
        {
            ((IButtonController)All<ImageButton>(Shown).First(b => b.StyleId == name || b == Shown.FindByName<ImageButton>(name))).SendClicked();
            Run();
        }

        /// <summary>
        /// Labels come from a DisplayName property, then a Name property, then ToString; a list
        /// with no items source gives no rows.
        /// </summary>
        public List<string> Rows(ListView list = null) =>
            ((list ?? All<ListView>(Shown).First()).ItemsSource ?? new object[0]).Cast<object>()
                .Select(item => item.GetType().GetProperty("DisplayName")?.GetValue(item) as string ?? item.GetType().GetProperty("Name")?.GetValue(item) as string ?? item.ToString()).ToList();

        public void TapRow(string text, ListView list = null)
        {
            list = list ?? All<ListView>(Shown).First();
            var index = Rows(list).IndexOf(text);
            Assert.True(index >= 0, $"No row {text} in {string.Join(", ", Rows(list))}");
            // The row's index in the items source picks its rendered cell, so both must be in the
            // same order.
            list.NotifyRowTapped(index, list.TemplatedItems[index]);
            Run();
        }

        /// <summary>
        /// The app of an earlier start hears the update service no more.
        /// </summary>
        private void Stop()
        {
            // Finishes pending work before the old App is detached.
            Run();
            if (App != null)
            {
                MessagingCenter.Unsubscribe<BackgroundUpdateService, ContentUpdatePollCompleteMessage>(App, MessagingCenterConstants.ContentUpdatePollCompleteMessage);
                MessagingCenter.Unsubscribe<BackgroundUpdateService, ContentUpdateDownloadCompleteMessage>(App, MessagingCenterConstants.ContentUpdateDownloadCompleteMessage);
            }
        }

        public void Dispose()
        {
            Stop();
            // There is no server when the session was made with withServer false.
            Server?.Dispose();
        }

        private static string FindRepositoryRoot()
        {
            var folder = AppContext.BaseDirectory;
            // If no ancestor has a stubs folder, the walk reaches the root, where GetDirectoryName
            // returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
