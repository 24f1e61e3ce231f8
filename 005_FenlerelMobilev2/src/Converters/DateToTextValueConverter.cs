using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// A DateTime (or a non-null DateTime?) as local short date and time, e.g. "21/03/2021 14:05"
    /// in en-GB. UTC values are turned into local time; unspecified ones are taken as local. Null
    /// gives "".
    /// </summary>
    public class DateToTextValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
            {
                return "";
            }

            var local = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            return local.ToString("g", culture);
        }
    }
}
