/*
 * A list cell that shows a bound Address as three stacked labels: the nickname, a one-line summary
 * and a grey "Default address" flag. Each label binds to a path on the cell's own Address
 * property.
 */
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A saved address: its nickname, the one-line address and whether it is the default.
    /// </summary>
    public class AddressViewCell : ViewCell
    {
        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(Address), typeof(AddressViewCell), null);

        public AddressViewCell()
        {
            View = CellViews.Stack(
                CellViews.Label(this, "Address.Nickname"),
                CellViews.Label<Address>(this, nameof(Address), address => address.GetSummaryAddress(), Color.Gray),
                CellViews.Flag(this, "Address.IsDefault", "Default address", Color.Gray));
        }

        public Address Address
        {
            get { return (Address)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }
    }
}
