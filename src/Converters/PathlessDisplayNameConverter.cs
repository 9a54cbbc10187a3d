/*
 * Turns a binding value into a display name by dropping a trailing extension when it is one of the
 * expected ones; other names pass through unchanged. If the value is not a string, the converter
 * parameter is used instead. If the name makes the extension lookup throw, the error is reported
 * to analytics and the console, and the name is returned as given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MarketingMobileApp.Analytics;
using Xamarin.Forms;

namespace MarketingMobileApp.Converters
{
    public class PathlessDisplayNameConverter : IValueConverter
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so a name ending in ".PDF" keeps its extension.
        /// </summary>
        protected static string[] ExpectedExtensions = { ".pdf", ".txt" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fileName = (value is string ? value : parameter) as string;

            if (fileName != null)
            {
                try
                {
                    //   Truncate off any extension that we were expecting:

                    string extension = Path.GetExtension(fileName);

                    if (ExpectedExtensions.Contains(extension))
                    {
                        // For "report.pdf" (length 10, extension length 4), removal starts at
                        // index 6 and leaves "report".
                        fileName = fileName.Remove(fileName.Length - extension.Length, extension.Length);
                    }
                }
                catch (ArgumentException ex)
                {
                    CynonoAnalytics.TrackError(ex, false, new Dictionary<string, string>()
                    {
                        { "Class", "PathlessDisplayNameConverter" },
                        { "Property", "Convert" },
                        { "Message", $"name isn't a valid file name: {fileName}" }
                    });

                    // name has invalid characters in it, don't attempt to remove the extension
                    System.Console.WriteLine("name isn't a valid file name: " + ex.Message);
                }
            }

            // This is null when neither the value nor the parameter is a string.
            return fileName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
