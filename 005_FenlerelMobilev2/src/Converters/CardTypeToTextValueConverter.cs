using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Helpers;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// A saved card's type letter (CardType member, e.g. "V") as its [Description], "Visa"; an
    /// unknown letter reads "Unknown", as in OrderSummaryViewModel.
    /// </summary>
    public class CardTypeToTextValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return CardTypes.Parse(value).GetDescriptionFromValue();
        }
    }
}
