/*
 * Lists the saved favorites for one vocation and opens whichever entry the user taps. A favorite
 * with a media file opens in an asset viewer. One with a rating model opens the matching rating
 * page, and if no rating matches, the user is asked whether to delete it. The vocation passed to
 * the constructor reaches the view model through SetBindingContext.
 */
using System;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Controls;
using MarketingMobileApp.Models;
using MarketingMobileApp.UpdateService;
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesSelectionPage : NavigationBarPage
    {
        public static double CellFontSize = 24;
        public static GridLength LabelGridLength = new GridLength(1, GridUnitType.Star);

        private FavoritesSelectionViewModel viewModel;
        private Vocation selectedVocation;
        
        public FavoritesSelectionPage(Vocation selectedVocation)
        {
            // Must be assigned before SetBindingContext runs, because the view model takes its
            // vocation from this field.
            this.selectedVocation = selectedVocation;
            InitializeComponent();

            PrepareBackButton(true);
            SetBindingContext();
        }

        protected override void SetBindingContext()
        {
            BindingContext = viewModel = new FavoritesSelectionViewModel
            {
                SelectedVocation = selectedVocation
            };
        }

        private async void FavoriteSelectionList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, so returning
            // here stops the handler from running twice.
            if (e.SelectedItem == null)
            {
                return;
            }

            if (sender is ListView listView)
            {
                // Deselecting the row lets the same favorite be tapped again later.
                listView.SelectedItem = null;
            }

            var selectedFavorite = (SelectableFavoriteViewModel)e.SelectedItem;

            CynonoAnalytics.TrackEvent("Interactive", "Item Selection", "FavoritesSelectionPage - Favorite Item Selected", null);
            // The database stays open across the awaited navigation or alert and is disposed only
            // when the whole branch finishes.
            using (var db = new LocalDatabase())
            {
                var favorite = db.Get<Favorite>(selectedFavorite.FavoriteId);

                // A media file takes priority, so a favorite with both a media file and a rating
                // model never reaches the rating lookup.
                if (favorite.MediaFileId.HasValue)
                {
                    await OpenAssetViewer(db, favorite);
                    return;
                }

                if (!string.IsNullOrEmpty(favorite.RatingModel))
                {
                    if (RatingsAccess.HasRatingsForVocation(favorite.Vocation))
                    {
                        var rating = RatingsAccess.FindMatchingRating(favorite.Vocation, favorite.RatingModel, favorite.RatingVehicle);
                        if (rating != null)
                        {
                            var ratingPage = new RatingPage(viewModel.SelectedVocation, rating);
                            await Navigation.PushAsync(ratingPage);
                            return;
                        }
                    }

                    // Reached when the vocation has no ratings or none matches the model and
                    // vehicle. A favorite with neither media nor a rating model does nothing.
                    await AskToDeleteFavorite(db, favorite);
                }
            }
        }

        private async Task AskToDeleteFavorite(LocalDatabase db, Favorite favorite)
        {
            // DisplayAlert returns true only for the accept button, which is the delete option
            // here.
            if (await DisplayAlert(Strings.MissingRatingTitle, Strings.MissingRatingContent, Strings.MissingRatingDelete, Strings.MissingRatingSave))
            {
                CynonoAnalytics.TrackEvent("Alert", "Display Alert", "FavoritesSelectionPage - Removing Favorite", null);
                db.Delete<Favorite>(favorite);
            }
        }

        private async Task OpenAssetViewer(LocalDatabase db, Favorite favorite)
        {
            CynonoAnalytics.TrackEvent("UI", "Open Viewer", "FavoritesSelectionPage - Displaying Favorite", null);

            var mediaFile = db.Get<MediaFile>(favorite.MediaFileId);
            // Videos on every platform, and all media off iOS, use AssetActionsPage. Only
            // non-video files on iOS get the iOS viewer.
            if (mediaFile.IsVideo() || Device.RuntimePlatform != Device.iOS)
            {
                await Navigation.PushAsync(new AssetActionsPage(mediaFile));
            }
            else
            {
                await Navigation.PushAsync(new iOSAssetViewerPage(mediaFile));
            }
        }
    }
}
