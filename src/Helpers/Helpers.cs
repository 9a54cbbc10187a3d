using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MarketingMobileApp.Helpers
{
    /// <summary>
    /// The colours of Resources/Colors.xaml, for code.
    /// </summary>
    public static class CynonoColors
    {
        public static readonly Color Red = Color.FromHex("#ED2724");
        public static readonly Color Blue = Color.FromHex("#135EAB");
        public static readonly Color Grey = Color.FromHex("#58595B");
        public static readonly Color LightGrey = Color.FromHex("#DCDDDE");
        public static readonly Color DarkRed = Color.FromHex("#962537");
        public static readonly Color DarkBlue = Color.FromHex("#214871");
        public static readonly Color Black = Color.FromHex("#000000");
        public static readonly Color TransparentRed = Color.FromHex("#CCED2724");
        public static readonly Color TransparentBlue = Color.FromHex("#CC135EAB");
        public static readonly Color TransparentDarkBlue = Color.FromHex("#CC214871");
    }

    public static class DeviceExtensions
    {
        /// <summary>
        /// Set by a platform whose pages cannot show the share overlay; share menus then come as
        /// action sheets.
        /// </summary>
        public static bool DisableModals { get; set; }
    }

    /// <summary>
    /// The web addresses of the maker's site, by what they are for.
    /// </summary>
    public class SalesAndServiceLocator
    {
        private static readonly Dictionary<string, string> Addresses = new Dictionary<string, string>
        {
            { "Ratings", "https://www.cynono.example/ratings" },
            { "Browse", "https://www.cynono.example/" },
            { "Contact", "https://www.cynono.example/sales-and-service" },
            { "AfterMarket", "https://www.cynono.example/aftermarket" },
        };

        public SalesAndServiceLocator(string purpose)
        {
            Url = Addresses[purpose];
        }

        public string Url { get; }
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) =>
            source.GroupBy(keySelector).Select(group => group.First());
    }
}
