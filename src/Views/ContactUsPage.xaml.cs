/*
 * Contact page that records an analytics event for each button press, then opens a web locator
 * page, composes a support email, or shows a modal of share options. OnAppearing fetches the
 * device capability service and builds the share message and the printable media file. The share
 * handlers reuse those fields. OnDisappearing clears sharing and printing registrations and closes
 * any open modal. Each share option dismisses the modal after it runs, whether or not its
 * capability check passed.
 */
using System;
using System.Collections.Generic;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Controls;
using MarketingMobileApp.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MarketingMobileApp.EventArguments;
using MarketingMobileApp.Models;
using MarketingMobileApp.Sharing;

namespace MarketingMobileApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactUsPage : NavigationBarPage
	{
		/// <summary>
		/// Built in OnAppearing; stays null when no device service is found, and ShareAppViaPrint
		/// then skips printing.
		/// </summary>
		MediaFile shareAppMediaFile;
		SharingMessage shareAppMessage;

		/// <summary>
		/// Resolved again on every OnAppearing, so the share fields are rebuilt each time the page
		/// is shown.
		/// </summary>
		IDeviceCapabilityService deviceService;

		public ContactUsPage ()
		{
			InitializeComponent ();

			PrepareBackButton(false);
		}

		private void DisplayAlert(object sender, MessageEventArgs e)
		{
			DisplayAlert(e.Title, e.Message, e.CancelText);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			deviceService = DependencyService.Get<IDeviceCapabilityService>();
			if(deviceService != null)
			{
				shareAppMediaFile = new MediaFile { ContentType = "Rating", DisplayName = CynonoBrandingTextGenerator.GetShareAppMessageTitle(), DisplaySubtitle = CynonoBrandingTextGenerator.GetShareAppMessageBodyHtml()	};
				shareAppMessage = new SharingMessage { MessageTitle = CynonoBrandingTextGenerator.GetShareAppMessageTitle(), MessageBody = CynonoBrandingTextGenerator.GetShareAppMessageBody(), MessageBodyHtml = CynonoBrandingTextGenerator.GetShareAppMessageBodyHtml() };
				// The returned task is not awaited, so registration may still be running when
				// OnAppearing returns.
				deviceService.RegisterForSharingAsync(shareAppMessage);
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if(deviceService != null)
			{
				// Printing is registered only in ShareAppViaPrint, but both registrations are
				// cleared here so neither outlives the page.
				deviceService.UnregisterForPrinting();
				deviceService.UnregisterForSharing();
			}

			// Closes a share modal that is still open when the user navigates away.
			DismissModal();
		}

		async void OnEmailClick(object sender, EventArgs e)
		{
			CynonoAnalytics.TrackEvent("Interaction", "Button Press", "ContactUsPage - Email Click");

			var deviceCapability = DependencyService.Get<IDeviceCapabilityService>();
			// Without a service or email support, the user gets an alert instead.
			if(deviceCapability != null && deviceCapability.EmailEnabled)
			{
				await deviceCapability.RegisterForSharingAsync(shareAppMessage);

				// The support message carries only a subject, and the support address is passed as
				// the second argument.
				deviceCapability.SendEmailMessage(new SharingMessage { MessageTitle = Strings.ContactUsEmailSubject }, Strings.PublicSupportEmail);
			}
			else
			{
				await DisplayAlert(Strings.EmailMissingAlertTitle, Strings.EmailMissingAlertMessage, Strings.Ok);
			}
		}

		async void OnBrowseClick(object sender, EventArgs e)
		{
			CynonoAnalytics.TrackEvent("Interaction", "Button Press", "ContactUsPage - Browser Click");

			// The Uri constructor throws if the locator's Url is not a valid absolute URI.
			await Launcher.OpenAsync(new Uri(new SalesAndServiceLocator("Browse").Url));
		}

		async void OnLocateClick(object sender, EventArgs e)
		{
			CynonoAnalytics.TrackEvent("Interaction", "Button Press", "ContactUsPage - Locate Click");

			await Launcher.OpenAsync(new Uri(new SalesAndServiceLocator("Contact").Url));
		}

		void OnShareClick(object sender, EventArgs e)
		{
			CynonoAnalytics.TrackEvent("Interaction", "Button Press", "ContactUsPage - Share Click");

			var shareButtons = new List<ModalShareButtonDefinition>();

			// A button is added only for each enabled capability; if none is enabled, the modal
			// gets an empty list.
			if(deviceService.EmailEnabled)
				shareButtons.Add(new ModalShareButtonDefinition { LabelText = "Email", OnClickedAction = ShareAppViaEmail });
			if(deviceService.TextMessagingEnabled)
				shareButtons.Add(new ModalShareButtonDefinition { LabelText = "Text", OnClickedAction = ShareAppViaText });
			if (deviceService.PrintingEnabled)
				shareButtons.Add(new ModalShareButtonDefinition { LabelText = "Print", OnClickedAction = ShareAppViaPrint });

			var modalContent = new ModalShareControl { ModalButtonDefinitions = shareButtons };
			DisplayModalView(modalContent);
		}

		async void ShareAppViaEmail()
		{
			CynonoAnalytics.TrackEvent("Interaction", "Share", "ContactUsPage - Share Email");

			if(deviceService != null && deviceService.EmailEnabled)
			{
				await deviceService.RegisterForSharingAsync(shareAppMessage);
				deviceService.SendEmailMessage(shareAppMessage, null);
			}

			DismissModal();
		}

		void ShareAppViaText()
		{
			CynonoAnalytics.TrackEvent("Interaction", "Share", "ContactUsPage - Share Text");

			if(deviceService != null && deviceService.TextMessagingEnabled)
			{
				// Texts send only the plain body string, not the SharingMessage with its title and
				// HTML.
				deviceService.ComposeTextMessage(CynonoBrandingTextGenerator.GetShareAppMessageBody());
			}

			DismissModal();
		}

		async void ShareAppViaPrint()
		{
			CynonoAnalytics.TrackEvent("Interaction", "Share", "ContactUsPage - Share Print");

			if(deviceService != null && deviceService.PrintingEnabled && shareAppMediaFile != null)
			{
				// The media file is registered first and then printed.
				await deviceService.RegisterForPrintingAsync(shareAppMediaFile);
				deviceService.PrintDocument(shareAppMediaFile);
			}

			DismissModal();
		}
	}
}
