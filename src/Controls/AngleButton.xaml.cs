namespace MarketingMobileApp.Controls
{
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AngleButton : ContentView
    {
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AngleButton), string.Empty, BindingMode.TwoWay, propertyChanged: TextChanged);

        /// <summary>
        /// These defaults match what TextLabel sets in XAML, because the changed callbacks do not
        /// run for a default value.
        /// </summary>
        public static BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AngleButton), Color.White, BindingMode.TwoWay, propertyChanged: TextColorPropertyChanged);
        public static BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(AngleButton), TextAlignment.Center, BindingMode.TwoWay, propertyChanged: HorizontalTextAlignmentChanged);

        /// <summary>
        /// This hides the inherited BackgroundColor, so the control's own rectangle stays unfilled
        /// and the colour fills only the slanted shape. It defaults to Transparent, so nothing
        /// shows until it is set.
        /// </summary>
        public static BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(AngleButton), Color.Transparent, BindingMode.TwoWay);
        public static BindableProperty LeftAngleProperty = BindableProperty.Create(nameof(LeftAngle), typeof(double), typeof(AngleButton), 90.0, BindingMode.TwoWay);
        public static BindableProperty RightAngleProperty = BindableProperty.Create(nameof(RightAngle), typeof(double), typeof(AngleButton), 90.0, BindingMode.TwoWay);

        /// <summary>
        /// The button text property
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static and shared by all instances, so it casts back to the one that
            // changed.
            var control = bindable as AngleButton;
            if (control != null)
                control.TextLabel.Text = (string)newValue;
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as AngleButton;
            if (control != null)
                control.TextLabel.TextColor = (Color)newValue;
        }

        /// <summary>
        /// Gets or sets the horizontal text alignment.
        /// </summary>
        /// <value>The horizontal text alignment.</value>
        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        private static void HorizontalTextAlignmentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as AngleButton;
            if (control != null)
                control.TextLabel.HorizontalTextAlignment = (TextAlignment)newValue;
        }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// The button left angle property
        /// </summary>
        /// <value>The left angle.</value>
        public double LeftAngle
        {
            get { return (double)GetValue(LeftAngleProperty); }
            set { SetValue(LeftAngleProperty, value); }
        }

        /// <summary>
        /// The button right angle property
        /// </summary>
        /// <value>The right angle.</value>
        public double RightAngle
        {
            get { return (double)GetValue(RightAngleProperty); }
            set { SetValue(RightAngleProperty, value); }
        }

        public event EventHandler<EventArgs> Click;

        private void Tapped(object sender, EventArgs e)
        {
            // The sender is the control itself, not the tap gesture recognizer.
            Click?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MarketingMobileApp.Controls.AngleButton"/> class.
        /// </summary>
        public AngleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Degreeses to radians.
        /// </summary>
        /// <returns>The to radians.</returns>
        /// <param name="degrees">Degrees.</param>
        private double DegreesToRadians(double degrees) => (Math.PI / 180) * degrees;

        /// <summary>
        /// Backgrounds the paint surface.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Background_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;

            // Clearing on each repaint keeps the corners outside the parallelogram transparent, so
            // nothing from an earlier draw remains.
            canvas.Clear(SKColors.Transparent);

            // Colour and angles are read only here, while painting. Setting them later does not
            // trigger a redraw by itself.
            using var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = BackgroundColor.ToSKColor()
            };

            // CanvasSize is in pixels, not device-independent units, so the path spans the whole
            // surface at any screen density.
            float height = this.Background.CanvasSize.Height;
            float width = this.Background.CanvasSize.Width;


            // Each angle is its side's slope against the horizontal, in degrees, and 90 gives a
            // vertical side. For example, with width 200, height 50 and both angles at 45, the top
            // edge ends at x = 200 - 50/1 = 150 and the bottom edge starts at x = 50. At 0 the
            // tangent is 0 and the offset is not finite, so angles must lie strictly between 0 and
            // 180.
            double angleFromCornerToLeftPerpendicularLine = DegreesToRadians(RightAngle);
            float xOffsetFromLeftPerpendicularToRightPerpendicularAngle = (float)(width - height / Math.Tan(angleFromCornerToLeftPerpendicularLine));
            double angleFromLowerLeftCornerToPerpendicularLine = DegreesToRadians(LeftAngle);
            float xOffsetFromUpperRightPerpendicularLine = (float)(height / Math.Tan(angleFromLowerLeftCornerToPerpendicularLine));

            // Create parallelogram
            using SKPath path = new SKPath();

            // Upper left corner
            path.MoveTo(0, 0);

            // Upper right corner (with a shortened x-scale so that the angles differ)
            path.LineTo(xOffsetFromLeftPerpendicularToRightPerpendicularAngle, 0);

            // Lower right corner
            path.LineTo(width, height);

            // Lower left corner with a shortened x-scale so that the angles each differ
            path.LineTo(xOffsetFromUpperRightPerpendicularLine, height);

            // Return to start point
            path.LineTo(0, 0);

            canvas.DrawPath(path, paint);
        }
    }
}
