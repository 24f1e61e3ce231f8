using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// A colour's alpha as a double (0 to 1), e.g. for an Opacity; anything else is fully opaque.
    /// </summary>
    public class ColorAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color ? color.A : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
