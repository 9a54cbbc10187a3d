/*
 * Root tab page that, when built with needsContentUpdate true, forces one content update check on
 * its first appearance and logs an analytics event on each tab change.
 */
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootTabbedPage : TabbedPage
    {
        private bool forceContentUpdateOnAppear = false;

        public RootTabbedPage(bool needsContentUpdate = false)
        {
            InitializeComponent();
            forceContentUpdateOnAppear = needsContentUpdate;
        }

        /// <summary>
        /// Leaves the flag false, so appearing never forces an update.
        /// </summary>
        public RootTabbedPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (forceContentUpdateOnAppear) 
            {
                // Cleared first so later appearances, such as returning to this page, don't force
                // the check again.
                forceContentUpdateOnAppear = false;
                // Backdates the last update one day past the polling interval, e.g. 8 days ago
                // when the interval is 7.
                Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));
                (Application.Current as App).CheckForContentUpdates(true);
            }
        }

        protected override void OnTabIndexPropertyChanged(int oldValue, int newValue)
        {
            base.OnTabIndexPropertyChanged(oldValue, newValue);

            // Fires on every tab index change.
            CynonoAnalytics.TrackEvent("Interaction", "Tab Change", "RootTabbedPage - Tab Changed");
        }
    }
}
