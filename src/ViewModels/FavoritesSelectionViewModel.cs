/*
 * Shows the favorites saved for one selected vocation, newest first, along with a heading text.
 * Setting SelectedVocation to a different value raises VocationSelected. Its handler, attached in
 * the constructor, reloads AvailableFavorites from the local database and switches the heading
 * between "Favorites" and "Media".
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MarketingMobileApp.DataAccess;

namespace MarketingMobileApp.ViewModels
{
    public class FavoritesSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as "Media", the same heading the handler gives Features.
        /// </summary>
        private string pageText = "Media";
        private Vocation selectedVocation;

        public ObservableCollection<SelectableFavoriteViewModel> AvailableFavorites { get; set; }

        public string PageText
        {
            get { return pageText; }
            set
            {
                pageText = value;
                OnPropertyChanged(nameof(PageText));
            }
        }

        public event EventHandler<EventArgs> VocationSelected;
        public Vocation SelectedVocation
        {
            get
            {
                return selectedVocation;
            }
            set
            {
                // Reassigning the same vocation is ignored, so no reload or notification happens.
                if(selectedVocation != value)
                {
                    selectedVocation = value;
                    // The event fires before the property notification, so the list and heading
                    // are already updated when views hear that SelectedVocation changed.
                    VocationSelected?.Invoke(this, new EventArgs());
                    OnPropertyChanged(nameof(SelectedVocation));
                }
            }
        }

        public FavoritesSelectionViewModel()
        {
            AvailableFavorites = new ObservableCollection<SelectableFavoriteViewModel>();
            VocationSelected += FavoritesSelectionViewModel_VocationSelected;
        }

        private void FavoritesSelectionViewModel_VocationSelected(object sender, EventArgs e)
        {
            // LoadFavorites replaces the list, so switching vocations shows only the new
            // favourites. Features keeps the media heading.
            LoadFavorites();
            if (SelectedVocation != Vocation.Features)
            {
                PageText = "Favorites";
            }
            else
            {
                PageText = "Media";
            }
        }

        public void LoadFavorites()
        {
            // Each Clear and Add raises a collection-changed notification, so bound lists update
            // item by item.
            AvailableFavorites.Clear();
            using (var db = new LocalDatabase())
            {
                // Favorites are matched only on vocation name, with no language filter; ToList
                // below runs the query while the database is still open.
                var favorites = from favorite in db.GetAll<Models.Favorite>()
                                where favorite.Vocation == SelectedVocation.Name
                                select favorite;

                (from favorite in favorites.OrderByDescending(f => f.AddedTimeStamp)
                select new SelectableFavoriteViewModel
                {
                    Name = favorite.DisplayName,
                    ContentType = favorite.ContentType,
                    FavoriteId = favorite.Id
                }).ToList().ForEach(f => AvailableFavorites.Add(f));
            }
        }
    }
}
