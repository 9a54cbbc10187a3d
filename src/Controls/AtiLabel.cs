/*
 * Label subclass that adds three bindable properties, a fit-to-size flag and upper and lower font
 * size bounds, so they can be set or bound from XAML like any other Label property. Nothing in the
 * class acts on them; each wrapper only reads and writes its value through the bindable property
 * store.
 */
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
    public class AtiLabel : Label
    {
        /// <summary>
        /// The name string must match the wrapper property name for XAML and bindings to find it.
        /// </summary>
        public static BindableProperty FitToSizeProperty = BindableProperty.Create("FitToSize",
                                                                                   typeof (bool),
                                                                                   typeof (AtiLabel),
                                                                                   defaultValue: false);

        /// <summary>
        /// Both bounds default to 14, so by default they are equal, and nothing here keeps the
        /// minimum below the maximum.
        /// </summary>
        public static BindableProperty MaxFontSizeProperty = BindableProperty.Create("MaxFontSize",
                                                                                     typeof (double),
                                                                                     typeof (AtiLabel),
                                                                                     defaultValue: 14d);

        public static BindableProperty MinFontSizeProperty = BindableProperty.Create("MinFontSize",
                                                                                     typeof (double),
                                                                                     typeof (AtiLabel),
                                                                                     defaultValue: 14d);

        public bool FitToSize
        {
            get { return (bool) (GetValue(FitToSizeProperty)); }
            set { SetValue(FitToSizeProperty, value); }
        }

        public double MaxFontSize
        {
            get { return (double) GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }

        public double MinFontSize
        {
            get { return (double) GetValue(MinFontSizeProperty); }
            set { SetValue(MinFontSizeProperty, value); }
        }
    }
}
