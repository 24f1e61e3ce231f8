/*
 * Formats a decimal as pound text for bindings, with any minus sign placed ahead of the £.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// Money text in pounds, en-GB style: 1234.5 gives "£1,234.50", -2 gives "-£2.00".
    /// </summary>
    public class PriceValueConverter : MvxValueConverter<decimal, string>
    {
        protected override string Convert(decimal value, Type targetType, object parameter, CultureInfo culture)
        {
            // The invariant culture fixes "," grouping and "." decimals whatever the device's
            // culture. Formatting the absolute value lets the sign go before the £.
            var amount = Math.Abs(value).ToString("#,0.00", CultureInfo.InvariantCulture);
            return (value < 0 ? "-£" : "£") + amount;
        }
    }
}
