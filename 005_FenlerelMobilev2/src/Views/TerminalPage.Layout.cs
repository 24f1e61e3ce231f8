/*
 * Builds the terminal page in code: a grouped product list whose header holds the venue image,
 * names, an expandable description with contact links and an instant-pay row, with checkout and
 * closed-service buttons sharing the bottom row. When a XAML resource or file provider can supply
 * the page, that is loaded instead.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Fenlerel.Mobile.v2.Controls;

namespace Fenlerel.Mobile.v2.Views {
    
    
    public partial class TerminalPage : global::MvvmCross.Forms.Views.MvxContentPage<global::Fenlerel.Mobile.v2.ViewModels.TerminalViewModel> {

        /// <summary>
        /// Set to the page itself and registered as "This" in the name scope.
        /// </summary>
        private TerminalPage This;
        private StretchyListView listView;

        private void __InitComponentRuntime() => global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TerminalPage));

        private sealed partial class ImageGroupHeaderTemplate { internal object[] parentValues; internal TerminalPage root; }
        /// <summary>
        /// Builds each header cell through the page's own LoadGroupHeaderCell.
        /// </summary>
        private sealed class NoImageGroupHeaderTemplate { internal object[] parentValues; internal TerminalPage root; internal object LoadDataTemplate() => root.LoadGroupHeaderCell(); }
        private sealed partial class AndroidGroupHeaderTemplate { internal object[] parentValues; internal TerminalPage root; }
        private sealed partial class ProductItemTemplate { internal object[] parentValues; internal TerminalPage root; }
        
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { 
                    AssemblyName = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(TerminalPage)).Assembly.GetName()
                    , 
                    ResourcePath = "Views/TerminalPage.xaml", 
                    Instance = this}
            )) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }

            var resources = new ResourceDictionary();
            var menuList = new StretchyListView();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("This", this);
            if (StyleId == null) {
                StyleId = "This";
            }
            nameScope.RegisterName("listView", menuList);
            if (menuList.StyleId == null) {
                menuList.StyleId = "listView";
            }
            This = this;
            listView = menuList;
            Resources = resources;

            object FindStaticResource(string key) {
                if (Resources != null && Resources.TryGetValue(key, out var value)) {
                    return value;
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            double NamedFontSize(NamedSize size) {
                return Device.GetNamedSize(size, typeof(Label));
            }

            // Resources
            var imageTemplate = new DataTemplate();
            ((IDataTemplate)imageTemplate).LoadTemplate = new ImageGroupHeaderTemplate {
                parentValues = new object[] { imageTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("imageTemplate", imageTemplate);

            var noImageTemplate = new DataTemplate();
            ((IDataTemplate)noImageTemplate).LoadTemplate = new NoImageGroupHeaderTemplate {
                parentValues = new object[] { noImageTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("noImageTemplate", noImageTemplate);

            var groupDataTemplateSelector = new MenuSubcategoryGroupSelector();
            groupDataTemplateSelector.ImageTemplate = (DataTemplate)FindStaticResource("imageTemplate");
            groupDataTemplateSelector.NoImageTemplate = (DataTemplate)FindStaticResource("noImageTemplate");
            resources.Add("groupDataTemplateSelector", groupDataTemplateSelector);

            var androidImageTemplate = new DataTemplate();
            ((IDataTemplate)androidImageTemplate).LoadTemplate = new AndroidGroupHeaderTemplate {
                parentValues = new object[] { androidImageTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("androidImageTemplate", androidImageTemplate);

            SetValue(Page.IconProperty, (FileImageSource)"icon_home");
            Title = "Venue";

            // Page content
            var mainView = new ContentView();
            mainView.ControlTemplate = (ControlTemplate)FindStaticResource("MainPageTemplate");

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });

            // Menu list
            menuList.GroupHeaderTemplate = (DataTemplate)FindStaticResource("groupDataTemplateSelector");
            Grid.SetRow(menuList, 0);
            menuList.SetBinding(Grid.RowSpanProperty, new Binding("MenuRowSpan"));
            menuList.SelectionMode = ListViewSelectionMode.None;
            menuList.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "ItemsSource MenuList; ItemClick ProductSelected; ContentOffsetY ContentOffsetY");
            menuList.IsGroupingEnabled = true;
            menuList.HasUnevenRows = true;

            // List header
            var header = new StackLayout {
                Padding = new Thickness(10d, 10d, 10d, 10d),
                Spacing = 10d
            };

            var titleImage = new global::FFImageLoading.Forms.CachedImage {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                Margin = new Thickness(-10d, -10d, -10d, 0d),
                HeightRequest = 150d
            };
            titleImage.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Source TitleImage");
            titleImage.LoadingPlaceholder = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_placeholder");
            titleImage.ErrorPlaceholder = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_placeholder");
            header.Children.Add(titleImage);

            var venueNameLabel = new Label {
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = NamedFontSize(NamedSize.Large)
            };
            venueNameLabel.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Text Venue.Name");
            header.Children.Add(venueNameLabel);

            var terminalNameLabel = new Label {
                TextColor = (Color)FindStaticResource("TextDarkGrey"),
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = NamedFontSize(NamedSize.Default)
            };
            terminalNameLabel.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Text TerminalName; IsVisible TerminalName, Converter=IsStringNotNullOrEmpty");
            header.Children.Add(terminalNameLabel);

            // Expandable description
            var expandableStack = new ExpandableStack();

            var summary = new StackLayout {
                Padding = new Thickness(0d),
                Spacing = 10d
            };
            var summaryLabel = new Label {
                TextColor = (Color)FindStaticResource("TextGrey"),
                FontSize = NamedFontSize(NamedSize.Small),
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            summaryLabel.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Text Terminal.Description, Converter=HtmlToText");
            summary.Children.Add(summaryLabel);
            expandableStack.Summary = summary;

            var details = new StackLayout {
                Padding = new Thickness(0d),
                Spacing = 10d
            };
            var descriptionLabel = new Label {
                TextColor = (Color)FindStaticResource("TextGrey"),
                FontSize = NamedFontSize(NamedSize.Small),
                LineBreakMode = LineBreakMode.WordWrap
            };
            descriptionLabel.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Text Terminal.Description, Converter=HtmlToText");
            details.Children.Add(descriptionLabel);

            var links = new StackLayout {
                Padding = new Thickness(0d, 20d, 0d, 20d),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            ExtImageButton CreateLinkButton(string icon, string binding) {
                var button = new ExtImageButton {
                    Source = icon,
                    BackgroundColor = Color.Transparent
                };
                button.ForegroundColor = (Color)FindStaticResource("DarkSeparaterGrey");
                button.HeightRequest = 40d;
                button.WidthRequest = 40d;
                button.Padding = new Thickness(0d);
                button.CornerRadius = 0;
                button.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, binding);
                button.VerticalOptions = LayoutOptions.Center;
                return button;
            }

            links.Children.Add(CreateLinkButton("icon_phone_link", "IsVisible Terminal.Phone, Converter=IsStringNotNullOrEmpty; Command OnPressPhone"));
            links.Children.Add(CreateLinkButton("icon_mail_link", "IsVisible Terminal.Email, Converter=IsStringNotNullOrEmpty; Command OnPressEmail"));
            links.Children.Add(CreateLinkButton("icon_web_link", "IsVisible Terminal.Website, Converter=IsStringNotNullOrEmpty; Command OnPressWeb"));
            links.Children.Add(CreateLinkButton("icon_facebook_link", "IsVisible Terminal.Facebook, Converter=IsStringNotNullOrEmpty; Command OnPressFacebook"));
            links.Children.Add(CreateLinkButton("icon_twitter_link", "IsVisible Terminal.Twitter, Converter=IsStringNotNullOrEmpty; Command OnPressTwitter"));
            details.Children.Add(links);

            var termsLabel = new Label {
                TextColor = (Color)FindStaticResource("TextGrey"),
                FontSize = NamedFontSize(NamedSize.Small),
                LineBreakMode = LineBreakMode.WordWrap
            };
            termsLabel.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Text Terminal.TermsAndConditions, Converter=HtmlToText");
            details.Children.Add(termsLabel);
            expandableStack.Details = details;
            header.Children.Add(expandableStack);

            // Instant pay
            BoxView CreateSeparator() {
                var separator = new BoxView {
                    Margin = new Thickness(-10d, 0d, -10d, 0d),
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 1d
                };
                separator.BackgroundColor = (Color)FindStaticResource("SeparaterGrey");
                return separator;
            }

            var instantPay = new StackLayout {
                Spacing = 0d
            };
            instantPay.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "IsVisible Terminal.InstantPay");
            instantPay.Children.Add(CreateSeparator());

            var instantPayGrid = new Grid {
                HeightRequest = 44d,
                WidthRequest = 300d
            };
            var instantPayTap = new TapGestureRecognizer();
            instantPayTap.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "Command OnInstantPay");
            instantPayGrid.GestureRecognizers.Add(instantPayTap);
            instantPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            instantPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            instantPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });

            var instantPayLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)FindStaticResource("MainBlue"),
                Text = "Instant Pay",
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(instantPayLabel, 1);
            instantPayGrid.Children.Add(instantPayLabel);

            var instantPayArrow = new ExtImage();
            Grid.SetColumn(instantPayArrow, 2);
            instantPayArrow.ForegroundColor = (Color)FindStaticResource("MainBlue");
            instantPayArrow.Source = "icon_right_arrow";
            instantPayArrow.HorizontalOptions = LayoutOptions.Center;
            instantPayGrid.Children.Add(instantPayArrow);
            instantPay.Children.Add(instantPayGrid);

            instantPay.Children.Add(CreateSeparator());
            header.Children.Add(instantPay);

            menuList.Header = header;
            menuList.Footer = new Grid();

            var itemTemplate = new DataTemplate();
            ((IDataTemplate)itemTemplate).LoadTemplate = new ProductItemTemplate {
                parentValues = new object[] { itemTemplate, menuList, mainGrid, mainView, this },
                root = this
            }.LoadDataTemplate;
            menuList.ItemTemplate = itemTemplate;
            mainGrid.Children.Add(menuList);

            // Bottom buttons
            var checkoutButton = new Button();
            Grid.SetRow(checkoutButton, 1);
            checkoutButton.Style = (Style)FindStaticResource("blueButton");
            checkoutButton.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "IsVisible And(!IsCartEmpty, TerminalClosed==false); Command OnCheckout; Text 'Checkout ' + (TotalPrice, Converter=Price)");
            mainGrid.Children.Add(checkoutButton);

            var closedButton = new Button();
            Grid.SetRow(closedButton, 1);
            closedButton.Style = (Style)FindStaticResource("blueButton");
            closedButton.SetValue(global::MvvmCross.Forms.Bindings.Bi.ndProperty, "IsVisible (TerminalClosed==true)");
            closedButton.Text = "Service is Closed";
            mainGrid.Children.Add(closedButton);

            mainView.Content = mainGrid;
            Content = mainView;
        }
    }
}
#pragma warning restore 1591
