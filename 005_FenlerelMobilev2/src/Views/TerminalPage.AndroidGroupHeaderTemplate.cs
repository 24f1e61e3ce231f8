/*
 * Builds, in code, the list cell used as a group header: a grid with the group name, an optional
 * rounded image and an arrow. When the group is closed, a second name label with an opening-hours
 * notice takes the name's place. Tapping the header calls the page view model's group-press
 * command with the group item. Colours come from the enclosing page's resources when it can be
 * found, and from the application's resources otherwise.
 */
using System.Linq;
using FFImageLoading.Forms;
using MvvmCross.Forms.Bindings;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class TerminalPage : MvxContentPage<TerminalViewModel>
    {
        private sealed partial class AndroidGroupHeaderTemplate
        {
            /// <summary>
            /// Returns a new ViewCell on each call, so every header row gets its own grid and
            /// labels. The bindings resolve against each row's own context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // page is null when parentValues is null or holds no TerminalPage. The colour
                // lookups below then go straight to the application resources.
                var page = parentValues?.OfType<TerminalPage>().FirstOrDefault();

                var grid = new Grid
                {
                    BackgroundColor = (Color)FindResource(page, "AppleDefaultBackground"),
                    MinimumHeightRequest = 44d
                };

                var tapGesture = new TapGestureRecognizer();
                // The command is bound with the page as its source, so it resolves through the
                // page's ViewModel rather than the row's item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.OnGroupPressCommand", source: page));
                // "." passes the row's own binding context, the group, as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                // The star column takes whatever width is left after the fixed 90 and 40 columns.
                // Those hold the 80-wide image frame and the 32-wide arrow with some spare room.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40d) });

                var nameLabel = new Label
                {
                    Padding = new Thickness(20d, 0d, 0d, 0d),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = PlatformFontSize()
                };
                Grid.SetColumn(nameLabel, 0);
                // This label and closedLayout below both sit in column 0 and carry opposite
                // IsClosed conditions. Only one of the two shows for a given group.
                nameLabel.SetValue(Bi.ndProperty, "Text Name; IsVisible !IsClosed");
                grid.Children.Add(nameLabel);

                var closedLayout = new StackLayout();
                Grid.SetColumn(closedLayout, 0);
                closedLayout.SetValue(Bi.ndProperty, "IsVisible IsClosed");

                var closedNameLabel = new Label
                {
                    Padding = new Thickness(20d, 0d, 0d, 0d),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = PlatformFontSize()
                };
                closedNameLabel.SetValue(Bi.ndProperty, "Text Name");
                closedLayout.Children.Add(closedNameLabel);

                var openingHoursLabel = new Label
                {
                    Padding = new Thickness(20d, 0d, 0d, 0d),
                    TextColor = (Color)FindResource(page, "MainBlue"),
                    Text = "Please check our opening hours",
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                closedLayout.Children.Add(openingHoursLabel);
                grid.Children.Add(closedLayout);

                var imageFrame = new Frame
                {
                    Margin = new Thickness(0d, 5d, 0d, 5d),
                    WidthRequest = 80d,
                    HeightRequest = 80d,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0d),
                    CornerRadius = 8f,
                    IsClippedToBounds = true
                };
                Grid.SetColumn(imageFrame, 1);
                Grid.SetRow(imageFrame, 0);
                // With the converter, the frame is shown only when the Image string has content,
                // so groups without an image leave column 1 empty.
                imageFrame.SetValue(Bi.ndProperty, "IsVisible Image, Converter=IsStringNotNullOrEmpty");

                var groupImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = "icon_product_placeholder",
                    ErrorPlaceholder = "icon_product_placeholder"
                };
                // The placeholder icon covers both the loading period and a failed load of this
                // source.
                groupImage.SetValue(Bi.ndProperty, "Source Image");
                imageFrame.Content = groupImage;
                grid.Children.Add(imageFrame);

                var arrowImage = new ExtImage
                {
                    ForegroundColor = (Color)FindResource(page, "MainBlue"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = "icon_right_arrow",
                    WidthRequest = 32d,
                    HeightRequest = 32d
                };
                Grid.SetColumn(arrowImage, 2);
                // The arrow turns 180 degrees while Expanded is true and sits at 0 otherwise.
                // ShowExpanded alone decides whether it is drawn.
                arrowImage.SetValue(Bi.ndProperty, "Rotation If(Expanded, 180, 0); IsVisible ShowExpanded");
                grid.Children.Add(arrowImage);

                return new ViewCell { View = grid };
            }

            private static double PlatformFontSize()
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return 18d;
                    case Device.Android:
                        return 16d;
                    default:
                        // Platforms other than iOS and Android get 0 here.
                        return default(double);
                }
            }

            private static object FindResource(VisualElement root, string key)
            {
                // The page's own dictionary wins over the application's for the same key. A null
                // root skips straight to the application lookup.
                if (root?.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;

                return Application.Current.Resources[key];
            }
        }
    }
}
