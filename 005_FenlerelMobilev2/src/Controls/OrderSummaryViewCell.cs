/*
 * Shows one past order as a vertical stack of four labels, all fed from the Order property: the
 * venue with an optional terminal, the order reference, the date and the total. The reference and
 * the date are grey.
 */
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.ViewModels;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A past order: venue and terminal, order number, when it was placed and its total.
    /// </summary>
    public class OrderSummaryViewCell : ViewCell
    {
        public static readonly BindableProperty OrderProperty =
            BindableProperty.Create(nameof(Order), typeof(OrderViewModel), typeof(OrderSummaryViewCell), null);

        public OrderSummaryViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label<OrderViewModel>(this, nameof(Order),
                    order => string.IsNullOrEmpty(order.Terminal) ? order.Venue : order.Venue + " - " + order.Terminal),
                CellViews.Label(this, "Order.OrderRef", "Order {0}", Color.Gray),
                CellViews.Label<OrderViewModel>(this, nameof(Order), order => CellViews.Date(order.Date), Color.Gray),
                CellViews.Label<OrderViewModel>(this, nameof(Order), order => CellViews.Price(order.Total)));
        }

        public OrderViewModel Order
        {
            get { return (OrderViewModel)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
    }
}
