/*
 * Maps a torque option to an index within a table of torque ranges read from string resources. The
 * table and its text labels live in static fields shared by all instances. InitializeRatingRanges
 * fills them for a vocation, and GetTorqueRatingRange fills them with the default set on first use
 * if nothing has. Instances carry only a range index, and two instances are equal exactly when
 * their indexes match.
 */
using System;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Resources;
namespace MarketingMobileApp.Models
{
    public class TorqueRatingRange : BaseRatingRange
    {
        /// <summary>
        /// Static and set by InitializeRatingRanges; the base class reads them through the
        /// overridden properties below.
        /// </summary>
        protected static string[] RangeTextOptions;
        protected static RatingRange[] RatingsRanges;
        protected override RatingRange[] SharedRatingRanges
        {
            get
            {
                return RatingsRanges;
            }
        }

        protected override string[] SharedRatingTextOptions
        {
            get
            {
                return RangeTextOptions;
            }
        }

        private TorqueRatingRange(int rangeId) : base(rangeId)
        {
        }

        /// <summary>
        /// Initializes the rating ranges with static data that does not change for the lifetime of the application.
        /// </summary>
        public static void InitializeRatingRanges(string vocation)
        {
            // Default resource keys. Only Energy and Mining switch to their own prefix and range
            // count, and any other vocation falls back to the defaults.
            string resourcePrefix = "RatingsTorqueRange";
            string rangeCount = Strings.RatingsTorqueRangeCount;
            if (!string.IsNullOrEmpty(vocation))
            {
                if (vocation.Equals(Vocation.Energy.Name) || vocation.Equals(Vocation.Mining.Name))
                {
                    resourcePrefix += vocation;
                    if (vocation.Equals(Vocation.Energy.Name))
                    {
                        rangeCount = Strings.RatingsTorqueRangeEnergyCount;
                    }
                    else if (vocation.Equals(Vocation.Mining.Name))
                    {
                        rangeCount = Strings.RatingsTorqueRangeMiningCount;
                    }
                }
            }

            // Both patterns hold a {0} placeholder after the prefix; Item1 of the result becomes
            // the labels and Item2 the ranges.
            var collections = InitRatingsCollections(rangeCount, resourcePrefix + "{0}Text", resourcePrefix + "{0}Value");
            RangeTextOptions = collections.Item1;
            RatingsRanges = collections.Item2;
        }

        public static TorqueRatingRange GetTorqueRatingRange(Option torqueOption)
        {
            // Lazy setup loads the default table; a table loaded earlier for a vocation is kept
            // and reused.
            if (RatingsRanges == null)
            {
                InitializeRatingRanges(string.Empty);
            }
            return new TorqueRatingRange(GetRangeIndex(torqueOption, RatingsRanges));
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

            return (obj is TorqueRatingRange) && Equals((TorqueRatingRange)obj);
        }

        public bool Equals(TorqueRatingRange torqueRatingRange)
        {
            if (torqueRatingRange is null)
            {
                return false;
            }

            if (ReferenceEquals(this, torqueRatingRange))
            {
                return true;
            }

            // Equality rests only on rangeId, matching GetHashCode, so separately created
            // instances for the same range compare equal.
            return (rangeId == torqueRatingRange.rangeId);
        }

        public static bool operator ==(TorqueRatingRange lhs, TorqueRatingRange rhs)
        {
            // Covers both sides being null; after it, a single null side means not equal.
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

        public static bool operator !=(TorqueRatingRange lhs, TorqueRatingRange rhs)
        {
            return !(lhs == rhs);
        }

        public override int GetHashCode()
        {
            return (rangeId.GetHashCode());
        }
    }
}
