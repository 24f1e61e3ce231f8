using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The order deck's positive button text, naming the step MerchantOrdersDeckViewModel's
    /// OnPositiveAction takes: Placed → Accepted, Accepted → Done, Done → Completed. Other
    /// statuses have no step and give "".
    /// </summary>
    public class OrderStatusToActionTextValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((OrderStatus)value)
            {
                case OrderStatus.Placed:
                    return "Accept";
                case OrderStatus.Accepted:
                    return "Ready";
                case OrderStatus.Done:
                    return "Collected";
                default:
                    return "";
            }
        }
    }
}
