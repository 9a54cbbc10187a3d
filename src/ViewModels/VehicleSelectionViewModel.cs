/*
 * First step of ratings selection: lists each distinct vehicle among the vocation's ratings that
 * have a vehicle and are not hidden, optionally narrowed by GVW classification. All those ratings
 * are stored in MatchingRatings, and each row carries its Vehicle object, sorted by name in the
 * base LoadOptions.
 */
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class VehicleSelectionViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Vehicle Selection";
        public override string CurrentPageName => Strings.VehicleSelectionTitle;

        public VehicleSelectionViewModel(Vocation vocation)
        {
            Vocation = vocation;
        }

        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            // Ratings with an empty vehicle or with IsVehicleHidden set never produce a row.
            IEnumerable<Rating> matchingRatings = ReferenceRatings
                .Where(rating => !Option.IsNullOrEmpty(rating.Vehicle) && !rating.IsVehicleHidden);

            if (IsGvwStrict)
            {
                matchingRatings = RemoveRatingsOutsideGvwClassification(matchingRatings.ToList());
            }
            
            MatchingRatings = matchingRatings.ToList();

            // DistinctBy keeps the first vehicle seen for each display name, so two ratings naming
            // the same vehicle give one row.
            IEnumerable<Vehicle> vehicles =
                matchingRatings
                .Select(rating => rating.Vehicle)
                .DistinctBy(vehicle => vehicle.DisplayName);

            return vehicles.Select(vehicle => new RatingsListItemViewModel { DisplayName = vehicle.DisplayName, RatingsSpecificationItem = vehicle }).ToList();
        }
    }
}
