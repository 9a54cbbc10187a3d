/*
 * Turns each tap from a Xamarin.Forms tap recognizer into three events raised in order: touch
 * began, tap, touch ended.
 */
using System;
using MarketingMobileApp.EventArguments;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
    /// <summary>
    /// Raises a touch's begin, tap and end for a tap that Xamarin.Forms' gesture system delivers.
    /// </summary>
    public class GestureControl : ContentView
    {
        public event EventHandler<PositionEventArgs> Tap;
        public event EventHandler<PositionEventArgs> TouchBegan;
        public event EventHandler<PositionEventArgs> TouchEnded;

        public GestureControl()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                // All three events share one argument object whose Position is never set, so
                // handlers see the default point (0,0).
                var position = new PositionEventArgs();
                TouchBegan?.Invoke(this, position);
                Tap?.Invoke(this, position);
                TouchEnded?.Invoke(this, position);
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
