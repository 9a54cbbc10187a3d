/*
 * Holds the shared state and filters for narrowing one vocation's ratings step by step: vehicle,
 * torque range, weight range, then transmission model. Each subclass supplies
 * LoadRatingsAndQueryOptions, which picks ratings from ReferenceRatings, records them in
 * MatchingRatings and turns them into list items. LoadOptions sorts those items into Options and
 * raises change notification. Subclasses use the static torque and weight tests and the GVW
 * classification filter inside those queries, and when exactly one rating matches, a subclass
 * stores it in RemainingRating, which Rating exposes.
 */
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public abstract class RatingsSelectionBaseViewModel : VocationSpecificViewModel
    {
        /// <summary>
        /// Boundary in pounds for the classification flags: above it counts as Above33k, at or
        /// below it as Below33k.
        /// </summary>
        protected const int GvwRedirectThreshold = 33000;
        /// <summary>
        /// Set by subclasses to the single rating left once filtering narrows to one, or by a
        /// constructor; null otherwise.
        /// </summary>
        protected Rating RemainingRating;

        public virtual string CurrentPageName => string.Empty;
        public abstract string NameForAnalytics { get; }
        public virtual Rating Rating => this.RemainingRating;
        /// <summary>
        /// Fetched again from RatingsAccess on every read, keyed by the current Vocation's Name, so
        /// Vocation must be set first.
        /// </summary>
        protected IList<Rating> ReferenceRatings => RatingsAccess.GetRatingsForVocation(Vocation.Name);
        public List<Rating> MatchingRatings { get; set; }
        /// <summary>
        /// When true, subclasses pass their matches through RemoveRatingsOutsideGvwClassification,
        /// which uses the two flags below.
        /// </summary>
        public bool IsGvwStrict { get; set; }
        public bool Above33kClassification { get; set; }
        public bool Below33kClassification { get; set; }

        private List<RatingsListItemViewModel> options;

        public virtual Calculation Calculation
        {
            get;
            set;
        }

        public virtual List<RatingsListItemViewModel> Options
        {
            get
            {
                return this.options;
            }
            set
            {
                if (this.options != value)
                {
                    this.options = value;
                    OnPropertyChanged(nameof(this.Options));
                }
            }
        }

        public virtual void LoadOptions()
        {
            // Sorts alphabetically by DisplayName; each call assigns a new list, so the setter
            // raises change notification every time.
            Options = LoadRatingsAndQueryOptions().OrderBy(op => op.DisplayName).ToList();
        }
        
        protected abstract List<RatingsListItemViewModel> LoadRatingsAndQueryOptions();

        /// <summary>
        /// Uses MaxInputTorqueSEM if present, else MaxInputTorque, else -1, and -1 fails the final
        /// check because it is not above zero; torqueRange must not be null.
        /// </summary>
        protected static bool IsRatingInSelectedTorque(Rating rating, TorqueRatingRange torqueRange)
        {
            var family = RatingsModelFamily.FamilyForModel(rating.Model);
            var range = torqueRange.Range;

            var maxInputTorque = -1;
            if(!Option.IsNullOrEmpty(rating.MaxInputTorqueSEM))
            {
                maxInputTorque = rating.MaxInputTorqueSEM.ParsedValue;
            }
            else if (!Option.IsNullOrEmpty(rating.MaxInputTorque))
            {
                maxInputTorque = rating.MaxInputTorque.ParsedValue;
            }

            // 3000s were missing 660-1250 due to sparse data; this is a hotfix until the data is fixed
            if (family == RatingsModelFamily.Family3K && range.UpperBound >= 660 && range.UpperBound <= 1250 && maxInputTorque >= range.LowerBound)
                return true;

            // For a 3K model with range 700 to 860, a torque of 1000 has already passed above; for
            // any other family it fails here because it lies outside the range.
            return maxInputTorque > 0 && range.Contains(maxInputTorque);
        }

        /// <summary>
        /// Keeps a rating in two cases. The first is when Above33kClassification is set and its
        /// weight exceeds 33000. The second is when Below33kClassification is set, its weight is at
        /// most 33000, its vocation is school bus and its model name lacks "School Bus". With
        /// neither flag set, the result is empty.
        /// </summary>
        protected List<Rating> RemoveRatingsOutsideGvwClassification(List<Rating> ratings)
        {
            var newRatings = new List<Rating>();

            foreach (Rating rating in ratings)
            {
                // Weight comes from GVW, else GCW, else the null option's parsed value.
                Option option = Option.NullOption;
                if (!Option.IsNullOrEmpty(rating.GVW))
                {
                    option = rating.GVW;
                }
                else if (!Option.IsNullOrEmpty(rating.GCW))
                {
                    option = rating.GCW;
                }

                int gvw = option.ParsedValue;

                // A GVW of 35000 is kept under Above33k, while exactly 33000 can only qualify
                // under Below33k.
                if (Above33kClassification && gvw > GvwRedirectThreshold)
                {
                    newRatings.Add(rating);
                }
                else if (Below33kClassification && gvw <= GvwRedirectThreshold && rating.Vocation.DisplayName == Vocation.SchoolBus.Name && !rating.Model.DisplayName.Contains("School Bus"))
                {
                    newRatings.Add(rating);
                }
            }

            return newRatings;
        }

        /// <summary>
        /// A null range accepts every rating. For 3K models, a range starting at 26000 or more
        /// passes whenever its upper bound is no more than the rating's GVW, so 26000 to 33000
        /// accepts a GVW of 40000. Otherwise GVW is tested if it has text, else GCW, and a rating
        /// with neither fails.
        /// </summary>
        protected static bool IsRatingInSelectedWeight(Rating rating, VehicleWeightRatingRange weightRange)
        {
            if (weightRange == null)
                return true;

            var family = RatingsModelFamily.FamilyForModel(rating.Model);
            var range = weightRange?.Range;

            if (range != null && family == RatingsModelFamily.Family3K && range.LowerBound >= 26000 && range.UpperBound <= rating.GVW?.ParsedValue)
                return true;

            if (IsValidWeightOption(rating.GVW))
            {
                return range.Contains(rating.GVW.ParsedValue);
            }
            return IsValidWeightOption(rating.GCW) && range.Contains(rating.GCW.ParsedValue);
        }

        protected static bool IsValidWeightOption(Option weight)
        {
            // Counts an option as a weight only if it exists and has display text.
            return weight != null && !string.IsNullOrEmpty(weight.DisplayName);
        }

        /// <summary>
        /// Vocation must change before LoadOptions runs, because ReferenceRatings reads it.
        /// </summary>
        internal void LoadOptionsWithNewVocation(Vocation vocation)
        {
            this.Vocation = vocation;
            this.LoadOptions(); // populates options for view
        }
    }
}
