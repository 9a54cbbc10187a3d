using System;
using MarketingMobileApp.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Extensions
{
    /// <summary>
    /// The platform's path of an image: {extensions:ImageSource Name=back.png},
    /// {extensions:ImageSource Name=bg_logo, Extension=.jpg} or {extensions:ImageSource back.png}.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class ImageSourceExtension : IMarkupExtension<string>
    {
        public string Name { get; set; }

        /// <summary>
        /// Without it, the extension of Name is kept.
        /// </summary>
        public string Extension { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) =>
            (string)StringToImagePathConverter.Convert(System.IO.Path.GetFileNameWithoutExtension(Name), Extension ?? System.IO.Path.GetExtension(Name));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
