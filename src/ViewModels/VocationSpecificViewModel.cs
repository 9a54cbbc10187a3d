/*
 * Carries a settable Vocation that raises no change notification.
 */
namespace MarketingMobileApp.ViewModels
{
    public class VocationSpecificViewModel : BaseViewModel
    {
        public Vocation Vocation { get; set; }
    }
}
