/*
 * Shows a page where the user picks a content type for one Vocation. The constructor stores the
 * vocation before binding, so the view model is built from it. A tapped button opens asset
 * selection for the button's tag, and the download handler passes the vocation on.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MarketingMobileApp.ViewModels;
using MarketingMobileApp.Views;
using MarketingMobileApp.Controls;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentTypeSelectionView : NavigationBarPage
    {
		// MEMBERS
        ContentTypeSelectionViewModel viewModel;
        Vocation vocation;

        // CONSTRUCTOR
		public ContentTypeSelectionView(Vocation vocation)
		{
			// Must be set before SetBindingContext runs, because the view model is constructed
			// from this field.
			this.vocation = vocation;
			InitializeComponent();
            SetBindingContext();
		}

        // FUNCTIONS
        protected override void SetBindingContext()
        {
            // Keeping the view model in a field lets the click handler read its Vocation.
            this.BindingContext = viewModel = new ContentTypeSelectionViewModel(vocation);
        }

		private async void ImageTextButton_Click(object sender, EventArgs e)
        {
            // The tapped button's Tag, read as a string, picks the content type sent to asset
            // selection.
            await Navigation.PushAsync(new AssetSelectionView(viewModel.Vocation, (sender as ImageTextButton).Tag as string));
        }

		private async void DownloadAssets(object sender, EventArgs e)
        {
            // Hands off to the DownloadAssets overload that takes a Vocation.
            await DownloadAssets(vocation);
		}

    }
}
