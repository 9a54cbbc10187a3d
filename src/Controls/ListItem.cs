/*
 * A list row with bindable Title, HasIcon and Icon properties. Each property-changed callback
 * pushes the new value straight into a private label or image.
 */
using MarketingMobileApp.Helpers;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
    /// <summary>
    /// A list row: a title, with an icon before it when HasIcon is set.
    /// </summary>
    public class ListItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ListItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItem)bindable).titleLabel.Text = (string)newValue);

        /// <summary>
        /// The icon stays hidden until HasIcon becomes true; setting Icon alone does not show it.
        /// </summary>
        public static readonly BindableProperty HasIconProperty = BindableProperty.Create(nameof(HasIcon), typeof(bool), typeof(ListItem), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItem)bindable).iconImage.IsVisible = (bool)newValue);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(ListItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItem)bindable).iconImage.Source = (string)newValue);

        /// <summary>
        /// Both controls are built by field initializers, which run before the constructor, so they
        /// exist before any property callback can reach them.
        /// </summary>
        private readonly Label titleLabel = new Label { TextColor = CynonoColors.Red, VerticalOptions = LayoutOptions.Center, FontSize = 20 };
        private readonly Image iconImage = new Image { IsVisible = false, WidthRequest = 40, Aspect = Aspect.AspectFit };

        public ListItem()
        {
            // The image comes first in the horizontal stack, so the icon sits before the title;
            // while hidden, it takes no space.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 5),
                Children = { iconImage, titleLabel }
            };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool HasIcon
        {
            get => (bool)GetValue(HasIconProperty);
            set => SetValue(HasIconProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
