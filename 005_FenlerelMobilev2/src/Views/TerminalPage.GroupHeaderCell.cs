/*
 * Builds the header cell for a grouped list on TerminalPage. The cell is 44 units tall, and its
 * grid holds a name label, a stacked alternative (the name plus an opening-hours hint), and an
 * arrow image. Tapping anywhere on the grid sends the row's item to the page view model's
 * group-press command. Colours are looked up through GetResourceColor, and the name font size
 * comes from GroupFontSize.
 */
using MvvmCross;
using MvvmCross.Forms.Bindings;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Common.DataEntities;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views
{
    public partial class TerminalPage : MvxContentPage<TerminalViewModel>
    {
        private ViewCell LoadGroupHeaderCell()
        {
            var cell = new ViewCell { Height = 44d };

            var grid = new Grid
            {
                BackgroundColor = GetResourceColor("AppleDefaultBackground")
            };

            var tap = new TapGestureRecognizer();
            // The command is bound with the page itself as source, because the cell's own binding
            // context is the group item, not the view model.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.OnGroupPressCommand", source: this));
            // Binding "." passes the whole item the grid inherits from the cell as the command
            // parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tap);

            // Column 0 stretches over whatever width is left after column 1 takes a fixed 40 units
            // for the 32-unit arrow.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40d) });

            var nameLabel = new Label
            {
                Padding = new Thickness(20d, 0d, 0d, 0d),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = GroupFontSize()
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetValue(Bi.ndProperty, "Text Name; IsVisible !IsClosed");
            grid.Children.Add(nameLabel);

            var closedLayout = new StackLayout();
            // closedLayout shares column 0 with nameLabel; the strings set on Bi.ndProperty for
            // the two name IsVisible with IsClosed and !IsClosed respectively.
            Grid.SetColumn(closedLayout, 0);
            closedLayout.SetValue(Bi.ndProperty, "IsVisible IsClosed");

            var closedNameLabel = new Label
            {
                Padding = new Thickness(20d, 0d, 0d, 0d),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = GroupFontSize()
            };
            closedNameLabel.SetValue(Bi.ndProperty, "Text Name");
            closedLayout.Children.Add(closedNameLabel);

            var openingHoursLabel = new Label
            {
                Padding = new Thickness(20d, 0d, 0d, 0d),
                TextColor = GetResourceColor("MainBlue"),
                Text = "Please check our opening hours",
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            closedLayout.Children.Add(openingHoursLabel);

            // Added after nameLabel, so it is drawn on top of it in the shared cell.
            grid.Children.Add(closedLayout);

            var arrowImage = new ExtImage
            {
                ForegroundColor = GetResourceColor("MainBlue"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = "icon_right_arrow",
                WidthRequest = 32d,
                HeightRequest = 32d
            };
            Grid.SetColumn(arrowImage, 1);
            arrowImage.SetValue(Bi.ndProperty, "Rotation If(Expanded, 180, 0); IsVisible ShowExpanded");
            grid.Children.Add(arrowImage);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Checks the page's own Resources first and falls back to the application's. The cast
        /// throws if the value found is not a Color, and the application indexer throws if the key
        /// is absent there too.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }

        private static double GroupFontSize()
        {
            // iOS gets 18 and Android 16; any other platform gets 0.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 18d;
                case Device.Android:
                    return 16d;
                default:
                    return default(double);
            }
        }
    }
}
