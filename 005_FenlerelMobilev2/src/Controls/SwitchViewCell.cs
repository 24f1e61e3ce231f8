/*
 * Builds a settings row: a wrapping label for Text in a star column and a Switch in an auto
 * column, both bound to this cell's own properties. The switch is bound two-way to IsToggled, and
 * IsToggled defaults to two-way binding. A toggle therefore flows from the switch through the cell
 * to whatever property the cell itself is bound to. The label's size follows FontSize.
 */
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A row with a wrapping Text and a switch kept two-way in IsToggled.
    /// </summary>
    public class SwitchViewCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchViewCell), null);

        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchViewCell), false, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SwitchViewCell), -1d,
                defaultValueCreator: bindable => Device.GetNamedSize(NamedSize.Default, typeof(Label)));

        public SwitchViewCell()
        {
            var textLabel = new Label { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.WordWrap };
            textLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            textLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            // This binding is also two-way, with the cell as its source, so each user toggle is
            // written back to IsToggled.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));

            var grid = new Grid { Padding = new Thickness(15, 5), ColumnSpacing = 10 };
            // The star column lets the text wrap within the width the switch leaves.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(textLabel, 0, 0);
            grid.Children.Add(toggle, 1, 0);
            View = grid;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        /// <summary>
        /// The converter lets XAML set FontSize by name, such as Small or Large, as well as by
        /// number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
    }
}
