/*
 * Backs a document's viewing page with commands that open, favourite, email and print the current
 * MediaFile through the device capability service. Events tell the page when a document is
 * missing, when an alert is needed and when printing has finished. Favourite state is read and
 * written through AssetViewingPage's static helpers and is read again after every change.
 * Unregister releases the sharing and printing registrations that Email and Print make.
 */
using System;
using System.Windows.Input;
using MarketingMobileApp.EventArguments;
using MarketingMobileApp.Models;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.Views;
using Xamarin.Forms;

namespace MarketingMobileApp.ViewModels
{
    /// <summary>
    /// The actions on one document: open, favourite, email and print, through the device.
    /// </summary>
    public class AssetViewingViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved once when the view model is created. HasEmailButton, HasPrintButton and
        /// Unregister treat a missing service as one with no capabilities.
        /// </summary>
        private readonly IDeviceCapabilityService deviceService = DependencyService.Get<IDeviceCapabilityService>();
        private MediaFile assetMediaFile;
        private bool isFavorite;

        public AssetViewingViewModel()
        {
            OpenCommand = new Command(Open);
            FavoriteCommand = new Command(ToggleFavorite);
            EmailCommand = new Command(Email);
            PrintCommand = new Command(Print);
        }

        public event EventHandler<EventArgs> FinishedPrinting;
        public event EventHandler<MessageEventArgs> Alert;
        public event EventHandler<MediaFileEventArgs> MissingDocument;

        public MediaFile AssetMediaFile
        {
            get => assetMediaFile;
            set
            {
                assetMediaFile = value;
                OnPropertyChanged(nameof(AssetMediaFile));
                // Setting the file refreshes IsFavorite, so the flag follows the file shown.
                IsFavorite = AssetViewingPage.IsAssetFavorited(value);
            }
        }

        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }

        public bool HasEmailButton => deviceService?.EmailEnabled ?? false;

        public bool HasPrintButton => deviceService?.PrintingEnabled ?? false;

        public ICommand OpenCommand { get; }
        public ICommand FavoriteCommand { get; }
        public ICommand EmailCommand { get; }
        public ICommand PrintCommand { get; }

        private async void Open()
        {
            // The existence check comes before opening. A missing file raises MissingDocument with
            // that file instead.
            if (await deviceService.DoesDocumentExistAsync(AssetMediaFile))
            {
                deviceService.OpenDocument(AssetMediaFile);
            }
            else
            {
                MissingDocument?.Invoke(this, new MediaFileEventArgs { Asset = AssetMediaFile });
            }
        }

        private void ToggleFavorite()
        {
            if (IsFavorite)
            {
                AssetViewingPage.DeleteAssetFavorite(AssetMediaFile);
            }
            else
            {
                AssetViewingPage.SaveAssetFavorite(AssetMediaFile);
            }
            // Reads the stored state again rather than flipping the flag, so IsFavorite shows what
            // was actually saved or deleted.
            IsFavorite = AssetViewingPage.IsAssetFavorited(AssetMediaFile);
        }

        private async void Email()
        {
            // With email unavailable, or no service, an alert is raised instead of sending.
            if (!HasEmailButton)
            {
                Alert?.Invoke(this, new MessageEventArgs { Title = Strings.EmailMissingAlertTitle, Message = Strings.EmailMissingAlertMessage, CancelText = Strings.Ok });
                return;
            }

            // The display name serves as both subject and body, and the document is the
            // attachment.
            var message = new SharingMessage { MessageTitle = AssetMediaFile.DisplayName, MessageBody = AssetMediaFile.DisplayName, Attachment = AssetMediaFile };
            // The registration is awaited so sharing is prepared before the email is sent.
            await deviceService.RegisterForSharingAsync(message);
            deviceService.SendEmailMessage(message);
        }

        private async void Print()
        {
            await deviceService.RegisterForPrintingAsync(AssetMediaFile);
            deviceService.PrintDocument(AssetMediaFile);
            // Raised once PrintDocument has returned.
            FinishedPrinting?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases both registrations and does nothing when there is no service.
        /// </summary>
        public void Unregister()
        {
            deviceService?.UnregisterForSharing();
            deviceService?.UnregisterForPrinting();
        }
    }
}
