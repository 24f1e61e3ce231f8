using System;
using System.Globalization;
using MvvmCross.Converters;
using Fenlerel.Mobile.v2.Helpers;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// Plain text of an HTML fragment (see Helpers.Extensions.HtmlToText); null stays null.
    /// </summary>
    public class HtmlToTextValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.HtmlToText();
        }
    }
}
