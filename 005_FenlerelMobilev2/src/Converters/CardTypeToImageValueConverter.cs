using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// A saved card's type letter as the name of its card image: card_visa, card_mastercard,
    /// card_amex, card_maestro, or card_unknown.
    /// </summary>
    public class CardTypeToImageValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (CardTypes.Parse(value))
            {
                case CardType.V:
                    return "card_visa";
                case CardType.M:
                    return "card_mastercard";
                case CardType.A:
                    return "card_amex";
                case CardType.E:
                    return "card_maestro";
                default:
                    return "card_unknown";
            }
        }
    }
}
