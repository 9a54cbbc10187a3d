/*
 * Maps a rating's weight option to an index within a table of gross weight ranges read from string
 * resources, kept in static fields shared by all instances. InitializeRatingRanges loads the
 * default or Mining table and, for the default table, records the first range starting at 26001 lb
 * or more. GetVehicleWeightRatingRanges uses that index to widen the match for 3K family models.
 * The table loads with defaults on the first lookup if nothing has loaded it yet, and instances
 * are equal when their range indexes match.
 */
using System;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Resources;
using System.Collections.Generic;
namespace MarketingMobileApp.Models
{
    public class VehicleWeightRatingRange : BaseRatingRange
    {
        /// <summary>
        /// Lower bound in pounds a range must reach to count as a 3K series range.
        /// </summary>
        protected const int MinGVWInLbsFor3KSeries = 26001;

        /// <summary>
        /// -1 means no such range is known, which turns off the widening in
        /// GetVehicleWeightRatingRanges.
        /// </summary>
        protected static int IndexOfMinRangeFor3KSeries = -1;
        protected static string[] RangeTextOptions;
        protected static RatingRange[] RatingsRanges;

        protected override string[] SharedRatingTextOptions
        {
            get
            {
                return RangeTextOptions;
            }
        }

        protected override RatingRange[] SharedRatingRanges
        {
            get
            {
                return RatingsRanges;
            }
        }

        private VehicleWeightRatingRange(int rangeId) : base(rangeId)
        {
        }

        /// <summary>
        /// Initializes the rating ranges with static data that does not change for the lifetime of the application.
        /// </summary>
        public static void InitializeRatingRanges(string vocation)
        {
            bool isMiningVocation = false;
            string resourcePrefix = "RatingsGVWRange";
            string rangeCount = Strings.RatingsGVWRangeCount;
            if (!string.IsNullOrEmpty(vocation) && vocation.Equals(Vocation.Mining.Name))
            {
                isMiningVocation = true;
                resourcePrefix += vocation;
                rangeCount = Strings.RatingsGVWRangeMiningCount;
                // The Mining table gets no 3K threshold, so the widening never applies while it is
                // loaded.
                IndexOfMinRangeFor3KSeries = -1;
            }

            var collections = InitRatingsCollections(rangeCount, resourcePrefix + "{0}Text", resourcePrefix + "{0}Value");
            RangeTextOptions = collections.Item1;
            RatingsRanges = collections.Item2;

            if (!isMiningVocation)
            {
                // Stops at the first range whose lower bound is at least 26001, so the index marks
                // the lowest 3K range in table order.
                for (var i = 0; i < RatingsRanges.Length; i++)
                {
                    if (RatingsRanges[i].LowerBound >= MinGVWInLbsFor3KSeries)
                    {
                        IndexOfMinRangeFor3KSeries = i;
                        return;
                    }
                }
            }
        }

        public static VehicleWeightRatingRange GetVehicleWeightRatingRange(Option weightOption)
        {
            if (RatingsRanges == null)
            {
                InitializeRatingRanges(string.Empty);
            }
            return new VehicleWeightRatingRange(GetRangeIndex(weightOption, RatingsRanges));
        }

        /// <summary>
        /// For a 3K model without strict GVW matching, the list starts with the rating's own range
        /// and then adds each range from the threshold index up to but not including it. For
        /// example, threshold 3 and rating range 5 give ranges 5, 3, 4. Otherwise, or when the
        /// rating's range is at or below the threshold, only its own range is returned.
        /// </summary>
        public static IEnumerable<VehicleWeightRatingRange> GetVehicleWeightRatingRanges(Rating rating, bool isGvwStrict)
        {
            Option weightOption = GetRatingWeightOption(rating);

            // Throws ArgumentNullException when the model or its display name is null, or when the
            // name is the default rating value.
            var seriesOfCurrentRating = RatingsModelFamily.FamilyForModel(rating.Model);
            // Family instances are shared, so this comparison matches the single Family3K object.
            if (!isGvwStrict && seriesOfCurrentRating == RatingsModelFamily.Family3K)
            {
                var weightRangeForRating = GetVehicleWeightRatingRange(weightOption);
                var weightRangesForRating = new List<VehicleWeightRatingRange>() { weightRangeForRating };
                if (IndexOfMinRangeFor3KSeries >= 0 && weightRangeForRating.rangeId > IndexOfMinRangeFor3KSeries)
                {
                    for (var vehicleWeightRangeId = IndexOfMinRangeFor3KSeries; vehicleWeightRangeId < weightRangeForRating.rangeId; vehicleWeightRangeId++)
                    {
                        weightRangesForRating.Add(new VehicleWeightRatingRange(vehicleWeightRangeId));
                    }
                }
                return weightRangesForRating;
            }
            return new List<VehicleWeightRatingRange>(){GetVehicleWeightRatingRange(weightOption)};
        }

        public static IEnumerable<VehicleWeightRatingRange> GetVehicleWeightRatingRangesAboveRedirectThreshold(Rating rating)
        {
            // Ignores the model family and strictness and returns only the rating's own range.
            Option weightOption = GetRatingWeightOption(rating);

            return new List<VehicleWeightRatingRange>() { GetVehicleWeightRatingRange(weightOption) };
        }

        /// <summary>
        /// Prefers GVW, falls back to GCW, and passes Option.NullOption on when both are null or
        /// empty.
        /// </summary>
        private static Option GetRatingWeightOption(Rating rating)
        {
            Option weightOption = Option.NullOption;
            if (!Option.IsNullOrEmpty(rating.GVW))
            {
                weightOption = rating.GVW;
            }
            else if (!Option.IsNullOrEmpty(rating.GCW))
            {
                weightOption = rating.GCW;
            }

            return weightOption;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return (obj is VehicleWeightRatingRange) && Equals((VehicleWeightRatingRange)obj);
        }

        public bool Equals(VehicleWeightRatingRange weightRating)
        {
            if (weightRating is null)
            {
                return false;
            }

            if (ReferenceEquals(this, weightRating))
            {
                return true;
            }

            // Equality rests only on rangeId, consistent with GetHashCode and the == operator.
            return (rangeId == weightRating.rangeId);
        }

        public static bool operator ==(VehicleWeightRatingRange lhs, VehicleWeightRatingRange rhs)
        {
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            else if (lhs is null)
            {
                return false;
            }
            else if (rhs is null)
            {
                return false;
            }

            return (lhs.rangeId == rhs.rangeId);
        }

        public static bool operator !=(VehicleWeightRatingRange lhs, VehicleWeightRatingRange rhs)
        {
            return !(lhs == rhs);
        }

        public override int GetHashCode()
        {
            return (rangeId.GetHashCode());
        }
    }
}
