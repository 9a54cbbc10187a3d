using System;
using System.Globalization;
using Xamarin.Forms;

namespace MarketingMobileApp.Converters
{
    public class VocationFromVocationNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //   Note that we're pulling the item from either the value, or the parameter. This is partly because this converter is used in XAML as an x:Static
            //   item, and x:Static items can only accept a single value that can be converted into a string. Because we want to be able to use two name, we
            //   have to pull whatever item is valid, and use it.

            string vocationName = value as string;

            // A blank or whitespace value falls back to the parameter.
            if (string.IsNullOrWhiteSpace(vocationName))
            {
                vocationName = parameter as string;
            }

            // With no usable name, null is returned without calling the lookup.
            if (string.IsNullOrWhiteSpace(vocationName))
            {
                return null;
            }

            return Vocation.GetVocationByName(vocationName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Vocation value wins, otherwise the parameter is used; if neither is a Vocation the
            // result is null.
            Vocation vocation = (value is Vocation ? value : parameter) as Vocation;

            return vocation?.Name;
        }
    }
}
