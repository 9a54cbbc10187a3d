/*
 * Shows a grid of vocation tiles; selecting one logs an analytics event and pushes a landing view
 * for that vocation. Each time the page appears, it puts a share button in the navigation bar and
 * builds the share message and printable media file. Tapping share opens a modal that lists only
 * the channels the device service reports as enabled. Each share handler logs an event, registers
 * content with the device service, sends it if the channel is enabled, then closes the modal. On
 * disappearing, the page unregisters printing and sharing and dismisses any modal.
 */
using System;
using System.Collections.Generic;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Controls;
using MarketingMobileApp.Enums;
using MarketingMobileApp.EventArguments;
using MarketingMobileApp.Models;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : NavigationBarPage
    {
        /// <summary>
        /// Resolved once in the constructor; later code checks it for null before some uses.
        /// </summary>
        private readonly IDeviceCapabilityService deviceService;
        /// <summary>
        /// Built in OnAppearing only when the device service exists, and used by the print handler.
        /// </summary>
        private MediaFile shareAppMediaFile;
        /// <summary>
        /// Built alongside the media file and used by the email and text handlers.
        /// </summary>
        private SharingMessage shareAppMessage;

        public HomePage()
        {
            InitializeComponent();

            // Each grid item is rendered by a new VocationTile.
            GridViewControl.ItemTemplate = new DataTemplate(typeof(VocationTile));

            PrepareBackButton(false);

            deviceService = DependencyService.Get<IDeviceCapabilityService>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set again on every appearance so the right-hand button opens this page's share
            // modal.
            CurrentNavigationBar.ChangeRightNavigationButton(NavigationBarRightButtonType.ShareButton, ShareTappedHandler);

            PrepareBackButton(false);

            if (deviceService != null)
            {
                // Rebuilt on each appearance from the branding text generator; the subtitle holds
                // the HTML form of the message body.
                shareAppMediaFile = new MediaFile()
                {
                    ContentType = "Rating",
                    DisplayName = CynonoBrandingTextGenerator.GetShareAppMessageTitle(),
                    DisplaySubtitle = CynonoBrandingTextGenerator.GetShareAppMessageBodyHtml(),
                };

                shareAppMessage = new SharingMessage()
                {
                    MessageTitle = CynonoBrandingTextGenerator.GetShareAppMessageTitle(),
                    MessageBody = CynonoBrandingTextGenerator.GetShareAppMessageBody(),
                    MessageBodyHtml = CynonoBrandingTextGenerator.GetShareAppMessageBodyHtml(),
                };
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (deviceService != null)
            {
                // Undoes the registrations made by the share handlers when the page leaves the
                // screen.
                deviceService.UnregisterForPrinting();
                deviceService.UnregisterForSharing();
            }

            // Closes a share modal that is still open so it does not outlive the page.
            DismissModal();
        }

        private async void ShareAppViaEmail()
        {
            var eventLabel = new Dictionary<string, string>
            {
                { "Share Type", "Email" }
            };

            CynonoAnalytics.TrackEvent(
                "Interactive",
                "Share",
                "HomePage - Sharing App",
                eventLabel);

            // The message is registered before sending; the email itself goes out only if the
            // service reports email as enabled.
            await deviceService.RegisterForSharingAsync(shareAppMessage);

            if (deviceService != null && deviceService.EmailEnabled)
            {
                deviceService.SendEmailMessage(shareAppMessage, null);
            }

            DismissModal();
        }


        private async void ShareAppViaText()
        {
            var eventLabel = new Dictionary<string, string>
            {
                { "Share Type", "Text" }
            };

            CynonoAnalytics.TrackEvent(
                "Interactive",
                "Share",
                "HomePage - Sharing App",
                eventLabel);

            await deviceService.RegisterForSharingAsync(shareAppMessage);

            if (deviceService != null && deviceService.TextMessagingEnabled)
            {
                // The text message gets the plain body string rather than the whole message
                // object.
                deviceService.ComposeTextMessage(CynonoBrandingTextGenerator.GetShareAppMessageBody());
            }

            DismissModal();
        }

        private async void ShareAppViaPrint()
        {
            var eventLabel = new Dictionary<string, string>
            {
                { "Share Type", "Print" }
            };

            CynonoAnalytics.TrackEvent(
                "Interactive",
                "Share",
                "HomePage - Sharing App",
                eventLabel);

            await deviceService.RegisterForPrintingAsync(shareAppMediaFile);

            // Printing also needs the media file built in OnAppearing.
            if (deviceService != null && deviceService.PrintingEnabled && shareAppMediaFile != null)
            {
                deviceService.PrintDocument(shareAppMediaFile);
            }

            DismissModal();
        }

        private void ShareTappedHandler()
        {
            var modalShareDefinitions = new List<ModalShareButtonDefinition>();

            // Buttons are added in a fixed order of Email, Text, then Print; if no channel is
            // enabled, the modal gets an empty list.
            if (deviceService.EmailEnabled)
            {
                modalShareDefinitions.Add(new ModalShareButtonDefinition
                {
                    LabelText = "Email",
                    OnClickedAction = ShareAppViaEmail
                });
            }

            if (deviceService.TextMessagingEnabled)
            {
                modalShareDefinitions.Add(new ModalShareButtonDefinition
                {
                    LabelText = "Text",
                    OnClickedAction = ShareAppViaText
                });
            }

            if (deviceService.PrintingEnabled)
            {
                modalShareDefinitions.Add(new ModalShareButtonDefinition
                {
                    LabelText = "Print",
                    OnClickedAction = ShareAppViaPrint
                });
            }

            var modalShareControl = new ModalShareControl()
            {
                ModalButtonDefinitions = modalShareDefinitions
            };

            DisplayModalView(modalShareControl);
        }

        private async void GridViewControl_OnItemSelected(object sender, ItemEventArgs<object> e)
        {
            CynonoAnalytics.TrackEvent(
                "Interactive",
                "Item Selected",
                "HomePage - Item Selected",
                null);

            // The selected item is passed to the landing view through an as-cast to Vocation.
            await Navigation.PushAsync(new VocationLandingView(e.Item as Vocation));
        }
    }
}
