/*
 * Shows actions for one media asset by giving it to the page's view model and reacting to that
 * view model's events. The constructor subscribes handlers that close the modal, show an alert or
 * report a missing document. OnDisappearing unregisters the view model, removes those handlers and
 * closes the modal. OnAppearing swaps in a refreshed media file.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MarketingMobileApp.Models;
using MarketingMobileApp.EventArguments;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetActionsPage : AssetViewingPage
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asset">Document, Video or Singleton</param>
        public AssetActionsPage(
                MediaFile asset)
        {
            InitializeComponent();

            // Checked right after InitializeComponent, since the asset assignment and every
            // subscription below go through ViewModel.
            if (ViewModel == null)
            {
                throw new System.InvalidOperationException("AssetActionsPage's BindingContext must be of type AssetViewingViewModel");
            }

            // Set the binding for these buttons
            ViewModel.AssetMediaFile = asset;

            ViewModel.FinishedPrinting += DismissModal;

            ViewModel.Alert += DisplayAlert;

            ViewModel.MissingDocument += MissingDocument;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resetting the media
            MediaFile updatedMedia = RefreshMediaFile(ViewModel.AssetMediaFile);
            // A null refresh result or one with the same Id keeps the current file; only a
            // different Id replaces it.
            if (updatedMedia != null && updatedMedia.Id != ViewModel.AssetMediaFile.Id)
            {
                ViewModel.AssetMediaFile = updatedMedia;
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.Unregister();

            // Each removal matches a constructor subscription, so the page no longer receives view
            // model events after it disappears.
            ViewModel.FinishedPrinting -= DismissModal;

            ViewModel.Alert -= DisplayAlert;

            ViewModel.MissingDocument -= MissingDocument;

            DismissModal();
        }


        /// <summary>
        /// Dismisses the modal.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        private void DismissModal(object sender, System.EventArgs e)
        {
            DismissModal();
        }

        private void DisplayAlert(object sender, MessageEventArgs e)
        {
            // Calls base so it reaches the page's own alert rather than this same-named handler.
            base.DisplayAlert(e.Title, e.Message, e.CancelText);
        }

        private void MissingDocument(object sender, MediaFileEventArgs e)
        {
            this.AlertMissingDocument(e.Asset);
        }

    }
}
