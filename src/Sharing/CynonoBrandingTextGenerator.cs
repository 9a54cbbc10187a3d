/*
 * Builds the fixed titles, bodies and disclaimer the app uses when sharing itself or a rating;
 * only the rating title varies, taking the model passed in.
 */
namespace MarketingMobileApp.Sharing
{
    /// <summary>
    /// The texts the app sends when it shares itself or a rating.
    /// </summary>
    public static class CynonoBrandingTextGenerator
    {
        private const string AppStoreAddress = "https://apps.cynono.example/marketing";

        public static string GetShareAppMessageTitle() => "Cynono Transmission Marketing App";

        public static string GetShareAppMessageBody() =>
            $"Brochures, ratings and calculations for Cynono transmissions, on your phone: {AppStoreAddress}";

        /// <summary>
        /// Holds the same message as the plain body, with the store address also made a link for
        /// HTML mail.
        /// </summary>
        public static string GetShareAppMessageBodyHtml() =>
            $"<html><body>Brochures, ratings and calculations for Cynono transmissions, on your phone: <a href=\"{AppStoreAddress}\">{AppStoreAddress}</a></body></html>";

        public static string GetRatingMessageTitle(string model) => $"Cynono Transmission Rating: {model}";

        public static string GetRatingsDisclaimer() =>
            "Always check with your local rep or OEM for the most accurate and updated ratings before making any decisions.";
    }
}
