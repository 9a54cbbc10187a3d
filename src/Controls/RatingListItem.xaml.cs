/*
 * Code-behind for a XAML-declared view compiled at build time, loading its layout when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingListItem : ContentView
    {
        public RatingListItem()
        {
            // Builds the child elements declared in the XAML markup for this view.
            InitializeComponent();
        }
    }
}
