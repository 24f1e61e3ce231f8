using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Plugin.Messenger;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.KeyboardHelper;
using Xunit;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Host;
using Fenlerel.Mobile.v2;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Tests.App
{
    // Jobs 7, 8, 9, 63-66: the nav bar, push notifications, settings, location, storage and keyboard, analytics, Benefits.
    public class AppWideTests
    {
        /// <summary>
        /// The terminal id that AddOrder puts on its orders and that PlaceInstantPayAsync loads;
        /// both helpers must use the same value.
        /// </summary>
        static readonly Guid Counter = new Guid("33333333-0000-0000-0000-000000000002");

        /// <summary>
        /// Job7: the search typed on an event page must be published once as a NavBarSearchMessage
        /// by the time Back has returned to Home.
        /// </summary>
        [Fact]
        public async Task Job7_NavBarSearchPublishesItsTextAndBackClosesThePage()
        {
            await using var phone = await Phone.StartAsync();
            var events = await EventPageAsync(phone);
            var searches = new List<string>();
            // Each published message's text is added to searches, which must end as just the typed
            // text.
            var token = phone.Resolve<IMvxMessenger>().Subscribe<NavBarSearchMessage>(m => searches.Add(m.Text));

            await phone.Ui(() => NavButton(events, "icon_search").Tap());
            var box = await phone.WaitFor(() => events.Find<Entry>(e => e.Placeholder == "Search"), "the search box");
            await phone.Ui(() => box.Text = "quiz");
            // The "<" text is the bar's back button.
            await phone.Ui(() => events.TapText("<"));

            await phone.Shown<HomePage>();
            Assert.Equal(new[] { "quiz" }, searches);
            // MvvmCross drops a subscription once its token is collected, so GC.KeepAlive keeps
            // the token reachable until the assertions have run.
            GC.KeepAlive(token);
        }

        /// <summary>
        /// The cross button must take the search box off the page, empty its text and bring the
        /// search button back.
        /// </summary>
        [Fact]
        public async Task Job7_ClosingSearchHidesTheBoxAndClearsItsText()
        {
            await using var phone = await Phone.StartAsync();
            var events = await EventPageAsync(phone);
            await phone.Ui(() => NavButton(events, "icon_search").Tap());
            var box = await phone.WaitFor(() => events.Find<Entry>(e => e.Placeholder == "Search"), "the search box");
            await phone.Ui(() => box.Text = "quiz");

            await phone.Ui(() => NavButton(events, "icon_cross").Tap());

            Assert.Null(await phone.Ui(() => events.Find<Entry>(e => e.Placeholder == "Search")));
            // box still refers to the removed Entry, so its Text can be read after it has left the
            // page.
            Assert.Equal("", await phone.Ui(() => box.Text));
            Assert.NotNull(await phone.Ui(() => NavButton(events, "icon_search")));
        }

        /// <summary>
        /// Rows: opacity 0 at an offset of 150, 0.5 at 190 and 1 at 400. With the search box open
        /// it is 1 even at 150.
        /// </summary>
        [Theory]
        [InlineData(150f, false, 0.0)]
        [InlineData(190f, false, 0.5)]
        [InlineData(400f, false, 1.0)]
        [InlineData(150f, true, 1.0)] // with the search box open the bar stays opaque
        public async Task Job7_BarFadesInAsTheListScrolls(float offset, bool searching, double opacity)
        {
            await using var phone = await Phone.StartAsync();
            var events = await EventPageAsync(phone);
            if (searching)
                await phone.Ui(() => NavButton(events, "icon_search").Tap());

            // Setting ContentOffsetY directly stands in for the user scrolling the
            // StretchyListView.
            await phone.Ui(() => events.Find<StretchyListView>().ContentOffsetY = offset);

            // The bar's background is the InputTransparent BoxView; its opacity is compared to two
            // decimal places.
            Assert.Equal(opacity, await phone.Ui(() => events.Find<BoxView>(b => b.InputTransparent).Opacity), 2);
        }

        /// <summary>
        /// Home's bar must offer Scan and the settings button but no back button.
        /// </summary>
        [Fact]
        public async Task Job7_HomeBarHasCameraAndHelpButNoBack()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var home = await phone.Shown<HomePage>();

            Assert.NotNull(await phone.Ui(() => home.FindText("Scan")));
            Assert.NotNull(await phone.Ui(() => NavButton(home, "icon_settings")));
            Assert.Null(await phone.Ui(() => home.FindText("<")));
        }

        /// <summary>
        /// Job8: an opened notification that carries an order id must ask a confirm showing the
        /// body text. Answering "View Order" opens that order's details inside the My Orders tab.
        /// </summary>
        [Fact]
        public async Task Job8_PushNotificationViewOrderOpensItsDetailsOnMyOrders()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            // The order is made in the server state, and its id goes into the payload as text, as
            // a push message would carry it.
            var order = AddOrder(phone, "ann@example.com");

            UserDialogs.Answers.Enqueue("View Order");
            await phone.Ui(() => Push().RaiseNotificationOpened(new Dictionary<string, object>
            {
                ["title"] = "Order update", ["body"] = "Your order #1001 is ready", ["orderEntityID"] = order.ToString()
            }));

            var details = await phone.Shown<OrderDetailsPage>();
            await phone.WaitFor(() => details.FindText("1001"), "the order number");
            // The details page must sit under the My Orders tab, so the TabbedPage's current tab
            // title is checked.
            Assert.Equal("My Orders", await phone.Ui(() => ((TabbedPage)Application.Current.MainPage).CurrentPage.Title));
            Assert.Equal("Your order #1001 is ready", UserDialogs.Shown.Last(d => d.Kind == UserDialogs.DialogKind.Confirm).Message);
        }

        /// <summary>
        /// Uses the received event rather than the opened one. Without orderEntityID no confirm is
        /// shown at all; with one, answering Close keeps Home shown.
        /// </summary>
        [Theory]
        [InlineData(false, "View Order")] // no order in the notification: nothing is asked
        [InlineData(true, "Close")]
        public async Task Job8_NotificationWithoutOrderOrClosedStaysOnHome(bool withOrder, string answer)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var data = new Dictionary<string, object> { ["title"] = "Hello", ["body"] = "News" };
            if (withOrder)
                data["orderEntityID"] = AddOrder(phone, "ann@example.com").ToString();

            UserDialogs.Answers.Enqueue(answer);
            await phone.Ui(() => Push().RaiseNotificationReceived(data));

            // A fixed half-second wait, since the test checks that nothing happens and there is no
            // change to poll for.
            await Task.Delay(500);
            Assert.IsType<HomePage>(await phone.Ui(() => phone.Start.Platform.ShownPage));
            Assert.Equal(withOrder ? 1 : 0, UserDialogs.Shown.Count(d => d.Kind == UserDialogs.DialogKind.Confirm));
        }

        /// <summary>
        /// Job9: Support in Settings opens an HtmlViewerPage titled Support whose HTML mentions it.
        /// </summary>
        [Fact]
        public async Task Job9_HelpButtonOpensSettingsAndSupportShowsItsPage()
        {
            await using var phone = await Phone.StartAsync();
            var settings = await SettingsAsync(phone);

            await phone.Ui(() => settings.TapText("Support"));

            var page = await phone.Shown<HtmlViewerPage>();
            await phone.WaitFor(() => page.FindText("Support"), "the page title");
            // The web view's Source is cast to HtmlWebViewSource; its Html must contain the item
            // name.
            Assert.Contains("Support", await phone.Ui(() => ((HtmlWebViewSource)page.Find<WebView>().Source).Html));
        }

        [Theory]
        [InlineData("How to Order")]
        [InlineData("Terms and Conditions")]
        [InlineData("Privacy Policy")]
        public async Task Job9_InformationPagesShowTheirHtml(string item)
        {
            await using var phone = await Phone.StartAsync();
            var settings = await SettingsAsync(phone);

            await phone.Ui(() => settings.TapText(item));

            var page = await phone.Shown<HtmlViewerPage>();
            await phone.WaitFor(() => page.FindText(item), "the page title");
            Assert.Contains(item, await phone.Ui(() => ((HtmlWebViewSource)page.Find<WebView>().Source).Html));
        }

        /// <summary>
        /// Introduction reopens the tutorial. Skip must lead to a new Home that loads its three
        /// venues.
        /// </summary>
        [Fact]
        public async Task Job9_IntroductionReopensTheTutorial()
        {
            await using var phone = await Phone.StartAsync();
            var settings = await SettingsAsync(phone);

            await phone.Ui(() => settings.TapText("Introduction"));
            var tutorial = await phone.Shown<TutorialPage>();
            await phone.Ui(() => tutorial.TapText("Skip"));

            var home = await phone.Shown<HomePage>();
            await phone.WaitFor(() => home.Elements().OfType<VenueViewCell>().Count() == 3, "the venues on the new Home");
        }

        /// <summary>
        /// Choosing another environment must show it on the settings row, set GlobalSettings and
        /// end the session.
        /// </summary>
        [Fact]
        public async Task Job9_EnvironmentSwitchLogsOut()
        {
            await using var phone = await Phone.StartAsync();
            var settings = await SettingsAsync(phone);
            await phone.SignUpAsync();
            try
            {
                // The queued answer picks UAT from the environment chooser raised by the tap.
                UserDialogs.Answers.Enqueue("UAT");
                await phone.Ui(() => settings.TapText("Environment (Local)"));

                await phone.WaitFor(() => settings.FindText("Environment (UAT)"), "the new environment shown");
                Assert.Equal(EnvironmentType.UAT, GlobalSettings.Instance.Environment);
                await phone.WaitFor(() => !phone.Resolve<IAuthenticationService>().IsLoggedIn, "logged out");
            }
            finally
            {
                // GlobalSettings.Instance is shared by the whole process, so it is put back to
                // LOCAL here, or later tests would start on UAT.
                GlobalSettings.Instance.Environment = EnvironmentType.LOCAL;
            }
        }

        /// <summary>
        /// Job63: a raised position is expected to put one venue at 0.0 miles. Leaving Home must
        /// stop the geolocator listening, and coming back must start it again.
        /// </summary>
        [Fact]
        public async Task Job63_GpsPositionsReachHomeDistancesAndListeningStopsWhenHomeDisappears()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            await phone.Ui(() => Gps().RaisePositionChanged(53.4808, -2.2426));
            // Row joins the cell's labels into one string, so the distance text can be matched
            // anywhere in it.
            await phone.WaitFor(() => Row(home, "Harbour Fish Bar").Contains("0.0 miles"), "the distance from the new position");
            await phone.SelectTab("Account");

            await phone.WaitFor(() => !CrossGeolocator.Current.IsListening, "listening stopped");
            await phone.SelectTab("Home");
            await phone.WaitFor(() => CrossGeolocator.Current.IsListening, "listening again");
        }

        /// <summary>
        /// Job64: an unreadable secure storage file must not lose the session. After sign-up and a
        /// restart, the token is expected in Preferences and the phone is still signed in.
        /// </summary>
        [Fact]
        public async Task Job64_BrokenSecureStorageFallsBackToPreferencesAndKeepsTheSession()
        {
            await using var phone = await Phone.StartAsync();
            // CreateDirectory does nothing if the folder already exists; the broken file is
            // written before the tabs show so storage meets it from the start.
            Directory.CreateDirectory(phone.DataFolder);
            File.WriteAllText(Path.Combine(phone.DataFolder, "securestorage.json"), "{ not json");
            await phone.ShowTabsAsync();

            await phone.SignUpAsync();
            await phone.RestartAsync();

            Assert.False(string.IsNullOrEmpty(Preferences.Get("authentication_token", null)));
            await phone.Shown<HomePage>();
            await phone.WaitFor(() => phone.Resolve<IAuthenticationService>().IsLoggedIn, "still signed in");
        }

        /// <summary>
        /// The stub's RaiseVisibilityChanged invokes handlers at once on this thread, so IsVisible
        /// can be read between the two calls. The messages must arrive as show, then hide.
        /// </summary>
        [Fact]
        public async Task Job64_KeyboardServicePublishesShowAndHide()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var keyboard = phone.Resolve<IKeyboardService>();
            var reasons = new List<KeyboardMessage.ReasonCode>();
            var token = phone.Resolve<IMvxMessenger>().Subscribe<KeyboardMessage>(m => reasons.Add(m.Reason));

            SoftKeyboard.Current.RaiseVisibilityChanged(true);
            var shown = keyboard.IsVisible;
            SoftKeyboard.Current.RaiseVisibilityChanged(false);

            Assert.True(shown);
            Assert.False(keyboard.IsVisible);
            Assert.Equal(new[] { KeyboardMessage.ReasonCode.KeyboardShow, KeyboardMessage.ReasonCode.KeyboardHide }, reasons);
            GC.KeepAlive(token);
        }

        /// <summary>
        /// Job65: Events is cleared after StartAsync but before Home loads. Distinct keeps the
        /// order of first appearance, so the run must log the venue fetch, sign-up, log-in, menu
        /// and order events in that order.
        /// </summary>
        [Fact]
        public async Task Job65_LogInVenuesMenuAndOrderReachTheAnalyticsLog()
        {
            await using var phone = await Phone.StartAsync();
            lock (AnalyticsService.Events)
                AnalyticsService.Events.Clear();
            var home = await HomeAsync(phone);
            await phone.SignUpAsync();
            // Tapping the venue's cell opens its TerminalPage, whose menu load is awaited through
            // the analytics log.
            await phone.Ui(() => home.Elements().OfType<VenueViewCell>().First(c => c.Venue.Venue.Name == "Bean There Coffee").Tap());
            await phone.Shown<TerminalPage>();
            await phone.WaitFor(() => Logged("get_menu_success"), "the menu event");

            var (orderId, _) = await PlaceInstantPayAsync(phone, ready: true);

            Assert.NotNull(orderId);
            lock (AnalyticsService.Events)
                Assert.Equal(new[] { "get_venues_success", "signup_success", "login_success", "get_menu_success", "place_order_success" },
                    AnalyticsService.Events.Distinct().ToArray());
        }

        /// <summary>
        /// Events is cleared after sign-up, so only this test's failures are compared: a
        /// wrong-password log-in and an order with no card or security code.
        /// </summary>
        [Fact]
        public async Task Job65_FailuresAreLoggedToo()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            lock (AnalyticsService.Events)
                AnalyticsService.Events.Clear();

            var loggedIn = await phone.UiAsync(() => phone.Resolve<IAuthenticationService>().LogInAsync(new Fenlerel.Legacy.Common.MobileRequestModels.LoginRequest { email = "ann@example.com", password = "wrong" }));
            var (orderId, errors) = await PlaceInstantPayAsync(phone, ready: false);

            Assert.False(loggedIn);
            Assert.Null(orderId);
            // The first error explains the refused order: no security code has been set up.
            Assert.Equal("Please set up your security code first.", errors[0].text);
            lock (AnalyticsService.Events)
                Assert.Equal(new[] { "login_fail", "place_order_failed" }, AnalyticsService.Events.Where(e => !e.StartsWith("get_venues")).ToArray());
        }

        /// <summary>
        /// Job66: the Login then Register buttons on the Benefits page must each open the browser.
        /// </summary>
        [Fact]
        public async Task Job66_BenefitsLoginAndRegisterOpenTheBrowser()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SelectTab("Benefits");
            var page = await phone.Shown<RewardZPage>();

            await phone.Ui(() => page.TapText("Login"));
            await phone.Ui(() => page.TapText("Register"));

            // Skip(Count - 2) keeps only the last two URLs opened, so earlier entries in the
            // shared list do not matter.
            lock (Browser.OpenedUrls)
                Assert.Equal(new[] { "https://benefits-portal.example/", "https://benefits-portal.example/Registerwithcode/ZP062020" },
                    Browser.OpenedUrls.Skip(Browser.OpenedUrls.Count - 2));
        }

        // ---- helpers ----

        static FirebasePushNotificationImplementation Push() => (FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current;

        /// <summary>
        /// The cast to GeolocatorImplementation reaches RaisePositionChanged; it throws if Current
        /// is another type.
        /// </summary>
        static GeolocatorImplementation Gps() => (GeolocatorImplementation)CrossGeolocator.Current;

        /// <summary>
        /// Reads Events under the same lock the tests take when clearing it.
        /// </summary>
        static bool Logged(string name)
        {
            lock (AnalyticsService.Events)
                return AnalyticsService.Events.Contains(name);
        }

        /// <summary>
        /// Home counts as ready only when three VenueViewCells are shown. Callers that tap a venue
        /// or read a Row rely on that wait.
        /// </summary>
        static async Task<HomePage> HomeAsync(Phone phone)
        {
            await phone.ShowTabsAsync();
            var home = await phone.Shown<HomePage>();
            await phone.WaitFor(() => home.Elements().OfType<VenueViewCell>().Count() == 3, "the venues");
            return home;
        }

        /// <summary>
        /// Joins every Label text in the named venue's cell with " | ". First throws if no cell has
        /// that name.
        /// </summary>
        static string Row(Page home, string venue) =>
            string.Join(" | ", home.Elements().OfType<VenueViewCell>().First(c => c.Venue.Venue.Name == venue).View.Elements().OfType<Label>().Select(l => l.Text));

        /// <summary>
        /// Opens a venue's EventPage and waits until the "Quiz Night" event has loaded.
        /// </summary>
        static async Task<EventPage> EventPageAsync(Phone phone)
        {
            var home = await HomeAsync(phone);
            await phone.Ui(() => home.Elements().OfType<VenueViewCell>().First(c => c.Venue.Venue.Name == "The Old Crown").Tap());
            var page = await phone.Shown<EventPage>();
            await phone.WaitFor(() => page.FindText("Quiz Night"), "the event");
            return page;
        }

        /// <summary>
        /// Reaches Settings through Home's settings button, after Home's venues have loaded.
        /// </summary>
        static async Task<SettingsPage> SettingsAsync(Phone phone)
        {
            var home = await HomeAsync(phone);
            await phone.Ui(() => NavButton(home, "icon_settings").Tap());
            return await phone.Shown<SettingsPage>();
        }

        /// <summary>
        /// Matches an ImageButton by its file image name. Find gives null when none matches, which
        /// the Job7 tests use to check that a button is gone.
        /// </summary>
        static ImageButton NavButton(Page page, string icon) =>
            page.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == icon);

        /// <summary>An order of the customer's at Bean There, made in the server's state.</summary>
        static Guid AddOrder(Phone phone, string email)
        {
            // Single throws unless exactly one customer has that e-mail. NextOrderRef++ hands out
            // the current reference and advances the counter; Job8 expects 1001 on the order it
            // adds.
            lock (phone.Store)
            {
                var customer = phone.Store.Customers.Single(c => c.Email == email);
                var order = new Order
                {
                    CustomerEntityID = customer.CustomerEntityID, TerminalEntityID = Counter, DeliveryType = OrderDelivery.A,
                    Status = OrderStatus.READY, OrderRef = phone.Store.NextOrderRef++, Total = 3.5m, DateOccurred = DateTime.UtcNow
                };
                phone.Store.Orders.Add(order);
                return order.OrderEntityID;
            }
        }

        /// <summary>An instant-pay order at Bean There's counter through the app's own call; ready: with a card and a
        /// security code 1234 set up for the customer in the server's state.</summary>
        static async Task<(Guid? OrderId, List<Fenlerel.Common.DomainClasses.Interfaces.Mobile.Message> Errors)> PlaceInstantPayAsync(Phone phone, bool ready)
        {
            // When ready, a card and security code 1234 are added for the customer in the server
            // state; without them the submit is expected to fail.
            if (ready)
            {
                lock (phone.Store)
                {
                    var customer = phone.Store.Customers.Single(c => c.Email == "ann@example.com");
                    phone.Store.AddCard(customer.CustomerEntityID.ToString(), "4111111111111111", "12/40", "Ann");
                    phone.Store.SecurityCodes.Add(new SecurityCodes { CustomerEntityID = customer.CustomerEntityID, SecurityCode = 1234 });
                }
            }
            var cart = phone.Resolve<ICartService>();
            return await phone.UiAsync(async () =>
            {
                // Loads the terminal through the cart service, sets up an instant-pay cart of 3.5
                // and submits it with code 1234, which matches the stored code when ready.
                var terminal = await cart.GetTerminalById(Counter.ToString());
                var model = new CartModel(terminal);
                model.SetupInstantPay(3.5m);
                return await cart.SubmitOrder(model, 1234, null, null, null, null, -1, null);
            });
        }
    }
}
