/*
 * Drives the mobile app end to end through a started Phone to check the terminal menu. It covers
 * opening the menu, groups closed or hidden by venue schedules, search, the customise-product
 * popup's option rules, and cart and summary pricing. Each test starts its own Phone and acts on
 * pages through phone.Ui, which returns the action's result, and phone.WaitFor, which polls until
 * a condition holds. The static Shop helpers follow the order a user acts in: OpenMenuAsync,
 * AddAsync with CustomisePopupAsync, CheckoutAsync, ChooseServiceAsync, PayAsync and
 * EnterCodeAsync. Server data lives in phone.Store, which tests change before or during a flow,
 * mostly under lock (phone.Store).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Fenlerel.Host;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Tests.App
{
    // Jobs 36-39: the terminal's menu, its groups and search, customising a product, the cart and its pricing.
    public class MenuTests
    {
        [Fact]
        public async Task Job36_MenuOpensFromHomeThroughVenueAndCollectionPoint()
        {
            // A new Phone per test, and await using disposes it on every exit path, including a
            // failed assertion.
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var home = await phone.Shown<HomePage>();
            // The venue row must be present before it is tapped, so the test waits for Home's list
            // first.
            await phone.WaitFor(() => home.FindText(Shop.OldCrown), "the venue row");

            await phone.Ui(() => home.TapText(Shop.OldCrown));
            var events = await phone.Shown<EventPage>();
            await phone.WaitFor(() => events.FindText("Quiz Night"), "the event row");
            await phone.Ui(() => events.TapText("Quiz Night"));
            var points = await phone.Shown<CollectionPointPage>();
            await phone.WaitFor(() => points.FindText("Main Bar"), "the collection point row");
            // Queued before the tap because tapping the collection point raises dialogs that take
            // these answers: a confirmation, then tomorrow's date, then the 18:00 slot. The date
            // is formatted as day name, month, day, an apostrophe and a two-digit year; the quoted
            // "'" in the format string makes the apostrophe literal.
            Shop.Answer("Confirm", Shop.TomorrowInLondon.ToString("ddd, MMM d \"'\"yy"), "18:00");
            await phone.Ui(() => points.TapText("Main Bar"));

            var menu = await phone.Shown<TerminalPage>();
            await phone.WaitFor(() => menu.FindText("Drinks"), "the menu groups");
            Assert.NotNull(await phone.Ui(() => menu.FindText("Snacks")));
            Assert.NotNull(await phone.Ui(() => menu.FindText(Shop.OldCrown)));
            Assert.NotNull(await phone.Ui(() => menu.FindText("Main Bar")));
            // An open terminal shows no closed notice; the Kitchen test below expects the
            // opposite.
            Assert.Null(await phone.Ui(() => menu.FindText("Service is Closed")));
        }

        [Fact]
        public async Task Job36_ClosedTerminalShowsServiceIsClosedAndNoCheckout()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // Kitchen is served as a closed terminal: items can still be added, but checkout is
            // not offered.
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Kitchen");

            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");

            // The row's text gains an "x1 " prefix once the product is in the cart, which shows
            // the add went through even on a closed terminal.
            await phone.WaitFor(() => menu.FindText("x1 Lemonade"), "the row's quantity");
            Assert.NotNull(await phone.Ui(() => menu.FindText("Service is Closed")));
            // Looks for any visible button whose text starts with Checkout, not an exact price, so
            // the check holds whatever the cart total is.
            Assert.Null(await phone.Ui(() => menu.Elements().OfType<Button>().FirstOrDefault(b => Screen.Visible(b) && b.Text.StartsWith("Checkout"))));
        }

        [Theory]
        [InlineData("V")]
        [InlineData("N")]
        public async Task Job36_VenueScheduleClosesOrHidesAMenuGroup(string action)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // The schedule instance goes into the store before the menu opens, so the first menu
            // load already carries it; V is expected to close the group and N to hide it.
            Shop.ScheduleMenu(phone, Shop.SnacksMenu, action);

            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");

            await phone.WaitFor(() => menu.FindText("Drinks"), "the open group");
            if (action == "V")
            {
                // A closed group stays listed and still expands, and its rows show with the
                // opening-hours notice and each product marked unavailable.
                await phone.Ui(() => menu.TapText("Snacks"));
                await phone.WaitFor(() => menu.FindText("Chunky Chips"), "the closed group's rows");
                Assert.NotNull(await phone.Ui(() => menu.FindText("Please check our opening hours")));
                Assert.NotNull(await phone.Ui(() => menu.FindText("Product unavailable")));
            }
            else
            {
                // A hidden group is not rendered at all, while Drinks in the same menu is.
                Assert.Null(await phone.Ui(() => menu.FindText("Snacks")));
            }
        }

        [Fact]
        public async Task Job36_MenuFromASlowServerShowsWithItsSchedulesApplied()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            Shop.ScheduleMenu(phone, Shop.SnacksMenu, "V");
            var home = await phone.Shown<HomePage>();
            await phone.WaitFor(() => home.FindText(Shop.OldCrown), "the venue on Home");
            // Looks up the venue and its Main Bar terminal as OpenMenuAsync does, but navigation
            // is done by hand below so the server can be held first.
            var (venue, terminals) = await phone.UiAsync(async () =>
            {
                var found = (await phone.Resolve<IVenueService>().GetVenues(52.4862, -1.8904)).Single(v => v.Name == Shop.OldCrown);
                return (found, (await phone.Resolve<ICartService>().GetTerminals(found.Id.ToString())).Where(t => t.Name == "Main Bar").ToList());
            });
            // The server holds every answer until the page is shown, so the page appears while its menu is loading.
            var held = new ManualResetEventSlim();
            // held signals that the lock has been taken; release lets the holding task leave the
            // lock.
            var release = new ManualResetEventSlim();
            // Holds phone.Store's lock on a pool thread until release is set, so work that locks
            // the store waits until then.
            var server = Task.Run(() => { lock (phone.Store) { held.Set(); release.Wait(); } });
            // Blocks until the lock is held, so navigation cannot start before the server is
            // stalled.
            held.Wait();
            // Not awaited here: the navigation stays pending while the server is held and is
            // awaited after release.
            var navigated = phone.UiAsync(() => phone.Resolve<IMvxNavigationService>().Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel { Venue = venue, Terminals = terminals }));
            var menu = await phone.Shown<TerminalPage>();
            bool? snacksClosedWhenShown = null;
            // Subscribes while loading is still blocked. ??= keeps only the value seen at the
            // first LoadingMenu change, so later changes cannot overwrite it. If there is no
            // Snacks group the value stays null, and Assert.True below fails.
            await phone.Ui(() => menu.ViewModel.LoadingMenu.Changed += (s, e) => snacksClosedWhenShown ??= menu.ViewModel.MenuList.Value.FirstOrDefault(g => g.Name == "Snacks")?.IsClosed);

            // Releasing lets the held work go on; both the holding task and the navigation are
            // awaited so neither outlives the test.
            release.Set();
            await server;
            await navigated;

            await phone.WaitFor(() => !menu.ViewModel.LoadingMenu.Value, "the menu");
            // The closed state must be present when the menu first reports a change, not applied
            // later.
            Assert.True(snacksClosedWhenShown);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // a search open when the menu reloads
        public async Task Job36_MenuOutOfDateMessageReloadsMenu(bool searching)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // A customer with a security code and a card is needed because this flow reaches
            // payment.
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            // With searching true, a search for the product stays open while the menu reloads
            // after the refusal.
            if (searching)
            {
                // The search box appears only after the search icon is tapped; the icon is found
                // by its image file name.
                await phone.Ui(() => menu.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == "icon_search").Tap());
                var search = await phone.WaitFor(() => menu.Find<Entry>(e => e.Placeholder == "Search"), "the search box");
                await phone.Ui(() => search.Text = "Americano");
            }
            await Shop.AddAsync(phone, menu, "Hot Drinks", "Americano");
            // Raises the server price after the item is in the cart, so the cart still holds £2.70
            // while the server now asks £3.00.
            lock (phone.Store)
                phone.Store.Seed.Products.Single(p => p.Name == "Americano").Price = 3.00m;
            // The checkout label still carries the old price, so the cart keeps the price it had
            // when the item was added.
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.70");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");

            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");
            // The order at the stale price is refused with this alert; LastAlert is null until an
            // alert is shown, hence ?.
            await phone.WaitFor(() => UserDialogs.LastAlert?.Title == "Order Failed!", "the refusal");
            Assert.Equal("Your basket is out of date, please review it.", UserDialogs.LastAlert.Message);
            // Going back from the summary returns to the same TerminalPage object, whose menu must
            // now reload.
            await phone.Ui(() => summary.TapText("<"));

            await phone.Shown<TerminalPage>();
            // The cart total is repriced to £3.00, and no £2.70 remains anywhere on the menu.
            await phone.WaitFor(() => menu.FindText("Checkout £3.00"), "the reloaded price");
            Assert.Null(await phone.Ui(() => menu.FindText("£2.70")));
            await phone.Ui(() => menu.TapText("Hot Drinks"));
            // Expanding the group shows the row's own new price as well.
            await phone.WaitFor(() => menu.FindText("£3.00"), "the row's new price");
        }

        [Fact]
        public async Task Job37_GroupsExpandCollapseAndSearchFiltersTheMenu()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");

            // Tapping a group header toggles it: the first tap shows its rows and the second hides
            // them.
            await phone.Ui(() => menu.TapText("Drinks"));
            await phone.WaitFor(() => menu.FindText("Glass of House Red"), "the expanded rows");
            await phone.Ui(() => menu.TapText("Drinks"));
            await phone.WaitFor(() => menu.FindText("Glass of House Red") == null, "the collapsed group");

            await phone.Ui(() => menu.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == "icon_search").Tap());
            var search = await phone.WaitFor(() => menu.Find<Entry>(e => e.Placeholder == "Search"), "the search box");
            // Lower-case "lemon" finds Lemonade, so matching ignores case. Groups with no match,
            // such as Snacks, drop out, and matches show without tapping a group.
            await phone.Ui(() => search.Text = "lemon");

            await phone.WaitFor(() => menu.FindText("Lemonade"), "the match");
            Assert.Null(await phone.Ui(() => menu.FindText("Pint of Best Bitter")));
            Assert.Null(await phone.Ui(() => menu.FindText("Snacks")));
            // Clearing the search brings the groups back collapsed, so Lemonade is hidden again.
            await phone.Ui(() => search.Text = "");
            await phone.WaitFor(() => menu.FindText("Snacks"), "the groups back");
            Assert.Null(await phone.Ui(() => menu.FindText("Lemonade")));

            // The schedule timer runs while the menu is shown and stops once it is closed.
            await phone.WaitFor(() => Phone.Field<System.Timers.Timer>(menu.ViewModel, "updateTimer").Enabled, "the timer running");
            await phone.Ui(() => menu.TapText("<"));
            // ShownPage changes only after the back navigation finishes, so the timer check below
            // runs once the page has closed.
            await phone.WaitFor(() => phone.Start.Platform.ShownPage != menu, "the menu closed");
            // Reads the view model's field named updateTimer; leaving the page must have disabled
            // it.
            Assert.False(Phone.Field<System.Timers.Timer>(menu.ViewModel, "updateTimer").Enabled);
        }

        [Fact]
        public async Task Job37_SearchMatchesOptionNamesAndKeepsGroupsOpen()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await phone.Ui(() => menu.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == "icon_search").Tap());
            var search = await phone.WaitFor(() => menu.Find<Entry>(e => e.Placeholder == "Search"), "the search box");

            // "oat milk" is the name of one of Flat White's options, not a product name; the
            // product shows because search also looks at option names.
            await phone.Ui(() => search.Text = "oat milk");
            await phone.WaitFor(() => menu.FindText("Flat White"), "the product with that option");
            // While searching, tapping Hot Drinks leaves the group open instead of collapsing it,
            // so Flat White is still found below.
            await phone.Ui(() => menu.TapText("Hot Drinks"));

            Assert.NotNull(await phone.Ui(() => menu.FindText("Flat White")));
            Assert.Null(await phone.Ui(() => menu.FindText("Americano")));
            Assert.Null(await phone.Ui(() => menu.FindText("Bakery")));
        }

        [Fact]
        public async Task Job38_CustomisedProductGoesIntoTheCart()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await phone.Ui(() => menu.TapText("Drinks"));
            await phone.WaitFor(() => menu.FindText("Pint of Best Bitter"), "the product row");

            await phone.Ui(() => menu.TapText("Pint of Best Bitter"));
            var popup = await Shop.CustomisePopupAsync(phone);
            // Pint of Best Bitter has a single-choice group, announced as Choose 1 option.
            Assert.NotNull(await phone.Ui(() => popup.FindText("Choose 1 option")));
            // Choosing Half £2.30 replaces the product's price, and + raises the quantity to 2.
            await phone.Ui(() => popup.TapText("Half £2.30"));
            await phone.Ui(() => popup.TapText("+"));
            await phone.Ui(() => popup.TapText("Update Cart"));

            await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
            // 2 × £2.30 = £4.60, and the row shows the quantity 2.
            await phone.WaitFor(() => menu.FindText("x2 Pint of Best Bitter"), "the row's quantity");
            Assert.NotNull(await phone.Ui(() => menu.FindText("Checkout £4.60")));
        }

        /// <summary>
        /// Flat White: Large sets the price to £3.60 and Oat milk adds £0.40, giving £4.00. Loaded
        /// Nachos: the base price plus £0.50 and £1.00 gives £8.45, so the base is £6.95, which the
        /// later Nachos cases build on.
        /// </summary>
        [Theory]
        [InlineData("Counter", "Hot Drinks", "Flat White", "Large £3.60", "Oat milk (+£0.40)", "Checkout £4.00")]
        [InlineData("Main Bar", "Snacks", "Loaded Nachos", "Jalapenos (+£0.50)", "Guacamole (+£1.00)", "Checkout £8.45")]
        public async Task Job38_OptionsReplaceOrAddToThePrice(string terminal, string group, string product, string first, string second, string checkout)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // Counter belongs to Bean There Coffee and Main Bar to The Old Crown.
            var menu = await Shop.OpenMenuAsync(phone, terminal == "Counter" ? Shop.BeanThere : Shop.OldCrown, terminal);

            await Shop.AddAsync(phone, menu, group, product, first, second);

            await phone.WaitFor(() => menu.FindText(checkout), checkout);
        }

        [Fact]
        public async Task Job38_TooFewOptionsAreRefusedWithTheGroupsMinimum()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // Extras is changed on the server before the menu opens, so the popup loads a minimum
            // of 1.
            Shop.Extras(phone).SelectionMin = 1;
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await phone.Ui(() => menu.TapText("Snacks"));
            await phone.WaitFor(() => menu.FindText("Loaded Nachos"), "the product row");
            await phone.Ui(() => menu.TapText("Loaded Nachos"));
            var popup = await Shop.CustomisePopupAsync(phone);

            // Update Cart is tapped with no option chosen.
            await phone.Ui(() => popup.TapText("Update Cart"));

            // The alert names the group and its minimum, the popup stays open, and nothing reaches
            // the cart.
            Assert.Equal("Options", UserDialogs.LastAlert?.Title);
            Assert.Equal("You must select at least 1 options for Extras", UserDialogs.LastAlert.Message);
            Assert.Single(PopupNavigation.Instance.PopupStack);
            Assert.Null(await phone.Ui(() => menu.FindText("x1 Loaded Nachos")));
        }

        [Theory]
        [InlineData(2, "Checkout £8.20")]
        [InlineData(-1, "Checkout £9.20")]
        public async Task Job38_GroupMaximumLimitsTheOptionsTaken(int max, string checkout)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            Shop.Extras(phone).SelectionMax = max;
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");

            await Shop.AddAsync(phone, menu, "Snacks", "Loaded Nachos", "Jalapenos (+£0.50)", "Extra cheese (+£0.75)", "Guacamole (+£1.00)");

            await phone.WaitFor(() => menu.FindText(checkout), checkout);
        }

        [Theory]
        [InlineData(2, "2", "Checkout £7.95")]
        [InlineData(-1, "3", "Checkout £8.45")] // no maximum
        public async Task Job38_OptionQuantitiesStopAtTheGroupMaximum(int max, string quantity, string checkout)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // OptionQuantities gives each option its own quantity control in place of a plain
            // choice.
            Shop.Extras(phone).OptionQuantities = true;
            Shop.Extras(phone).SelectionMax = max;
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await phone.Ui(() => menu.TapText("Snacks"));
            await phone.WaitFor(() => menu.FindText("Loaded Nachos"), "the product row");
            await phone.Ui(() => menu.TapText("Loaded Nachos"));
            var popup = await Shop.CustomisePopupAsync(phone);

            // Finds + inside the Jalapenos row, since the popup also has a product quantity +.
            for (var i = 0; i < 3; i++)
                await phone.Ui(() => Shop.OptionRow(popup, "Jalapenos (+£0.50)").Find<Button>(b => b.Text == "+").Tap());
            // The number in the row's NumberModifierView is the quantity actually kept after three
            // taps.
            Assert.Equal(quantity, await phone.Ui(() => Shop.OptionRow(popup, "Jalapenos (+£0.50)").Find<NumberModifierView>().Find<Label>().Text));
            await phone.Ui(() => popup.TapText("Update Cart"));

            await phone.WaitFor(() => menu.FindText(checkout), "the price of the extras");
        }

        [Fact]
        public async Task Job38_UnavailableProductCannotBeAdded()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // The closed (V) schedule on Snacks makes its products unavailable.
            Shop.ScheduleMenu(phone, Shop.SnacksMenu, "V");
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await phone.Ui(() => menu.TapText("Snacks"));
            await phone.WaitFor(() => menu.FindText("Chunky Chips"), "the product row");

            await phone.Ui(() => menu.TapText("Chunky Chips"));
            var popup = await Shop.CustomisePopupAsync(phone);

            // The popup still opens but shows the notice instead of Update Cart, so nothing can be
            // added.
            Assert.NotNull(await phone.Ui(() => popup.FindText("Product is not Available")));
            Assert.Null(await phone.Ui(() => popup.FindText("Update Cart")));
        }

        [Fact]
        public async Task Job39_SummaryPricesDiscountAndPremiumAndRemovesALine()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            // Set on the returned store object under the store lock, as the other store changes in
            // these tests are.
            lock (phone.Store)
                customer.StaffDiscountPercentage = 10;
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Hot Drinks", "Flat White", "Large £3.60", "Oat milk (+£0.40)");
            // Flat White at £4.00 plus Almond Croissant gives £6.95, so the croissant is £2.95.
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");

            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £6.95");

            // 10% of £6.95 is £0.695, shown rounded as -£0.70.
            await phone.WaitFor(() => summary.FindText("-£0.70"), "the staff discount");
            // The line lists its chosen options comma separated, in the order they were tapped
            // here.
            Assert.NotNull(await phone.Ui(() => summary.FindText("Large, Oat milk")));
            // £6.95 − £0.70 = £6.25, and adding the £0.31 premium gives the £6.56 total. Before
            // and after the deletion, the premium is 5% of the discounted amount, rounded: £0.3125
            // and £0.18.
            Assert.NotNull(await phone.Ui(() => summary.FindText("£0.31")));
            Assert.NotNull(await phone.Ui(() => summary.FindText("£6.56")));
            // Deleting the croissant reprices the whole summary: £4.00 − £0.40 discount = £3.60,
            // and + £0.18 gives £3.78.
            await phone.Ui(() => Shop.SwipeAction(summary, "1 x Almond Croissant", "Delete"));
            await phone.WaitFor(() => summary.FindText("£3.78"), "the new total");
            Assert.NotNull(await phone.Ui(() => summary.FindText("-£0.40")));
            Assert.NotNull(await phone.Ui(() => summary.FindText("£0.18")));
            Assert.Null(await phone.Ui(() => summary.FindText("1 x Almond Croissant")));
        }

        [Fact]
        public async Task Job39_RemovingTheLastLineClosesTheSummary()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            await phone.Ui(() => Shop.SwipeAction(summary, "1 x Lemonade", "Delete"));

            // With no line left, the summary closes itself and returns to the menu, where the row
            // loses its x1 prefix and the checkout button is gone.
            await phone.Shown<TerminalPage>();
            await phone.WaitFor(() => menu.FindText("Lemonade"), "the row without quantity");
            Assert.Null(await phone.Ui(() => menu.FindText("Checkout £2.00")));
        }
    }

    /// <summary>
    /// Steps of ordering as a user does them (menu, popups, summary, dialogs) and the seeded ids they need.
    /// </summary>
    internal static class Shop
    {
        public const string OldCrown = "The Old Crown";
        public const string BeanThere = "Bean There Coffee";
        public const string Harbour = "Harbour Fish Bar";
        /// <summary>
        /// The Snacks menu group's id as seeded; passed to ScheduleMenu as the schedule's target.
        /// </summary>
        public static readonly Guid SnacksMenu = new Guid("77777777-0000-0000-0000-000000000003");
        /// <summary>
        /// The seeded schedule that every ScheduleMenu instance points at; it is found with Single,
        /// so it must be seeded exactly once.
        /// </summary>
        static readonly Guid ClosedSchedule = new Guid("55555555-0000-0000-0000-000000000002");

        /// <summary>
        /// Tomorrow on the London calendar, so the result does not depend on the test host's time
        /// zone; Date drops the time of day before a day is added.
        /// </summary>
        public static DateTime TomorrowInLondon =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Europe/London")).Date.AddDays(1);

        /// <summary>
        /// Puts each answer on UserDialogs.Answers in the order given; callers queue them before
        /// the tap that raises the dialogs.
        /// </summary>
        public static void Answer(params string[] answers)
        {
            foreach (var answer in answers)
                UserDialogs.Answers.Enqueue(answer);
        }

        /// <summary>
        /// The list row (cell) showing this text.
        /// </summary>
        public static Cell OptionRow(Element root, string text)
        {
            // Climbs parents from the element with this text to the nearest Cell. The text must be
            // present and inside a cell; otherwise the walk reaches a null element and throws.
            Element x = root.FindText(text);
            while (!(x is Cell))
                x = x.Parent;
            return (Cell)x;
        }

        /// <summary>
        /// Swipes the row showing this text and taps its context action.
        /// </summary>
        public static void SwipeAction(Element root, string rowText, string action) =>
            OptionRow(root, rowText).ContextActions.Single(m => m.Text == action).Tap();

        /// <summary>
        /// A signed-up customer with security code 1234 and a Visa card ending 1111.
        /// </summary>
        public static async Task<Customer> CustomerAsync(Phone phone)
        {
            // Signs up through the app first, so the store holds the one customer that Single
            // below expects.
            await phone.SignUpAsync();
            // The security code is set through the app's user service, and the call must succeed.
            Assert.True(await phone.UiAsync(() => phone.Resolve<IUserService>().AddSecurityCode(1234)));
            lock (phone.Store)
            {
                var customer = phone.Store.Customers.Single();
                // The card is added straight into the store for that customer's id; the summary
                // later shows it by its last four digits.
                Assert.NotNull(phone.Store.AddCard(customer.CustomerEntityID.ToString(), "4111111111111111", "12/30", "Ann"));
                return customer;
            }
        }

        /// <summary>
        /// Opens the terminal's menu with the app's navigation, as the venue and collection point pages do.
        /// </summary>
        public static async Task<TerminalPage> OpenMenuAsync(Phone phone, string venueName, string terminalName, EventResponse eventResponse = null, TerminalSlots slot = null)
        {
            // Starts from Home with the venue listed, as a user would.
            var home = await phone.Shown<HomePage>();
            await phone.WaitFor(() => home.FindText(venueName), "the venue on Home");
            await phone.UiAsync(async () =>
            {
                // Single throws unless exactly one venue near the fixed coordinates has this name.
                var venue = (await phone.Resolve<IVenueService>().GetVenues(52.4862, -1.8904)).Single(v => v.Name == venueName);
                // Without an event the venue's terminals are fetched, with an event the event's;
                // either way only the named terminal is passed on.
                var terminals = eventResponse == null
                    ? await phone.Resolve<ICartService>().GetTerminals(venue.Id.ToString())
                    : await phone.Resolve<ICartService>().GetTerminalsForEvent(eventResponse.EventEntityID.ToString());
                // The navigation's result is returned so UiAsync waits for it to finish.
                return await phone.Resolve<IMvxNavigationService>().Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
                {
                    Venue = venue,
                    Terminals = terminals.Where(t => t.Name == terminalName).ToList(),
                    EventGuid = eventResponse?.EventEntityID,
                    EventResponse = eventResponse,
                    PreOrderSlot = slot
                });
            });
            var menu = await phone.Shown<TerminalPage>();
            // The page counts as ready only once loading has ended and at least one group is
            // listed, since callers go straight on to tap groups.
            await phone.WaitFor(() => !menu.ViewModel.LoadingMenu.Value && menu.ViewModel.MenuList.Value.Count > 0, "the menu");
            return menu;
        }

        /// <summary>
        /// Returns the first CustomiseProductPage on the popup stack once one is there.
        /// </summary>
        public static async Task<CustomiseProductPage> CustomisePopupAsync(Phone phone) =>
            await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<CustomiseProductPage>().FirstOrDefault(), "the customise popup");

        /// <summary>
        /// Opens the group if needed, taps the product, taps each option and adds it to the cart.
        /// </summary>
        public static async Task AddAsync(Phone phone, TerminalPage menu, string group, string product, params string[] options)
        {
            // Group headers toggle, so the group is tapped only when the product row is not yet
            // visible; tapping an open group would close it.
            if (await phone.Ui(() => ProductRow(menu, product)) == null)
                await phone.Ui(() => menu.TapText(group));
            var row = await phone.WaitFor(() => ProductRow(menu, product), product);
            // Taps by the row's full text, which carries an xN prefix when the product is already
            // in the cart.
            await phone.Ui(() => menu.TapText(Screen.TextOf(row)));
            var popup = await CustomisePopupAsync(phone);
            // Options are tapped in the order given, which decides which ones are kept when a
            // group has a maximum.
            foreach (var option in options)
                await phone.Ui(() => popup.TapText(option));
            await phone.Ui(() => popup.TapText("Update Cart"));
            // Waits until the popup stack is empty, so the next step sees the updated menu.
            await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
        }

        /// <summary>
        /// Matches a visible element whose whole text is the product name, optionally preceded by a
        /// quantity such as "x2 "; Regex.Escape keeps special characters in the name literal. "x2
        /// Pint of Best Bitter" matches Pint of Best Bitter, while "Pint of Best Bitter Shandy"
        /// does not.
        /// </summary>
        static Element ProductRow(Element menu, string product) =>
            menu.Elements().FirstOrDefault(e => Screen.Visible(e) && Screen.TextOf(e) is string text && Regex.IsMatch(text, @"^(x\d+ )?" + Regex.Escape(product) + "$"));

        public static async Task<OrderSummaryPage> CheckoutAsync(Phone phone, TerminalPage menu, string checkout)
        {
            // Waiting for the exact label also checks the cart total before the menu is left.
            await phone.WaitFor(() => menu.FindText(checkout), checkout);
            await phone.Ui(() => menu.TapText(checkout));
            var summary = await phone.Shown<OrderSummaryPage>();
            // InitializeTask may not be set yet when the page appears; ?. then yields null, and
            // the wait goes on until the task completes.
            await phone.WaitFor(() => summary.ViewModel.InitializeTask?.Task.IsCompleted, "the summary loaded (discount, tables)");
            return summary;
        }

        /// <summary>
        /// Taps the service row (the first "Please choose") and answers its dialogs; waits for the service shown.
        /// </summary>
        public static async Task<Label> ChooseServiceAsync(Phone phone, OrderSummaryPage summary, params string[] answers)
        {
            // The label is kept before tapping because its text changes once a service is chosen,
            // after which Please choose would no longer find it.
            var service = (Label)await phone.Ui(() => summary.FindText("Please choose"));
            Answer(answers);
            await phone.Ui(() => summary.TapText("Please choose"));
            // Returns once the label shows something else, the chosen service.
            await phone.WaitFor(() => service.Text != "Please choose", "the chosen service");
            return service;
        }

        /// <summary>
        /// Taps Pay once the customer's card shows on the summary, answering the dialogs before payment.
        /// </summary>
        public static async Task PayAsync(Phone phone, OrderSummaryPage summary, params string[] answers)
        {
            // Pay is tapped only after the card is on screen, so the payment method has loaded.
            await phone.WaitFor(() => summary.FindText("Visa *1111"), "the card");
            Answer(answers);
            await phone.Ui(() => summary.TapText("Pay"));
        }

        /// <summary>
        /// Presses the digits on the security code popup.
        /// </summary>
        public static async Task EnterCodeAsync(Phone phone, string code)
        {
            // Each digit label shares its grid row and column with an ImageButton, and that button
            // is what gets tapped.
            var popup = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<SecurityCodePage>().FirstOrDefault(), "the security code popup");
            foreach (var digit in code)
                await phone.Ui(() =>
                {
                    // FindText takes the first element with the digit's text, so each digit must
                    // appear once on the popup.
                    var label = (Label)popup.FindText(digit.ToString());
                    ((Grid)label.Parent).Children.OfType<ImageButton>().Single(b => Grid.GetRow(b) == Grid.GetRow(label) && Grid.GetColumn(b) == Grid.GetColumn(label)).Tap();
                });
        }

        /// <summary>
        /// Gives a venue schedule instance with this action (V closed, N not visible) to a menu group, on the server.
        /// </summary>
        public static void ScheduleMenu(Phone phone, Guid menuId, string action)
        {
            // Changes the seed under the store lock; the schedule must be seeded exactly once, or
            // Single throws.
            lock (phone.Store)
            {
                var schedule = phone.Store.Seed.Schedules.Single(s => s.ScheduleEntityID == ClosedSchedule);
                // A new instance id on each call, so calling twice adds two instances for the same
                // target.
                phone.Store.Seed.ScheduleInstances.Add(new ScheduleInstance
                {
                    ScheduleInstanceEntityID = Guid.NewGuid(),
                    VenueEntityID = schedule.VenueEntityID,
                    ScheduleEntityID = schedule.ScheduleEntityID,
                    TargetEntityID = menuId,
                    ScheduleAction = action,
                    Schedule = schedule
                });
            }
        }

        /// <summary>
        /// The Loaded Nachos "Extras" group on the server (min 0, max 2, options add to the price).
        /// </summary>
        public static ProductVariant Extras(Phone phone)
        {
            // Returns the nachos' only variant, and Single throws if there are none or several.
            // Tests set SelectionMin, SelectionMax and OptionQuantities on it before opening the
            // menu.
            lock (phone.Store)
                return phone.Store.Seed.Products.Single(p => p.Name == "Loaded Nachos").ProductVariant.Single();
        }
    }
}
