/*
 * Transmission model step of ratings selection: keeps the ratings for the chosen vehicle that fall
 * within the chosen torque and weight ranges, then lists each one as a row named by its
 * transmission model. The result is stored in MatchingRatings, a single match becomes
 * RemainingRating, and the base LoadOptions sorts the rows by model name.
 */
using MarketingMobileApp.Models;
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class TransmissionModelSelectionViewModel : RatingsSelectionBaseViewModel
    {
        private readonly Vehicle selectedVehicle;
        private readonly TorqueRatingRange selectedTorqueRange;
        private readonly VehicleWeightRatingRange selectedVehicleWeightRange;

        public override string CurrentPageName => Strings.TransmissionModelSelectionTitle;
        public override string NameForAnalytics => "Transmission Model Selection";

        /// <summary>
        /// weightRange may be null, which means no weight filter; torqueRange is read without a
        /// null check in IsRatingInSelectedTorque, so it must be set.
        /// </summary>
        public TransmissionModelSelectionViewModel(
            Vocation vocation,
            Vehicle vehicle,
            TorqueRatingRange torqueRange,
            VehicleWeightRatingRange weightRange)
        {
            Vocation = vocation;
            this.selectedVehicle = vehicle;
            this.selectedTorqueRange = torqueRange;
            this.selectedVehicleWeightRange = weightRange;
        }

        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            // Ratings without a vehicle are skipped before the name comparison, and each criterion
            // must hold.
            var matchingRatingsBasedOnCriteria = ReferenceRatings.Where(
                rating =>
                    (rating.Vehicle != null &&
                        rating.Vehicle.DisplayName == selectedVehicle.DisplayName) &&
                    IsRatingInSelectedTorque(rating, selectedTorqueRange) &&
                    IsRatingInSelectedWeight(rating, selectedVehicleWeightRange)
                ).ToList();

            // GVW classification filtering runs after the criteria, so it can only narrow this
            // list.
            if (IsGvwStrict)
            {
                matchingRatingsBasedOnCriteria = RemoveRatingsOutsideGvwClassification(matchingRatingsBasedOnCriteria);
            }

            MatchingRatings = matchingRatingsBasedOnCriteria;

            if (matchingRatingsBasedOnCriteria.Count == 1)
            {
                // there is only one available rating in this selection, no need to
                // continue parameterization.
                RemainingRating = matchingRatingsBasedOnCriteria.First();
            }

            // Each row holds the Rating itself, so selecting a row gives the full rating.
            return matchingRatingsBasedOnCriteria.Select(rating => new RatingsListItemViewModel { DisplayName = rating.Model.DisplayName, RatingsSpecificationItem = rating }).ToList();
        }
    }
}
