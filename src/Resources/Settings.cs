using System;
using System.Collections.Generic;
using System.Globalization;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace MarketingMobileApp.Resources
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        /// <summary>
        /// Stores the two-letter code from the LanguageOptions values, not the display term.
        /// </summary>
        private const string LanguageKey = "language";
        // Keys are terms used to display to user, and values are the representative two-letter ISO language code
        public static readonly Dictionary<string, string> LanguageOptions =
            new Dictionary<string, string>
            {
                { Strings.English, Strings.English_TwoLetterISO },
                { Strings.Portuguese, Strings.Portuguese_TwoLetterISO },
                { Strings.Spanish, Strings.Spanish_TwoLetterISO },
            };
        
        private const string LastContentUpdateDateTimeUtcKey = "last_content_update_datetime";
        private static readonly DateTime LastContentUpdateDateTimeUtcDefault = DateTime.MinValue.ToUniversalTime();             // DateTime used to indicate unknown value

        private const string DaysBetweenUpdatePollingKey = "days_between_update_polling_key";
        private static readonly int DaysBetweenUpdatePollingDefault = 7;

        private const string MaximumDaysBetweenUpdateKey = "maximum_days_between_updates";
        private static readonly int MaximumDaysBetweenUpdateDefault = 365;

        private const string PageGutterPercentKey = "page_gutter_percent_key";
        private static readonly double PageGutterPercentDefault = 0.05;

        private const string ContentServerAddressKey = "content_server_address";
        private static readonly string ContentServerAddressDefault = "https://content.cynono.example/marketing/";

        private const string UserHasSelectedInitialVocationsKey = "user_selected_initial_vocations";
        private static readonly bool UserHasSelectedInitialVocationsDefault = false;


        /// <summary>
        /// Resolved on each access rather than cached in a field.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string GeneralSettings
        {
            get
            {
                // Returns SettingsDefault until a value has been stored under SettingsKey.
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        /// <summary>
        /// Evaluated on every read while no language is stored, so it follows the device UI
        /// language until one is saved.
        /// </summary>
        private static string LanguageDefault
        {
            get
            {
                // Neutral code only, e.g. a pt-BR device yields pt.
                var languageOption = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                // Any device language outside LanguageOptions falls back to the English code.
                return LanguageOptions.ContainsValue(languageOption) ? languageOption : LanguageOptions[Strings.English];
            }
        }
        

        /// <summary>
        /// Language that is selected by user, and is the source of localized terms in the app
        /// </summary>
        public static string Language
        {
            get
            {
                return AppSettings.GetValueOrDefault(LanguageKey, LanguageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LanguageKey, value);
            }
        }


        /// <summary>
        /// Datetime in UTC for last successful auto content parsing sync, regardless if data changed
        /// </summary>
        public static DateTime LastContentUpdateUtc
        {
            get
            {
                // Yields the unknown-value sentinel until a sync time has been stored.
                return AppSettings.GetValueOrDefault(LastContentUpdateDateTimeUtcKey, LastContentUpdateDateTimeUtcDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LastContentUpdateDateTimeUtcKey, value);
            }
        }

        /// <summary>
        /// Default number of days between checking for possible content updates. This value is
        /// used to schedule the next content update, but is not guaranteed to be exact
        /// </summary>
        public static int DaysBetweenUpdatePolling
        {
            get
            {
                // A stored value overrides the 7-day default.
                return AppSettings.GetValueOrDefault(DaysBetweenUpdatePollingKey, DaysBetweenUpdatePollingDefault);
            }
            private set
            {
                AppSettings.AddOrUpdateValue(DaysBetweenUpdatePollingKey, value);
            }
        }

        /// <summary>
        /// Maximum number of days between checking of possible content updates.
        /// This value is used to schedule the next content update, but is not guaranteed to be exact
        /// </summary>
        public static int MaximumDaysBetweenUpdate
        {
            get
            {
                // A stored value overrides the 365-day default.
                return AppSettings.GetValueOrDefault(MaximumDaysBetweenUpdateKey, MaximumDaysBetweenUpdateDefault);
            }
            private set
            {
                AppSettings.AddOrUpdateValue(MaximumDaysBetweenUpdateKey, value);
            }
        }


        /// <summary>
        /// Percentage of the page's visible width to be used as the left and right margins on each page
        /// </summary>
        public static double PageGutterPercent
        {
            get
            {
                // A fraction, not a whole percent: 0.05 of a 400-wide page gives 20 units.
                return AppSettings.GetValueOrDefault(PageGutterPercentKey, PageGutterPercentDefault);
            }
            private set
            {
                AppSettings.AddOrUpdateValue(PageGutterPercentKey, value);
            }
        }


        /// <summary>
        /// Base address of the content server the documents are downloaded from
        /// </summary>
        public static string ContentServerAddress
        {
            get
            {
                return AppSettings.GetValueOrDefault(ContentServerAddressKey, ContentServerAddressDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ContentServerAddressKey, value);
            }
        }

        /// <summary>
        /// Flag for whether the user has selected any initial vocations
        /// </summary>
        public static bool UserHasSelectedInitialVocations
        {
            get
            {
                // False until set, so a fresh install reports no selection.
                return AppSettings.GetValueOrDefault(UserHasSelectedInitialVocationsKey, UserHasSelectedInitialVocationsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserHasSelectedInitialVocationsKey, value);
            }
        }

        /// <summary>
        /// Returns whether a given vocation and its content has been downloaded
        /// </summary>
        /// <param name="vocation"></param>
        /// <returns></returns>
        public static bool GetHasVocationBeenDownloaded(Vocation vocation)
        {
            // Throws NullReferenceException when vocation is null.
            return AppSettings.GetValueOrDefault(vocation.Name + "_" + Language + "_downloaded", false);
        }

        /// <summary>
        /// Marks a vocation's content and media as downloaded or not
        /// </summary>
        /// <param name="vocation"></param>
        /// <param name="downloaded"></param>
        public static void SetHasVocationBeenDownloaded(Vocation vocation, bool downloaded)
        {
            AppSettings.AddOrUpdateValue(vocation.Name + "_" + Language + "_downloaded", downloaded);
        }
    }
}
