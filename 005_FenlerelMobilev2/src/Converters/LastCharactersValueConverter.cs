using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The last n characters of a text, n being the ConverterParameter (e.g. 4 for a card's last
    /// digits); a shorter text is returned whole, null gives "".
    /// </summary>
    public class LastCharactersValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            var count = System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            return value.Length <= count ? value : value.Substring(value.Length - count);
        }
    }
}
