/*
 * Gender codes, each with a Description attribute giving its readable name.
 */
using System.ComponentModel;

namespace Fenlerel.Legacy.Infrastructure.Common
{
    public enum GenderType
    {
        [Description("Male")] M = 0,
        [Description("Female")] F = 1,
        [Description("Other")] O = 3
    }
}
