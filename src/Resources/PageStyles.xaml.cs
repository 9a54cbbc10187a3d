/*
 * Resource dictionary that loads its entries from build-time compiled XAML on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageStyles : ResourceDictionary
    {
        public PageStyles()
        {
            InitializeComponent();
        }
    }
}
