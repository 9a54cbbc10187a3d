using System;
using System.Globalization;
using Xamarin.Forms;

namespace MarketingMobileApp.Converters
{
    public class RatingsSpecificationTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //   Note that we're pulling the item from either the value, or the parameter. This is partly because this converter is used in XAML as an x:Static
            //   item, and x:Static items can only accept a single value that can be converted into a string. Because we want to be able to use two name, we
            //   have to pull whatever item is valid, and use it.

            string vocationName = value as string;

            // An empty value falls back to the parameter; a non-string parameter leaves the name
            // null, handled below.
            if (string.IsNullOrEmpty(vocationName) && parameter != null)
            {
                vocationName = parameter as string;
            }

            // A null name is replaced by an empty one, so the title always formats, just without a
            // name.
            if (vocationName == null)
            {
                vocationName = string.Empty;
            }

            return string.Format(Strings.RatingsSpecificationTitleFormat, vocationName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
