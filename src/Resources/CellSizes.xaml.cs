/*
 * Loads the cell size resources declared in the matching XAML dictionary, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CellSizes : ResourceDictionary
    {
        public CellSizes()
        {
            InitializeComponent();
        }
    }
}
