/*
 * Looks up vocation ratings in the shared AllRatings dictionary, matching a rating by the display
 * names of its model and vehicle.
 */
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.DataAccess
{
    /// <summary>
    /// The ratings of ratings.json, keyed by vocation name; null until the app has loaded them.
    /// </summary>
    public static class RatingsAccess
    {
        public static Dictionary<string, IList<Rating>> AllRatings { get; set; }

        /// <summary>
        /// An unknown vocation gives a new empty list, so FindMatchingRating then returns null.
        /// </summary>
        public static IList<Rating> GetRatingsForVocation(string vocationName) =>
            AllRatings.TryGetValue(vocationName, out var ratings) ? ratings : new List<Rating>();

        public static bool HasRatingsForVocation(string vocationName) =>
            AllRatings != null && AllRatings.ContainsKey(vocationName);

        /// <summary>
        /// When several ratings share both names, the first one wins.
        /// </summary>
        public static Rating FindMatchingRating(string vocationName, string model, string vehicle) =>
            GetRatingsForVocation(vocationName).FirstOrDefault(rating =>
                rating.Model.DisplayName == model && rating.Vehicle.DisplayName == vehicle);
    }
}
