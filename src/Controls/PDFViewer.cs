/*
 * Extends WebView with a bindable MediaFile document and a read-only path recomputed from it on
 * every read.
 */
using MarketingMobileApp.Models;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
    public class PDFViewer : WebView
    {
        /// <summary>
        /// One-way with a null default, so a viewer has no document until one is bound or set.
        /// </summary>
        public static BindableProperty DocumentFileProperty = BindableProperty.Create(
            propertyName: "DocumentFile",
            returnType: typeof(MediaFile),
            declaringType: typeof(PDFViewer),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public MediaFile DocumentFile
        {
            get
            {
                return (MediaFile)GetValue(DocumentFileProperty);
            }
            set
            {
                SetValue(DocumentFileProperty, value);
            }
        }
        public string DocumentFilePath
        {
            get
            {
                // Covers the null default, so an unset viewer reports an empty path.
                if (DocumentFile is null)
                {
                    return string.Empty;
                }
               return DocumentFile.Path;
            }
        }

    }
}
