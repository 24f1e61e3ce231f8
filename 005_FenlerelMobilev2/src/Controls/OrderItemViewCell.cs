/*
 * Builds an order-line row in code: a two-column grid whose left column stacks the "quantity x
 * name" label over a grey options label, and whose right column holds the line price. All three
 * labels are made by CellViews.Label from the Product path and a function of the item. The row's
 * colour comes from this cell's own BackgroundColor, which is bound onto the grid.
 */
using System.Linq;
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.ViewModels;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// One order line: quantity and name, the chosen options, and the line price (unit price
    /// times quantity). BackgroundColor colours the row (a ViewCell has none of its own).
    /// </summary>
    public class OrderItemViewCell : ViewCell
    {
        public static readonly BindableProperty ProductProperty =
            BindableProperty.Create(nameof(Product), typeof(OrderViewOrderItem), typeof(OrderItemViewCell), null);

        /// <summary>
        /// Defaults to white. The value reaches the screen only through the grid binding in the
        /// constructor.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(OrderItemViewCell), Color.White);

        public OrderItemViewCell()
        {
            var options = CellViews.Label<OrderViewOrderItem>(this, nameof(Product), OptionsText, Color.Gray);

            // Price is per unit, so the line shows Price × Quantity. For example, a 2.50 item
            // ordered 3 times is passed to CellViews.Price as 7.50.
            var price = CellViews.Label<OrderViewOrderItem>(this, nameof(Product), item => CellViews.Price(item.Price * item.Quantity));
            price.HorizontalOptions = LayoutOptions.End;
            price.HorizontalTextAlignment = TextAlignment.End;

            // The star column gets all the width the auto-sized price column leaves, so the price
            // keeps its natural width at the right edge.
            var grid = new Grid { Padding = new Thickness(20, 10), ColumnSpacing = 10 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var lines = new StackLayout { Spacing = 2 };
            lines.Children.Add(CellViews.Label<OrderViewOrderItem>(this, nameof(Product), item => item.Quantity + " x " + item.Name));
            lines.Children.Add(options);
            grid.Children.Add(lines, 0, 0);
            grid.Children.Add(price, 1, 0);
            // The binding's source is this cell, not its BindingContext, so setting
            // BackgroundColor on the cell recolours the grid.
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(BackgroundColor), source: this));
            View = grid;
        }

        public OrderViewOrderItem Product
        {
            get { return (OrderViewOrderItem)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// The chosen options' names, comma separated ("Large, Extra shot").
        /// </summary>
        private static string OptionsText(OrderViewOrderItem item)
        {
            // A null ProductVariants makes names null and the text empty. A variant whose
            // ProductOption is null adds no names instead of throwing.
            var names = item.ProductVariants?
                .SelectMany(variant => variant.ProductOption ?? Enumerable.Empty<OrderViewProductOption>())
                .Select(option => option.Name);
            return names == null ? "" : string.Join(", ", names);
        }
    }
}
