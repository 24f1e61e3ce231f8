using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The same colour with alpha 1; paired with ColorAlphaConverter on Opacity to fade a view.
    /// </summary>
    public class ColorOpaqueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color ? Color.FromRgba(color.R, color.G, color.B, 1.0) : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
