/*
 * Builds, in code, the view cell that serves as a group header on the terminal page: a
 * three-column grid holding the group name, a closed-state block with an opening-hours notice, a
 * rounded product image and an arrow icon. LoadDataTemplate creates the elements and wires a tap
 * gesture to a command reached through the ViewModel property of the element named This. It passes
 * the header's binding context as the command parameter. Resource colors and that named reference
 * are resolved through ProvideValue, which joins each element's ancestor chain with parentValues
 * so the markup extensions can search upward. PlatformFontSize supplies the font size for the name
 * labels.
 */
using MvvmCross.Forms.Bindings;
using MvvmCross.Forms.Views;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.ViewModels;

namespace Fenlerel.Mobile.v2.Views {
    public partial class TerminalPage : MvxContentPage<TerminalViewModel> {
        private sealed partial class ImageGroupHeaderTemplate {
            /// <summary>
            /// Returns a new ViewCell on every call, so each header gets its own element tree,
            /// gesture and name scope.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var nameScope = new NameScope();
                // The name scope is attached to the cell before any child is built, and it is
                // handed to every ProvideValue call, so the reference and resource lookups all use
                // one scope.
                NameScope.SetNameScope(cell, nameScope);
                // A height of 90 leaves room for the 80-unit image frame, which is centered
                // vertically.
                cell.Height = 90;

                var grid = new Grid();
                // The target array lists the element first and then its ancestors up to the cell,
                // so the StaticResource lookup for AppleDefaultBackground walks outward from the
                // grid.
                grid.BackgroundColor = (Color)ProvideValue(
                    new StaticResourceExtension { Key = "AppleDefaultBackground" },
                    new object[] { grid, cell },
                    VisualElement.BackgroundColorProperty,
                    nameScope);

                var tap = new TapGestureRecognizer();
                var commandBinding = new BindingExtension();
                // Source is the element resolved under the name This, so the Path below is read
                // from that element rather than from the cell's binding context.
                commandBinding.Source = ProvideValue(
                    new ReferenceExtension { Name = "This" },
                    new object[] { commandBinding, tap, grid, cell },
                    typeof(BindingExtension).GetRuntimeProperty("Source"),
                    nameScope);
                commandBinding.Path = "ViewModel.OnGroupPressCommand";
                // ProvideValue(null) on the BindingExtension yields a Binding built from the
                // Source and Path assigned above, so both must be set before this call.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, ((IMarkupExtension<BindingBase>)commandBinding).ProvideValue(null));
                // The "." path binds the parameter to the cell's whole binding context, so the
                // command receives the group item that was tapped.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The recognizer is attached to the grid, so the whole header row is tappable,
                // including the labels and images that sit on top of it.
                grid.GestureRecognizers.Add(tap);

                // Column 0 takes the remaining width; columns 1 and 2 are fixed at 90 and 40 for
                // the image frame and the arrow.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                var nameLabel = new Label {
                    Padding = new Thickness(20, 0, 0, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                };
                // nameLabel and closedLayout both sit in column 0; the string given to
                // Bi.ndProperty names !IsClosed for this label and IsClosed for closedLayout.
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetValue(Bi.ndProperty, "Text Name; IsVisible !IsClosed");
                nameLabel.FontSize = PlatformFontSize();
                grid.Children.Add(nameLabel);

                var closedLayout = new StackLayout();
                Grid.SetColumn(closedLayout, 0);
                closedLayout.SetValue(Bi.ndProperty, "IsVisible IsClosed");

                var closedNameLabel = new Label {
                    Padding = new Thickness(20, 0, 0, 0),
                    TextColor = Color.Black,
                };
                closedNameLabel.SetValue(Bi.ndProperty, "Text Name");
                closedNameLabel.VerticalOptions = LayoutOptions.Center;
                closedNameLabel.FontSize = PlatformFontSize();
                closedLayout.Children.Add(closedNameLabel);

                var hoursLabel = new Label {
                    Padding = new Thickness(20, 0, 0, 0),
                };
                hoursLabel.TextColor = (Color)ProvideValue(
                    new StaticResourceExtension { Key = "MainBlue" },
                    new object[] { hoursLabel, closedLayout, grid, cell },
                    Label.TextColorProperty,
                    nameScope);
                // The text is fixed English, and this label uses the platform's Small named size
                // instead of PlatformFontSize.
                hoursLabel.Text = "Please check our opening hours";
                hoursLabel.VerticalOptions = LayoutOptions.Center;
                hoursLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                closedLayout.Children.Add(hoursLabel);
                grid.Children.Add(closedLayout);

                // An 80 by 80 frame fits inside the 90-wide column and the 90-high cell.
                var imageFrame = new Frame {
                    WidthRequest = 80,
                    HeightRequest = 80,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(imageFrame, 1);
                Grid.SetRow(imageFrame, 0);
                imageFrame.Padding = new Thickness(0);
                imageFrame.CornerRadius = 8;
                // Zero padding plus clipping lets the AspectFill image fill the frame up to its
                // radius-8 corners and be cut off there.
                imageFrame.IsClippedToBounds = true;

                var productImage = new global::FFImageLoading.Forms.CachedImage {
                    Aspect = Aspect.AspectFill,
                };
                productImage.SetValue(Bi.ndProperty, "Source Image");
                // The same placeholder resource is shown while the image loads and after a load
                // fails.
                productImage.LoadingPlaceholder = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_product_placeholder");
                productImage.ErrorPlaceholder = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_product_placeholder");
                imageFrame.Content = productImage;
                grid.Children.Add(imageFrame);

                var arrowImage = new ExtImage();
                Grid.SetColumn(arrowImage, 2);
                arrowImage.ForegroundColor = (Color)ProvideValue(
                    new StaticResourceExtension { Key = "MainBlue" },
                    new object[] { arrowImage, grid, cell },
                    typeof(ExtImage).GetRuntimeProperty("ForegroundColor"),
                    nameScope);
                arrowImage.VerticalOptions = LayoutOptions.Center;
                arrowImage.HorizontalOptions = LayoutOptions.Center;
                arrowImage.Source = ImageSource.FromFile("icon_right_arrow");
                // The string names Expanded and ShowExpanded, with rotations of 180 and 0.
                arrowImage.SetValue(Bi.ndProperty, "Rotation If(Expanded, 180, 0); IsVisible ShowExpanded");
                arrowImage.WidthRequest = 32;
                arrowImage.HeightRequest = 32;
                grid.Children.Add(arrowImage);

                cell.View = grid;
                return cell;
            }

            private object ProvideValue(IMarkupExtension extension, object[] targets, object targetProperty, INameScope nameScope) {
                // The array is sized for both inputs: for example, four targets and two parent
                // values give six slots, with the targets at 0–3 and parentValues at 4–5, so the
                // innermost element comes first.
                var values = new object[targets.Length + parentValues.Length];
                Array.Copy(targets, 0, values, 0, targets.Length);
                Array.Copy(parentValues, 0, values, targets.Length, parentValues.Length);
                var valueTarget = new SimpleValueTargetProvider(values, targetProperty, nameScope);
                var serviceProvider = new XamlServiceProvider();
                // One provider is registered for both IProvideValueTarget and IReferenceProvider,
                // which lets StaticResourceExtension see the target chain and ReferenceExtension
                // look up names.
                serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
                serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
                return extension.ProvideValue(serviceProvider);
            }

            /// <summary>
            /// iOS gets 18, Android gets 16, and any other platform gets 0.
            /// </summary>
            private static double PlatformFontSize() {
                switch (Device.RuntimePlatform) {
                    case Device.iOS:
                        return 18;
                    case Device.Android:
                        return 16;
                    default:
                        return 0;
                }
            }
        }
    }
}
