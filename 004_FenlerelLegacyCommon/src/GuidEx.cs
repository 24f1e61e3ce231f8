/*
 * Reports whether a string parses as a Guid; null gives false.
 */
using System;

namespace Fenlerel.Legacy.Common
{
    public static class GuidEx
    {
        public static bool IsGuid(string value)
        {
            Guid x;
            return Guid.TryParse(value, out x);
        }

    }
}
