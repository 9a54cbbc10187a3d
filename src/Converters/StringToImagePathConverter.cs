/*
 * Builds an image path from a name by appending the parameter as the extension, or ".png" when it
 * is null or whitespace; on UWP the path is prefixed with "Assets/".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MarketingMobileApp.Converters
{
    public class StringToImagePathConverter : IValueConverter
    {
        /// <summary>
        /// The null type and culture are ignored by Convert.
        /// </summary>
        public static object Convert(object value, object parameter)
        {
            var stringToImagePathConverter = new StringToImagePathConverter();

            return stringToImagePathConverter.Convert(value, null, parameter, null);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string parameter makes this cast throw. For value "logo" and no parameter, the
            // result is "logo.png".
            string extension = string.IsNullOrWhiteSpace((string)parameter) ? ".png" : (string)parameter;
            if (Device.RuntimePlatform == Device.UWP)
            {
                return $"Assets/{value}{extension}";
            }
            return $"{value}{extension}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
