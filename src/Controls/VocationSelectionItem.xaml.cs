/*
 * XAML view that shows one vocation item, with its bindings resolving against the assigned view
 * model.
 */
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class VocationSelectionItem : ContentView
  {
    public VocationSelectionItemViewModel Vocation
    {
      set
      {
        // Write-only setter; assigning replaces the BindingContext, so the view's bindings
        // re-evaluate against the new item.
        BindingContext = value;
      }
    }

    public VocationSelectionItem()
    {
      InitializeComponent();
    }
  }
}
