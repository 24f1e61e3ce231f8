/*
 * Repeat periods from none to yearly, each a single letter with a Description display name.
 */
using System.ComponentModel;
namespace Fenlerel.Common.DomainClasses
{
    public enum RepeatInterval
    {
        [Description("None")]
        N,
        [Description("Day")]
        D,
        [Description("Week")]
        W,
        [Description("Month")]
        M,
        [Description("Year")]
        Y,
    }
}
