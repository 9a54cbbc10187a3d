/*
 * Backs one selectable vocation tile: setting Vocation also fills the red and grey icon names, and
 * a tap toggles IsSelected. Each IsSelected assignment raises the property change and then
 * Selected, even when the value stays the same.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MarketingMobileApp.ViewModels
{
    public class VocationSelectionItemViewModel : BaseViewModel
    {
        public event EventHandler<EventArgs> Selected;

        private Vocation vocation;

        public Vocation Vocation
        {
            get => vocation;

            set
            {
                vocation = value;
                RedVocationImage = vocation.SmallIconName;
                GreyVocationImage = vocation.SmallGrayIconName;
                OnPropertyChanged("Vocation");
            }
        }

        private string redVocationImage;

        public string RedVocationImage
        {
            get => redVocationImage;

            set
            {
                redVocationImage = value;
                OnPropertyChanged("RedVocationImage");
            }
        }

        private string greyVocationImage;

        public string GreyVocationImage
        {
            get => greyVocationImage;

            set
            {
                greyVocationImage = value;
                OnPropertyChanged("GreyVocationImage");
            }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
                // Selected carries empty EventArgs, so the new state is available only from the
                // sender's IsSelected.
                Selected?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Title reads through Vocation, so Vocation must be set first, and no change notification
        /// is raised for Title.
        /// </summary>
        public string Title => this.Vocation.Name;

        public VocationSelectionItemViewModel()
        {
        }

        private void OnTapped(object s)
        {
            IsSelected = !IsSelected;
        }

        /// <summary>
        /// Each read of TapCommand builds a new Command.
        /// </summary>
        public ICommand TapCommand => new Command(OnTapped);
    }
}
