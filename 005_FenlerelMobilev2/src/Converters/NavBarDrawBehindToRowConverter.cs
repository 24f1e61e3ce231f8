using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// MainPageTemplate: the page content's Grid.Row. Drawn behind the nav bar it starts at row 0,
    /// otherwise below the bar in row 1.
    /// </summary>
    public class NavBarDrawBehindToRowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool drawBehind && drawBehind ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
