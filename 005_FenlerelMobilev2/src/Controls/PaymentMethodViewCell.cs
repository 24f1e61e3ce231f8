/*
 * Renders a saved card as three stacked rows, each bound by a dotted path into the PaymentMethod
 * property: the card name, the expiry date and a grey default-card mark.
 */
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.ViewModels;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A saved card: its name (e.g. "Visa - *1234"), expiry date and whether it is the default.
    /// </summary>
    public class PaymentMethodViewCell : ViewCell
    {
        public static readonly BindableProperty PaymentMethodProperty =
            BindableProperty.Create(nameof(PaymentMethod), typeof(PaymentCardsViewModel), typeof(PaymentMethodViewCell), null);

        public PaymentMethodViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label(this, "PaymentMethod.Name"),
                CellViews.Label(this, "PaymentMethod.ExpiryDate", "Expires {0}", Color.Gray),
                CellViews.Flag(this, "PaymentMethod.IsDefault", "Default card", Color.Gray));
        }

        public PaymentCardsViewModel PaymentMethod
        {
            get { return (PaymentCardsViewModel)GetValue(PaymentMethodProperty); }
            set { SetValue(PaymentMethodProperty, value); }
        }
    }
}
