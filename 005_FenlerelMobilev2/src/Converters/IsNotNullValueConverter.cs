/*
 * Gives a boxed true for any non-null bound value, so a view can show only when its source is set.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    public class IsNotNullValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }
    }
}
