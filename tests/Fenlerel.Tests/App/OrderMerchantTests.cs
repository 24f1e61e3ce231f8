/*
 * Drives the mobile app end to end through a Phone host: each test starts the app, shows the tabs,
 * usually signs up a customer, seeds orders directly into the shared Store under a lock, then taps
 * through pages and waits for the screen to match. Customer tests cover the My Orders list,
 * deleting, the details page and re-ordering. Merchant tests log in as a merchant, open the Order
 * Deck, move cards between status groups, send messages and change printer settings. Rows and
 * DeckRows flatten a list into headings and title lines, so each expected array checks both
 * grouping and order. ApiFails scopes make server calls fail for one block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;
using Rg.Plugins.Popup.Services;
using Fenlerel.Host;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Tests.App
{
    // Jobs 54-62: the customer's orders (list, hide, details, re-order) and the merchant side (mode, deck, status,
    // messages, printer settings).
    public class OrderMerchantTests
    {
        /// <summary>
        /// Default terminal for AddOrder; the Order Deck lists orders of this terminal only, as
        /// Job59 shows by leaving out an order placed at another one.
        /// </summary>
        static readonly Guid MainBar = new Guid("33333333-0000-0000-0000-000000000001");
        /// <summary>
        /// Product of the first order line; AddOrder can swap it for another product so that a
        /// re-order finds nothing identical to offer.
        /// </summary>
        static readonly Guid Lemonade = new Guid("88888888-0000-0000-0000-000000000003");
        static readonly Guid Chips = new Guid("88888888-0000-0000-0000-000000000005");

        [Fact]
        public async Task Job54_MyOrdersGroupsTheOrdersNewestFirst()
        {
            // Common setup: the phone is disposed at the end of the test, and SignUpAsync creates
            // the customer that AddOrder attaches every order to.
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            // Orders get refs 1001 to 1005 in call order, so 1001 is 30 minutes old, 1002 is 10,
            // 1003 is 60, 1004 is 50 and 1005 is 40.
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 30);
            AddOrder(phone, OrderStatus.ACKNOWLEDGED, minutesAgo: 10);
            AddOrder(phone, OrderStatus.COMPLETED, minutesAgo: 60);
            AddOrder(phone, OrderStatus.REJECTED, minutesAgo: 50);
            AddOrder(phone, OrderStatus.SUBMITTED, OrderDelivery.K, minutesAgo: 40);

            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();

            // Polls until five "Order" rows are listed and hands back that snapshot, so the
            // assertion compares one consistent read of the list.
            var shown = await phone.WaitFor(() => Rows(page) is var r && r.Count(x => x.StartsWith("Order")) == 5 ? r : null, "five orders");
            // Trace: 1005 is SUBMITTED but has delivery K and is listed under Tickets; Pending
            // holds 1002 above 1001 because it is newer; the COMPLETED and REJECTED orders each
            // get their own group.
            Assert.Equal(new[] { "Tickets", "Order 1005", "Pending", "Order 1002", "Order 1001", "Completed", "Order 1003", "Rejected", "Order 1004" }, shown);
        }

        [Fact]
        public async Task MyOrdersPullToRefreshShowsANewOrder()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 30);
            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();
            await phone.WaitFor(() => Rows(page).Contains("Order 1001"), "the first order");
            // The first refresh runs while the API fails; the spinner must still stop, or a later
            // refresh could not start.
            using (phone.ApiFails())
            {
                await phone.Ui(() => ((IListViewController)page.Find<ListView>()).SendRefreshing());
                await phone.WaitFor(() => !page.Find<ListView>().IsRefreshing, "the failed refresh to end");
            }
            // Added after the failed refresh, so only the second, successful refresh can bring
            // order 1002.
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 1);

            await phone.Ui(() => ((IListViewController)page.Find<ListView>()).SendRefreshing());

            // At 1 minute old, 1002 sorts above the 30-minute-old 1001 in Pending. The four
            // headings show even when their groups are empty.
            await phone.WaitFor(() => Rows(page).SequenceEqual(new[] { "Tickets", "Pending", "Order 1002", "Order 1001", "Completed", "Rejected" }), "the new order on top");
            await phone.WaitFor(() => !page.Find<ListView>().IsRefreshing, "the spinner stopped");
        }

        [Fact]
        public async Task MyOrdersSignedOutAsksToLogIn()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();

            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();
            // Signed out, the page shows a prompt and no order list; tapping the prompt must open
            // the Account page.
            await phone.Ui(() => page.TapText("Please log in to view your orders!"));

            await phone.Shown<AccountPage>();
            Assert.Null(await phone.Ui(() => page.Find<ListView>()));
        }

        [Theory]
        [InlineData(OrderStatus.REJECTED, OrderDelivery.K, "Rejected")]
        [InlineData(OrderStatus.COMPLETED, OrderDelivery.K, "Tickets")]
        [InlineData(OrderStatus.READY, OrderDelivery.T, "Pending")]
        [InlineData(OrderStatus.CANCELLED, OrderDelivery.C, null)]
        public async Task MyOrdersGroupByStatusAndTicket(OrderStatus status, OrderDelivery delivery, string group)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, status, delivery);

            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();

            // Waits for the first fetch to end, so an empty group is not mistaken for an
            // unfinished load.
            var rows = await phone.WaitFor(() => page.Find<ListView>().IsRefreshing ? null : Rows(page), "the orders fetched");
            var groups = new[] { "Tickets", "Pending", "Completed", "Rejected" }.ToList();
            // The order row is expected right after its group heading. For "Rejected", at index 3,
            // this gives Tickets, Pending, Completed, Rejected, Order 1001. For null, the
            // cancelled order appears in no group, so only the four headings remain.
            Assert.Equal(group == null ? groups : groups.Take(groups.IndexOf(group) + 1).Append("Order 1001").Concat(groups.Skip(groups.IndexOf(group) + 1)), rows);
        }

        [Fact]
        public async Task Job55_DeleteAnOrderFromMyOrders()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, OrderStatus.COMPLETED, minutesAgo: 60);
            // Order 1002 is the one that survives the delete; its ID is checked against the store
            // at the end.
            var kept = AddOrder(phone, OrderStatus.COMPLETED, minutesAgo: 30);
            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();
            var cell = await phone.WaitFor(() => page.Find<OrderSummaryViewCell>(c => c.Order.OrderRef == "1001"), "order 1001");

            // The answer is queued before the tap so the confirm raised by Delete takes "Ok" and
            // goes ahead.
            UserDialogs.Answers.Enqueue("Ok");
            await phone.Ui(() => cell.ContextActions.Single(m => m.Text == "Delete").Tap());

            // 1001 leaves Completed while 1002 stays there, and the list refreshes without a
            // manual pull.
            await phone.WaitFor(() => Rows(page).SequenceEqual(new[] { "Tickets", "Pending", "Completed", "Order 1002", "Rejected" }), "order 1001 gone");
            // Every read or write of phone.Store in this class happens under a lock on it, as the
            // app's server calls use the same store.
            lock (phone.Store)
            {
                // Only the kept order remains for the single customer. IDs are compared as text
                // because the store's order list yields them in that form.
                Assert.Equal(new[] { kept.OrderEntityID.ToString() }, phone.Store.GetOrders(phone.Store.Customers.Single()).Select(o => o.OrderEntityID));
            }
        }

        [Theory]
        [InlineData("Cancel", false, null)]
        [InlineData("Ok", true, "Could not delete order.")]
        public async Task OrderNotDeletedStaysListed(string answer, bool goneFromServer, string alert)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.COMPLETED);
            await phone.SelectTab("My Orders");
            var page = await phone.Shown<MyOrdersPage>();
            var cell = await phone.WaitFor(() => page.Find<OrderSummaryViewCell>(), "the order");
            // With "Ok", the order is first removed on the server side, so the confirmed delete
            // fails there and raises the alert.
            if (goneFromServer)
                lock (phone.Store)
                    phone.Store.Orders.Remove(order);

            UserDialogs.Answers.Enqueue(answer);
            await phone.Ui(() => cell.ContextActions.Single(m => m.Text == "Delete").Tap());

            await phone.WaitFor(() => UserDialogs.Shown.Any(d => d.Kind == UserDialogs.DialogKind.Confirm), "the confirm");
            // For "Cancel" the expected message is null, which holds while no alert has been shown
            // at all.
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == alert, "the outcome");
            // In both cases the row stays: a cancelled confirm never calls the server, and a
            // failed delete leaves the list untouched.
            Assert.Contains("Order 1001", await phone.Ui(() => Rows(page)));
        }

        [Fact]
        public async Task Job56_OrderDetailsShowTheOrderAndFollowItsStatus()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.SUBMITTED);
            await phone.SelectTab("My Orders");
            var list = await phone.Shown<MyOrdersPage>();

            await TapRow<OrderSummaryViewCell>(phone, list);
            var page = await phone.Shown<OrderDetailsPage>();

            // A SUBMITTED order is shown with the status text "Received".
            await phone.WaitFor(() => page.FindText("Received"), "the status");
            Assert.NotNull(await phone.Ui(() => page.FindText("1001")));
            // The barcode encodes the order ref.
            Assert.Equal("1001", await phone.Ui(() => page.Find<ZXing.Net.Mobile.Forms.ZXingBarcodeImageView>().BarcodeValue));
            // Line prices are quantity times price, so 2 x 2.00 gives £4.00. The chips add £3.50,
            // and the total shows the order's stored 7.50.
            foreach (var text in new[] { "Collect your order from the Main Bar.", "Collect at bar", "The Old Crown", "Collection from", "Main Bar", "2 x Lemonade", "£4.00", "1 x Chunky Chips", "£3.50", "£7.50" })
                Assert.True(await phone.Ui(() => page.FindText(text) != null), text);
            using (phone.ApiFails())
            {
                // Makes the details page's refresh timer tick every 100 ms so the test can see it
                // fire within its wait.
                await phone.Ui(() => ShortenTimer(page.ViewModel));
                // The view model's private flag is read by name. The test first waits for a
                // refresh to begin while the API fails, then for it to end.
                await phone.WaitFor(() => Phone.Field<bool>(page.ViewModel, "refreshingOrders"), "a refresh while offline");
                await phone.WaitFor(() => !Phone.Field<bool>(page.ViewModel, "refreshingOrders"), "the failed refresh to end");
            }
            lock (phone.Store)
            {
                // Changed only after the failed refresh, so "Preparing" proves the timer kept
                // refreshing after the failure.
                order.Status = OrderStatus.ACKNOWLEDGED;
            }
            await phone.WaitFor(() => page.FindText("Preparing"), "the new status");
        }

        [Theory]
        [InlineData(OrderDelivery.T, "Delivering to", "Table 12")]
        [InlineData(OrderDelivery.D, "Delivering to", "1 Market Street, Manchester")]
        [InlineData(OrderDelivery.R, "Delivering to", "Room 7")]
        [InlineData(OrderDelivery.K, "Ticket from", "Main Bar")]
        [InlineData(OrderDelivery.A, "Collection from", "Main Bar")]
        public async Task OrderDetailsSayWhereTheOrderGoes(OrderDelivery delivery, string description, string location)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.SUBMITTED, delivery);
            // All three location fields are filled, so whichever one a delivery type reads has a
            // value; each theory row pairs a type with the heading and text expected.
            lock (phone.Store)
            {
                (order.TableNumber, order.DeliveryAddress, order.Room) = ("12", "1 Market Street, Manchester", "7");
            }
            await phone.SelectTab("My Orders");
            var list = await phone.Shown<MyOrdersPage>();

            await TapRow<OrderSummaryViewCell>(phone, list);
            var page = await phone.Shown<OrderDetailsPage>();

            await phone.WaitFor(() => page.FindText(description), description);
            Assert.NotNull(await phone.Ui(() => page.FindText(location)));
        }

        [Fact]
        public async Task Job57_ReorderOpensTheSummaryPrefilled()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, OrderStatus.COMPLETED);
            var page = await OpenOrderDetailsAsync(phone);

            // Re-order switches to the Home tab and pushes the order summary there with the old
            // items.
            await phone.Ui(() => page.TapText("Re-order"));

            var summary = await phone.Shown<OrderSummaryPage>();
            Assert.Equal("Home", await phone.Ui(() => ((TabbedPage)Application.Current.MainPage).CurrentPage.Title));
            await phone.WaitFor(() => summary.FindText("2 x Lemonade") != null && summary.FindText("1 x Chunky Chips") != null, "the items");
            // The total is recomputed from the items: 2 x 2.00 + 3.50 = 7.50.
            Assert.NotNull(await phone.Ui(() => summary.FindText("£7.50")));
            // The details page, left behind on My Orders, stops refreshing once the re-order is done.
            await phone.WaitFor(() => !UserDialogs.IsLoading, "the re-order done");
            // The refresh timer is read through the same private field used by ShortenTimer.
            Assert.False(await phone.Ui(() => RefreshTimer(page.ViewModel).Enabled));
        }

        [Theory]
        [InlineData(false, "Identical products are not available for re-ordering!")]
        [InlineData(true, "Venue is no longer available for re-ordering!")]
        public async Task ReorderOfWhatIsNoLongerOfferedAlerts(bool venueClosed, string alert)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            // This product is not among the ones the order normally uses, so re-ordering it finds
            // no identical product.
            AddOrder(phone, OrderStatus.COMPLETED, product: new Guid("88888888-0000-0000-0000-000000000007"));
            var page = await OpenOrderDetailsAsync(phone);
            // When the venue is also made inactive, the venue alert is the one expected, even
            // though the product is unknown too.
            if (venueClosed)
                lock (phone.Store)
                    phone.Store.Seed.Venues.Single(v => v.Name == "The Old Crown").IsActive = false;

            await phone.Ui(() => page.TapText("Re-order"));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == alert, alert);
            // A refused re-order leaves the details page on screen and the loading indicator
            // hidden.
            Assert.Same(page, await phone.Shown<OrderDetailsPage>());
            Assert.False(UserDialogs.IsLoading);
        }

        [Fact]
        public async Task ReorderThatCannotReachTheServerHidesTheLoading()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, OrderStatus.COMPLETED);
            var page = await OpenOrderDetailsAsync(phone);

            using (phone.ApiFails())
            {
                await phone.Ui(() => page.TapText("Re-order"));
                // Even when the server cannot be reached, the loading indicator must be dismissed.
                await phone.WaitFor(() => !UserDialogs.IsLoading, "the loading hidden");
            }

            Assert.Same(page, await phone.Shown<OrderDetailsPage>());
            // Unlike a successful re-order, the failed one leaves the refresh timer running.
            Assert.True(RefreshTimer(page.ViewModel).Enabled);
        }

        [Fact]
        public async Task Job58_EnterAndExitMerchantMode()
        {
            await using var phone = await Phone.StartAsync();
            var tabs = await phone.ShowTabsAsync();
            // Merchant login alone does not switch modes; the Account page then offers the
            // Merchant Services button.
            await LogInMerchantAsync(phone);
            await phone.SelectTab("Account");
            var account = await phone.Shown<AccountPage>();

            await phone.WaitFor(() => account.FindText("Merchant Services"), "the Merchant Services button");
            await phone.Ui(() => account.TapText("Merchant Services"));
            var merchant = await phone.Shown<MerchantPage>();
            // Merchant mode swaps the tab set for Home and Order Deck.
            Assert.Equal(new[] { "Home", "Order Deck" }, await phone.Ui(() => tabs.Children.Select(t => t.Title).ToArray()));
            await phone.Ui(() => merchant.TapText("Exit Merchant Services"));

            await phone.Shown<HomePage>();
            // Exiting restores all four customer tabs in their usual order.
            await phone.WaitFor(() => tabs.Children.Select(t => t.Title).SequenceEqual(new[] { "Home", "My Orders", "Benefits", "Account" }), "the customer tabs");
        }

        [Fact]
        public async Task Job59_OrderDeckGroupsTheMerchantsOpenOrders()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            // Refs: 1001 is 10 minutes old and 1002 is 20; 1003 to 1005 have the default 5
            // minutes; 1006 is at another terminal.
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 10);
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 20);
            AddOrder(phone, OrderStatus.ACKNOWLEDGED);
            AddOrder(phone, OrderStatus.READY);
            AddOrder(phone, OrderStatus.COMPLETED);
            AddOrder(phone, OrderStatus.SUBMITTED, terminal: new Guid("33333333-0000-0000-0000-000000000002"));

            var deck = await OpenOrderDeckAsync(phone);

            // New lists the older 1002 before 1001. The COMPLETED 1005 and the other terminal's
            // 1006 are left off the deck.
            await phone.WaitFor(() => DeckRows(deck).SequenceEqual(new[] { "New", "1002 (Received) (Collect at bar)", "1001 (Received) (Collect at bar)",
                "Preparing", "1003 (Preparing) (Collect at bar)", "Ready", "1004 (Ready) (Collect at bar)" }), "the deck");
            using (phone.ApiFails())
            {
                await phone.Ui(() => ((IListViewController)deck.Find<ListView>()).SendRefreshing());
                await phone.WaitFor(() => !deck.Find<ListView>().IsRefreshing, "the failed refresh to end");
            }
            AddOrder(phone, OrderStatus.SUBMITTED, minutesAgo: 1);
            await phone.Ui(() => ((IListViewController)deck.Find<ListView>()).SendRefreshing());
            // After a failed refresh, the newest order 1007 lands at index 3, last under New,
            // after 1002 and 1001.
            await phone.WaitFor(() => DeckRows(deck).ElementAt(3) == "1007 (Received) (Collect at bar)", "the new order after a refresh");
        }

        [Fact]
        public async Task Job60_AdvanceAndStepBackAnOrder()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.SUBMITTED);
            var deck = await OpenOrderDeckAsync(phone);

            // Accept moves a Received card to Preparing; Back then returns it to New.
            await TapOnCard(phone, deck, "1001", "Accept");
            await phone.WaitFor(() => DeckRows(deck).SequenceEqual(new[] { "New", "Preparing", "1001 (Preparing) (Collect at bar)", "Ready" }), "the card under Preparing");
            await TapOnCard(phone, deck, "1001", "Back");

            await phone.WaitFor(() => DeckRows(deck).SequenceEqual(new[] { "New", "1001 (Received) (Collect at bar)", "Preparing", "Ready" }), "the card back under New");
            lock (phone.Store)
            {
                Assert.Equal(OrderStatus.SUBMITTED, order.Status);
                // The server sent one notification for each change, in the order they happened.
                Assert.Equal(new[] { "Your order #1001 is being prepared.", "Your order #1001 has been received." }, phone.Store.Notifications.Select(n => (string)n["body"]));
            }
        }

        [Theory]
        [InlineData(OrderStatus.SUBMITTED, "Reject", OrderStatus.REJECTED, null)]
        [InlineData(OrderStatus.ACKNOWLEDGED, "Ready", OrderStatus.READY, "Ready")]
        [InlineData(OrderStatus.READY, "Back", OrderStatus.ACKNOWLEDGED, "Preparing")]
        [InlineData(OrderStatus.READY, "Collected", OrderStatus.COMPLETED, null)]
        public async Task OrderDeckButtonsMoveTheCard(OrderStatus from, string button, OrderStatus to, string group)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, from);
            var deck = await OpenOrderDeckAsync(phone);

            await TapOnCard(phone, deck, "1001", button);

            // Expected rows are the three headings, with the card inserted right after the heading
            // of its new group. For READY with Back, the card sits at index 2, under Preparing.
            // Reject and Collected take the card off the deck.
            var groups = new List<string> { "New", "Preparing", "Ready" };
            if (group != null)
                groups.Insert(groups.IndexOf(group) + 1, "1001 (" + (group == "Ready" ? "Ready" : "Preparing") + ") (Collect at bar)");
            await phone.WaitFor(() => DeckRows(deck).SequenceEqual(groups), "the card moved");
            lock (phone.Store)
            {
                Assert.Equal(to, order.Status);
            }
        }

        [Theory]
        [InlineData("Accept", "Could not accept order!")]
        [InlineData("Reject", "Could not reject order!")]
        public async Task RefusedStatusChangeIsRolledBack(string button, string alert)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.SUBMITTED);
            var deck = await OpenOrderDeckAsync(phone);
            await phone.WaitFor(() => DeckRows(deck).Contains("1001 (Received) (Collect at bar)"), "the card");
            lock (phone.Store)
            {
                // Cancelled behind the deck's back, so the server refuses the Accept or Reject.
                order.Status = OrderStatus.CANCELLED;
            }

            await TapOnCard(phone, deck, "1001", button);

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == alert, alert);
            // After the refusal, the card returns under New with its Received label.
            Assert.Equal(new[] { "New", "1001 (Received) (Collect at bar)", "Preparing", "Ready" }, await phone.Ui(() => DeckRows(deck)));
            // The view model's first group still holds just this order, so the rollback reaches
            // the bound data as well as the rows.
            Assert.Equal(1, await phone.Ui(() => deck.ViewModel.OrderList.Value[0].Single().Status));
        }

        [Fact]
        public async Task Job61_MessageTheCustomerAboutAnOrder()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var order = AddOrder(phone, OrderStatus.ACKNOWLEDGED);
            var deck = await OpenOrderDeckAsync(phone);

            // On an ACKNOWLEDGED card, Options opens the send-message popup on the popup stack.
            await TapOnCard(phone, deck, "1001", "Options");
            var popup = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<MerchantSendMessagePage>().SingleOrDefault(), "the message popup");
            await phone.Ui(() => popup.Find<Editor>().Text = "Ten more minutes, sorry!");
            await phone.Ui(() => popup.TapText("Send"));

            await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
            lock (phone.Store)
            {
                var memo = phone.Store.Memos.Single();
                // The memo is sent under the terminal's name, with a subject built from the order
                // ref, and stays linked to the order.
                Assert.Equal(("Main Bar", "About your order #1001", "Ten more minutes, sorry!", order.OrderEntityID), (memo.sender_text, memo.subject, memo.content, memo.OrderEntityID));
                // The message goes only to the memo; the order's Comments field stays unset.
                Assert.Null(order.Comments);
            }
        }

        [Fact]
        public async Task EmptyMessageIsRefusedAndThePopupStays()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            AddOrder(phone, OrderStatus.ACKNOWLEDGED);
            var deck = await OpenOrderDeckAsync(phone);
            await TapOnCard(phone, deck, "1001", "Options");
            var popup = await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<MerchantSendMessagePage>().SingleOrDefault(), "the message popup");

            // Sending with the editor left empty is refused with an alert.
            await phone.Ui(() => popup.TapText("Send"));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Could not send message!", "the refusal");
            Assert.Single(PopupNavigation.Instance.PopupStack);
            lock (phone.Store)
            {
                Assert.Empty(phone.Store.Memos);
            }
        }

        [Fact]
        public async Task Job62_PrinterSettings()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            var merchant = await EnterMerchantModeAsync(phone);

            // No printer is reachable here, so the search ends in the "Unable to find Printer"
            // alert checked below.
            await phone.Ui(() => merchant.TapText("Find Printer"));
            await phone.Ui(() => merchant.Find<Entry>(e => e.Placeholder == "Printer Port").Text = "9100");
            // Toggling the switch turns on print-on-accept in the merchant service.
            await phone.Ui(() => merchant.Find<Switch>().IsToggled = true);

            Assert.Equal("Unable to find Printer", UserDialogs.LastAlert?.Message);
            Assert.Equal("9100", await phone.Ui(() => merchant.ViewModel.PrinterPort.Value));
            Assert.True(phone.Resolve<IMerchantService>().PrintOnAccept);
            // The setting must survive a restart, both in the service and on the reopened switch.
            await phone.RestartAsync();
            Assert.True(phone.Resolve<IMerchantService>().PrintOnAccept);
            var reopened = await EnterMerchantModeAsync(phone);
            Assert.True(await phone.Ui(() => reopened.Find<Switch>().IsToggled));
        }

        /// <summary>
        /// Logs in as a merchant on the UI thread and returns whether the login worked.
        /// </summary>
        static Task<bool> LogInMerchantAsync(Phone phone) =>
            phone.UiAsync(() => phone.Resolve<IAuthenticationService>().LogInMerchantAsync(new User { Username = "manager@oldcrown.example", Password = "crown123" }));

        /// <summary>
        /// Logs in as a merchant, asserts the login worked, and opens merchant mode through the
        /// Account tab. Callers need no signed-up customer.
        /// </summary>
        static async Task<MerchantPage> EnterMerchantModeAsync(Phone phone)
        {
            Assert.True(await LogInMerchantAsync(phone));
            await phone.SelectTab("Account");
            var account = await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Merchant Services"), "the Merchant Services button");
            await phone.Ui(() => account.TapText("Merchant Services"));
            return await phone.Shown<MerchantPage>();
        }

        /// <summary>
        /// Enters merchant mode, then selects the Order Deck tab that mode adds.
        /// </summary>
        static async Task<MerchantOrdersDeckPage> OpenOrderDeckAsync(Phone phone)
        {
            await EnterMerchantModeAsync(phone);
            await phone.SelectTab("Order Deck");
            return await phone.Shown<MerchantOrdersDeckPage>();
        }

        /// <summary>
        /// The deck's group headings and its cards' title lines, top to bottom.
        /// </summary>
        static string[] DeckRows(Page deck) => deck.Find<ListView>().Elements()
            .Select(e => e is TextCell header ? header.Text : e is ViewCell cell && cell.Parent is ListView && cell.BindingContext is Common.DomainClasses.ViewModels.OrderViewModel
                ? Screen.TextOf(cell.View.Elements().OfType<Label>().First()) : null)
            .Where(text => text != null).ToArray();

        /// <summary>
        /// Taps a button on the card of that order, found and tapped at one moment.
        /// </summary>
        static Task TapOnCard(Phone phone, Page deck, string orderRef, string button) => phone.WaitFor(() =>
        {
            // Matches the card by the ref in its bound view model. The lookup and the tap run in
            // one callback, and false makes WaitFor try again until the card exists.
            var card = deck.Find<ViewCell>(c => c.BindingContext is Common.DomainClasses.ViewModels.OrderViewModel o && o.OrderRef == orderRef);
            card?.View.TapText(button);
            return card != null;
        }, "the card of order " + orderRef);

        /// <summary>
        /// Opens the first order row of My Orders. The "Re-order" text marks that the details page
        /// has loaded its order.
        /// </summary>
        static async Task<OrderDetailsPage> OpenOrderDetailsAsync(Phone phone)
        {
            await phone.SelectTab("My Orders");
            var list = await phone.Shown<MyOrdersPage>();
            await TapRow<OrderSummaryViewCell>(phone, list);
            var page = await phone.Shown<OrderDetailsPage>();
            await phone.WaitFor(() => page.FindText("Re-order"), "the order loaded");
            return page;
        }

        /// <summary>
        /// The page's 30-second refresh timer made to tick every 100 ms.
        /// </summary>
        static void ShortenTimer(object viewModel) =>
            RefreshTimer(viewModel).Interval = 100;

        /// <summary>
        /// Reads the view model's private timer by field name; renaming that field breaks every
        /// test using it.
        /// </summary>
        static System.Timers.Timer RefreshTimer(object viewModel) =>
            Phone.Field<System.Timers.Timer>(viewModel, "refreshTimer");

        /// <summary>
        /// Repeats until a matching cell of that type is found and tapped. With no match given,
        /// Find receives a null predicate.
        /// </summary>
        static Task TapRow<TCell>(Phone phone, Page page, Func<TCell, bool> match = null) where TCell : Cell =>
            phone.WaitFor(() =>
            {
                var cell = page.Find(match);
                cell?.Tap();
                return cell != null;
            }, "a " + typeof(TCell).Name + " to tap");

        /// <summary>
        /// The group headings and the orders' "Order n" lines, top to bottom.
        /// </summary>
        static string[] Rows(Page page) => page.Find<ListView>().Elements()
            .Select(e => e is TextCell header ? header.Text : e is OrderSummaryViewCell cell ? "Order " + cell.Order.OrderRef : null)
            .Where(text => text != null).ToArray();

        /// <summary>
        /// An order of the signed-up customer at the Main Bar (2 lemonades and chips, 7.50), stored on the stand-in.
        /// </summary>
        static Order AddOrder(Phone phone, OrderStatus status, OrderDelivery delivery = OrderDelivery.C, int minutesAgo = 5, Guid? product = null, Guid? terminal = null)
        {
            // Locked, as the app may read the store while the order is being built and added.
            lock (phone.Store)
            {
                // One timestamp fills all three dates, so minutesAgo alone decides where the order
                // sorts.
                var when = DateTime.UtcNow.AddMinutes(-minutesAgo);
                var order = new Order
                {
                    CustomerEntityID = phone.Store.Customers.First().CustomerEntityID,
                    TerminalEntityID = terminal ?? MainBar,
                    DeliveryType = delivery,
                    Status = status,
                    OrderRef = phone.Store.NextOrderRef++,
                    Total = 7.50m,
                    DateOccurred = when,
                    DateAdded = when,
                    DateUpdated = when
                };
                // The product override replaces only the lemonade line; its name and price stay
                // the same.
                order.OrderItems.Add(Item(order, product ?? Lemonade, "Lemonade", 2, 2.00m));
                order.OrderItems.Add(Item(order, Chips, "Chunky Chips", 1, 3.50m));
                phone.Store.Orders.Add(order);
                return order;
            }
        }

        static OrderItem Item(Order order, Guid product, string name, int quantity, decimal price) => new OrderItem
        {
            OrderEntityID = order.OrderEntityID,
            ProductEntityID = product,
            ProductDescription = name,
            ProductOption = JsonConvert.SerializeObject(new { productVariants = new object[0] }),
            Quantity = quantity,
            Price = price
        };
    }
}
