/*
 * Torque step of ratings selection: for the chosen vehicle, it collects the matching ratings and
 * offers the distinct torque ranges they fall into. The matches are kept in MatchingRatings, and a
 * lone match becomes RemainingRating. Each list item carries its TorqueRatingRange, which
 * LoadOptions uses to order the rows by where each range starts.
 */
using MarketingMobileApp.Models;
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class TorqueSelectionViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Torque Selection";
        public override string CurrentPageName => Strings.TorqueRangeSelectionTitle;

        public Vehicle SelectedVehicle { get; private set; }

        public TorqueSelectionViewModel(Vocation vocation, Vehicle vehicle)
        {
            Vocation = vocation;
            SelectedVehicle = vehicle;
        }

        public override void LoadOptions()
        {
            // Sorts by numeric lower bound rather than by text; the cast holds because every item
            // built below carries a TorqueRatingRange.
            Options = LoadRatingsAndQueryOptions().OrderBy(op => ((TorqueRatingRange)op.RatingsSpecificationItem).Range.LowerBound).ToList();
        }

        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            // Vehicles are matched by display name only.
            var matchingVehicleRatings = ReferenceRatings
                .Where(rating => rating.Vehicle.DisplayName == SelectedVehicle.DisplayName).ToList();

            if (IsGvwStrict)
            {
                matchingVehicleRatings = RemoveRatingsOutsideGvwClassification(matchingVehicleRatings);
            }

            MatchingRatings = matchingVehicleRatings;

            if (matchingVehicleRatings.Count == 1)
            {
                // there is only one available rating in this selection, no need to
                // continue parameterization.
                RemainingRating = matchingVehicleRatings.First();
            }

            // The range table is set up from the first match's vocation name, or from null when
            // there is no match, before any torque value is mapped below.
            TorqueRatingRange.InitializeRatingRanges(matchingVehicleRatings.Select(x=>x.Vocation.DisplayName).FirstOrDefault());

            // Each rating contributes MaxInputTorqueSEM if present, else MaxInputTorque; ratings
            // with neither give the null option and are dropped.
            var torqueValues = matchingVehicleRatings.Select(rating =>
            {
                if(!Option.IsNullOrEmpty(rating.MaxInputTorqueSEM))
                {
                    return rating.MaxInputTorqueSEM;
                }
                else if (!Option.IsNullOrEmpty(rating.MaxInputTorque))
                {
                    return rating.MaxInputTorque;
                }
                return Option.NullOption;
            })
            .Where(torque => torque != Option.NullOption)
            .Select(o => TorqueRatingRange.GetTorqueRatingRange(o))
            .Distinct();

            // Distinct leaves one row per range as TorqueRatingRange equality judges it, so
            // several ratings in one range give a single row labeled with its RangeText.
            return torqueValues.Select(torque => new RatingsListItemViewModel { DisplayName = torque.RangeText, RatingsSpecificationItem = torque }).ToList();
        }
    }
}
