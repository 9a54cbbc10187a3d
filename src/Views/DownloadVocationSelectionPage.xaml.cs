/*
 * Lets the user pick vocations to track and an app language, then starts tracking the chosen
 * vocations and asks the app to check for content updates. The Start button backdates the last
 * content update past the polling interval. A skip message, listened for only while the page is
 * visible, records the update time as now instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadVocationSelectionPage : ContentPage
    {
        public List<string> Languages { get; } = new List<string> { "en", "pt", "es" };
        public DownloadVocationSelectionPage()
        {
            InitializeComponent();
            SetLanguagePicker();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<object>(this, MessagingCenterConstants.SkipDownloadsBackdoorMessage, SkipDownload);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object>(this, MessagingCenterConstants.SkipDownloadsBackdoorMessage);
        }

        public void SetLanguagePicker()
        {
            // First throws if Settings.Language is not one of the three codes, so the stored
            // language must already be in Languages.
            LanguagePicker.SelectedIndex = Languages.IndexOf(Languages.First(l => l == Settings.Language));
        }

        void SelectAllButton_Click(object sender, EventArgs e)
        {
            CynonoAnalytics.TrackEvent("Interaction", "Button Press", "DownloadVocationSelectionPage - Selected All Vocations");
            VocationPickerControl.SelectAll();
        }

        void SkipDownload(object sender)
        {
            StartTrackingVocations(TimeSpan.Zero);
            // Unsubscribing at once keeps a repeated message from starting tracking a second time.
            MessagingCenter.Unsubscribe<object>(this, MessagingCenterConstants.SkipDownloadsBackdoorMessage);
        }

        void StartButton_Click(object sender, EventArgs e)
        {
            // With a 7-day polling interval, the last update is set 8 days ago, so it reads as
            // overdue.
            StartTrackingVocations(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));
        }

        void StartTrackingVocations(TimeSpan timespan)
        {
            var vocations = VocationPickerControl.GetSelectedVocations();

            CynonoAnalytics.TrackEvent("Tracking", "Item Count", "Download Selected Vocations");

            foreach (var vocation in vocations)
                vocation.StartTracking();

            Settings.UserHasSelectedInitialVocations = true;
            Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(timespan);

            CheckForContentUpdates();
        }

        void CheckForContentUpdates()
        {
            ((App)Application.Current).CheckForContentUpdates(true);
        }

        void LanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = LanguagePicker.SelectedIndex;
            // The picker's index is used directly as a position in Languages.
            Settings.Language = Languages[index];
        }
    }
}
