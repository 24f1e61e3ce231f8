/*
 * Builds in code the list row for one product: a ViewCell 110 units high that wraps a grid with
 * two columns and three rows. The left column stacks the name, a two-line description and a row
 * holding the price and an unavailable note. The right column holds a rounded 90×90 image that
 * spans all three rows. Each view gets a string set through Bi.ndProperty that names fields such
 * as Quantity, Product.Name, Product.Price and IsClosed. The resource keys "TextGrey" and
 * "MainBlue" must exist in the application resources, or the lookups fail while the cell is built.
 */
using System;
using FFImageLoading.Forms;
using MvvmCross.Forms.Bindings;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TerminalPage : MvxContentPage<TerminalViewModel>
    {        
        private sealed partial class ProductItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The fixed height of 110 fits the 90-unit image frame plus the grid's top and
                // bottom margins of 10 each.
                var cell = new ViewCell { Height = 110d };

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(20d, 10d, 20d, 10d)
                };
                // The Star text column takes whatever width the Auto image column leaves, so long
                // text is truncated and does not push the image aside.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The name and price rows size to their content, and the Star middle row gives the
                // description the height that is left.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(nameLabel, 0);
                Grid.SetRow(nameLabel, 0);
                // The expression in this string prefixes the quantity only when it is non-zero: a
                // Quantity of 3 with the name "Tea" gives "x3 Tea", and a Quantity of 0 gives
                // "Tea".
                nameLabel.SetValue(Bi.ndProperty, "Text If(Quantity!=0,'x'+Quantity+' ','') + Product.Name");
                grid.Children.Add(nameLabel);

                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    TextColor = (Color)Application.Current.Resources["TextGrey"],
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(descriptionLabel, 0);
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetValue(Bi.ndProperty, "Text Product.ProductText");
                grid.Children.Add(descriptionLabel);

                // A horizontal stack keeps the price and the unavailable note side by side in the
                // bottom grid row.
                var priceRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetColumn(priceRow, 0);
                Grid.SetRow(priceRow, 2);

                var priceLabel = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    TextColor = (Color)Application.Current.Resources["TextGrey"]
                };
                Grid.SetColumn(priceLabel, 0);
                Grid.SetRow(priceLabel, 2);
                priceLabel.SetValue(Bi.ndProperty, "Text Product.Price, Converter=Price");
                priceRow.Children.Add(priceLabel);

                var unavailableLabel = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)Application.Current.Resources["MainBlue"],
                    Text = "Product unavailable",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                Grid.SetColumn(unavailableLabel, 0);
                Grid.SetRow(unavailableLabel, 2);
                // The note's text is fixed, and only its visibility is tied to IsClosed through
                // this string.
                unavailableLabel.SetValue(Bi.ndProperty, "IsVisible IsClosed");
                priceRow.Children.Add(unavailableLabel);

                grid.Children.Add(priceRow);

                var imageContainer = new Grid
                {
                    Margin = new Thickness(0d),
                    Padding = new Thickness(0d)
                };
                // The container spans all three rows of column 1, so the width of the Auto column
                // follows the 90-unit frame.
                Grid.SetColumn(imageContainer, 1);
                Grid.SetRow(imageContainer, 0);
                Grid.SetRowSpan(imageContainer, 3);

                var imageFrame = new Frame
                {
                    WidthRequest = 90d,
                    HeightRequest = 90d,
                    Padding = new Thickness(0d),
                    CornerRadius = 8f,
                    IsClippedToBounds = true
                };
                imageFrame.SetValue(Bi.ndProperty, "IsVisible Product.Image, Converter=IsStringNotNullOrEmpty");

                // Loading and errors use the same placeholder, so an image that fails to load
                // looks like one that is still loading.
                var productImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = "icon_product_placeholder",
                    ErrorPlaceholder = "icon_product_placeholder"
                };
                productImage.SetValue(Bi.ndProperty, "Source Product.Image");

                // The frame clips to its bounds with a corner radius of 8, so the AspectFill image
                // is cropped to a rounded 90×90 square.
                imageFrame.Content = productImage;
                imageContainer.Children.Add(imageFrame);
                grid.Children.Add(imageContainer);

                cell.View = grid;
                return cell;
            }
        }
    }
}
