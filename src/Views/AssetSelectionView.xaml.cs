/*
 * Shows the assets for one vocation and content type, with an AssetSelectionViewModel built from
 * the constructor's values as its binding context. Tapping a list item opens an actions page, or
 * an iOS viewer page for non-video assets on iOS. The download handler passes the stored vocation
 * on to DownloadAssets.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MarketingMobileApp.Controls;
using MarketingMobileApp.Converters;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.UpdateService;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetSelectionView : NavigationBarPage
    {
        private Vocation vocation;
        private string type;

        public AssetSelectionView (Vocation vocation, string type)
        {
            // Both fields are assigned before SetBindingContext runs, because it builds the view
            // model from them.
            this.vocation = vocation;
            this.type = type;
            InitializeComponent ();
            SetBindingContext();
        }

        protected override void SetBindingContext()
        {
            this.BindingContext = new ViewModels.AssetSelectionViewModel(vocation, type);
        }

        async public void AssetListView_ItemTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
        {
            var listView = sender as ListView;
            if (listView != null)
            {
                // Clearing the selection keeps the tapped row from staying highlighted after
                // navigation.
                listView.SelectedItem = null;
            }
            // The cast throws if the tapped item is not a MediaFile.
            var asset = (MediaFile) itemTappedEventArgs.Item;

            // Videos on every platform, and every asset off iOS, go to the actions page; only
            // non-video assets on iOS use the iOS viewer page.
            if (asset.IsVideo() || Device.RuntimePlatform != Device.iOS)
            {
                await Navigation.PushAsync(new AssetActionsPage(asset));
            }
            else
            {
                await Navigation.PushAsync(new iOSAssetViewerPage(asset));
            }
        }

        // Syncs (downloads) the assets for this particular vocation
        private async void DownloadAssets(object sender, System.EventArgs e)
        {
            await DownloadAssets(vocation);
        }
    }
}
