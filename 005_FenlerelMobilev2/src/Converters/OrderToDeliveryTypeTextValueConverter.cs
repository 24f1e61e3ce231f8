using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Helpers;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// An order's DeliveryType (an OrderDelivery member name, e.g. "T" or "TableService") as its
    /// [Description], "Table service". Text that names no member is shown as it is; null gives "".
    /// </summary>
    public class OrderToDeliveryTypeTextValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }

            return Enum.TryParse(value, out OrderDelivery delivery) ? delivery.GetDescriptionFromValue() : value;
        }
    }
}
