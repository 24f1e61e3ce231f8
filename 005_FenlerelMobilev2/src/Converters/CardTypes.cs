using System;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Mobile.v2.Converters
{
    internal static class CardTypes
    {
        /// <summary>
        /// The CardType a type letter names (case-sensitive, as the server sends it); Unknown for
        /// null or any other text.
        /// </summary>
        public static CardType Parse(string letter)
        {
            return letter != null && Enum.TryParse(letter, out CardType type) && Enum.IsDefined(typeof(CardType), type)
                ? type
                : CardType.Unknown;
        }
    }
}
