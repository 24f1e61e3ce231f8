/*
 * Maps an order's numeric status to display text with one switch. The switch mixes OrderState
 * constants with OrderStatus members cast to int, so both sets of values land on the labels shown
 * to customer and staff.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// An order's int status (OrderStatus / OrderState values) as the text shown to customer and
    /// staff.
    /// </summary>
    public class OrderStatusToTextValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // Case labels must be distinct compile-time constants, so the ten values matched here
            // are all different numbers. A new label equal to an existing one will not compile.
            switch (value)
            {
                case OrderState.Received:
                    return "Received";
                case OrderState.Preparing:
                    return "Preparing";
                // ReadyForCollection is shortened to "Ready" on screen.
                case OrderState.ReadyForCollection:
                    return "Ready";
                case OrderState.Rejected:
                    return "Rejected";
                case (int)OrderStatus.CANCELLED:
                    return "Cancelled";
                case OrderState.Collected:
                    return "Collected";
                case (int)OrderStatus.REMOVED:
                    return "Removed";
                case (int)OrderStatus.REFUNDED:
                    return "Refunded";
                case OrderState.TimedOut:
                    return "Timed out";
                case OrderState.PaymentFailed:
                    return "Payment failed";
                // Any value matching none of the ten labels, such as a status added later, shows
                // "Unknown".
                default:
                    return "Unknown";
            }
        }
    }
}
