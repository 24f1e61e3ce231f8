using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// MainPageTemplate: the page content's Grid.RowSpan. Drawn behind the nav bar it covers both
    /// rows, otherwise only its own.
    /// </summary>
    public class NavBarDrawBehindToRowSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool drawBehind && drawBehind ? 2 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
