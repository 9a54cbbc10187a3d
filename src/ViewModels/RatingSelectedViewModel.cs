/*
 * Last step of ratings selection: built with the chosen vocation and rating, it stores the rating
 * as RemainingRating and offers it back as the single list item, labeled with its model name.
 */
using MarketingMobileApp.Models;
using System.Collections.Generic;

namespace MarketingMobileApp.ViewModels
{
    public class RatingSelectedViewModel : RatingsSelectionBaseViewModel
    {
        public override string NameForAnalytics => "Ratings Selected";

        public RatingSelectedViewModel(Vocation vocation, Rating rating)
        {
            Vocation = vocation;
            RemainingRating = rating;
        }

        protected override List<RatingsListItemViewModel> LoadRatingsAndQueryOptions()
        {
            return new List<RatingsListItemViewModel>
            {
                new RatingsListItemViewModel
                {
                    // Rating returns RemainingRating, so this reads the rating passed to the
                    // constructor.
                    DisplayName = Rating.Model.DisplayName,
                    RatingsSpecificationItem = Rating
                }
            };
        }
    }
}
