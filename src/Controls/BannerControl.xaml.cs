/*
 * Banner view that shows a vocation's background image, icon and name, plus a page title and two
 * optional coloured bars. Each bindable property has a change callback that copies the new value
 * straight onto a named child view from the XAML. Assigning Vocation fans out into
 * BackgroundImageSource, VocationImageSource and VocationLabelText, whose own callbacks then
 * update the child views. The two paint handlers draw translucent slanted bars with SkiaSharp,
 * sharing the same 71 degree edge angle.
 */
using System;
using MarketingMobileApp.Converters;
using MarketingMobileApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace MarketingMobileApp.Controls
{
    public partial class BannerControl : ContentView
    {
        /// <summary>
        /// Default is an empty string; change callbacks run only when the value actually changes,
        /// so BackgroundImage keeps whatever the XAML gives it until a different path is assigned.
        /// </summary>
        public static BindableProperty
            BackgroundImageProperty = BindableProperty.Create(
                "BackgroundImageSource",
                typeof(string),
                typeof(BannerControl),
                String.Empty,
                BindingMode.OneWay,
                propertyChanged: BackgroundImageChanged);

        public string BackgroundImageSource
        {
            get => (string)GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        /// <summary>
        /// The cast guard makes the callback do nothing if the property is somehow attached to
        /// another bindable type.
        /// </summary>
        static void BackgroundImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.BackgroundImage.Source = ImageSource.FromFile((string)newValue);
        }

        /// <summary>
        /// Defaults to true, but the callback does not fire for the default value, so BlueBar's
        /// visibility at start comes from the XAML, not from this default.
        /// </summary>
        public static BindableProperty
            HasBlueBarProperty = BindableProperty.Create(
                "HasBlueBar",
                typeof(bool),
                typeof(BannerControl),
                true,
                BindingMode.TwoWay,
                propertyChanged:HasBlueBarChanged);

        public bool HasBlueBar
        {
            get => (bool)GetValue(HasBlueBarProperty);
            set => SetValue(HasBlueBarProperty, value);
        }

        static void HasBlueBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.BlueBar.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// Defaults to false; as with HasBlueBar, RedBar starts with the visibility set in the XAML
        /// until this property changes.
        /// </summary>
        public static BindableProperty
            HasRedBarProperty = BindableProperty.Create(
                "HasRedBar",
                typeof(bool),
                typeof(BannerControl),
                false,
                BindingMode.TwoWay,
                propertyChanged: HasRedBarChanged);

        public bool HasRedBar
        {
            get => (bool)GetValue(HasRedBarProperty);
            set => SetValue(HasRedBarProperty, value);
        }

        static void HasRedBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.RedBar.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// Usually set by VocationChanged rather than by callers, with a path built from the
        /// vocation's icon name.
        /// </summary>
        public static BindableProperty 
            VocationImageProperty = BindableProperty.Create(
                "VocationImageSource",
                typeof(string),
                typeof(BannerControl),
                String.Empty,
                BindingMode.TwoWay,
                propertyChanged: VocationImageSourceChanged);

        public string VocationImageSource
        {
            get => (string)GetValue(VocationImageProperty);
            set => SetValue(VocationImageProperty, value);
        }

        static void VocationImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.VocationImage.Source = ImageSource.FromFile((string)newValue);
        }

        public static BindableProperty
            VocationLabelTextProperty = BindableProperty.Create(
                "VocationLabelText",
                typeof(string),
                typeof(BannerControl), 
                String.Empty, 
                BindingMode.TwoWay,
                propertyChanged: VocationLabelTextChanged);

        public string VocationLabelText
        {
            get => (string)GetValue(VocationLabelTextProperty);
            set => SetValue(VocationLabelTextProperty, value);
        }

        static void VocationLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.VocationLabel.Text = (string)newValue;
        }

        public static BindableProperty
            PageTextProperty = BindableProperty.Create(
                "PageText", 
                typeof(string), 
                typeof(BannerControl),
                String.Empty,
                BindingMode.TwoWay, 
                propertyChanged:PageLabelChanged);

        public string PageText
        {
            get => (string)GetValue(PageTextProperty);
            set => SetValue(PageTextProperty, value);
        }

        static void PageLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            if (control != null)
                control.PageLabel.Text = (string)newValue;
        }

        /// <summary>
        /// Setting this property is the usual way to fill the banner; it derives three other
        /// properties from the Vocation object.
        /// </summary>
        public static BindableProperty
            VocationProperty = BindableProperty.Create(
                "Vocation", 
                typeof(Vocation),
                typeof(BannerControl),
                null,
                BindingMode.TwoWay,
                propertyChanged:VocationChanged);

        public Vocation Vocation
        {
            get => (Vocation)GetValue(VocationProperty);
            set => SetValue(VocationProperty, value);
        }

        static void VocationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as BannerControl;
            var vocation = newValue as Vocation;
            // A null vocation is ignored, so clearing Vocation leaves the previous images and
            // label on screen.
            if (control != null && vocation != null)
            {
                // The converter builds a file path from the icon name and the given extension; its
                // result is cast to string before assignment.
                control.BackgroundImageSource = (string)StringToImagePathConverter.Convert(
                                                    vocation.BannerIconName,
                                                    ".jpg");
                // Phones get the smaller white icon, and all other idioms get the regular one.
                var imageName = Device.Idiom == TargetIdiom.Phone ? vocation.SmallWhiteIconName : vocation.WhiteIconName;
                control.VocationImageSource = (string)StringToImagePathConverter.Convert(
                                                              imageName,
                                                              ".png");
                // Each assignment goes through the bindable setter, so the matching callback above
                // updates the child view.
                control.VocationLabelText = vocation.Name;
            }
        }

        public BannerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the label directly rather than through a bindable property, so bindings cannot
        /// drive it.
        /// </summary>
        public void SetVocationLabelFontSize(int size)
        {
            VocationLabel.FontSize = size;
        }

        /// <summary>
        /// Fills a quadrilateral with corners (0,0), (0,h), (w,h) and (offset,0): full width along
        /// the bottom, with the right edge slanting inward toward the top.
        /// </summary>
        void PaintBlueBar(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            // The surface is cleared on every paint so earlier frames do not remain, and
            // transparent so content behind shows outside the shape.
            canvas.Clear(SKColors.Transparent);
            using SKPaint fill = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = CynonoColors.TransparentDarkBlue.ToSKColor()
            };

            // CanvasSize is in pixels, so the path coordinates match the surface being drawn on.
            float height = BlueBarBackground.CanvasSize.Height;
            float width = BlueBarBackground.CanvasSize.Width;
            // The horizontal run of a 71 degree edge over height h is h / tan(71°); tan(71°) is
            // about 2.904. For w = 300 and h = 58 the run is about 20, giving offset of about 280.
            float offset = (float)(width - height / Math.Tan(71 * (Math.PI / 180)));
            using var p1 = new SKPath();
            p1.MoveTo(0, 0);
            p1.LineTo(0, height);
            p1.LineTo(width, height);
            p1.LineTo(offset, 0);
            p1.LineTo(0, 0);
            canvas.DrawPath(p1, fill);
        }

        /// <summary>
        /// Mirror of the blue bar: full width along the top, with the left edge slanting so the
        /// bottom-left corner sits offset pixels in from the left.
        /// </summary>
        void PaintRedBar(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            using SKPaint fill = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = CynonoColors.TransparentRed.ToSKColor()
            };

            var height = RedBarBackground.CanvasSize.Height;
            var width = RedBarBackground.CanvasSize.Width;
            // Uses the same h / tan(71°) run as the blue bar. For h = 58, offset is about 20, and
            // the slanted edge has the same slope as the blue bar's, so the two edges are
            // parallel.
            var offset = (float)(height / Math.Tan(71 * (Math.PI / 180)));
            using SKPath p1 = new SKPath();
            p1.MoveTo(0, 0);
            p1.LineTo(width, 0);
            p1.LineTo(width, height);
            p1.LineTo(offset, height);
            p1.LineTo(0, 0);
            canvas.DrawPath(p1, fill);
        }
    }
}
