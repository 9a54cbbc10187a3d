/*
 * Shows the feature assets as a tappable list and opens a page for the chosen file. When the page
 * appears with no assets, it offers to download documents. Accepting back-dates the last
 * content-update time and starts a content update check. Tapping an item clears the list
 * selection, logs an analytics event, and picks the next page by file type and platform.
 */
using System;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MarketingMobileApp.UpdateService;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeaturesSelectionPage : NavigationBarPage

    {
        AssetSelectionViewModel viewModel;

        public FeaturesSelectionPage()
        {
            InitializeComponent();
            SetBindingContext();
            PrepareBackButton(false);
        }

        protected override void SetBindingContext()
        {
            // The field is kept so that OnAppearing can read the Assets count of this same view
            // model.
            BindingContext = viewModel = new AssetSelectionViewModel(Vocation.Features, string.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The alert is shown each time the page appears while the list is still empty.
            if (viewModel.Assets.Count == 0)
            {
                DisplayMissingDocumentsAlert();
            }
        }

        async Task DisplayMissingDocumentsAlert()
        {
            // The result is true only when the user picks the DownloadDocuments button.
            var result = await DisplayAlert(Strings.MissingDocumentsTitle, Strings.MissingDocumentsText, Strings.DownloadDocuments, Strings.Ok);

            if (result)
            {
                var app = (App)Application.Current;
                // Back-dated like every forced check, so the check downloads at once.
                Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));
                app.CheckForContentUpdates(true);
            }
        }

        public async void AssetListView_ItemTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
        {
            var listView = sender as ListView;
            // This clears the tapped row's highlight.
            if (listView != null)
                listView.SelectedItem = null;
            var selectedFile = (MediaFile)itemTappedEventArgs.Item;

            CynonoAnalytics.TrackEvent("Interaction", "Item Selection", "FeaturesSelectionPage - Selected MediaFile Asset", null);

            // Videos go to the actions page on every platform, and so does any file when not on
            // iOS; only non-video files on iOS open the viewer page.
            if (selectedFile.IsVideo() || Device.RuntimePlatform != Device.iOS)
            {
                await Navigation.PushAsync(new AssetActionsPage(selectedFile));
            }
            else
            {
                await Navigation.PushAsync(new iOSAssetViewerPage(selectedFile));
            }
        }
    }
}
