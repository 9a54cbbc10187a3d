/*
 * Loads the button styles declared in the matching XAML resource dictionary, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonStyles : ResourceDictionary
    {
        public ButtonStyles()
        {
            InitializeComponent();
        }
    }
}
