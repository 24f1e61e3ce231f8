/*
 * Tests the bound value's ToString text: null gives false, while whitespace or a non-string such
 * as 0 gives true.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    public class IsStringNotNullOrEmptyValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }
    }
}
