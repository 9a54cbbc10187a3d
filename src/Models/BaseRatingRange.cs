using System;

namespace MarketingMobileApp.Models
{
    public class RatingRange
    {
        public int LowerBound { get; set; }
        public int UpperBound { get; set; }

        public bool Contains(int value) => value >= LowerBound && value <= UpperBound;
    }

    /// <summary>
    /// A range identified by its index into a table read from Strings.
    /// </summary>
    public abstract class BaseRatingRange
    {
        protected readonly int rangeId;

        protected BaseRatingRange(int rangeId)
        {
            this.rangeId = rangeId;
        }

        protected abstract RatingRange[] SharedRatingRanges { get; }

        protected abstract string[] SharedRatingTextOptions { get; }

        public string RangeText => SharedRatingTextOptions[rangeId];

        public RatingRange Range => SharedRatingRanges[rangeId];

        /// <summary>
        /// Reads count entries of the table: each text key gives the shown text, each value key
        /// the bounds as "lower-upper".
        /// </summary>
        protected static Tuple<string[], RatingRange[]> InitRatingsCollections(string count, string textKeyFormat, string valueKeyFormat)
        {
            var rangeCount = int.Parse(count);
            var texts = new string[rangeCount];
            var ranges = new RatingRange[rangeCount];
            for (var i = 0; i < rangeCount; i++)
            {
                texts[i] = Strings.ResourceManager.GetString(string.Format(textKeyFormat, i));
                var bounds = Strings.ResourceManager.GetString(string.Format(valueKeyFormat, i)).Split('-');
                ranges[i] = new RatingRange { LowerBound = int.Parse(bounds[0]), UpperBound = int.Parse(bounds[1]) };
            }
            return Tuple.Create(texts, ranges);
        }

        /// <summary>
        /// The first range holding the option's value, or -1.
        /// </summary>
        protected static int GetRangeIndex(Option option, RatingRange[] ranges) =>
            Array.FindIndex(ranges, range => range.Contains(option.ParsedValue));
    }
}
