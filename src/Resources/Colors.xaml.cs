/*
 * Resource dictionary whose entries are declared in its compiled XAML counterpart.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
