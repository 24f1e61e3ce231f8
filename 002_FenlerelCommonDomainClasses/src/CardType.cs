/*
 * Payment card brands, each a one-letter member whose Description attribute gives its display
 * name, plus an Unknown member.
 */
using System.ComponentModel;

namespace Fenlerel.Common.DomainClasses
{
    public enum CardType
    {
        [Description("Visa")]
        V,
        [Description("Mastercard")]
        M,
        [Description("Amex")]
        A,
        [Description("Maestro")]
        E,
        [Description("Unknown")]
        Unknown,
    }
}
