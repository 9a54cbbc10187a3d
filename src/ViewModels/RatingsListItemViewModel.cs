/*
 * One selectable row in a ratings selection list: the text shown and the object it stands for,
 * which is a Vehicle, TorqueRatingRange or Rating depending on the page.
 */
namespace MarketingMobileApp.ViewModels
{
    public class RatingsListItemViewModel : BaseViewModel
    {
        private string display;
        public string DisplayName
        {
            get
            {
                return display;
            }
            set
            {
                // Notifies only on an actual change of text.
                if (display != value)
                {
                    display = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
        public object RatingsSpecificationItem { get; set; }
    }
}
