/*
 * Arranges the items of a bound collection in a grid of fixed-size cells inside GridContainer,
 * with the column count worked out from the allocated width. The first positive size, a later
 * change of size, or a new ItemsSource or ItemTemplate after that first size leads to
 * LayoutContentGridChildren. That method picks the column count and splits the leftover width
 * according to StretchType, then passes the results to InsertGridContentViews, which rebuilds
 * every row and child. currentSize is the shared state that holds back layout until a real size is
 * known. Selections on VocationTile views are passed on through ItemSelected together with the
 * tile's bound item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MarketingMobileApp.Enums;
using MarketingMobileApp.EventArguments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridViewControl : ContentView
    {
        /// <summary>
        /// ItemsSource and ItemTemplate share the ItemsChanged callback, so replacing either one
        /// rebuilds the whole grid once a size is known.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(GridViewControl),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: ItemsChanged
        );

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(GridViewControl),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: ItemsChanged
        );

        public static readonly BindableProperty InterRowSpacingProperty = BindableProperty.Create(
            nameof(InterRowSpacing),
            typeof(double),
            typeof(GridViewControl),
            0.0,
            BindingMode.OneWay
        );

        public static readonly BindableProperty InterColumnSpacingProperty = BindableProperty.Create(
            nameof(InterColumnSpacing),
            typeof(double),
            typeof(GridViewControl),
            0.0,
            BindingMode.OneWay
        );

        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(
            nameof(ItemWidth),
            typeof(double),
            typeof(GridViewControl),
            0.0,
            BindingMode.OneWay
        );

        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(
            nameof(ItemHeight),
            typeof(double),
            typeof(GridViewControl),
            0.0,
            BindingMode.OneWay
        );

        public static readonly BindableProperty StretchProperty = BindableProperty.Create(
            "Stretch",
            typeof(GridViewControlStretchType),
            typeof(GridViewControl),
            GridViewControlStretchType.NoStretchCenterContent,
            BindingMode.OneWay
        );

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
        
        public double InterRowSpacing
        {
            get => (double)GetValue(InterRowSpacingProperty);
            set => SetValue(InterRowSpacingProperty, value);
        }

        public double InterColumnSpacing
        {
            get => (double) GetValue(InterColumnSpacingProperty);
            set => SetValue(InterColumnSpacingProperty, value);
        }

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public GridViewControlStretchType StretchType
        {
            get => (GridViewControlStretchType) GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        /// <summary>
        /// This is a plain property rather than a bindable one, and it is read only while views are
        /// being created. Changing it affects only the next rebuild.
        /// </summary>
        public bool SelectionEnabled { get; set; }
        public event EventHandler<ItemEventArgs<object>> ItemSelected;

        /// <summary>
        /// Holds the last positive size that was allocated. It stays default(Size) until then,
        /// which ItemsChanged treats as "not laid out yet".
        /// </summary>
        private Size currentSize;
        
        public GridViewControl()
        {
            SelectionEnabled = true;
            
            InitializeComponent();
        }

        /// <summary>
        /// The sender is the tile that raised the selection, and Item is the object bound to that
        /// tile. Nothing happens when there are no subscribers.
        /// </summary>
        public void HandleItemSelected(object sender, object item)
        {
            ItemSelected?.Invoke(sender, new ItemEventArgs<object>
            {
                Item = item
            });
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Items or a template set after the first layout are laid out at the current size.
            var control = (GridViewControl)bindable;
            if (control.currentSize != default(Size))
            {
                control.LayoutContentGridChildren();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A zero or negative size leaves currentSize unchanged, so a control that has not been
            // measured yet keeps postponing layout.
            if ((width > 0) && (height > 0))
            {
                var newSize = new Size(width, height);

                // A change of size, ItemsSource or ItemTemplate triggers a rebuild; setting the
                // sizing properties alone does not lay the grid out again.
                if (currentSize != newSize)
                {
                    // only do a layout update if our size has changed
                    currentSize = newSize;
                    LayoutContentGridChildren();
                }
            }
        }

        private void LayoutContentGridChildren()
        {
            double singleItemWidth = ItemWidth + InterColumnSpacing;
            // Each column is counted with its spacing, so 360 wide, ItemWidth 100 and spacing 10
            // give 110 per column, 3 columns and 30 left over. At least one column is kept.
            int maximumColumnCount = Math.Max(1, (int)(currentSize.Width / singleItemWidth));
            // This value goes negative when the single kept column is wider than the control. For
            // example, a width of 80 with 110 per column gives -30, which each stretch mode then
            // passes on as padding, gap or column width.
            double remainingSpaceForPadding = currentSize.Width - (maximumColumnCount * singleItemWidth);
            double columnWidth = ItemWidth;
            double interColumnPadding = InterColumnSpacing;
            double controlLeftPadding = 0.0;
            double controlRightPadding = 0.0;
            double rowHeight = ItemHeight;

            // Any value not matched below keeps the starting values: zero left and right padding,
            // ItemWidth columns and InterColumnSpacing gaps.
            switch (StretchType)
            {
                case GridViewControlStretchType.NoStretch:
                    controlLeftPadding = 0.0;
                    // All leftover goes to the right padding, so the columns sit against the left
                    // edge.
                    controlRightPadding = remainingSpaceForPadding;
                    break;
                case GridViewControlStretchType.NoStretchCenterContent:
                    // The leftover is split evenly, so 30 to spare puts 15 on each side and
                    // centres the block of columns.
                    controlRightPadding = remainingSpaceForPadding / 2.0;
                    controlLeftPadding = remainingSpaceForPadding / 2.0;
                    break;
                case GridViewControlStretchType.StretchColumnSpacing:
                    // The leftover is shared among the gaps, one fewer than the columns, so 30
                    // over 3 columns adds 15 to each gap. A single column has no gap to widen.
                    interColumnPadding = InterColumnSpacing + (maximumColumnCount > 1 ? remainingSpaceForPadding / (maximumColumnCount - 1) : 0.0);
                    break;
                case GridViewControlStretchType.StretchColumns:
                    // The leftover is spread across the columns themselves, so 30 over 3 columns
                    // widens each column from 100 to 110. The gaps stay at InterColumnSpacing.
                    columnWidth = ItemWidth + (remainingSpaceForPadding / maximumColumnCount);
                    interColumnPadding = InterColumnSpacing;
                    break;
            }

            // The inter-column padding is set as the grid's ColumnSpacing, so it is not part of the
            // column width.
            InsertGridContentViews(controlLeftPadding, controlRightPadding, interColumnPadding, maximumColumnCount, columnWidth, rowHeight);
        }

        private void InsertGridContentViews(double controlLeftPadding, double controlRightPadding, double interColumnPadding, int maximumColumnCount, double columnWidth, double rowHeight)
        {
             // Every call discards all children and definitions, so each layout makes fresh views
             // from the template and wires fresh selection handlers.
             GridContainer.Children.Clear();
            GridContainer.Padding = new Thickness(controlLeftPadding, 0, controlRightPadding, 0);
            GridContainer.RowSpacing = InterRowSpacing;
            GridContainer.ColumnSpacing = interColumnPadding;
            GridContainer.ColumnDefinitions = new ColumnDefinitionCollection();
            GridContainer.RowDefinitions = new RowDefinitionCollection();

            // Columns, padding and spacing are applied before the null check, so an empty grid
            // still has its column layout.
            for (var i = 0; i < maximumColumnCount; i++)
            {
                GridContainer.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(columnWidth)});
            }

            var count = 0;
            var row = 0;

            // Until both ItemsSource and ItemTemplate are set, and with an empty source, there are
            // no rows.
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // count is the column index for the next item. A row definition is added each time
                // count comes back to 0, so 7 items over 3 columns create rows 0, 1 and 2.
                if (count == 0)
                {
                    GridContainer.RowDefinitions.Add(new RowDefinition {Height = new GridLength(rowHeight)});
                }
                
                // The cast yields null whenever the template's root is not a View, and that case
                // throws. Items already added stay in the grid.
                var view = ItemTemplate.CreateContent() as View;

                if (view is null)
                {
                    throw new ArgumentException("GridViewControl ItemTemplate must be a ViewCell for now");
                }
                
                view.BindingContext = item;
                // The handler captures this iteration's item, because a C# foreach variable is new
                // on each pass, so each tile reports its own item.
                if (SelectionEnabled && view is VocationTile tile)
                    tile.OnItemSelected += (sender, args) => HandleItemSelected(sender, item);

                // The view is placed at column count and row row.
                GridContainer.Children.Add(view, count, row);

                count++;
                // count wraps to 0 after the last column. With 3 columns it runs 0, 1, 2, 0, and
                // row goes up on each wrap.
                count %= maximumColumnCount;

                if (count == 0)
                {
                    row++;
                }
            }
        }

    }
}
