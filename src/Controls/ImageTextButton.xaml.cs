/*
 * A tappable Xamarin.Forms view that pairs an image and a label inside a flex layout and is
 * configured through bindable properties. Each property-changed callback copies its new value
 * straight onto the XAML-declared children ImageView, TextView or ContentLayout. The gesture
 * handlers turn a tap into the Click event. The constructor hooks ExecuteCommand onto Click, so a
 * bound Command runs through that same event. A touch-down swaps in the pressed colors and image
 * for 500 ms and then restores the normal look, and a touch-up restores it at once.
 */
using MarketingMobileApp.EventArguments;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageTextButton : ContentView
    {
        #region "Properties"

        /// <summary>
        /// The string is assigned to ImageView.Source through ImageSource's implicit string
        /// conversion. SetToDefaultStyle also reads it back to undo PressedImage after a press.
        /// </summary>
        public static BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(string), typeof(ImageTextButton), string.Empty, BindingMode.OneWay, null, ImagePropertyChanged);
        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Only ImageView.HeightRequest is set, so the width follows from the image's aspect
        /// handling in XAML.
        /// </summary>
        public static BindableProperty ImageSizeProperty = BindableProperty.Create("ImageSize", typeof(double), typeof(ImageTextButton), 14d, BindingMode.OneWay, null, ImageSizeChanged);
        public double ImageSize
        {
            get { return (double)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        /// <summary>
        /// The Text and FormattedText callbacks both write to the same TextView label.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ImageTextButton), string.Empty, BindingMode.OneWay, null, TextPropertyChanged);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static BindableProperty FormattedTextProperty = BindableProperty.Create("FormattedText", typeof(FormattedString), typeof(ImageTextButton), null, BindingMode.OneWay, null, FormattedTextChanged);
        public FormattedString FormattedText
        {
            get { return (FormattedString)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        /// <summary>
        /// A BindableProperty default does not fire its changed callback, so the label keeps its
        /// XAML color until TextColor is set explicitly. SetToDefaultStyle writes this value,
        /// though, so after the first press the label shows the default red if TextColor was never
        /// set.
        /// </summary>
        public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(ImageTextButton), Helpers.CynonoColors.Red, BindingMode.OneWay, null, TextColorChanged);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(ImageTextButton), 14d, BindingMode.OneWay, null, FontSizeChanged);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static BindableProperty TextMarginProperty = BindableProperty.Create("TextMargin", typeof(Thickness), typeof(ImageTextButton), new Thickness(0), BindingMode.OneWay, null, TextMarginChanged);
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }
        
        /// <summary>
        /// Its callback also forces TextView to centered horizontal layout options.
        /// </summary>
        public static BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(ImageTextButton), TextAlignment.Start, BindingMode.OneWay, null, HorizontalTextAlignmentPropertyChanged);
        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// The enum's integer value becomes TextView's FlexLayout order. ImageView's order is not
        /// set here, so the value decides whether the label sorts before or after the image.
        /// </summary>
        public static BindableProperty TextPositionProperty = BindableProperty.Create("TextPosition", typeof(TextPosition), typeof(ImageTextButton), TextPosition.Start, BindingMode.OneWay, null, TextPositionChanged);
        public TextPosition TextPosition
        {
            get { return (TextPosition)GetValue(TextPositionProperty); }
            set { SetValue(TextPositionProperty, value); }
        }

        public static BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(FlexDirection), typeof(ImageTextButton), FlexDirection.Column, BindingMode.OneWay, null, OrientationChanged);
        public FlexDirection Orientation
        {
            get { return (FlexDirection)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static BindableProperty ContentSpacingProperty = BindableProperty.Create("ContentSpacing", typeof(FlexJustify), typeof(ImageTextButton), FlexJustify.Start, BindingMode.OneWay, null, ContentSpacingChanged);
        public FlexJustify ContentSpacing
        {
            get { return (FlexJustify)GetValue(ContentSpacingProperty); }
            set { SetValue(ContentSpacingProperty, value); }
        }

        /// <summary>
        /// Nothing in this class reads Tag. It is only stored for whoever binds or sets it.
        /// </summary>
        public static BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(ImageTextButton), null, BindingMode.OneWay);
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// Gates both SetToOnDownStyle and SetToDefaultStyle. When false, touches change nothing
        /// visually, but taps still raise Click.
        /// </summary>
        public static BindableProperty ShowTouchProperty = BindableProperty.Create("ShowTouch", typeof(bool), typeof(ImageTextButton), true, BindingMode.OneWay);
        public bool ShowTouch
        {
            get { return (bool)GetValue(ShowTouchProperty); }
            set { SetValue(ShowTouchProperty, value); }
        }

        /// <summary>
        /// The three pressed properties have no changed callback and are read only when a touch
        /// begins.
        /// </summary>
        public static BindableProperty PressedTextColorProperty = BindableProperty.Create("PressedTextColor", typeof(Color), typeof(ImageTextButton), Color.White, BindingMode.OneWay);
        public Color PressedTextColor
        {
            get { return (Color)GetValue(PressedTextColorProperty); }
            set { SetValue(PressedTextColorProperty, value); }
        }

        public static BindableProperty PressedBackgroundColorProperty = BindableProperty.Create("PressedBackgroundColor", typeof(Color), typeof(ImageTextButton), Helpers.CynonoColors.Red, BindingMode.OneWay);
        public Color PressedBackgroundColor
        {
            get { return (Color)GetValue(PressedBackgroundColorProperty); }
            set { SetValue(PressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// An empty or whitespace value leaves the current image unchanged during a press.
        /// </summary>
        public static BindableProperty PressedImageProperty = BindableProperty.Create("PressedImage", typeof(string), typeof(ImageTextButton), string.Empty, BindingMode.OneWay);
        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
    #endregion
    #region "Commands"
    /// <summary>
    /// Runs from Click after a successful CanExecute check with CommandParameter. A null Command
    /// makes taps invoke only the Click subscribers.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(propertyName: "Command", returnType: typeof(ICommand), declaringType: typeof(ImageTextButton), defaultValue: default(ICommand));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(propertyName: "CommandParameter", returnType: typeof(object), declaringType: typeof(ImageTextButton), defaultValue: default(object));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion
        #region "Event Handler"
        /// <summary>
        /// Raised from GestureControl_Tap with the gesture's PositionEventArgs passed as plain
        /// EventArgs.
        /// </summary>
        public event EventHandler<EventArgs> Click;

        #endregion

        public ImageTextButton()
        {
            InitializeComponent();

            // Subscribed here, before any consumer can attach, so the command runs ahead of
            // handlers added later to Click.
            this.Click += ExecuteCommand;
        }
        /// <summary>
        /// Both the null check and CanExecute are evaluated on every tap, so a command that becomes
        /// unavailable is skipped without raising anything.
        /// </summary>
        private void ExecuteCommand(object sender, EventArgs e)
        {
            if (Command is null)
            {
                return;
            }

            if (Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// The visual changes are queued on the UI thread because touch events may arrive
        /// elsewhere. The reset then follows after a fixed delay, whether or not the touch has
        /// ended.
        /// </summary>
        private async Task SetToOnDownStyle()
        {
            if (ShowTouch)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.TextView.TextColor = PressedTextColor;
                    this.ContentGrid.BackgroundColor = PressedBackgroundColor;
                    if (!string.IsNullOrWhiteSpace(PressedImage))
                    {
                        ImageView.Source = PressedImage;
                    }
                });
                // BeginInvokeOnMainThread only queues the lambda, so the 500 ms count starts from
                // queuing, not from the moment the colors are applied.
                await Task.Delay(500);
                // This runs even if TouchEnded already restored the style, so the default style
                // may be applied twice. ShowTouch is checked again inside, so turning it off
                // during the delay skips this reset.
                SetToDefaultStyle();
            }
        }

        /// <summary>
        /// Restores TextColor and a transparent background, not whatever background the XAML grid
        /// had before the first press.
        /// </summary>
        private void SetToDefaultStyle()
        {
            if (ShowTouch)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.TextView.TextColor = TextColor;
                    this.ContentGrid.BackgroundColor = Color.Transparent;
                    // If Image is blank, the pressed image set by SetToOnDownStyle stays in place
                    // after release.
                    if (!string.IsNullOrWhiteSpace(Image))
                    {
                        ImageView.Source = Image;
                    }
                });
            }
        }

        #region "Property Changed"
        private static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Every callback uses the same as-cast and null check, so a bindable of another type
            // is ignored instead of throwing.
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.ImageView.Source = (string)newValue;
            }
        }

        private static void ImageSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.ImageView.HeightRequest = (double)newValue;
            }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.TextView.Text = (string)newValue;
            }
        }

        private static void FormattedTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.TextView.FormattedText = (FormattedString)newValue;
            }
        }

        private static void TextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            // Only this callback also checks TextView for null, which tolerates the property being
            // applied before InitializeComponent has created the label.
            if (box != null && box.TextView != null)
            {
                box.TextView.TextColor = (Color)newValue;
            }
        }

        private static void FontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.TextView.FontSize = (double)newValue;
            }
        }

        private static void TextMarginChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.TextView.Margin = (Thickness)newValue;
            }
        }

        private static void HorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                box.TextView.HorizontalTextAlignment = (TextAlignment)newValue;
                // Text alignment works within the label's own bounds, so the label is centered in
                // the layout as well. Any HorizontalOptions set in XAML is overwritten here.
                box.TextView.HorizontalOptions = LayoutOptions.Center;
            }
        }

        private static void TextPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                TextPosition position = (TextPosition)newValue;
                // For example, with an enum value of 1 and the image left at the default order 0,
                // the label is laid out after the image in the flex direction.
                FlexLayout.SetOrder(box.TextView, (int)position);
            }
        }

        private static void OrientationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                // Column stacks image and label vertically, and Row places them side by side. The
                // order within that axis comes from TextPosition.
                box.ContentLayout.Direction = (FlexDirection)newValue;
            }
        }

        private static void ContentSpacingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = bindable as ImageTextButton;
            if (box != null)
            {
                // Sets how free space along the flex direction is distributed around the image and
                // label.
                box.ContentLayout.JustifyContent = (FlexJustify)newValue;
            }
        }
        #endregion


        #region "Gesture Control"
        private void GestureControl_Tap(object sender, PositionEventArgs e)
        {
            // Click is null-conditional, but the constructor's subscription means it always has at
            // least ExecuteCommand attached.
            this.Click?.Invoke(this, e);
        }

        /// <summary>
        /// async void is required to match the event handler signature. The await keeps this
        /// handler pending through the 500 ms pressed period.
        /// </summary>
        private async void GestureControl_TouchBegan(object sender, PositionEventArgs e)
        {
            await this.SetToOnDownStyle();
        }

        /// <summary>
        /// Restores the normal look immediately on release instead of waiting for the delayed reset
        /// started at touch-down.
        /// </summary>
        private void GestureControl_TouchEnded(object sender, PositionEventArgs e)
        {
            this.SetToDefaultStyle();
        }
        #endregion
    }
}
