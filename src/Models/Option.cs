using System.Linq;

namespace MarketingMobileApp.Models
{
    /// <summary>
    /// A titled value of a rating, such as "GVW" and "33,000 lbs".
    /// </summary>
    public class Option
    {
        public static Option NullOption { get; } = new Option();

        public string DisplayTitle { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The digits of DisplayName read as one number, so "33,000 lbs" gives 33000; 0 without
        /// digits.
        /// </summary>
        public int ParsedValue => int.TryParse(new string((DisplayName ?? string.Empty).Where(char.IsDigit).ToArray()), out var value) ? value : 0;

        public static bool IsNullOrEmpty(Option option) =>
            option == null || option == NullOption || string.IsNullOrEmpty(option.DisplayName);
    }

    public class Vehicle : Option
    {
    }

    public class VehicleModel : Option
    {
    }
}
