/*
 * Resource dictionary filled from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontSizes : ResourceDictionary
    {
        public FontSizes()
        {
            // Loads the XAML-declared entries.
            InitializeComponent();
        }
    }
}
