using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The order deck's negative button text, naming the step MerchantOrdersDeckViewModel's
    /// OnNegativeAction takes: Placed → Rejected, Accepted → Placed, Done → Accepted. Other
    /// statuses have no step and give "".
    /// </summary>
    public class OrderStatusToNegativeActionTextValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((OrderStatus)value)
            {
                case OrderStatus.Placed:
                    return "Reject";
                case OrderStatus.Accepted:
                case OrderStatus.Done:
                    return "Back";
                default:
                    return "";
            }
        }
    }
}
