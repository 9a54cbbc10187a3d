/*
 * Holds the fixed text and image file names for an asset download screen as bindable strings. Each
 * property setter stores its value and then raises a change notification so a bound view picks it
 * up. The constructor fills every property once, and nothing else in the class changes them.
 */
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class AssetDownloadViewModel : BaseViewModel
    {
        private string selectAllAndStartAppButtons;
        public string SelectAllAndStartAppButtons
        {
            get { return selectAllAndStartAppButtons; }
            set
            {
                // Notifications in this class pass the property name as a literal string, so
                // renaming a property also needs this string changed or bound views stop updating.
                selectAllAndStartAppButtons = value;
                OnPropertyChanged("SelectAllAndStartAppButtons");
            }
        }

        private string tabletBlueImage;
        public string TabletBlueImage
        {
            get { return tabletBlueImage; }
            set
            {
                tabletBlueImage = value;
                OnPropertyChanged("TabletBlueImage");
            }
        }

        private string selectAllImage;
        public string SelectAllImage
        {
            get { return selectAllImage; }
            set
            {
                selectAllImage = value;
                OnPropertyChanged("SelectAllImage");
            }
        }

        private string startAppImage;
        public string StartAppImage
        {
            get { return startAppImage; }
            set
            {
                startAppImage = value;
                OnPropertyChanged("StartAppImage");
            }
        }

        private string copyright;
        public string Copyright
        {
            get { return copyright; }
            set
            {
                copyright = value;
                OnPropertyChanged("Copyright");
            }
        }

        private string downloadDisclaimer;
        public string DownloadDisclaimer
        {
            get { return downloadDisclaimer; }
            set
            {
                downloadDisclaimer = value;
                OnPropertyChanged("DownloadDisclaimer");
            }
        }

        private string backgroundLogoImage;
        public string BackgroundLogoImage
        {
            get { return backgroundLogoImage; }
            set
            {
                backgroundLogoImage = value;
                OnPropertyChanged("BackgroundLogoImage");
            }
        }

        public AssetDownloadViewModel()
        {
            // Values go through the setters rather than the fields, so each of these seven
            // assignments raises its own notification.
            BackgroundLogoImage = "bg_logo.jpg";
            DownloadDisclaimer = "Content on this app needs to be downloaded to your device for viewing - please select the vocations from the list below to download what you need. You can always download the information while using the app in the future.";
            Copyright = "Cynono Transmission Inc, Copyight 2015. v1.0";
            // These four image names cover separate start and select-all buttons, a container
            // image, and one combined image of both buttons; each is only a file name that a
            // binding view loads.
            StartAppImage = "start_using_app_button.png";
            SelectAllImage = "select_all_button.png";
            TabletBlueImage = "tablet_blue_container.png";
            SelectAllAndStartAppButtons = "select_all_and_start_using_app_buttons.png";
        }
    }
}
