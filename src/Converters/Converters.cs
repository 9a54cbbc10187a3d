using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace MarketingMobileApp.Converters
{
    /// <summary>
    /// Visible when the list is empty: the view it shows stands in for the list's items.
    /// </summary>
    public class ListCountToIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !((value as IEnumerable)?.Cast<object>().Any() ?? false);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The text of the favourite button: what a tap will do.
    /// </summary>
    public class BoolIsFavoriteToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (bool)value ? "Remove Favorite" : "Favorite";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Scales a phone font size up on tablets and desktops.
    /// </summary>
    public class FontSizeBasedOnDeviceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * (Device.Idiom == TargetIdiom.Phone ? 1 : 1.5);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
