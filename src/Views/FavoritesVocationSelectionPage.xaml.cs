/*
 * Shows a list of vocations and, when one is tapped, logs an analytics event and pushes a
 * favorites selection page for that vocation. The view model comes from SetBindingContext or,
 * failing that, from the BindingContext, and its content is refreshed every time the page appears.
 * The disableClicks flag ignores further taps while a push is still awaiting.
 */
using System;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesVocationSelectionPage : NavigationBarPage
    {
        private bool disableClicks;

        private FavoritesVocationSelectionViewModel viewModel;

        public FavoritesVocationSelectionPage()
        {
            InitializeComponent();

            PrepareBackButton(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If the BindingContext is not a FavoritesVocationSelectionViewModel, the cast yields
            // null and the refresh below is skipped.
            if (this.viewModel == null)
            {
                this.viewModel = this.BindingContext as FavoritesVocationSelectionViewModel;
            }

            this.viewModel?.RefreshContent();
        }

        protected override void SetBindingContext()
        {
            this.BindingContext = this.viewModel = new FavoritesVocationSelectionViewModel();
        }

        private async void VocationSelectionList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null || disableClicks)
            {
                return;
            }

            var list = sender as ListView;
            if (list != null)
            {
                // Clearing the selection lets the same row be tapped again. The selection event it
                // raises again carries a null item, which the early return ignores.
                list.SelectedItem = null;
            }

            var item = e.SelectedItem as FavoriteVocationViewModel;

            if (item != null)
            {
                CynonoAnalytics.TrackEvent("Interation",
                                            "Item Selection",
                                            "FavoritesVocationSelectionPage - Selected Vocation", null);

                NavigationBarPage nextPage = new FavoritesSelectionPage(item.Vocation);
                // The flag is set before awaiting the push, so taps during navigation return
                // early. It is cleared once the push completes.
                disableClicks = true;
                nextPage.PrepareBackButton(true);
                await this.Navigation.PushAsync(nextPage);
                disableClicks = false;
            }
        }
    }
}
