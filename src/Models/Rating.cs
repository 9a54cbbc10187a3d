using System.Collections.Generic;

namespace MarketingMobileApp.Models
{
    /// <summary>
    /// One transmission rating of ratings.json. Every Option property is shown as a row of the
    /// rating page, so each is present in the data.
    /// </summary>
    public class Rating
    {
        public Option Vocation { get; set; }
        public Vehicle Vehicle { get; set; }
        public VehicleModel Model { get; set; }
        public Option GVW { get; set; }
        public Option GCW { get; set; }
        public Option MaxInputTorque { get; set; }
        public Option MaxInputTorqueSEM { get; set; }

        /// <summary>
        /// Extra title/value rows shown after the fixed ones.
        /// </summary>
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by the selection text that leads to the redirect page.
        /// </summary>
        public Dictionary<string, string> Redirects { get; set; } = new Dictionary<string, string>();

        public bool IsVehicleHidden { get; set; }
        public bool Above33kClassification { get; set; }
        public bool Below33kClassification { get; set; }
        public bool HasCalculationContent { get; set; }
    }

    public class Calculation
    {
        public Vocation Vocation { get; set; }
        public Vehicle Vehicle { get; set; }
    }
}
