/*
 * A content view that raises its OnDownloadAssets event whenever DownloadAssets runs, passing
 * along the original sender and arguments.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadAssetsView : ContentView
    {
        public event EventHandler<EventArgs> OnDownloadAssets;

        public DownloadAssetsView()
        {
            InitializeComponent();
        }

        private void DownloadAssets(object sender, EventArgs e)
        {
            // With no subscribers the event is null, and the call does nothing.
            OnDownloadAssets?.Invoke(sender, e);
        }
    }
}
