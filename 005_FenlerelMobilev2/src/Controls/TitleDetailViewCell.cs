/*
 * Lays out a read-only row as a three-column grid. The black Title label takes the spare width,
 * followed by an image 24 high and the grey Detail label, both sized to their content. Each of the
 * three views is bound to this cell's property of the same name. The cell has no change callbacks
 * and no logic of its own.
 */
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A read-only form row: Title on the left, Detail (with an optional Image before it) on the
    /// right.
    /// </summary>
    public class TitleDetailViewCell : ViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(TitleDetailViewCell), null);

        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create(nameof(Detail), typeof(string), typeof(TitleDetailViewCell), null);

        /// <summary>
        /// There is no change callback, unlike PushPageViewCell's Image, so the image view is
        /// always in the grid even when no source is set.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(TitleDetailViewCell), null);

        public TitleDetailViewCell()
        {
            var titleLabel = new Label { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center };
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            // Only the height is requested, so the width is left to the image itself.
            var image = new Image { HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            // Xamarin.Forms.Image is written out because, inside this class, the simple name Image
            // refers to the ImageSource property.
            image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));
            var detailLabel = new Label { TextColor = Color.Gray, VerticalOptions = LayoutOptions.Center };
            detailLabel.SetBinding(Label.TextProperty, new Binding(nameof(Detail), source: this));

            var grid = new Grid { Padding = new Thickness(15, 0), ColumnSpacing = 10 };
            // The title's star column pushes the image and the detail to the right edge of the
            // row.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(titleLabel, 0, 0);
            grid.Children.Add(image, 1, 0);
            grid.Children.Add(detailLabel, 2, 0);
            View = grid;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
