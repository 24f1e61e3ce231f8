/*
 * End-to-end xUnit tests that start a Phone, build a cart from a venue menu and drive the order
 * summary through service choice, tip, notes, promotion code, custom option, venue terms, payment
 * and instant pay. Each test owns its phone through await using, so it is disposed when the test
 * ends. Setup and results go through phone.Store, and every read or write of it here is made under
 * a lock on that object. Shop.Answer is always called before the tap that raises the dialogs it
 * answers. Outcomes are checked on the page text, the dialogs recorded by UserDialogs, and the
 * orders and consents the store holds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Fenlerel.Host;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Mobile.v2;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Views;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Tests.App
{
    // Jobs 40-45: the order summary, its service, tip, notes, promotion code and custom option, venue consent,
    // paying and placing the order, and instant pay.
    public class OrderTests
    {
        /// <summary>
        /// Terminal id used wherever a test needs the "Main Bar" terminal by id: seeding consent
        /// and asking for its pre-order slots.
        /// </summary>
        static readonly Guid MainBar = new Guid("33333333-0000-0000-0000-000000000001");

        /// <summary>
        /// The customer has already accepted the venue's terms for this terminal (on the server).
        /// </summary>
        static void AcceptTerms(Phone phone, Customer customer, Guid terminalId)
        {
            // Asserting the result stops the test here if the seeded consent is refused, rather
            // than later at the terms page.
            lock (phone.Store)
                Assert.True(phone.Store.SubmitConsent(customer, new AcceptConsentResponse { terminalEntityID = terminalId, Terms = true }));
        }

        /// <summary>
        /// Single throws on zero or several orders, so every caller also checks that exactly one
        /// order was placed.
        /// </summary>
        static Order PlacedOrder(Phone phone)
        {
            // Taken under the store lock because the order list is read while the app may still be
            // writing it.
            lock (phone.Store)
                return phone.Store.Orders.Single();
        }

        /// <summary>
        /// Makes the Quiz Night event open now (its schedule instance follows the always-open schedule) and gives it.
        /// </summary>
        static async Task<EventResponse> QuizNightOpenNowAsync(Phone phone)
        {
            // The seed is changed before the event is fetched, so the fetched event reflects the
            // new schedule.
            lock (phone.Store)
            {
                // Single throws unless exactly one schedule and one instance match these ids, so a
                // changed seed fails loudly here.
                var always = phone.Store.Seed.Schedules.Single(s => s.ScheduleEntityID == new Guid("55555555-0000-0000-0000-000000000001"));
                var instance = phone.Store.Seed.ScheduleInstances.Single(i => i.TargetEntityID == new Guid("44444444-0000-0000-0000-000000000001"));
                // Both the id and the object reference are set so they agree, whichever one the
                // schedule check reads.
                instance.ScheduleEntityID = always.ScheduleEntityID;
                instance.Schedule = always;
            }
            // Single expects the venue to list exactly one event.
            return await phone.UiAsync(async () =>
                (await phone.Resolve<ICartService>().GetEvents("22222222-0000-0000-0000-000000000001")).Single());
        }

        /// <summary>
        /// The Quiz Night event and its first pre-order slot at the Main Bar, as the collection point page gets them.
        /// </summary>
        static Task<(EventResponse, TerminalSlots)> QuizNightSlotAsync(Phone phone) => phone.UiAsync(async () =>
        {
            // The event and slot are fetched in the same order the collection point page does:
            // events first, then the slots for that event at the terminal.
            var carts = phone.Resolve<ICartService>();
            var quiz = (await carts.GetEvents("22222222-0000-0000-0000-000000000001")).Single();
            // First throws if the terminal has no active slot for the event.
            return (quiz, (await carts.GetTerminalTimeSlots(MainBar, quiz.EventEntityID)).Slots.First(s => s.IsActive));
        });

        [Fact]
        public async Task Job40_CheckoutShowsTheReviewOrderPage()
        {
            // Each test gets a fresh phone, so cart, customer and store state never carry over
            // between tests.
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Pint of Best Bitter");

            // The checkout button text carries the cart total, so this step also checks that the
            // total is £4.20.
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £4.20");

            // Waiting for the card first lets the summary finish loading before the single-shot
            // FindText checks below run.
            await phone.WaitFor(() => summary.FindText("Visa *1111"), "the card");
            // "Please choose" means no service is picked yet, and "Tip: 0%" and "No cutlery" are
            // the starting tip and custom option.
            foreach (var text in new[] { "Review Order", "Please choose", "Tip: 0%", "Cutlery", "No cutlery", "1 x Pint of Best Bitter", "Pint", "£4.20", "Order Total" })
                Assert.NotNull(await phone.Ui(() => summary.FindText(text)));
        }

        [Fact]
        public async Task Job40_UnavailableProductsAreRemovedAtCheckout()
        {
            // No customer is signed in here; only checkout is under test, not paying.
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            await Shop.AddAsync(phone, menu, "Snacks", "Chunky Chips");
            // The menu schedule is changed on the server after both products are in the cart, so
            // Chunky Chips becomes unavailable only afterwards.
            Shop.ScheduleMenu(phone, Shop.SnacksMenu, "V");
            // Resuming the app makes it read the schedules again, which is what marks the group
            // closed on the open menu.
            await phone.Ui(() => Application.Current.SendResume());
            await phone.WaitFor(() => menu.FindText("Product unavailable"), "the closed group after the schedules are read again");

            // The checkout total still includes the now-unavailable item: £2.00 + £3.50 = £5.50.
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £5.50");

            // The removal is announced with an alert before the summary is shown.
            Assert.Equal("Products Unavailable", UserDialogs.LastAlert?.Title);
            await phone.WaitFor(() => summary.FindText("1 x Lemonade"), "the remaining line");
            // Only the Lemonade line is left, so the total falls from £5.50 to £2.00.
            Assert.Null(await phone.Ui(() => summary.FindText("1 x Chunky Chips")));
            Assert.NotNull(await phone.Ui(() => summary.FindText("£2.00")));
        }

        [Fact]
        public async Task Job40_PreOrderSlotSetsAndLocksTheService()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // The same event and slot objects go to the menu, so the summary's service label is
            // built from this slot's time.
            var (quiz, slot) = await QuizNightSlotAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar", quiz, slot);
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");

            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            // The expected label uses 24-hour time, short day, short month, day of month, then a
            // literal apostrophe from the quoted "'" and the two-digit year.
            var service = "Pre order: " + slot.Time.ToString("HH:mm ddd, MMM d \"'\"yy");
            await phone.WaitFor(() => summary.FindText(service), service);
            // A pre-order for the event also shows its notes field, labelled "Team name".
            Assert.NotNull(await phone.Ui(() => summary.FindText("Team name")));
            // Tapping the service label of a pre-order opens no "Service" chooser, which is how
            // the test sees that the service is locked.
            await phone.Ui(() => summary.TapText(service));
            Assert.DoesNotContain(UserDialogs.Shown, d => d.Title == "Service");
        }

        [Fact]
        public async Task Job41_TableFromTheListGoesWithTheOrder()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            // Terms are seeded as accepted so paying goes straight to the security code without a
            // terms page.
            AcceptTerms(phone, customer, MainBar);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            // Choosing from the table list picks "Garden2", and the label shows it prefixed with
            // "Table".
            var service = await Shop.ChooseServiceAsync(phone, summary, "Table service", "Garden2");
            await phone.WaitFor(() => service.Text == "Table service: Table Garden2", "the table");
            // Paying here asks for one confirmation, answered "Confirm", before the security code.
            await Shop.PayAsync(phone, summary, "Confirm");
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            // The stored order keeps the delivery type and the bare table name, without the
            // "Table" prefix the label shows.
            Assert.Equal(OrderDelivery.T, PlacedOrder(phone).DeliveryType);
            Assert.Equal("Garden2", PlacedOrder(phone).TableNumber);
        }

        /// <summary>
        /// One row per venue kind: a bar offers "Collect at bar" and a counter offers "Take away".
        /// </summary>
        [Theory]
        [InlineData(Shop.OldCrown, "Main Bar", "Drinks", "Lemonade", "Checkout £2.00", "Collect at bar")]
        [InlineData(Shop.BeanThere, "Counter", "Bakery", "Almond Croissant", "Checkout £2.95", "Take away")]
        public async Task Job41_CounterAndBarServicesAreOffered(string venue, string terminal, string group, string product, string checkout, string choice)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, venue, terminal);
            await Shop.AddAsync(phone, menu, group, product);
            var summary = await Shop.CheckoutAsync(phone, menu, checkout);

            // No follow-up answers are given, since these services need no table, seat, room or
            // address.
            var service = await Shop.ChooseServiceAsync(phone, summary, choice);

            Assert.Equal(choice, service.Text);
        }

        [Fact]
        public async Task Job41_TableIsTypedWhenTheListCannotBeLoaded()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // A range the server cannot expand: its table call fails, so the app asks for the table.
            lock (phone.Store)
                phone.Store.Seed.TablePlans.First().Tables = "1-99999999999";
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            // "7" is used as the typed answer to the table prompt, since the list could not be
            // loaded.
            var service = await Shop.ChooseServiceAsync(phone, summary, "Table service", "7");

            await phone.WaitFor(() => service.Text == "Table service: Table 7", "the typed table");
            // The test requires a text prompt titled "Table Number" to have been shown, not a
            // list.
            Assert.Contains(UserDialogs.Shown, d => d.Title == "Table Number" && d.Kind == UserDialogs.DialogKind.Prompt);
        }

        [Fact]
        public async Task Job41_RoomAndSeatRowAndNumberAreChosen()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // Turning on RoomService for the terminal adds room service to the choices offered on
            // the summary.
            lock (phone.Store)
                phone.Store.Seed.Terminals.Single(t => t.Name == "Main Bar").RoomService = true;
            // The event must be open now, since seat delivery is chosen in this test for an event
            // order.
            var quiz = await QuizNightOpenNowAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar", quiz);
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            // The room is chosen first; tapping the label again then moves on to seat delivery.
            var service = await Shop.ChooseServiceAsync(phone, summary, "Room service", "Snug");
            await phone.WaitFor(() => service.Text == "Room service: Room Snug", "the room");
            // Answers are queued for the service, the row and then the seat number, in the order
            // the dialogs appear.
            Shop.Answer("Seat delivery", "Row B", "10");
            await phone.Ui(() => summary.TapText(service.Text));

            await phone.WaitFor(() => service.Text == "Seat delivery: Seat Row B10", "the seat");
            // The seat buttons must match this list exactly and in order, with Cancel last.
            Assert.Contains(UserDialogs.Shown, d => d.Title == "Seat" && d.Buttons.SequenceEqual(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "10", "12", "Cancel" }));
        }

        [Fact]
        public async Task Job41_PayingWithoutTableSeatOrRoomIsStopped()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            // A signed-in customer is needed so that paying reaches the service check rather than
            // the sign-in prompt.
            await Shop.CustomerAsync(phone);
            lock (phone.Store)
                phone.Store.Seed.Terminals.Single(t => t.Name == "Main Bar").RoomService = true;
            var quiz = await QuizNightOpenNowAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar", quiz);
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");
            // The label is found once by its starting text and kept; its Text then changes with
            // each choice.
            var service = (Label)await phone.Ui(() => summary.FindText("Please choose"));

            // Each row is the answers for the service dialogs, the label expected after them, and
            // the alert expected on paying; the table and seat rows cancel the follow-up choice.
            foreach (var (answers, shown, alert) in new[]
            {
                (new[] { "Table service", "Cancel" }, "Table service: Choose table", "Please enter your table number."),
                (new[] { "Seat delivery", "Cancel" }, "Seat delivery: Choose seat", "Please enter your seat number."),
                (new[] { "Room service" }, "Room service: Choose room", "Please enter your room name/number.")
            })
            {
                // Answers are queued before the tap, because the tap raises the dialogs they
                // answer.
                Shop.Answer(answers);
                // The current label text is used to find the label, since it no longer reads
                // "Please choose" after the first round.
                await phone.Ui(() => summary.TapText(service.Text));
                await phone.WaitFor(() => service.Text == shown, shown);
                await Shop.PayAsync(phone, summary);
                await phone.WaitFor(() => UserDialogs.LastAlert?.Message == alert, alert);
            }
            // No security code popup may be open after the three refusals, and no order reached
            // the store.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            lock (phone.Store)
                Assert.Empty(phone.Store.Orders);
        }

        [Fact]
        public async Task Job41_DeliveryGoesToASavedAddress()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            // The address is added on the server before checkout, so the delivery chooser lists it
            // by nickname and postcode.
            lock (phone.Store)
                phone.Store.AddAddress(customer, new AddAddressRequest { nickname = "Work", address1 = "5 Edgbaston Street", city = "Birmingham", postCode = "B5 4BU" });
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");

            // The choice text is the nickname with the postcode in brackets, and the label shows
            // the full address lines.
            var service = await Shop.ChooseServiceAsync(phone, summary, "Delivery", "Work (B5 4BU)");
            Assert.StartsWith("Delivery: 5 Edgbaston Street, Birmingham, B5 4BU", service.Text);
            // No confirmation answer is passed, so paying here goes straight to the security code.
            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            Assert.Equal(OrderDelivery.D, PlacedOrder(phone).DeliveryType);
            Assert.StartsWith("5 Edgbaston Street", PlacedOrder(phone).DeliveryAddress);
        }

        [Fact]
        public async Task Job41_DeliveryWithoutAnAddressOpensTheAddressesPage()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");

            // "Yes" answers the offer made when the customer has no saved address.
            Shop.Answer("Delivery", "Yes");
            await phone.Ui(() => summary.TapText("Please choose"));

            await phone.Shown<AddressesPage>();
            // The addresses page opens inside the Account tab, which becomes the current tab.
            Assert.Equal("Account", await phone.Ui(() => ((TabbedPage)Application.Current.MainPage).CurrentPage.Title));
        }

        [Fact]
        public async Task Job42_TipNotesPromotionCodeAndCustomOptionGoWithTheOrder()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            AcceptTerms(phone, customer, MainBar);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Snacks", "Chunky Chips");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £3.50");
            await Shop.ChooseServiceAsync(phone, summary, "Collect at bar");

            // The tip chooser is answered 20%: on £3.50 that is £0.70, making the total £4.20.
            Shop.Answer("20%");
            await phone.Ui(() => summary.TapText("Tip: 0%"));
            Shop.Answer("Add cutlery");
            await phone.Ui(() => summary.TapText("No cutlery"));
            // The summary has exactly one editor, used for the order notes; Single fails if there
            // are more.
            await phone.Ui(() => summary.Elements().OfType<ExtEditor>().Single().Text = "By the window");
            // The promotion code entry is picked out by its placeholder, since the page may hold
            // other entries.
            await phone.Ui(() => summary.Elements().OfType<ExtEntry>().Single(e => e.Placeholder == "Enter code...").Text = "SPRING");
            // The total shows no discount for SPRING, only the tip: £3.50 + £0.70 = £4.20.
            await phone.WaitFor(() => summary.FindText("£4.20"), "the total with the tip");
            // The tip amount line shows £0.70, which is 20% of £3.50.
            Assert.NotNull(await phone.Ui(() => summary.FindText("£0.70")));
            await Shop.PayAsync(phone, summary, "Confirm");
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            var order = PlacedOrder(phone);
            Assert.Equal(0.70m, order.Tip);
            Assert.Equal(4.20m, order.Total);
            Assert.Equal("By the window", order.Comments);
            Assert.Equal("SPRING", order.PromotionCode);
            Assert.Equal("Add cutlery", order.CustomOption);
        }

        /// <summary>
        /// Only the last row is expected to be placed; an empty code and "OLDCODE" are both refused
        /// by the terminal.
        /// </summary>
        [Theory]
        [InlineData("", false)]
        [InlineData("OLDCODE", false)]
        [InlineData("FISH10", true)]
        public async Task Job42_TerminalNeedsAValidPromotionCode(string code, bool placed)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.Harbour, "Takeaway Counter");
            await Shop.AddAsync(phone, menu, "Fish & Chips", "Mushy Peas");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £1.50");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");
            await phone.Ui(() => summary.Elements().OfType<ExtEntry>().Single(e => e.Placeholder == "Enter code...").Text = code);

            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");

            // Placed orders keep the code; refused ones bring the server's alert and leave the
            // store with no order.
            if (placed)
            {
                await phone.Shown<OrderDetailsPage>();
                Assert.Equal("FISH10", PlacedOrder(phone).PromotionCode);
            }
            else
            {
                await phone.WaitFor(() => UserDialogs.LastAlert?.Title == "Order Failed!", "the refusal");
                Assert.Equal("Please enter a valid promotion code.", UserDialogs.LastAlert.Message);
                lock (phone.Store)
                    Assert.Empty(phone.Store.Orders);
            }
        }

        [Fact]
        public async Task Job42_MandatoryEventNotesMustBeFilledBeforePaying()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            AcceptTerms(phone, customer, MainBar);
            // NotesMandatory is set on the only seeded event; Single fails if the seed holds more.
            lock (phone.Store)
                phone.Store.Seed.Events.Single().NotesMandatory = true;
            var (quiz, slot) = await QuizNightSlotAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar", quiz, slot);
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");

            // The first tap on Pay is refused before any confirmation, naming the field by its
            // label "Team name".
            await Shop.PayAsync(phone, summary);
            Assert.Equal("The field 'Team name' is required.", UserDialogs.LastAlert?.Message);
            // Filling the notes editor is enough for the second attempt to reach the confirmation.
            await phone.Ui(() => summary.Elements().OfType<ExtEditor>().Single().Text = "Quiz Whizzes");
            await Shop.PayAsync(phone, summary, "Confirm");
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            Assert.Equal("Quiz Whizzes", PlacedOrder(phone).Comments);
            // The order was made for a pre-order slot, so it is stored as a pre-order.
            Assert.True(PlacedOrder(phone).IsPreOrder);
        }

        [Fact]
        public async Task Job42_CustomOptionWithoutDefaultMustBeChosen()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            // The options are set on the terminal before the menu opens; the test expects no
            // default, so the summary starts on "Please choose".
            lock (phone.Store)
                phone.Store.Seed.Terminals.Single(t => t.Name == "Main Bar").CustomOptions = "Cutlery, No cutlery, Add cutlery";
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");
            await Shop.ChooseServiceAsync(phone, summary, "Collect at bar");

            // Paying is refused on the summary itself, before any confirmation or security code.
            await Shop.PayAsync(phone, summary);

            // The alert text is built from the option list, asking for "cutlery".
            Assert.Equal("Please choose cutlery", UserDialogs.LastAlert?.Message);
            Assert.NotNull(await phone.Ui(() => summary.FindText("Please choose")));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        /// <summary>
        /// Both answers to the marketing question must still lead to payment; only the stored
        /// marketing tick differs.
        /// </summary>
        [Theory]
        [InlineData("Accept")]
        [InlineData("Decline")]
        public async Task Job43_AcceptingTheVenuesTermsContinuesToPayment(string marketingAnswer)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");
            await Shop.ChooseServiceAsync(phone, summary, "Collect at bar");
            await Shop.PayAsync(phone, summary, "Confirm");

            // No terms were seeded as accepted, so paying opens the venue's terms page before the
            // security code.
            var terms = await phone.Shown<TermsPage>();
            await phone.WaitFor(() => terms.Elements().Any(e => Screen.TextOf(e)?.StartsWith("By ordering you agree to The Old Crown's terms") == true), "the venue's terms");
            await phone.Ui(() => terms.TapText("Accept"));
            // The marketing question is a second TermsPage, told apart from the first by reference
            // and by its "Marketing" text.
            var marketing = await phone.WaitFor(() => phone.Start.Platform.ShownPage is TermsPage page && page != terms && page.FindText("Marketing") != null ? page : null, "the marketing question");
            // Either answer continues to the security code.
            await phone.Ui(() => marketing.TapText(marketingAnswer));
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            lock (phone.Store)
            {
                var consent = phone.Store.Consents.Single(c => c.CustomerEntityID == customer.CustomerEntityID);
                Assert.NotNull(consent.TermsDateTicked);
                // The marketing tick is set only when the marketing answer was Accept, while the
                // terms tick is set in both rows.
                Assert.Equal(marketingAnswer == "Accept", consent.MarketingDateTicked != null);
                Assert.Single(phone.Store.Orders);
            }
        }

        /// <summary>
        /// "&lt;" is the text the tests also tap to leave a page, as the order details test does to
        /// go back.
        /// </summary>
        [Theory]
        [InlineData("Decline")]
        [InlineData("<")]
        public async Task Job43_DecliningOrLeavingTheVenuesTermsStopsPayment(string answer)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            await Shop.AddAsync(phone, menu, "Drinks", "Lemonade");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.00");
            await Shop.ChooseServiceAsync(phone, summary, "Collect at bar");
            await Shop.PayAsync(phone, summary, "Confirm");

            var terms = await phone.Shown<TermsPage>();
            // Declining or leaving the terms page must both stop payment.
            await phone.Ui(() => terms.TapText(answer));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Could not place order, venue requires acceptance of terms and conditions.", "the alert");
            // The same summary page object comes back, so the cart and choices on it are kept.
            Assert.Same(summary, await phone.Shown<OrderSummaryPage>());
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            lock (phone.Store)
            {
                // SingleOrDefault allows no consent record at all, but if one exists its terms
                // tick must be empty.
                Assert.Null(phone.Store.Consents.SingleOrDefault()?.TermsDateTicked);
                Assert.Empty(phone.Store.Orders);
            }
        }

        [Fact]
        public async Task Job44_PayingPlacesTheOrderAndClearsTheCart()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            AcceptTerms(phone, customer, MainBar);
            var menu = await Shop.OpenMenuAsync(phone, Shop.OldCrown, "Main Bar");
            // The "Half £2.30" option is chosen, so the line and the total are £2.30 rather than
            // the product's listed price.
            await Shop.AddAsync(phone, menu, "Drinks", "Pint of Best Bitter", "Half £2.30");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.30");
            await Shop.ChooseServiceAsync(phone, summary, "Collect at bar");

            // Two confirmations are answered: the payment confirmation and the alcohol
            // confirmation checked below.
            await Shop.PayAsync(phone, summary, "Confirm", "Confirm");
            await Shop.EnterCodeAsync(phone, "1234");

            var details = await phone.Shown<OrderDetailsPage>();
            // Waiting for the order number confirms that the details page has loaded the placed
            // order.
            await phone.WaitFor(() => details.FindText("1001"), "the order number");
            Assert.NotNull(await phone.Ui(() => details.FindText("1 x Pint of Best Bitter")));
            var order = PlacedOrder(phone);
            Assert.Equal(2.30m, order.Total);
            Assert.Equal(OrderDelivery.C, order.DeliveryType);
            Assert.Contains("Half", order.OrderItems.Single().ProductOption);
            // The alcohol confirmation appeared because the product is a beer.
            Assert.Contains(UserDialogs.Shown, d => d.Title == GlobalSettings.Instance.AlcoholConfirmMessage);
            // Going back from the details returns to the terminal's menu page.
            await phone.Ui(() => details.TapText("<"));
            await phone.Shown<TerminalPage>();
            await phone.WaitFor(() => menu.FindText("Pint of Best Bitter"), "the row without quantity");
            // No checkout button is left because the cart was cleared once the order was placed.
            Assert.Null(await phone.Ui(() => menu.FindText("Checkout £2.30")));
        }

        [Fact]
        public async Task Job44_NotSignedInIsSentToTheAccountTab()
        {
            // No customer is signed in, so paying must send the user to sign in.
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");

            // "Ok" answers the sign-in confirmation raised by tapping Pay.
            Shop.Answer("Ok");
            await phone.Ui(() => summary.TapText("Pay"));

            await phone.Shown<AccountPage>();
            // The last confirmation shown must be the sign-in one, and no security code popup is
            // left open.
            Assert.Equal("Sign In", UserDialogs.Shown.Last(d => d.Kind == UserDialogs.DialogKind.Confirm).Title);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Theory]
        [InlineData("pass")]
        [InlineData("fail")]
        public async Task Job44_BiometricsPayOrFallBackToTheSecurityCode(string fingerprint)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            // Turning on fingerprint for this customer makes paying try biometrics before the
            // security code.
            lock (phone.Store)
                phone.Store.SecurityCodes.Single(s => s.CustomerEntityID == customer.CustomerEntityID).IsFingerPrintEnabled = true;
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");

            // The variable is process-wide, so it is cleared in finally to keep it from reaching
            // other tests even if this one fails.
            Environment.SetEnvironmentVariable("STUB_FINGERPRINT", fingerprint);
            try
            {
                await Shop.PayAsync(phone, summary);
                // A failed fingerprint falls back to the security code popup, so the code is
                // entered only in that case.
                if (fingerprint == "fail")
                    await Shop.EnterCodeAsync(phone, "1234");
                await phone.Shown<OrderDetailsPage>();
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_FINGERPRINT", null);
            }

            // Both rows place the same order with the same stored total.
            Assert.Equal(3.10m, PlacedOrder(phone).Total);
        }

        [Fact]
        public async Task Job44_WrongSecurityCodeIsRefusedOnThePopup()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");
            // No confirmation answer is passed, so this goes straight to the security code popup.
            await Shop.PayAsync(phone, summary);

            // A wrong code leaves the popup open with an error and places no order.
            await Shop.EnterCodeAsync(phone, "9999");

            // Exactly one security code popup must be on the stack; the same popup is reused for
            // the retries below.
            var popup = PopupNavigation.Instance.PopupStack.OfType<SecurityCodePage>().Single();
            await phone.WaitFor(() => popup.FindText("Invalid security code, please try again."), "the refusal");
            lock (phone.Store)
                Assert.Empty(phone.Store.Orders);
            // Inside the using block the failure set up by ApiFails applies; disposing it ends the
            // failure for the final attempt.
            using (phone.ApiFails())
            {
                await Shop.EnterCodeAsync(phone, "1234");
                // The check must end even when the call fails, otherwise the popup would stay busy
                // and refuse the last entry.
                await phone.WaitFor(() => !((SecurityCodeViewModel)popup.BindingContext).CheckingCode.Value, "the failed check to end");
            }
            // After the failed check the same popup still takes the correct code and places the
            // order.
            await Shop.EnterCodeAsync(phone, "1234");
            await phone.Shown<OrderDetailsPage>();
        }

        [Fact]
        public async Task Job44_SecondTapOnPayWhilePayingIsIgnored()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");
            // Waiting for the card makes sure the summary has loaded before Pay is tapped twice.
            await phone.WaitFor(() => summary.FindText("Visa *1111"), "the card");

            // The two taps are issued back to back in one delegate, so the second comes while the
            // first is still in progress.
            await phone.Ui(() => { summary.TapText("Pay"); summary.TapText("Pay"); });
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // Only one order and no leftover popup show the second tap was ignored.
            lock (phone.Store)
                Assert.Single(phone.Store.Orders);
        }

        [Fact]
        public async Task Job44_PayAfterANetworkFailureIsTakenAgain()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");
            await phone.WaitFor(() => summary.FindText("Visa *1111"), "the card");
            // The payment fails inside the block; IsBusy going false shows the page has left its
            // busy state.
            using (phone.ApiFails())
            {
                await phone.Ui(() => summary.TapText("Pay"));
                await phone.WaitFor(() => !summary.ViewModel.IsBusy.Value, "the failed payment to end");
            }
            // The loading indicator must be gone after the failure, so the page can be used again.
            Assert.False(UserDialogs.IsLoading);

            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
        }

        [Fact]
        public async Task Job44_RefusedOrderAlertsWithTheServersText()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var customer = await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await Shop.AddAsync(phone, menu, "Bakery", "Almond Croissant");
            var summary = await Shop.CheckoutAsync(phone, menu, "Checkout £2.95");
            await Shop.ChooseServiceAsync(phone, summary, "Take away");
            await phone.WaitFor(() => summary.FindText("Visa *1111"), "the card");
            // The cards are removed on the server after the summary already shows one, so only the
            // server refuses the order.
            lock (phone.Store)
                customer.Cards.Clear();

            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");

            // The alert carries the server's refusal text rather than a generic message.
            await phone.WaitFor(() => UserDialogs.LastAlert?.Title == "Order Failed!", "the refusal");
            Assert.Equal("Please add a payment card", UserDialogs.LastAlert.Message);
            // The summary stays shown with its line, so the user can retry without rebuilding the
            // cart.
            Assert.Same(summary, phone.Start.Platform.ShownPage);
            Assert.NotNull(await phone.Ui(() => summary.FindText("1 x Almond Croissant")));
        }

        [Fact]
        public async Task Job45_InstantPayPlacesAnOrderForTheAmount()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");

            // Instant Pay is reached from the terminal menu without adding any product.
            await phone.Ui(() => menu.TapText("Instant Pay"));
            var instant = await phone.Shown<InstantPayPage>();
            // The typed amount decides the checkout button's text, here "Checkout £12.50".
            await phone.Ui(() => instant.Find<Entry>().Text = "12.50");
            await phone.WaitFor(() => instant.FindText("Checkout £12.50"), "the checkout button");
            await phone.Ui(() => instant.TapText("Checkout £12.50"));
            var summary = await phone.Shown<OrderSummaryPage>();
            await phone.WaitFor(() => summary.FindText("1 x Instant Pay"), "the amount line");
            // An instant pay summary has one "Instant Pay" line for the amount and no service
            // choice.
            Assert.Null(await phone.Ui(() => summary.FindText("Service")));
            await Shop.PayAsync(phone, summary);
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            Assert.True(PlacedOrder(phone).InstantPay);
            Assert.Equal(12.50m, PlacedOrder(phone).Total);
        }

        [Fact]
        public async Task Job45_InstantPayAtAVenueWithTermsAsksConsentThenPays()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await Shop.CustomerAsync(phone);
            // Setting venue terms makes paying show the terms page even for instant pay.
            lock (phone.Store)
                phone.Store.Seed.Venues.Single(v => v.Name == Shop.BeanThere).Terms = "<p>Bean There's terms.</p>";
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await phone.Ui(() => menu.TapText("Instant Pay"));
            var instant = await phone.Shown<InstantPayPage>();
            // A whole amount is shown with two decimals, so "8" gives "Checkout £8.00".
            await phone.Ui(() => instant.Find<Entry>().Text = "8");
            await phone.WaitFor(() => instant.FindText("Checkout £8.00"), "the checkout button");
            await phone.Ui(() => instant.TapText("Checkout £8.00"));
            var summary = await phone.Shown<OrderSummaryPage>();
            // Paying opens the terms before the security code; accepting them here asks no
            // marketing question.
            await Shop.PayAsync(phone, summary);

            // Only Accept is tapped on the terms page before the security code is entered.
            var terms = await phone.Shown<TermsPage>();
            await phone.Ui(() => terms.TapText("Accept"));
            await Shop.EnterCodeAsync(phone, "1234");

            await phone.Shown<OrderDetailsPage>();
            Assert.True(PlacedOrder(phone).InstantPay);
            Assert.Equal(8m, PlacedOrder(phone).Total);
        }

        /// <summary>
        /// The rows are a zero amount, text that is not a number, and an amount with three decimal
        /// places.
        /// </summary>
        [Theory]
        [InlineData("0")]
        [InlineData("abc")]
        [InlineData("12.505")]
        public async Task Job45_InvalidAmountKeepsCheckoutHidden(string amount)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var menu = await Shop.OpenMenuAsync(phone, Shop.BeanThere, "Counter");
            await phone.Ui(() => menu.TapText("Instant Pay"));
            var instant = await phone.Shown<InstantPayPage>();

            // No customer is signed in; only the amount check is under test.
            await phone.Ui(() => instant.Find<Entry>().Text = amount);

            // A checkout button may exist but be hidden, so only a visible button whose text
            // starts with "Checkout" counts.
            Assert.Null(await phone.Ui(() => instant.Elements().OfType<Button>().FirstOrDefault(b => Screen.Visible(b) && b.Text?.StartsWith("Checkout") == true)));
        }
    }
}
