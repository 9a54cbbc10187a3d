/*
 * Tags itself with a StyleId from its bound Vocation and, on button click, logs an analytics tap
 * before raising OnItemSelected.
 */
using System;
using Xamarin.Forms;

using MarketingMobileApp.Analytics;

namespace MarketingMobileApp.Controls
{
    public partial class VocationTile : ContentView
    {
        public delegate void ItemSelectedHandler(object sender, EventArgs args);

        public event ItemSelectedHandler OnItemSelected;

        public VocationTile()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // E.g. Name "Art" gives StyleId "Art-HomePageTile"; any other context keeps the
            // previous StyleId.
            if (BindingContext is Vocation vocation)
                StyleId = vocation.Name + "-HomePageTile";
        }

        void TileButton_Click(object sender, EventArgs e)
        {
            // Null for a non-Vocation context, so the label then ends in "Tapped ".
            var vocation = BindingContext as Vocation;

            CynonoAnalytics.TrackEvent(
                "Interaction",
                "Tap Gesture",
                "VocationTile - Tapped " + vocation?.Name,
                null);

            // Sender is the clicked button, not the tile.
            OnItemSelected?.Invoke(sender, EventArgs.Empty);
        }
    }
}
