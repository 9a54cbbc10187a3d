/*
 * Two steps of the calculations flow, built on RatingsSelectionBaseViewModel. The first lists the
 * vocation's vehicles that have calculation content. The second holds the Calculation for the
 * chosen vehicle and lists nothing.
 */
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.ViewModels
{
    /// <summary>
    /// The vehicles of a vocation whose ratings have calculation content.
    /// </summary>
    public class CalculationSelectionViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Calculation Selection";
        public override string CurrentPageName => Strings.VehicleSelectionTitle;

        public CalculationSelectionViewModel(Vocation vocation)
        {
            Vocation = vocation;
        }

        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            // Keeps ratings with calculation content and a vehicle that Option.IsNullOrEmpty does
            // not reject, then removes duplicates by display name, keeping the first. For example,
            // three ratings on two vehicles, both named "Model X", give one item.
            return ReferenceRatings
                .Where(rating => rating.HasCalculationContent && !Option.IsNullOrEmpty(rating.Vehicle))
                .Select(rating => rating.Vehicle)
                .DistinctBy(vehicle => vehicle.DisplayName)
                .Select(vehicle => new RatingsListItemViewModel { DisplayName = vehicle.DisplayName, RatingsSpecificationItem = vehicle })
                .ToList();
        }
    }

    /// <summary>
    /// The end of the calculations flow: the calculation of the chosen vehicle.
    /// </summary>
    public class CalculationSelectedViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Calculation Selected";

        public CalculationSelectedViewModel(Vocation vocation, Vehicle vehicle)
        {
            Vocation = vocation;
            Calculation = new Calculation { Vocation = vocation, Vehicle = vehicle };
        }

        /// <summary>
        /// This step has no list; its content is the Calculation built in the constructor.
        /// </summary>
        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions() => new List<RatingsListItemViewModel>();
    }
}
