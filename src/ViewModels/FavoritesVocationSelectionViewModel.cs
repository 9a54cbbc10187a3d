/*
 * Builds the list of vocations that have favorites in the current language and wraps each one in a
 * FavoriteVocationViewModel. The constructor loads the list once, and RefreshContent reloads it.
 * Because a plain List reports no item changes, a reload replaces the whole list, which raises one
 * notification.
 */
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.DataAccess;

namespace MarketingMobileApp.ViewModels
{
    public class FavoritesVocationSelectionViewModel : BaseViewModel
    {
        private List<FavoriteVocationViewModel> availableVocations;
        private string bannerImage;

        public List<FavoriteVocationViewModel> AvailableVocations
        {
            get { return availableVocations; }
            set
            {
                availableVocations = value;
                OnPropertyChanged(nameof(AvailableVocations));
            }
        }

        public string BannerImage
        {
            get
            {
                return bannerImage;
            }
            set
            {
                // Setting the same banner image again raises no notification.
                if (bannerImage != value)
                {
                    bannerImage = value;
                    OnPropertyChanged(nameof(BannerImage));
                }
            }
        }

        public FavoritesVocationSelectionViewModel()
        {
            RefreshContent();
        }

        public void RefreshContent()
        {
            AvailableVocations = LoadFavoriteVocations();
        }

        public List<FavoriteVocationViewModel> LoadFavoriteVocations()
        {
            using (var db = new LocalDatabase())
            {
                // Favorites are sorted newest first and reduced to vocation names, then duplicates
                // are removed, so a vocation with several favorites appears once.
                var vocationNames = (from f in db.GetAll<Models.Favorite>().Where(f => f.Language == Resources.Settings.Language).OrderByDescending(f => f.AddedTimeStamp) select f.Vocation).Distinct();
                return (from name in vocationNames
                        let vocation = Vocation.GetVocationByName(name)
                        where vocation != null
                        select new FavoriteVocationViewModel
                        {
                            Vocation = vocation,
                        }).ToList();
            }
        }
    }
}
