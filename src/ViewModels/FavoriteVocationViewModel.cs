/*
 * Wraps a vocation for display: setting Vocation copies its name and icon name into two bindable
 * properties that raise change notifications.
 */
namespace MarketingMobileApp.ViewModels
{
    public class FavoriteVocationViewModel : BaseViewModel
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string iconName;
        public string IconName
        {
            get { return iconName; }
            set
            {
                iconName = value;
                OnPropertyChanged(nameof(IconName));
            }
        }

        private Vocation vocation;
        public Vocation Vocation
        {
            get { return vocation; }
            set
            {
                vocation = value;
                // Assigning null keeps the previous Name and IconName, and Vocation itself raises
                // no notification, so bound views see changes only through those two properties.
                if (vocation != null)
                {
                    Name = vocation.Name;
                    IconName = vocation.IconName;
                }
            }
        }
    }
}
