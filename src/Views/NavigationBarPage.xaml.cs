/*
 * A base Xamarin.Forms page that hosts a swappable body view under a custom navigation bar, with
 * an overlay for share modals. Subclasses put their content into CurrentPageView and override
 * SetBindingContext, which RefreshPage calls when used as an event handler. DisplayModalView
 * either lists the modal's buttons in an action sheet when DeviceExtensions.DisableModals is set,
 * or raises ModalView over the page on the main thread. Tapping the overlay calls DismissModal,
 * which undoes those steps. DownloadAssets asks the user before forcing a content update check.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Controls;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBarPage : ContentPage
    {
        /// <summary>
        /// Replaces only the body inside PageView, so the navigation bar stays in place.
        /// </summary>
        public View CurrentPageView
        {
            get
            {
                return PageView.Content;
            }
            set
            {
                PageView.Content = value;
            }
        }

        public NavigationBar CurrentNavigationBar
        {
            get
            {
                return NavBar;
            }
        }

        public NavigationBarPage()
        {
            // Hides the platform navigation bar so only the NavBar declared in XAML shows.
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // Must come after InitializeComponent, because ModalViewTapGesture exists only once
            // the XAML has loaded.
            ModalViewTapGesture.Tapped += ModalViewTapGestureOnTapped;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the language picker is set again each time the page
            // returns.
            CurrentNavigationBar.SetLanguagePicker();
        }

        /// <summary>
        /// The (sender, EventArgs) signature lets this subscribe directly to any EventHandler
        /// event.
        /// </summary>
        public void RefreshPage(object sender, EventArgs eventArgs)
        {
            SetBindingContext();
        }

        // Only use this function to update page data if it cannot be bound to a view model
        protected virtual void SetBindingContext()
        { }

        private void ModalViewTapGestureOnTapped(object sender, EventArgs eventArgs)
        {
            DismissModal();
        }

        protected virtual void DisplayModalView(ModalShareControl modal)
        {
            DisplayModalView(modal, CynonoColors.Grey.MultiplyAlpha(.7));
        }

        protected virtual async void DisplayModalView(ModalShareControl modal, Color backgroundColor)
        {
            CynonoAnalytics.TrackEvent("UI", "Disaply Modal", "NavigationBarPage - Display Modal");

            if (DeviceExtensions.DisableModals)
            {
                var buttonTitles = modal.ModalButtonDefinitions.Select(b => b.LabelText).ToArray();

                var response = await DisplayActionSheet("Share", Strings.Cancel, null, buttonTitles);

                if (response != Strings.Cancel)
                {
                    // Buttons are matched by label text, so if two share a label only the first
                    // one's action runs.
                    var modalButton = modal.ModalButtonDefinitions.FirstOrDefault(b => b.LabelText == response);

                    if (modalButton != null && modalButton.OnClickedAction != null)
                    {
                        modalButton.OnClickedAction();
                    }
                }
                return;
            }

            BeginInvokeOnMainThread(() =>
            {
                // Sent with this page as sender before the overlay goes up.
                MessagingCenter.Send(this, "DisablePageViews");

                ModalView.BackgroundColor = backgroundColor;
                // Moves ModalView to the top of the container so it covers the page and receives
                // the dismiss taps.
                PageLayoutContainer.RaiseChild(ModalView);
                ModalView.Content = modal;
            });
        }

        protected virtual void DismissModal()
        {
            BeginInvokeOnMainThread(() =>
            {
                ModalView.Content = null;
                // Lowering the view and resetting its background reverses the display steps, so
                // the next modal starts from the same state.
                PageLayoutContainer.LowerChild(ModalView);
                ModalView.BackgroundColor = Color.White;
            });
        }

        public void PrepareBackButton(bool showBackButton)
        {
            BeginInvokeOnMainThread(() =>
            {
                CurrentNavigationBar.ToggleBackButton(showBackButton);
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Every layout pass stores the latest size app-wide.
            App.ScreenSize = new Size(width, height);
        }

        protected async Task DownloadAssets(Vocation vocation)
        {
            var response = await DisplayAlert(Strings.DownloadNewVocationTitle, Strings.DownloadNewVocationPrompt, Strings.Ok, Strings.Later);

            if (!response)
            {
                return;
            }

            // Tracking starts only after the user agrees; choosing Later changes nothing.
            vocation.StartTracking();

            // Force Update Check
            Settings.LastContentUpdateUtc = Settings.LastContentUpdateUtc.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));

            (Application.Current as App)?.CheckForContentUpdates(true);
        }
    }
}
