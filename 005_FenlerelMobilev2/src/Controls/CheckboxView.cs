/*
 * A tappable square check box, built as a grey-bordered Frame around an inset BoxView. The fill's
 * visibility and colour are pushed from the Check and FillColor change callbacks rather than
 * bound. Because those callbacks do not run for default values, the constructor seeds the fill
 * from the current values. Check is two-way by default, so a tap writes the toggled value back to
 * a bound source.
 */
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A square box, filled with FillColor while Check is true; a tap toggles Check.
    /// </summary>
    public class CheckboxView : ContentView
    {
        public static readonly BindableProperty CheckProperty =
            BindableProperty.Create(nameof(Check), typeof(bool), typeof(CheckboxView), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CheckboxView)bindable).fill.IsVisible = (bool)newValue);

        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CheckboxView), Color.FromHex("#00A1E3"),
                propertyChanged: (bindable, oldValue, newValue) => ((CheckboxView)bindable).fill.Color = (Color)newValue);

        private readonly BoxView fill;

        public CheckboxView()
        {
            // Reading Check and FillColor here gives the defaults (false and the blue) unless they
            // are set later, since callbacks skip defaults.
            fill = new BoxView
            {
                Color = FillColor,
                IsVisible = Check,
                Margin = new Thickness(3)
            };
            Content = new Frame
            {
                Padding = 0,
                HasShadow = false,
                CornerRadius = 0,
                BorderColor = Color.FromHex("#A0A0A0"),
                BackgroundColor = Color.Transparent,
                Content = fill
            };

            var tap = new TapGestureRecognizer();
            // Toggling goes through the Check setter, so the callback shows or hides the fill.
            tap.Tapped += (sender, e) => Check = !Check;
            GestureRecognizers.Add(tap);
        }

        public bool Check
        {
            get { return (bool)GetValue(CheckProperty); }
            set { SetValue(CheckProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
    }
}
