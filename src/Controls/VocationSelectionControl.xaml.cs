/*
 * Shows one selectable tile per vocation in Vocation.OrderedVocations, laid out in a two-row grid,
 * and reports which vocations the user picked. The constructor fills the view-model list first. It
 * then puts the longest vocation name in a hidden reference label and sizes the tiles from that
 * label's width once it has been laid out; UWP uses fixed widths instead. Each tile is given its
 * view model, and that list holds all selection state read by GetSelectedVocations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
    public partial class VocationSelectionControl : ContentView
    {
        static double InterVocationSpacing = 20;

        public VocationSelectionControl()
        {
            InitializeComponent();
            
            Vocation.OrderedVocations.ForEach(vocation =>
            {
                vocationItems.Add(new VocationSelectionItemViewModel { Vocation = vocation });
            });

            SetupForMinimumWidth();

            if (Device.RuntimePlatform != Device.UWP)
            {
                // Width is only known after layout, so sizing waits for SizeChanged. The extra 10
                // leaves room beyond the longest name.
                StringLengthReferenceLabel.SizeChanged += (object sender, EventArgs args) =>
                {
                    // We use the size of the string length reference label to determine the tile sizes, then remove it from the layout.
                    ContentLayout.Children.Remove(StringLengthReferenceLabel);
                    LayoutAllVocationControls(StringLengthReferenceLabel.Width + 10);
                };
            }
            else
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    ContentLayout.Children.Remove(StringLengthReferenceLabel);
                    // UWP skips measuring: phones use 125-wide tiles, other devices 200 plus
                    // bottom scroll padding.
                    LayoutAllVocationControls(125);
                }
                else
                {
                    ContentLayout.Children.Remove(StringLengthReferenceLabel);
                    LayoutAllVocationControls(200);
                    Scroll.Padding = new Thickness(0, 0, 0, 15);
                }
            }
        }

        public void SelectAll()
        {
            vocationItems.ForEach(v => v.IsSelected = true);
        }

        public void UnselectAll()
        {
            vocationItems.ForEach(v => v.IsSelected = false);
        }

        public List<Vocation> GetSelectedVocations()
        {
            // Results keep the list's order, which follows OrderedVocations, and the list is empty
            // when nothing is selected.
            return vocationItems.FindAll(vi => vi.IsSelected).ConvertAll(v => v.Vocation);
        }

        View CreateControlForVocation(VocationSelectionItemViewModel vocation)
        {
            return new VocationSelectionItem() { Vocation = vocation };
        }

        void LayoutAllVocationControls(double tileWidth)
        {
            // This is the ceiling of Count/2, so every tile fits in two rows; for example, 7
            // vocations give 3 + 1 = 4 columns.
            int requiredCols = (Vocation.OrderedVocations.Count / 2) + (Vocation.OrderedVocations.Count % 2);

            // Clearing first lets this run again without duplicating tiles or definitions.
            VocationControlGrid.Children.Clear();
            VocationControlGrid.ColumnDefinitions.Clear();
            VocationControlGrid.RowDefinitions.Clear();
            for (int c = 0; c < requiredCols; ++c)
            {
                VocationControlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = tileWidth });
            }

            // Rows are 0.9 of the tile width, so 200-wide tiles get 180-high rows.
            VocationControlGrid.RowDefinitions.Add(new RowDefinition { Height = 0.9 * tileWidth });
            VocationControlGrid.RowDefinitions.Add(new RowDefinition { Height = 0.9 * tileWidth });

            VocationControlGrid.ColumnSpacing = InterVocationSpacing;

            int currentCol = 0;
            int currentRow = 0;
            vocationItems.ForEach(vocation =>
            {
                var control = CreateControlForVocation(vocation);
                VocationControlGrid.Children.Add(control, currentCol, currentRow);

                // Tiles fill row-major: with 4 columns, items 0–3 go in row 0 and the rest go in
                // row 1.
                if (++currentCol == requiredCols)
                {
                    currentCol = 0;
                    ++currentRow;
                }
            });
        }

        void SetupForMinimumWidth()
        {
            // This is used to guarantee that the tile width is at least as long as the (currently) longest vocation name.
            string refString = (from v in Vocation.OrderedVocations select v.Name).OrderByDescending(n => n.Length).First();
            StringLengthReferenceLabel.Text = refString;
        }

        List<VocationSelectionItemViewModel> vocationItems = new List<VocationSelectionItemViewModel>();
    }
}
