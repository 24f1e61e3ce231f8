/*
 * Builds a navigation row as a three-column grid: a 24×24 icon, the Text label taking the
 * remaining width, and a fixed blue right-arrow image. The icon's source and the label's text are
 * bound to this cell's own Image and Text properties. The ImageProperty change callback sets the
 * icon's visibility through HasImage, so the icon shows only once a usable source is set.
 */
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A row that opens another page when tapped (Cell.Tapped): an optional icon, the Text and a
    /// right arrow.
    /// </summary>
    public class PushPageViewCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PushPageViewCell), null);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(PushPageViewCell), null,
                propertyChanged: (bindable, oldValue, newValue) => ((PushPageViewCell)bindable).icon.IsVisible = HasImage((ImageSource)newValue));

        /// <summary>
        /// Kept as a field so the static ImageProperty callback can reach this instance's icon.
        /// </summary>
        private readonly Image icon;

        public PushPageViewCell()
        {
            icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            // Xamarin.Forms.Image is spelled out because, inside this class, the simple name Image
            // refers to the ImageSource property.
            icon.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));
            // Tail truncation keeps long text on one line.
            var textLabel = new Label { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
            textLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            var arrow = new ExtImage
            {
                Source = "icon_right_arrow",
                ForegroundColor = Color.FromHex("#00A1E3"),
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center
            };

            var grid = new Grid { Padding = new Thickness(15, 0), ColumnSpacing = 10 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(icon, 0, 0);
            grid.Children.Add(textLabel, 1, 0);
            grid.Children.Add(arrow, 2, 0);
            View = grid;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// `Image=""` gives a file source with no file: the icon column then stays empty.
        /// </summary>
        private static bool HasImage(ImageSource source)
        {
            // Returns false for null and for a file source whose File is null or empty. Any other
            // source, such as a URI or stream source, returns true.
            return source != null && !(source is FileImageSource file && string.IsNullOrEmpty(file.File));
        }
    }
}
