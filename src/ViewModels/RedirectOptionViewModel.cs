/*
 * One choice on the redirect page: its label, and which property is to be set to which value.
 */
namespace MarketingMobileApp.ViewModels
{
    public class RedirectOptionViewModel:BaseViewModel
    {
        public string DisplayName { get; set; }
        public string PropToChange { get; set; }
        public string NewValue { get; set; }
    }
}
