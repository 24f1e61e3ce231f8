/*
 * Converts a DateTime to whole Unix seconds, treating Unspecified kind as local time and rounding
 * half-seconds to even.
 */
using System;

namespace Fenlerel.Legacy.Common
{
    public static class DateTimeExtensions
    {
        public static long ToUnixEpochDate(this DateTime date)
            => (long)Math.Round((date.ToUniversalTime() -
                                 new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero))
                                .TotalSeconds);
    }
}
