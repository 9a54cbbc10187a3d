/*
 * Forwards the app's analytics events and handled errors to App Center. The caller's properties
 * are copied into a new dictionary before this class adds its own keys, so the caller's dictionary
 * is left unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace MarketingMobileApp.Analytics
{
    /// <summary>
    /// The app's analytics calls, handed on to App Center with the category as the event name.
    /// </summary>
    public static class CynonoAnalytics
    {
        public static void TrackEvent(string category, string action, string label, Dictionary<string, string> properties = null)
        {
            var eventProperties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            // Indexer assignment replaces any Action or Label entry the caller passed in, instead
            // of throwing on the duplicate key.
            eventProperties["Action"] = action;
            eventProperties["Label"] = label;
            global::Microsoft.AppCenter.Analytics.Analytics.TrackEvent(category, eventProperties);
        }

        public static void TrackError(Exception exception, bool isFatal, Dictionary<string, string> properties)
        {
            var errorProperties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            errorProperties["Fatal"] = isFatal.ToString();
            Crashes.TrackError(exception, errorProperties);
        }
    }
}
