using System;
using System.Globalization;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Converters;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// Labels for the item cells, each bound to a path on the cell's own bindable property, and
    /// the app's money and date texts.
    /// </summary>
    internal static class CellViews
    {
        private static readonly PriceValueConverter price = new PriceValueConverter();
        private static readonly DateToTextValueConverter date = new DateToTextValueConverter();

        /// <summary>
        /// A label showing the value at path on source (through format, e.g. "Expires {0}").
        /// </summary>
        public static Label Label(BindableObject source, string path, string format = null, Color? color = null)
        {
            var label = NewLabel(color);
            label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(path, source: source, stringFormat: format));
            return label;
        }

        /// <summary>
        /// A label showing text(item) for the item at path on source; empty while it is not a T.
        /// </summary>
        public static Label Label<T>(BindableObject source, string path, Func<T, string> text, Color? color = null)
        {
            var label = NewLabel(color);
            label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(path, source: source, converter: new TextConverter<T>(text)));
            return label;
        }

        /// <summary>
        /// A fixed text shown only while the bool at path on source is true (e.g. "Closed").
        /// </summary>
        public static Label Flag(BindableObject source, string path, string text, Color color)
        {
            var label = NewLabel(color);
            label.Text = text;
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, source: source));
            return label;
        }

        public static string Price(decimal amount)
        {
            return (string)price.Convert(amount, typeof(string), null, CultureInfo.CurrentUICulture);
        }

        public static string Date(DateTime? value)
        {
            return (string)date.Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// The cell's rows, stacked with the usual cell padding.
        /// </summary>
        public static StackLayout Stack(params View[] rows)
        {
            var stack = new StackLayout { Padding = new Thickness(20, 10), Spacing = 2 };
            foreach (var row in rows)
            {
                stack.Children.Add(row);
            }
            return stack;
        }

        private static Label NewLabel(Color? color)
        {
            return new Label
            {
                TextColor = color ?? Color.Black,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }

        private sealed class TextConverter<T> : IValueConverter
        {
            private readonly Func<T, string> text;

            public TextConverter(Func<T, string> text)
            {
                this.text = text;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is T item ? text(item) : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
