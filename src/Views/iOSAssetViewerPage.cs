using MarketingMobileApp.Controls;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.Views
{
    /// <summary>
    /// Shows a document inside the app, as iOS does.
    /// </summary>
    public class iOSAssetViewerPage : NavigationBarPage
    {
        public iOSAssetViewerPage(MediaFile asset)
        {
            var viewer = new PDFViewer { DocumentFile = asset };
            viewer.Source = viewer.DocumentFilePath;
            CurrentPageView = viewer;
            PrepareBackButton(true);
        }
    }
}
