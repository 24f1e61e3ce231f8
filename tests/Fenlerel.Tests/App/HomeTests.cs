/*
 * Drives the customer app's Home tab end to end through a Phone harness and checks the venue list
 * and the pages that open from it. Each test starts its own phone and may edit the seeded Store
 * under its lock, before or between UI steps. Views are driven through phone.Ui, and phone.WaitFor
 * is given a condition that stays null or false until the screen settles. The helpers at the
 * bottom turn each row into its visible label texts joined by " | ", so assertions compare plain
 * strings. They also find cells by the object bound to them, and they chain navigation:
 * CollectionPointsAsync builds on EventsAsync, which builds on HomeAsync. Process-wide state is
 * touched by several tests: an environment variable, Preferences, AnalyticsService.Events, the
 * UserDialogs queues and Launcher.OpenedUrls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;
using Fenlerel.Api;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Host;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Views;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace Fenlerel.Tests.App
{
    // Jobs 24-35: the Home tab's venue list and what opens from it (events, collection points, slots, links, scans).
    public class HomeTests
    {
        /// <summary>
        /// Fixed ids matched against the seeded Store. OldCrown is matched as a venue id, QuizNight
        /// as an event id, and the four 33333333 ids as schedule-instance targets and
        /// TerminalEntityID values.
        /// </summary>
        static readonly Guid OldCrown = new Guid("22222222-0000-0000-0000-000000000001");
        static readonly Guid MainBar = new Guid("33333333-0000-0000-0000-000000000001");
        static readonly Guid Counter = new Guid("33333333-0000-0000-0000-000000000002");
        static readonly Guid Kitchen = new Guid("33333333-0000-0000-0000-000000000003");
        static readonly Guid Takeaway = new Guid("33333333-0000-0000-0000-000000000004");
        static readonly Guid QuizNight = new Guid("44444444-0000-0000-0000-000000000001");

        /// <summary>
        /// Venue names as they open each row; Names() cuts rows down to these for order checks.
        /// </summary>
        const string Crown = "The Old Crown", Bean = "Bean There Coffee", Harbour = "Harbour Fish Bar";

        [Fact]
        public async Task Job24_NearbyVenuesSortedByDistanceWithPins()
        {
            // The variable is set before Phone.StartAsync so it is already in place when the phone
            // starts. Environment variables are process-wide, so the finally block clears it and
            // later tests do not inherit this position.
            Environment.SetEnvironmentVariable("STUB_GPS_POSITION", "53.4808,-2.2426");
            try
            {
                await using var phone = await Phone.StartAsync();
                var home = await HomeAsync(phone);

                // The wait needs Harbour first, not just three rows. Elsewhere in this file, with
                // no position set, the order is Bean, Crown, Harbour, so a list sorted from that
                // other position would not pass.
                var rows = await phone.WaitFor(() => Rows(home).Length == 3 && Rows(home)[0].StartsWith(Harbour) ? Rows(home) : null, "venues near Manchester");

                // Row text is split on " | " and only the name part is compared, so this checks
                // order alone.
                Assert.Equal(new[] { Harbour, Bean, Crown }, rows.Select(r => r.Split(" | ")[0]));
                // The nearest venue reads 0.0 miles, so the stub position sits on it to one
                // decimal place.
                Assert.Contains("0.0 miles", rows[0]);
                Assert.Contains("70.8 miles", rows[1]);
                // Map pins are read on the UI thread and must carry the same order as the rows.
                Assert.Equal(new[] { Harbour, Bean, Crown }, await phone.Ui(() => home.Find<Map>().Pins.Select(p => p.Label).ToArray()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_GPS_POSITION", null);
            }
        }

        [Fact]
        public async Task Job24_PullToRefreshWithNoVenuesKeepsTheList()
        {
            // Checks that a refresh that returns no venues leaves the old list on screen instead
            // of emptying it.
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            // Every seeded venue is made inactive after Home has loaded, so only the refresh can
            // see the empty set.
            lock (phone.Store)
                phone.Store.Seed.Venues.ForEach(v => v.IsActive = false);
            // The analytics log is cleared first, so the later Contains can only match an event
            // raised by this refresh.
            lock (AnalyticsService.Events)
                AnalyticsService.Events.Clear();

            // Sending Refreshing through IListViewController stands in for the pull gesture. The
            // filter picks the list that has pull-to-refresh enabled.
            await phone.Ui(() => ((IListViewController)home.Find<StretchyListView>(l => l.IsPullToRefreshEnabled)).SendRefreshing());

            // The get_venues_failed event is taken as the sign that the empty answer has been
            // handled.
            await phone.WaitFor(() => { lock (AnalyticsService.Events) return AnalyticsService.Events.Contains("get_venues_failed"); }, "the empty answer");
            // Waiting for IsFindingVenues to drop makes sure the rows read next are the final
            // ones.
            await phone.WaitFor(() => !((HomeViewModel)home.BindingContext).IsFindingVenues.Value, "the refresh to end");
            // The original three venues remain, still in distance order.
            Assert.Equal(new[] { Bean, Crown, Harbour }, Names(await phone.Ui(() => Rows(home))));
        }

        [Fact]
        public async Task Job24_PullToRefreshAfterANetworkFailureFetchesAgain()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            // The view model is read once on the UI thread and polled directly afterwards.
            var model = (HomeViewModel)await phone.Ui(() => home.BindingContext);
            using (phone.ApiFails())
            {
                await phone.Ui(() => ((IListViewController)home.Find<StretchyListView>(l => l.IsPullToRefreshEnabled)).SendRefreshing());
                // The wait sits inside the ApiFails scope, so the failed refresh finishes before
                // the scope is disposed.
                await phone.WaitFor(() => !model.IsFindingVenues.Value, "the failed refresh to end");
            }
            // Old Crown is made inactive only after the failing scope ends, so a list without it
            // can only come from a fetch made after the failure.
            lock (phone.Store)
                phone.Store.Seed.Venues.Single(v => v.VenueEntityID == OldCrown).IsActive = false;

            await phone.Ui(() => ((IListViewController)home.Find<StretchyListView>(l => l.IsPullToRefreshEnabled)).SendRefreshing());

            // Two rows with Old Crown gone show that the second pull fetched again and was not
            // blocked by the earlier failure.
            await phone.WaitFor(() => Names(Rows(home)).SequenceEqual(new[] { Bean, Harbour }), "the list without the closed venue");
        }

        [Fact]
        public async Task Job25_VenueStatusFollowsTerminalSchedules()
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                // A closed schedule with action V is expected to keep the venue listed but marked
                // Closed. Bean, tapped for the Counter menu in Job31, shows this.
                SetSchedule(phone.Store, Counter, open: false, action: "V");
                // A closed schedule with action N is expected to drop the venue from the list.
                // Harbour is the one missing from the expected names.
                SetSchedule(phone.Store, Takeaway, open: false, action: "N");
            }

            // Only two rows are expected, so HomeAsync is told two instead of its default three.
            var home = await HomeAsync(phone, venues: 2);

            var rows = await phone.Ui(() => Rows(home));
            Assert.Equal(new[] { Bean, Crown }, Names(rows));
            // The closed venue's row ends with "| Closed" after its distance, following the row
            // shape given on Rows.
            Assert.EndsWith("| Closed", rows[0]);
            // The other venue ends with its distance and carries no Closed marker.
            Assert.EndsWith("miles", rows[1]);
        }

        [Theory]
        [InlineData("N")]
        [InlineData("V")]
        public async Task Job25_AnOpenScheduleMakesTheVenueOpenWhateverItsAction(string action)
        {
            // Covers both actions: once the schedule override is set to open, the action makes no
            // difference to the row.
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
                SetSchedule(phone.Store, Counter, open: true, action: action);

            var home = await HomeAsync(phone);

            // The whole first row is matched, so any "Closed" suffix would fail it. The 0.6 miles
            // comes from the phone's default position.
            Assert.Equal(Bean + " | Speciality coffee and fresh bakes by the Bullring. | 0.6 miles", (await phone.Ui(() => Rows(home)))[0]);
        }

        [Theory]
        [InlineData("V", new[] { "Main Bar", "Kitchen | Closed", "Garden Bar" })]
        [InlineData("N", new[] { "Main Bar", "Garden Bar" })]
        public async Task Job25_CollectionPointsMarkClosedAndLeaveOutHiddenTerminals(string kitchenAction, string[] expected)
        {
            // NoEvents is applied so that a tap on The Old Crown opens collection points instead
            // of its event list.
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                NoEvents(phone.Store);
                // A third terminal, always open, lets the test show that a hidden terminal is left
                // out while the others stay.
                AddTerminal(phone.Store, "Garden Bar");
                // With V the Kitchen stays listed with "| Closed"; with N it is left out. Garden
                // Bar and Main Bar appear in both cases.
                SetSchedule(phone.Store, Kitchen, open: false, action: kitchenAction);
            }
            var home = await HomeAsync(phone);

            await phone.Ui(() => VenueCell(home, Crown).Tap());

            var page = await phone.Shown<CollectionPointPage>();
            // The wait returns rows only once their count matches, so a partly filled list is
            // never compared.
            Assert.Equal(expected, await phone.WaitFor(() => TerminalRows(page).Length == expected.Length ? TerminalRows(page) : null, "the collection points"));
        }

        [Fact]
        public async Task Job25_CollectionPointsRefreshOnResumeAfterANetworkFailure()
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                NoEvents(phone.Store);
                // The Kitchen is opened so that both points first show as open.
                SetSchedule(phone.Store, Kitchen, open: true, action: "V");
            }
            var home = await HomeAsync(phone);
            await phone.Ui(() => VenueCell(home, Crown).Tap());
            var page = await phone.Shown<CollectionPointPage>();
            // The private refreshingTerminalSchedules field is read by reflection through
            // Phone.Field. This makes sure the first refresh has finished before the failing
            // resume starts.
            await phone.WaitFor(() => TerminalRows(page).SequenceEqual(new[] { "Main Bar", "Kitchen" }) && !Phone.Field<bool>(page.BindingContext, "refreshingTerminalSchedules"), "both open");
            using (phone.ApiFails())
            {
                // SendResume fires the app's resume inside the failing scope, so the refresh it
                // starts meets the failure.
                await phone.Ui(() => Application.Current.SendResume());
                await phone.WaitFor(() => !Phone.Field<bool>(page.BindingContext, "refreshingTerminalSchedules"), "the failed refresh to end");
            }
            // The Kitchen is closed only after the failure. The next resume then has something new
            // to show.
            lock (phone.Store)
                SetSchedule(phone.Store, Kitchen, open: false, action: "V");

            await phone.Ui(() => Application.Current.SendResume());

            // Seeing "Kitchen | Closed" proves that a later resume still refreshes after a failed
            // one.
            await phone.WaitFor(() => TerminalRows(page).SequenceEqual(new[] { "Main Bar", "Kitchen | Closed" }), "the kitchen closed");
        }

        [Fact]
        public async Task Job26_SearchOrdersVenuesByNameAndEmptyTextRestoresDistance()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            var search = await phone.Ui(() => home.Find<ExtSearchBar>());

            // The search text is lower case and only part of the name, and the venue still comes
            // first.
            await phone.Ui(() => search.Text = "harbour fish");
            var found = await phone.WaitFor(() => Names(Rows(home))[0] == Harbour ? Names(Rows(home)) : null, "Harbour first");

            // Clearing the text must restore distance order, with Bean first again.
            await phone.Ui(() => search.Text = "");
            var restored = await phone.WaitFor(() => Names(Rows(home))[0] == Bean ? Names(Rows(home)) : null, "distance order again");

            Assert.Equal(Harbour, found[0]);
            Assert.Equal(new[] { Bean, Crown, Harbour }, restored);
        }

        [Fact]
        public async Task Job26_FavouritesStayFirstWhileSearching()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            // The favourite is set before searching, so the test can show it stays above a search
            // match.
            await phone.Ui(() => ToggleFavourite(home, Crown));
            await phone.WaitFor(() => Names(Rows(home))[0] == Crown, "the favourite first");

            await phone.Ui(() => home.Find<ExtSearchBar>().Text = "harbour fish");

            // The match is second and the remaining venue follows, giving Crown, Harbour, Bean.
            await phone.WaitFor(() => Names(Rows(home))[1] == Harbour, "Harbour second");
            Assert.Equal(new[] { Crown, Harbour, Bean }, await phone.Ui(() => Names(Rows(home))));
        }

        [Fact]
        public async Task Job27_PlaceSearchResortsTheListFromThatPlace()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            // Location turned off: the list is measured from the map's point, not the phone.
            await phone.Ui(() => ((Plugin.Geolocator.GeolocatorImplementation)Plugin.Geolocator.CrossGeolocator.Current)
                .RaisePositionError(Plugin.Geolocator.Abstractions.GeolocationError.Unauthorized));

            // SearchPlaceAsync types the place and taps the first suggestion shown.
            await SearchPlaceAsync(phone, home, "Manchester");

            // With location refused, the distances are measured from the searched place, so
            // Harbour now leads.
            var rows = await phone.WaitFor(() => Names(Rows(home))[0] == Harbour ? Rows(home) : null, "venues near Manchester first");
            Assert.Contains("miles", rows[0]);
            // The precision argument rounds both values to one decimal before comparing them, so
            // the camera latitude only has to be near 53.48.
            Assert.Equal(53.48, await phone.Ui(() => home.Find<Map>().CameraPosition.Target.Latitude), 1);
        }

        [Fact]
        public async Task Job27_WithLocationThePlaceMovesTheMapButDistancesStayFromThePhone()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            // Here location is left on, unlike the previous test.
            await SearchPlaceAsync(phone, home, "Manchester");

            // The camera only has to come within 0.1 degree of the target latitude.
            await phone.WaitFor(() => Math.Abs(home.Find<Map>().CameraPosition.Target.Latitude - 53.48) < 0.1, "the map at Manchester");
            // The row order stays the distance order from the phone, even after the map has moved.
            Assert.Equal(new[] { Bean, Crown, Harbour }, await phone.Ui(() => Names(Rows(home))));
        }

        [Fact]
        public async Task Job28_CategoryFilterShowsOnlyChosenCategoriesAndIsStored()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            // Opens the category popup by its visible text and waits for it to top the popup
            // stack.
            await phone.Ui(() => home.TapText("Categories"));
            var popup = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryPage, "the category popup");
            // All Categories is tapped before Coffee Shops. The single row that follows shows the
            // two taps together leave only Coffee Shops chosen.
            await phone.Ui(() => popup.TapText("All Categories"));
            await phone.Ui(() => CategoryCell(popup, "Coffee Shops").Tap());
            await phone.Ui(() => popup.TapText("Done"));

            var rows = await phone.WaitFor(() => Rows(home).Length == 1 ? Names(Rows(home)) : null, "one venue");
            Assert.Equal(new[] { Bean }, rows);
            // Done must also close the popup, leaving the popup stack empty.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // The chosen filter is stored in Preferences under category_filter, and the test
            // checks that it holds one category id string.
            Assert.Contains("11111111-0000-0000-0000-000000000002", Preferences.Get("category_filter", ""));
        }

        [Fact]
        public async Task Job28_AllCategoriesStoresNoFilter()
        {
            await using var phone = await Phone.StartAsync();
            // A filter is stored before Home loads. Home honours it at startup, so only one venue
            // is expected at first.
            Preferences.Set("category_filter", "[\"11111111-0000-0000-0000-000000000005\"]");
            var home = await HomeAsync(phone, venues: 1);

            await phone.Ui(() => home.TapText("Categories"));
            var popup = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryPage, "the category popup");
            await phone.Ui(() => popup.TapText("All Categories"));
            await phone.Ui(() => popup.TapText("Done"));

            await phone.WaitFor(() => Rows(home).Length == 3, "every venue");
            // Choosing All Categories removes the key, so Get with a null default returns null.
            Assert.Null(Preferences.Get("category_filter", null));
        }

        [Fact]
        public async Task Job28_CategoryChipFiltersAndASecondTapClears()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            await phone.Ui(() => Chip(home, "Takeaways").Tap());
            await phone.WaitFor(() => Rows(home).Length == 1, "the takeaway only");
            // The names are captured before the second tap, because that tap clears the filter
            // again.
            var shown = await phone.Ui(() => Names(Rows(home)));
            await phone.Ui(() => Chip(home, "Takeaways").Tap());

            // Only the takeaway venue is shown while the chip is active.
            Assert.Equal(new[] { Harbour }, shown);
            await phone.WaitFor(() => Rows(home).Length == 3, "every venue again");
        }

        [Fact]
        public async Task Job29_ReplaceAFavouriteCategorySlot()
        {
            await using var phone = await Phone.StartAsync();
            // An extra active category is seeded before Home loads, so the favourites sheet has
            // something to offer in place of Cafes.
            lock (phone.Store)
                phone.Store.Seed.Categories.Add(new Fenlerel.Common.DataEntities.CategoryEntity
                {
                    CategoryEntityID = new Guid("11111111-0000-0000-0000-000000000008"), Name = "Bakeries", Thumbnail = "images/categories/cafes.png", IsActive = true, Ordinal = 8
                });
            var home = await HomeAsync(phone);
            await phone.Ui(() => home.TapText("Categories"));
            var categories = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryPage, "the category popup");
            await phone.Ui(() => categories.TapText("Choose Favourite Categories"));
            var favourites = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryFavouritesPage, "the favourites popup");

            // The answer is queued before the tap, because the sheet that the tap opens takes its
            // choice from UserDialogs.Answers.
            UserDialogs.Answers.Enqueue("Bakeries (coming soon)");
            await phone.Ui(() => favourites.TapText("Cafes"));

            // The new category is listed with "(coming soon)" after its name.
            await phone.WaitFor(() => favourites.FindText("Bakeries (coming soon)") != null, "the new favourite listed");
            Assert.Null(await phone.Ui(() => favourites.FindText("Cafes")));
            // The chip row is checked in element order. The new category takes the third place
            // that Cafes held.
            Assert.Equal(new[] { "Pubs and Bars", "Coffee Shops", "Bakeries (coming soon)", "Restaurants", "Takeaways" }, await phone.Ui(() => ChipNames(home)));
            // The stored favourites under category_favourites now mention the new category.
            Assert.Contains("Bakeries", Preferences.Get("category_favourites", ""));
        }

        [Fact]
        public async Task Job29_WithNoOtherCategoryTheSheetOffersNothing()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);
            await phone.Ui(() => home.TapText("Categories"));
            var categories = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryPage, "the category popup");
            await phone.Ui(() => categories.TapText("Choose Favourite Categories"));
            var favourites = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as CategoryFavouritesPage, "the favourites popup");

            // No answer is queued here. The sheet is only checked for what it offers.
            await phone.Ui(() => favourites.TapText("Cafes"));

            // With no other category to choose, the last dialog is titled No Categories Available
            // and offers only Cancel.
            Assert.Equal("No Categories Available", UserDialogs.Shown.Last().Title);
            Assert.Equal(new[] { "Cancel" }, UserDialogs.Shown.Last().Buttons);
            // Cafes is still listed, so the favourite was not replaced.
            Assert.NotNull(await phone.Ui(() => favourites.FindText("Cafes")));
        }

        [Fact]
        public async Task Job30_FavouriteVenueMovesToTheTopAtOnceAndIsStored()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            // The favourite is set through the row's context action.
            await phone.Ui(() => ToggleFavourite(home, Harbour));

            var rows = await phone.WaitFor(() => Names(Rows(home))[0] == Harbour ? Names(Rows(home)) : null, "the favourite first");
            Assert.Equal(new[] { Harbour, Bean, Crown }, rows);
            // The context action now reads Unfavourite, so the same action switches the favourite
            // back.
            Assert.Equal("Unfavourite", await phone.Ui(() => ((ViewCell)VenueCell(home, Harbour)).ContextActions[0].Text));
            // The venue's id string is written into Preferences under venue_favourites.
            Assert.Contains("22222222-0000-0000-0000-000000000003", Preferences.Get("venue_favourites", ""));

            // A second toggle removes the favourite and distance order returns.
            await phone.Ui(() => ToggleFavourite(home, Harbour));
            await phone.WaitFor(() => Names(Rows(home))[0] == Bean, "distance order again");

            // Null clears the stored favourites, as the setter's summary says; Home reads them again at once.
            await phone.Ui(() => ToggleFavourite(home, Harbour));
            await phone.WaitFor(() => Names(Rows(home))[0] == Harbour, "the favourite first");
            // The service comes from the phone's container and is called on the UI thread.
            await phone.Ui(() => phone.Resolve<IVenueService>().SetVenueFavourites(null));
            await phone.WaitFor(() => Names(Rows(home))[0] == Bean, "distance order once cleared");
            // The row's action goes back to Favourite once the stored favourites are cleared.
            Assert.Equal("Favourite", await phone.Ui(() => ((ViewCell)VenueCell(home, Harbour)).ContextActions[0].Text));
            // Clearing favourites removes the key itself, not just its contents.
            Assert.Null(Preferences.Get("venue_favourites", null));
        }

        [Fact]
        public async Task Job31_TapOnAVenueWithEventsOpensItsEvents()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            // The Old Crown has events in the seed, so a tap on it opens its EventPage.
            await phone.Ui(() => VenueCell(home, Crown).Tap());

            var page = await phone.Shown<EventPage>();
            await phone.WaitFor(() => page.FindText("Quiz Night") != null, "the venue's event");
            // The event page also shows the venue's name.
            Assert.NotNull(await phone.Ui(() => page.FindText(Crown)));
        }

        [Fact]
        public async Task Job31_EventsThatCannotBeLoadedShowNone()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            // ApiFails is given network: false here, unlike the refresh tests. The page should
            // show the no-events message, not stay empty or fail.
            using (phone.ApiFails(network: false))
            {
                await phone.Ui(() => VenueCell(home, Crown).Tap());
                var page = await phone.Shown<EventPage>();
                // FindText returns null until the message appears, which WaitFor treats as not yet
                // ready.
                await phone.WaitFor(() => page.FindText("There are currently no events available at this venue."), "no events");
            }
        }

        [Theory]
        [InlineData("single terminal")]
        [InlineData("two open terminals")]
        [InlineData("closed terminal")]
        public async Task Job31_VenueWithoutEventsOpensCollectionPointsOrMenu(string venue)
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                // With events removed, tapping a venue goes to its terminals instead.
                NoEvents(phone.Store);
                // Opening the Kitchen gives The Old Crown two open terminals, which leads to the
                // collection point list.
                if (venue == "two open terminals")
                    SetSchedule(phone.Store, Kitchen, open: true, action: "V");
                // Closing Counter checks that a closed single terminal still opens its menu.
                if (venue == "closed terminal")
                    SetSchedule(phone.Store, Counter, open: false, action: "V");
            }
            var home = await HomeAsync(phone);

            // The two-terminal case taps The Old Crown. The others tap Bean, whose single terminal
            // is Counter.
            await phone.Ui(() => VenueCell(home, venue == "two open terminals" ? Crown : Bean).Tap());

            if (venue == "two open terminals")
            {
                var page = await phone.Shown<CollectionPointPage>();
                await phone.WaitFor(() => TerminalRows(page).Length == 2, "both collection points");
            }
            else
            {
                var page = await phone.Shown<TerminalPage>();
                var model = (TerminalViewModel)await phone.Ui(() => page.BindingContext);
                // The wait holds until the model has loaded the Counter terminal and finished
                // loading its menu.
                await phone.WaitFor(() => model.Terminal.Value?.TerminalEntityID == Counter && !model.LoadingMenu.Value, "the counter's menu");
                // TerminalClosed is true only in the closed-terminal case.
                Assert.Equal(venue == "closed terminal", await phone.Ui(() => model.TerminalClosed.Value));
            }
        }

        [Fact]
        public async Task Job32_OpenEventGoesToItsCollectionPoints()
        {
            await using var phone = await Phone.StartAsync();
            // EventsAsync leaves the phone on The Old Crown's event list with Quiz Night shown.
            var events = await EventsAsync(phone);

            await phone.Ui(() => EventCell(events, "Quiz Night").Tap());

            var page = await phone.Shown<CollectionPointPage>();
            // The event's only collection point is Main Bar.
            Assert.Equal(new[] { "Main Bar" }, await phone.WaitFor(() => TerminalRows(page).Length == 1 ? TerminalRows(page) : null, "the event's collection point"));
        }

        [Theory]
        [InlineData("not yet open", "Sorry, pre-orders are not yet open.")]
        [InlineData("closed", "Sorry, pre-orders have now closed.")]
        [InlineData("no dates", "Sorry, this event is not accepting pre-orders.")]
        [InlineData("no terminals", "Sorry, this event is not currently accepting orders.")]
        public async Task Job32_EventNotTakingPreOrdersAlerts(string state, string alert)
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                var quiz = phone.Store.Seed.Events.Single(e => e.EventEntityID == QuizNight);
                if (state == "not yet open")
                    quiz.PreOrdersStartDate = DateTime.UtcNow.AddDays(1);
                if (state == "closed")
                    quiz.PreOrdersEndDate = DateTime.UtcNow.AddMinutes(-1);
                if (state == "no dates")
                    quiz.PreOrdersStartDate = null;
                if (state == "no terminals")
                    phone.Store.Seed.TerminalEvents.Clear();
            }
            var events = await EventsAsync(phone);

            await phone.Ui(() => EventCell(events, "Quiz Night").Tap());

            // StartsWith is used, so the alert may carry more text after the expected opening.
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message.StartsWith(alert), "the alert");
            // The app must stay on the event page after the alert.
            Assert.Same(events, await phone.Ui(() => phone.Start.Platform.ShownPage));
        }

        [Fact]
        public async Task Job33_ChooseAPreOrderSlotThenTheMenuOpens()
        {
            await using var phone = await Phone.StartAsync();
            var points = await CollectionPointsAsync(phone);
            TerminalSlots slot;
            // The slot is read under the Store lock: the first active slot for Main Bar at Quiz
            // Night.
            lock (phone.Store)
                slot = phone.Store.Slots(MainBar, QuizNight).Slots.First(s => s.IsActive);

            // Answers are consumed in order: confirm the pre-order, then the date sheet, then the
            // time sheet.
            UserDialogs.Answers.Enqueue("Confirm");
            // The date uses the sheet's text form. The quoted apostrophe in the format string puts
            // a literal apostrophe before the two-digit year.
            UserDialogs.Answers.Enqueue(slot.Time.ToString("ddd, MMM d \"\'\"yy"));
            UserDialogs.Answers.Enqueue(slot.Time.ToString("HH:mm"));
            await phone.Ui(() => TerminalCell(points, "Main Bar").Tap());

            var menu = await phone.Shown<TerminalPage>();
            var model = (TerminalViewModel)await phone.Ui(() => menu.BindingContext);
            // The menu's PreorderSlot must hold the exact time that was picked.
            Assert.Equal(slot.Time, await phone.Ui(() => model.PreorderSlot.Value?.Time));
            // Exactly two action sheets, titled Collection Date and Collection Time, must appear,
            // in that order.
            Assert.Equal(new[] { "Collection Date", "Collection Time" }, UserDialogs.Shown.Where(d => d.Kind == UserDialogs.DialogKind.ActionSheet).Select(d => d.Title));
        }

        [Theory]
        [InlineData("Cancel", null)]
        [InlineData("Confirm", "Cancel")]
        public async Task Job33_CancellingTheConfirmOrTheDateStaysOnCollectionPoints(string confirm, string date)
        {
            await using var phone = await Phone.StartAsync();
            var points = await CollectionPointsAsync(phone);

            // In the first case the confirm dialog is cancelled. In the second it is confirmed and
            // the date sheet is cancelled.
            UserDialogs.Answers.Enqueue(confirm);
            if (date != null)
                UserDialogs.Answers.Enqueue(date);
            await phone.Ui(() => TerminalCell(points, "Main Bar").Tap());

            // One dialog is expected when the confirm is cancelled and two when the date is
            // cancelled, and the page must not move.
            await phone.WaitFor(() => UserDialogs.Shown.Count == (date == null ? 1 : 2), "the dialogs answered");
            Assert.Same(points, await phone.Ui(() => phone.Start.Platform.ShownPage));
        }

        [Fact]
        public async Task Job33_NoSlotsAndClosedTerminalAlerts()
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
            {
                // Setting this schedule's override off and closing Main Bar leaves no slots and a
                // closed point, as the expected alert states.
                phone.Store.Seed.Schedules.Single(s => s.Name == "Quiz night").Override = false;
                SetSchedule(phone.Store, MainBar, open: false, action: "V");
            }
            var points = await CollectionPointsAsync(phone);

            UserDialogs.Answers.Enqueue("Confirm");
            await phone.Ui(() => TerminalCell(points, "Main Bar").Tap());

            // The whole alert message is matched, not just its start.
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Sorry, there are no pre-order slots available and this collection point is currently closed.", "the alert");
            Assert.Same(points, await phone.Ui(() => phone.Start.Platform.ShownPage));
        }

        [Theory]
        [InlineData("icon_phone_link", "tel:01210000001")]
        [InlineData("icon_mail_link", "mailto:hello@oldcrown.example")]
        [InlineData("icon_web_link", "https://oldcrown.example")]
        [InlineData("icon_facebook_link", "https://facebook.example/oldcrown")]
        [InlineData("icon_twitter_link", "https://twitter.example/oldcrown")]
        public async Task Job34_ContactLinkOpensItsUri(string icon, string uri)
        {
            await using var phone = await Phone.StartAsync();
            var points = await CollectionPointsAsync(phone);

            // The venue description is tapped first; the link buttons are found only after that
            // tap.
            await phone.Ui(() => points.FindText("Birmingham's oldest pub, serving real ale and hearty food in Digbeth.").Tap());
            await phone.Ui(() => LinkButton(points, icon).Tap());

            // Launcher.OpenedUrls is read under its lock, and only the most recent URL is
            // compared.
            await phone.WaitFor(() => { lock (Launcher.OpenedUrls) return Launcher.OpenedUrls.LastOrDefault() == uri; }, uri);
        }

        [Fact]
        public async Task Job34_LinkWithoutSchemeGetsHttp()
        {
            await using var phone = await Phone.StartAsync();
            lock (phone.Store)
                phone.Store.Seed.Venues.Single(v => v.VenueEntityID == OldCrown).Twitter = "twitter.example/oldcrown";
            var points = await CollectionPointsAsync(phone);

            await phone.Ui(() => points.FindText("Birmingham's oldest pub, serving real ale and hearty food in Digbeth.").Tap());
            await phone.Ui(() => LinkButton(points, "icon_twitter_link").Tap());

            await phone.WaitFor(() => { lock (Launcher.OpenedUrls) return Launcher.OpenedUrls.LastOrDefault() == "http://twitter.example/oldcrown"; }, "the http link");
        }

        [Fact]
        public async Task Job35_ScanningATerminalCodeOpensThatTerminal()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            await phone.Ui(() => home.TapText("Scan"));
            var scanner = await phone.Shown<ScannerPage>();
            // The code is "TERMINAL " followed by the Counter id in Guid's default hyphenated
            // form.
            await phone.Ui(() => Scan(scanner, "TERMINAL " + Counter));

            var menu = await phone.Shown<TerminalPage>();
            var model = (TerminalViewModel)await phone.Ui(() => menu.BindingContext);
            // The menu must load the terminal named in the code.
            await phone.WaitFor(() => model.Terminal.Value?.TerminalEntityID == Counter, "the scanned terminal");
        }

        [Fact]
        public async Task Job35_OtherCodesAreIgnored()
        {
            await using var phone = await Phone.StartAsync();
            var home = await HomeAsync(phone);

            await phone.Ui(() => home.TapText("Scan"));
            var scanner = await phone.Shown<ScannerPage>();
            // A code in any other form must not open a terminal.
            await phone.Ui(() => Scan(scanner, "https://example.com"));

            // The scanner closes and Home shows again.
            await phone.Shown<HomePage>();
            // The short pause gives a late navigation time to happen before the page is checked
            // again.
            await Task.Delay(500);
            Assert.IsType<HomePage>(await phone.Ui(() => phone.Start.Platform.ShownPage));
        }

        // ---- helpers ----

        /// <summary>The customer tabs with Home showing its venues (all three unless told).</summary>
        static async Task<HomePage> HomeAsync(Phone phone, int venues = 3)
        {
            // Shows the customer tabs and waits for Home before reading its rows.
            await phone.ShowTabsAsync();
            var home = await phone.Shown<HomePage>();
            // The count alone is not enough: IsFindingVenues must also be false, so a search still
            // in progress cannot be read as final.
            await phone.WaitFor(() => Rows(home).Length == venues && !((HomeViewModel)home.BindingContext).IsFindingVenues.Value, venues + " venues");
            return home;
        }

        static async Task<EventPage> EventsAsync(Phone phone)
        {
            var home = await HomeAsync(phone);
            // The Old Crown is tapped because it is the venue with events in the seed.
            await phone.Ui(() => VenueCell(home, Crown).Tap());
            var page = await phone.Shown<EventPage>();
            // EventCell uses FirstOrDefault and returns null until the cell exists, which suits
            // WaitFor.
            await phone.WaitFor(() => EventCell(page, "Quiz Night"), "the event");
            return page;
        }

        static async Task<CollectionPointPage> CollectionPointsAsync(Phone phone)
        {
            // Reached through the Quiz Night event, so the page lists that event's collection
            // points.
            var events = await EventsAsync(phone);
            await phone.Ui(() => EventCell(events, "Quiz Night").Tap());
            var page = await phone.Shown<CollectionPointPage>();
            // Waits for the single collection point that the unchanged seed gives.
            await phone.WaitFor(() => TerminalRows(page).Length == 1, "the collection point");
            return page;
        }

        /// <summary>Each venue row's visible texts: name | subtitle | distance [| Closed].</summary>
        static string[] Rows(Page page) =>
            page.Elements().OfType<VenueViewCell>()
                .Select(cell => string.Join(" | ", cell.View.Elements().OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text)))
                .ToArray();

        /// <summary>
        /// Keeps the text before the first " | ", which is the venue name.
        /// </summary>
        static string[] Names(string[] rows) => rows.Select(r => r.Split(" | ")[0]).ToArray();

        /// <summary>
        /// First throws when no row shows that name; the null check skips cells with no venue
        /// bound.
        /// </summary>
        static Cell VenueCell(Page page, string name) =>
            page.Elements().OfType<VenueViewCell>().First(cell => cell.Venue?.Venue.Name == name);

        static Cell EventCell(Page page, string name) =>
            page.Elements().OfType<EventViewCell>().FirstOrDefault(cell => cell.Event?.Name == name);

        static Cell TerminalCell(Page page, string name) =>
            page.Elements().OfType<TerminalViewCell>().First(cell => cell.Terminal?.Name == name);

        /// <summary>
        /// The same joined-text form as Rows, here for terminal cells, with "| Closed" appended
        /// where shown.
        /// </summary>
        static string[] TerminalRows(Page page) =>
            page.Elements().OfType<TerminalViewCell>()
                .Select(cell => string.Join(" | ", cell.View.Elements().OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text)))
                .ToArray();

        /// <summary>
        /// Takes the first ViewCell whose view holds the given text anywhere inside it.
        /// </summary>
        static Cell CategoryCell(Page popup, string name) =>
            popup.Elements().OfType<ViewCell>().First(cell => cell.View.FindText(name) != null);

        /// <summary>
        /// Chips are told apart by their CommandParameter, not their text.
        /// </summary>
        static Button Chip(Page home, string category) =>
            home.Find<Button>(b => b.CommandParameter is HomeViewModel.CategoryFavourite f && f.Category.Name == category);

        /// <summary>
        /// Chip names in element order, which is the order they appear on Home.
        /// </summary>
        static string[] ChipNames(Page home) =>
            home.Elements().OfType<Button>().Select(b => b.CommandParameter).OfType<HomeViewModel.CategoryFavourite>().Select(f => f.Category.Name).ToArray();

        /// <summary>
        /// Link buttons are told apart only by their image file.
        /// </summary>
        static ImageButton LinkButton(Page page, string icon) =>
            page.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == icon);

        /// <summary>The camera reading a code (ZXing's own types are not referenced here, hence dynamic).</summary>
        static void Scan(Page scanner, string code) =>
            ((dynamic)scanner.Find<ZXing.Net.Mobile.Forms.ZXingScannerView>()).RaiseScanResult(code);

        /// <summary>The row's context action, as a long press (or swipe) then a tap on it does.</summary>
        static void ToggleFavourite(Page home, string name) =>
            ((ViewCell)VenueCell(home, name)).ContextActions[0].Tap();

        /// <summary>Types in the map's place search (focused, as a tap on it does) and taps the first place found.</summary>
        static async Task SearchPlaceAsync(Phone phone, Page home, string text)
        {
            var bar = await phone.Ui(() => home.Find<ExtPlacesBar>());
            await phone.Ui(() =>
            {
                ((IVisualElementController)bar).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                bar.Text = text;
            });
            // Waits for a suggestion cell whose text contains the typed text.
            var place = await phone.WaitFor(() => home.Find<TextCell>(c => c.Text.Contains(text)), "a place");
            await phone.Ui(() => place.Tap());
        }

        /// <summary>Opens or closes the terminal's schedule and sets the action of its schedule instance.</summary>
        static void SetSchedule(Store store, Guid terminal, bool open, string action)
        {
            // Single throws if the terminal has no schedule instance or more than one.
            var instance = store.Seed.ScheduleInstances.Single(i => i.TargetEntityID == terminal);
            instance.ScheduleAction = action;
            // Override decides open or closed here, and the action decides how a closed terminal
            // is shown.
            instance.Schedule.Override = open;
        }

        static void NoEvents(Store store)
        {
            // Without this flag off, the venue could still offer its events.
            store.Seed.Venues.Single(v => v.VenueEntityID == OldCrown).AlwaysShowEvents = false;
            // Events are marked deleted rather than removed from the seed list.
            store.Seed.Events.ForEach(e => e.IsDeleted = true);
        }

        /// <summary>A third, always open terminal at The Old Crown.</summary>
        static void AddTerminal(Store store, string name)
        {
            // Reuses a seeded schedule found by its fixed id; the new terminal's instance points
            // at it.
            var schedule = store.Seed.Schedules.Single(s => s.ScheduleEntityID == new Guid("55555555-0000-0000-0000-000000000001"));
            var terminal = new Terminal { TerminalEntityID = Guid.NewGuid(), VenueEntityID = OldCrown, MenuEntityID = new Guid("77777777-0000-0000-0000-000000000001"), Name = name };
            // Action N together with an open schedule keeps the terminal listed with no Closed
            // marker.
            var instance = new ScheduleInstance { VenueEntityID = OldCrown, ScheduleEntityID = schedule.ScheduleEntityID, Schedule = schedule, TargetEntityID = terminal.TerminalEntityID, ScheduleAction = "N" };
            // The same instance object is placed in the terminal's list and in the seed list, so
            // SetSchedule finds exactly one instance for it.
            terminal.ScheduleInstances = new System.Collections.Generic.List<ScheduleInstance> { instance };
            store.Seed.ScheduleInstances.Add(instance);
            store.Seed.Terminals.Add(terminal);
        }
    }
}
