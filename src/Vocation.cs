using System.Collections.Generic;
using System.Linq;
using Plugin.Settings;

namespace MarketingMobileApp
{
    /// <summary>
    /// The catalogue of vocations. Each vocation is a single instance, so vocations compare by
    /// reference; GetVocationByName returns those instances.
    /// </summary>
    public class Vocation
    {
        public static Vocation Construction { get; } = new Vocation("Construction", "construction");
        public static Vocation Refuse { get; } = new Vocation("Refuse", "refuse");
        public static Vocation Emergency { get; } = new Vocation("Emergency", "emergency");
        public static Vocation CityBus { get; } = new Vocation("City Bus", "city_bus");
        public static Vocation SchoolBus { get; } = new Vocation("School Bus", "school_bus");
        public static Vocation Energy { get; } = new Vocation("Energy", "energy");
        public static Vocation Mining { get; } = new Vocation("Mining", "mining");
        public static Vocation Aftermarket { get; } = new Vocation("Aftermarket", "aftermarket");

        /// <summary>
        /// Checked by every content update, but never shown as a tile.
        /// </summary>
        public static Vocation Internal { get; } = new Vocation("Internal", "internal");
        public static Vocation Features { get; } = new Vocation("Features", "features");

        /// <summary>
        /// The tiles, in the order they are shown.
        /// </summary>
        public static List<Vocation> OrderedVocations { get; } = new List<Vocation>
        {
            Construction, Refuse, Emergency, CityBus, SchoolBus, Energy, Mining, Aftermarket
        };

        private Vocation(string name, string iconName)
        {
            Name = name;
            IconName = iconName;
        }

        public string Name { get; }

        public string IconName { get; }

        public string WhiteIconName => IconName + "_white";

        public string SmallIconName => IconName + "_small";

        public string SmallGrayIconName => IconName + "_small_gray";

        public string SmallWhiteIconName => IconName + "_small_white";

        public string BannerIconName => IconName + "_banner";

        private string TrackingKey => Name + "_tracked";

        public static Vocation GetVocationByName(string name) =>
            OrderedVocations.Concat(new[] { Internal, Features }).FirstOrDefault(vocation => vocation.Name == name);

        /// <summary>
        /// Tracked vocations are the ones whose content is downloaded and kept up to date. The mark
        /// is kept in the settings store, so it survives a restart.
        /// </summary>
        public void StartTracking() => CrossSettings.Current.AddOrUpdateValue(TrackingKey, true);

        public bool IsTracked() => CrossSettings.Current.GetValueOrDefault(TrackingKey, false);
    }
}
