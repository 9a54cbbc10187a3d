/*
 * Builds the weight ranges a user can choose for a given vocation, vehicle and torque range.
 * Reference ratings are narrowed to the vehicle by display name and to the torque range, trimmed
 * by classification when IsGvwStrict is set, and stored as MatchingRatings. Each rating's weight
 * ranges are then collected, de-duplicated and offered sorted by lower bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.ViewModels
{
    public class VehicleWeightSelectionViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Vehicle Weight Selection";

        public override string CurrentPageName => Strings.VehicleWeightRangeSelectionTitle;

        public Vehicle SelectedVehicle { get; private set; }

        public TorqueRatingRange SelectedTorqueRange { get; private set; }


        public VehicleWeightSelectionViewModel(Vocation vocation, Vehicle vehicle,
            TorqueRatingRange torqueRatingRange)
        {
            Vocation = vocation;
            SelectedVehicle = vehicle;
            SelectedTorqueRange = torqueRatingRange;
        }


        public override void LoadOptions()
        {
            Options = LoadRatingsAndQueryOptions()
                .OrderBy(op => ((VehicleWeightRatingRange) op.RatingsSpecificationItem).Range.LowerBound)
                .ToList();
        }


        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            var matchingRatings = ReferenceRatings
                .Where(rating => rating.Vehicle != null && rating.Vehicle.DisplayName == SelectedVehicle.DisplayName)
                .Where(rating => IsRatingInSelectedTorque(rating, SelectedTorqueRange)).ToList();

            if (IsGvwStrict)
            {
                matchingRatings = RemoveRatingsOutsideGvwClassification(matchingRatings);
            }

            MatchingRatings = matchingRatings;

            // With exactly one match, that rating becomes RemainingRating; with none or several,
            // it keeps its earlier value.
            if (matchingRatings.Count == 1)
            {
                RemainingRating = matchingRatings.First();
            }


            // The range tables are set up from the first match's vocation display name before any
            // range is read; FirstOrDefault passes null when nothing matched.
            VehicleWeightRatingRange.InitializeRatingRanges(matchingRatings
                .Select(x => x.Vocation.DisplayName).FirstOrDefault());
            var vehicleWeight = new List<VehicleWeightRatingRange>();

            foreach (var item in matchingRatings)
            {
                vehicleWeight.AddRange(VehicleWeightRatingRange.GetVehicleWeightRatingRanges(item, IsGvwStrict));
            }

            // Distinct drops repeats by the range type's equality; sorting by lower bound happens
            // afterwards in LoadOptions.
            return new List<RatingsListItemViewModel>(vehicleWeight.Distinct().Select(range =>
                new RatingsListItemViewModel {DisplayName = range.RangeText, RatingsSpecificationItem = range}));
        }
    }
}
