/*
 * Supplies image file names for a navigation bar as bindable properties. These cover back, home,
 * logo and share icons, with pressed variants for back and home. Each setter stores its value and
 * raises a change notification, even when the value is unchanged.
 */
namespace MarketingMobileApp.ViewModels
{
    public class NavigationBarViewModel : BaseViewModel
    {
        private string backIcon;
        public string BackIcon
        {
            get { return backIcon; }
            set
            {
                backIcon = value;
                OnPropertyChanged(nameof(BackIcon));
            }
        }

        /// <summary>
        /// Stored independently of BackIcon; setting one never updates the other.
        /// </summary>
        private string backIconPressed;
        public string BackIconPressed
        {
            get { return backIconPressed; }
            set
            {
                backIconPressed = value;
                OnPropertyChanged(nameof(BackIconPressed));
            }
        }

        private string homeIcon;
        public string HomeIcon
        {
            get { return homeIcon; }
            set
            {
                homeIcon = value;
                OnPropertyChanged(nameof(HomeIcon));
            }
        }

        private string homeIconPressed;
        public string HomeIconPressed
        {
            get { return homeIconPressed; }
            set
            {
                homeIconPressed = value;
                OnPropertyChanged(nameof(HomeIconPressed));
            }
        }

        private string logoIcon;
        public string LogoIcon
        {
            get { return logoIcon; }
            set
            {
                logoIcon = value;
                OnPropertyChanged(nameof(LogoIcon));
            }
        }

        private string shareIcon;
        public string ShareIcon
        {
            get { return shareIcon; }
            set
            {
                shareIcon = value;
                OnPropertyChanged(nameof(ShareIcon));
            }
        }

        /// <summary>
        /// The constructor sets all six values through the setters, so each one raises a
        /// notification. The two pressed variants point to separate gray image files.
        /// </summary>
        public NavigationBarViewModel()
        {
            BackIcon = "back.png";
            BackIconPressed = "back_gray.png";
            HomeIcon = "home.png";
            HomeIconPressed = "home_gray.png";
            LogoIcon = "md_logo.jpg";
            ShareIcon = "share_header.png";
        }
    }
}
