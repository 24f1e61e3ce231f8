/*
 * Drives the app end to end through its saved cards, the card gateway, the checkout card choice
 * and saved addresses. Each test starts a fresh Phone with its own server and data folder, signs
 * up, taps pages on the UI thread, and then checks both what the pages show and the server's
 * Store. The tests read or change the Store only inside lock (phone.Store). Dialogs are scripted
 * by queuing answers in UserDialogs.Answers before the tap that raises them, and are checked
 * afterwards through Shown and LastAlert. The private helpers at the end make up the common
 * routes: signing up with seeded cards, opening each page, tapping a row, typing by placeholder,
 * and posting the gateway's form as a browser would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xunit;
using MvvmCross.Navigation;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Host;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.ViewModels;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Tests.App
{
    // Jobs 47-53: saved cards, the card gateway, the checkout card sheet and saved addresses.
    public class PaymentAddressTests
    {
        [Fact]
        public async Task Job47_PaymentMethodsListsSavedCards()
        {
            await using var phone = await Phone.StartAsync();
            // Both cards are seeded straight into the Store before any page loads, so the list is
            // filled by the app's first fetch.
            await SignUpWithCardsAsync(phone, "4111111111111111", "5500000000000004");
            await phone.SelectTab("Account");
            var account = await phone.Shown<AccountPage>();

            await phone.Ui(() => account.TapText("Payment Methods"));

            var page = await phone.Shown<PaymentMethodsPage>();
            // The probe gives null until exactly two cells exist, because any non-null array, even
            // an empty one, would end the wait at once.
            var names = await phone.WaitFor(() => page.Elements().OfType<PaymentMethodViewCell>().Select(c => c.PaymentMethod.Name).ToArray() is var n && n.Length == 2 ? n : null, "two cards");
            Assert.Equal(new[] { "Visa - *1111", "Mastercard - *0004" }, names);
            // The first card added is the one the user service is expected to hold as selected,
            // without any tap.
            Assert.Equal("Visa - *1111", phone.Resolve<IUserService>().SelectedCard.Name);
        }

        [Fact]
        public async Task Job48_CardAddedOnTheGatewayFormShowsOnReturn()
        {
            await using var phone = await Phone.StartAsync();
            var methods = await OpenPaymentMethodsAsync(phone);
            // Leaving for Home and coming back with the API unreachable makes the page's card
            // fetch fail.
            await phone.SelectTab("Home");
            using (phone.ApiFails())
            {
                await phone.SelectTab("Account");
                // The private retrievingCards flag is polled so that the failed fetch has ended
                // before the using block restores the API URL.
                await phone.WaitFor(() => !Phone.Field<bool>(methods.BindingContext, "retrievingCards"), "the failed fetch to end");
            }

            await phone.Ui(() => methods.TapText("Add Payment Method"));
            var page = await phone.Shown<AddPaymentMethodPage>();
            // The add page shows the gateway in a WebView loaded from a URL source. The test reads
            // that URL and fills in the form itself instead of driving the WebView.
            var url = await phone.Ui(() => ((UrlWebViewSource)page.Find<WebView>().Source).Url);
            // This posts from the test's own HttpClient, so the card reaches the server without
            // the app taking part.
            var landed = await SubmitCardFormAsync(url, "4242 4242 4242 4242", "09/37", "Ann Smith");
            // Tapping "<" returns to the list, whose fetch then has to pick up the card added on
            // the gateway.
            await phone.Ui(() => page.TapText("<"));

            await phone.Shown<PaymentMethodsPage>();
            Assert.Contains("Card added", landed);
            // Find gives null until the list holds a cell, so WaitFor keeps polling until the
            // refetch has drawn it.
            Assert.Equal("Visa - *4242", await phone.WaitFor(() => methods.Find<PaymentMethodViewCell>()?.PaymentMethod.Name, "the new card"));
            lock (phone.Store)
            {
                // The expiry is stored as typed on the gateway form, slash included.
                Assert.Equal("09/37", phone.Store.Customers.Single().Cards.Single().ExpiryDate);
            }
        }

        [Fact]
        public async Task Job49_ViewCardSetDefaultAndDelete()
        {
            await using var phone = await Phone.StartAsync();
            var methods = await OpenPaymentMethodsAsync(phone, "4111111111111111", "5500000000000004");
            await TapRow<PaymentMethodViewCell>(phone, methods, c => c.PaymentMethod.Name == "Mastercard - *0004");
            var page = await phone.Shown<ViewPaymentMethodPage>();
            // The detail rows are expected to give the card type, the number masked down to its
            // last four digits, and the expiry seeded by SignUpWithCardsAsync.
            Assert.Equal(new[] { "Mastercard", "**** **** **** 0004", "11/38" },
                await phone.Ui(() => page.Elements().OfType<TitleDetailViewCell>().Select(c => c.Detail).ToArray()));
            // Toggling the switch is what asks the server to make this card the default. The wait
            // below checks the Store rather than the page.
            await phone.Ui(() => page.Find<Switch>().IsToggled = true);
            await phone.WaitFor(() => { lock (phone.Store) return Customer(phone).Cards.Single(c => c.IsDefault).CardNickname == "Mastercard - *0004"; }, "Mastercard default");
            // The answer is queued before the tap, because the confirm shown by Delete takes the
            // next queued answer.
            UserDialogs.Answers.Enqueue("Delete");
            await phone.Ui(() => page.TapText("Delete"));

            await phone.Shown<PaymentMethodsPage>();
            // The PaymentMethodsPage instance kept from before is checked, so the row count shows
            // the same list refetched.
            await phone.WaitFor(() => methods.Elements().OfType<PaymentMethodViewCell>().Count() == 1, "one card left");
            lock (phone.Store)
            {
                // Once the default Mastercard is deleted, the remaining Visa is expected to be
                // default again.
                Assert.Equal("Visa - *1111", Customer(phone).Cards.Single(c => c.IsDefault).CardNickname);
            }
        }

        [Fact]
        public async Task CardGoneFromServerAlertsOnSetDefaultAndDelete()
        {
            await using var phone = await Phone.StartAsync();
            var methods = await OpenPaymentMethodsAsync(phone, "4111111111111111", "5500000000000004");
            await TapRow<PaymentMethodViewCell>(phone, methods, c => c.PaymentMethod.Name == "Mastercard - *0004");
            var page = await phone.Shown<ViewPaymentMethodPage>();
            lock (phone.Store)
            {
                // The card is removed only on the server, so the page still shows it while every
                // call about it has nothing to act on.
                Customer(phone).Cards.Remove(Customer(phone).Cards.Single(c => c.CardNickname == "Mastercard - *0004"));
            }

            await phone.Ui(() => page.Find<Switch>().IsToggled = true);
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Could not set card as default.", "the default alert");
            UserDialogs.Answers.Enqueue("Delete");
            await phone.Ui(() => page.TapText("Delete"));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Could not delete payment method!", "the delete alert");
            // The same page is still shown, so a failed delete does not navigate back.
            Assert.Same(page, await phone.Shown<ViewPaymentMethodPage>());
        }

        [Fact]
        public async Task CancelledDeleteKeepsTheCard()
        {
            await using var phone = await Phone.StartAsync();
            var methods = await OpenPaymentMethodsAsync(phone, "4111111111111111");
            await TapRow<PaymentMethodViewCell>(phone, methods);
            var page = await phone.Shown<ViewPaymentMethodPage>();

            // Cancel declines the confirm, so no delete request should follow.
            UserDialogs.Answers.Enqueue("Cancel");
            await phone.Ui(() => page.TapText("Delete"));

            // Waiting until the confirm has been shown makes sure the tap has taken effect before
            // checking that nothing changed.
            await phone.WaitFor(() => UserDialogs.Shown.Any(d => d.Kind == UserDialogs.DialogKind.Confirm), "the confirm");
            Assert.Same(page, await phone.Shown<ViewPaymentMethodPage>());
            lock (phone.Store)
            {
                Assert.Single(Customer(phone).Cards);
            }
        }

        [Fact]
        public async Task Job50_ChooseTheCardAtCheckout()
        {
            await using var phone = await Phone.StartAsync();
            await SignUpWithCardsAsync(phone, "4111111111111111", "5500000000000004");
            var summary = await OpenOrderSummaryAsync(phone);
            // The Pay row's button text has no dash, unlike the card's Name, so the button is
            // found by that shorter form.
            var cardButton = await phone.WaitFor(() => summary.Find<Button>(b => b.Text == "Visa *1111"), "the default card on the Pay row");

            // The queued text chooses the action-sheet button with that label.
            UserDialogs.Answers.Enqueue("Mastercard *0004");
            await phone.Ui(() => cardButton.Tap());

            await phone.WaitFor(() => cardButton.Text == "Mastercard *0004", "the chosen card");
            var sheet = UserDialogs.Shown.Single(d => d.Kind == UserDialogs.DialogKind.ActionSheet);
            Assert.Equal("Payment Cards", sheet.Title);
            // The choice reaches the user service as the full card name, dash included.
            Assert.Equal("Mastercard - *0004", phone.Resolve<IUserService>().SelectedCard.Name);
        }

        [Fact]
        public async Task ChosenCardIsKeptOnReturnAndReplacedByTheDefaultWhenGone()
        {
            await using var phone = await Phone.StartAsync();
            await SignUpWithCardsAsync(phone, "4111111111111111", "5500000000000004");
            var summary = await OpenOrderSummaryAsync(phone);
            var cardButton = await phone.WaitFor(() => summary.Find<Button>(b => b.Text == "Visa *1111"), "the default card");
            UserDialogs.Answers.Enqueue("Mastercard *0004");
            await phone.Ui(() => cardButton.Tap());
            await phone.WaitFor(() => cardButton.Text == "Mastercard *0004", "the chosen card");

            // The choice survives a tab round trip that refetches the cards.
            await ReturnToHomeTabAsync(phone, summary);
            Assert.Equal("Mastercard *0004", await phone.Ui(() => cardButton.Text));
            lock (phone.Store)
            {
                // The chosen Mastercard is removed on the server by its type code, so the next
                // refetch no longer holds the chosen card.
                Customer(phone).Cards.Remove(Customer(phone).Cards.Single(c => c.CardType == "M"));
            }
            await ReturnToHomeTabAsync(phone, summary);

            // With the chosen card gone, the button falls back to the default Visa.
            await phone.WaitFor(() => cardButton.Text == "Visa *1111", "the default card again");
        }

        /// <summary>
        /// Signed in without cards and not signed in both give a "No Cards" button. Only the
        /// confirm's message differs.
        /// </summary>
        [Theory]
        [InlineData(true, "There are no payment methods available, please add one now.")]
        [InlineData(false, "You are not signed in, please login or create an account now.")]
        public async Task NoCardAtCheckoutOffersTheAccountTab(bool signedIn, string message)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            if (signedIn)
                await phone.SignUpAsync();
            var summary = await OpenOrderSummaryAsync(phone);
            var cardButton = await phone.WaitFor(() => summary.Find<Button>(b => b.Text == "No Cards"), "no card on the Pay row");

            // Ok accepts the confirm, which is expected to switch to the Account tab.
            UserDialogs.Answers.Enqueue("Ok");
            await phone.Ui(() => cardButton.Tap());

            await phone.Shown<AccountPage>();
            Assert.Equal(message, UserDialogs.Shown.Single(d => d.Kind == UserDialogs.DialogKind.Confirm).Message);
        }

        [Fact]
        public async Task Job51_MyAddressesListsSavedAddressesDefaultFirst()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var page = await OpenAddressesAsync(phone);
            await phone.SelectTab("Home");
            // The same failed-fetch step as in the card test makes the first address fetch end in
            // failure.
            using (phone.ApiFails())
            {
                await phone.SelectTab("Account");
                await phone.WaitFor(() => !Phone.Field<bool>(page.BindingContext, "retrievingAddresses"), "the failed fetch to end");
            }
            lock (phone.Store)
            {
                var id = Customer(phone).CustomerEntityID;
                // The addresses go into the Store after the failed fetch, with the non-default one
                // added first.
                phone.Store.Addresses.Add(new Address(id, "Work", "B5 4BU", "1 Edgbaston Street", null, null, "Birmingham", "UK"));
                phone.Store.Addresses.Add(new Address(id, "Home", "B1 1AA", "Flat 1, Brindley House", "Broad Street", null, "Birmingham", "UK") { IsDefault = true });
            }

            await phone.SelectTab("Home");
            // The round trip to Home and back makes the page fetch again and pick up the two
            // addresses.
            await phone.SelectTab("Account");

            var rows = await phone.WaitFor(() => page.Elements().OfType<AddressViewCell>().ToArray() is var r && r.Length == 2 ? r : null, "two addresses");
            // Home is listed first although it was added second, so the default address comes
            // first rather than in Store order.
            Assert.Equal(new[] { "Home", "Work" }, await phone.Ui(() => rows.Select(r => r.Address.Nickname).ToArray()));
            Assert.NotNull(await phone.Ui(() => rows[0].FindText("Default address")));
            Assert.Null(await phone.Ui(() => rows[1].FindText("Default address")));
        }

        [Fact]
        public async Task Job52_AddUpdateAndDeleteAnAddress()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var list = await OpenAddressesAsync(phone);

            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();
            // Only the nickname, first line, town and postcode are typed. The country and default
            // switch are left as the form sets them.
            await Type(phone, add, ("Nickname", "Home"), ("Flat / Number / Name", "12 Broad Street"), ("Town / City", "Birmingham"), ("Postcode", "B1 2HF"));
            await phone.Ui(() => add.TapText("Add"));
            await phone.Shown<AddressesPage>();
            // The only row is tapped, which opens the same AddAddressPage in edit mode with Update
            // and Delete.
            await TapRow<AddressViewCell>(phone, list);
            var edit = await phone.Shown<AddAddressPage>();
            await Type(phone, edit, ("Nickname", "Flat"));
            await phone.Ui(() => edit.TapText("Update"));
            await phone.Shown<AddressesPage>();
            await phone.WaitFor(() => list.Find<AddressViewCell>(c => c.Address.Nickname == "Flat"), "the renamed address");
            lock (phone.Store)
            {
                var saved = phone.Store.Addresses.Single();
                // Country and IsDefault were never typed, yet the saved address is expected to
                // have the country "UK" and to be the default.
                Assert.Equal(("Flat", "12 Broad Street", "Birmingham", "B1 2HF", "UK", true), (saved.Nickname, saved.Address1, saved.City, saved.PostCode, saved.Country, saved.IsDefault));
            }
            await TapRow<AddressViewCell>(phone, list);
            edit = await phone.Shown<AddAddressPage>();
            // Yes accepts the delete confirm. Any other queued answer would leave the address in
            // place.
            UserDialogs.Answers.Enqueue("Yes");
            await phone.Ui(() => edit.TapText("Delete"));

            await phone.Shown<AddressesPage>();
            await phone.WaitFor(() => list.Find<AddressViewCell>() == null, "the list emptied");
            lock (phone.Store)
            {
                Assert.Empty(phone.Store.Addresses);
            }
        }

        /// <summary>
        /// The cases are an empty nickname, a nickname with a digit, an empty postcode, a lowercase
        /// postcode and an all-digit postcode. The app is expected to refuse each one before
        /// anything is sent.
        /// </summary>
        [Theory]
        [InlineData("", "B1 2HF")]
        [InlineData("H0me", "B1 2HF")]
        [InlineData("Home", "")]
        [InlineData("Home", "b1 2hf")]
        [InlineData("Home", "12345")]
        public async Task InvalidNicknameOrPostcodeIsRefusedOnAddAndUpdate(string nickname, string postcode)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            lock (phone.Store)
            {
                // An existing address is seeded so that the same bad values can also be tried
                // through Update.
                phone.Store.Addresses.Add(new Address(Customer(phone).CustomerEntityID, "Work", "B5 4BU", "1 Edgbaston Street", null, null, "Birmingham", "UK"));
            }
            var list = await OpenAddressesAsync(phone);
            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();

            // No town is typed here, so the checks on nickname and postcode are the only ones the
            // cases vary.
            await Type(phone, add, ("Nickname", nickname), ("Flat / Number / Name", "12 Broad Street"), ("Postcode", postcode));
            await phone.Ui(() => add.TapText("Add"));
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Please complete required fields!", "the add alert");
            // Going back after the refused add leaves the list unchanged, so the row tapped next
            // is the seeded address.
            await phone.Ui(() => add.TapText("<"));
            await TapRow<AddressViewCell>(phone, list);
            var edit = await phone.Shown<AddAddressPage>();
            // Clearing the dialog record means the alert awaited below can only come from the
            // Update.
            UserDialogs.Reset();
            await Type(phone, edit, ("Nickname", nickname), ("Postcode", postcode));
            await phone.Ui(() => edit.TapText("Update"));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Please complete required fields!", "the update alert");
            Assert.Same(edit, await phone.Shown<AddAddressPage>());
            lock (phone.Store)
            {
                // The seeded address keeps its nickname and postcode, so the refused update sent
                // nothing that changed it.
                Assert.Equal(("Work", "B5 4BU"), (phone.Store.Addresses.Single().Nickname, phone.Store.Addresses.Single().PostCode));
            }
        }

        [Fact]
        public async Task AddressWithoutFirstLineIsRefusedByTheServer()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var list = await OpenAddressesAsync(phone);
            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();

            // Nickname and postcode are valid but the first line is empty, so the app sends the
            // request and it is the server that refuses it.
            await Type(phone, add, ("Nickname", "Home"), ("Postcode", "B1 2HF"));
            await phone.Ui(() => add.TapText("Add"));

            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Could not add addresss!", "the refusal");
            // The form stays open after the refusal, and the Store stays empty.
            Assert.Same(add, await phone.Shown<AddAddressPage>());
            lock (phone.Store)
            {
                Assert.Empty(phone.Store.Addresses);
            }
        }

        [Fact]
        public async Task Job53_FindPagesThroughThePostcodeAndFillsTheForm()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var list = await OpenAddressesAsync(phone);
            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();
            await Type(phone, add, ("Postcode", "B1 1AA"));

            // Two answers are queued in order: the first sheet takes "More..." and the second
            // takes the flat chosen.
            UserDialogs.Answers.Enqueue("More...");
            UserDialogs.Answers.Enqueue("Flat 12, Brindley House");
            await phone.Ui(() => add.TapText("Find"));

            await phone.WaitFor(() => add.Find<Entry>(e => e.Placeholder == "Flat / Number / Name").Text == "Flat 12, Brindley House", "the form filled");
            var sheets = UserDialogs.Shown.Where(d => d.Kind == UserDialogs.DialogKind.ActionSheet).ToList();
            Assert.Equal(2, sheets.Count);
            // The first sheet is expected to hold ten results, then "More..." and "Cancel".
            Assert.Equal(Enumerable.Range(1, 10).Select(n => $"Flat {n}, Brindley House").Append("More...").Append("Cancel"), sheets[0].Buttons);
            // The second sheet holds only the results past the first ten, then "Cancel", with no
            // further "More...".
            Assert.Equal(new[] { "Flat 11, Brindley House", "Flat 12, Brindley House", "Cancel" }, sheets[1].Buttons);
            // Choosing a result also fills the second line, the town and the postcode. Each entry
            // is read as the last one with that placeholder, the same way Type writes them.
            Assert.Equal(new[] { "Broad Street", "Birmingham", "B1 1AA" }, await phone.Ui(() => new[] { "Address Line 2", "Town / City", "Postcode" }
                .Select(p => add.Elements().OfType<Entry>().Last(e => e.Placeholder == p).Text).ToArray()));
        }

        /// <summary>
        /// An unknown postcode is expected to show no sheet at all. A known one answered with
        /// Cancel shows exactly one.
        /// </summary>
        [Theory]
        [InlineData("ZZ1 1ZZ", null, 0)]
        [InlineData("B5 4BU", "Cancel", 1)]
        public async Task FindWithoutResultOrCancelledLeavesTheForm(string postcode, string answer, int sheets)
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var list = await OpenAddressesAsync(phone);
            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();
            await Type(phone, add, ("Postcode", postcode));

            if (answer != null)
                UserDialogs.Answers.Enqueue(answer);
            await phone.Ui(() => add.TapText("Find"));

            // The single loading dialog having ended marks the search as finished, whether or not
            // it found anything.
            await phone.WaitFor(() => UserDialogs.Shown.Count(d => d.Kind == UserDialogs.DialogKind.Loading) == 1 && !UserDialogs.IsLoading, "the search done");
            Assert.Equal(sheets, UserDialogs.Shown.Count(d => d.Kind == UserDialogs.DialogKind.ActionSheet));
            // An empty result or a cancel raises no alert.
            Assert.Null(UserDialogs.LastAlert);
            // The first line stays empty and the typed postcode is left as it was.
            Assert.Equal(new[] { "", postcode }, await phone.Ui(() => new[] { "Flat / Number / Name", "Postcode" }
                .Select(p => add.Elements().OfType<Entry>().Last(e => e.Placeholder == p).Text).ToArray()));
        }

        [Fact]
        public async Task ChosenAddressKeepsTheDefaultSwitch()
        {
            await using var phone = await Phone.StartAsync();
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            var list = await OpenAddressesAsync(phone);
            await phone.Ui(() => list.TapText("Add Address"));
            var add = await phone.Shown<AddAddressPage>();
            await Type(phone, add, ("Postcode", "B5 4BU"));
            // The switch is turned off before the search, so the test can show that filling the
            // form from a result leaves it alone.
            await phone.Ui(() => add.Find<Switch>().IsToggled = false);

            UserDialogs.Answers.Enqueue("3 Edgbaston Street");
            await phone.Ui(() => add.TapText("Find"));

            await phone.WaitFor(() => add.Find<Entry>(e => e.Placeholder == "Flat / Number / Name").Text == "3 Edgbaston Street", "the form filled");
            Assert.False(await phone.Ui(() => add.Find<Switch>().IsToggled));
        }

        /// <summary>
        /// Taps the first list row of that kind (matching), found and tapped at one moment, as a finger does.
        /// </summary>
        static Task TapRow<TCell>(Phone phone, Page page, Func<TCell, bool> match = null) where TCell : Cell =>
            phone.WaitFor(() =>
            {
                // The row is found and tapped in the same UI-thread call, so it cannot change
                // between the two.
                var cell = page.Find(match);
                cell?.Tap();
                // Returning false while no row matches keeps WaitFor polling until one appears or
                // the wait times out.
                return cell != null;
            }, "a " + typeof(TCell).Name + " to tap");

        static Task Type(Phone phone, Page page, params (string Placeholder, string Text)[] fields) => phone.Ui(() =>
        {
            // All fields are set in a single UI-thread call, and unlike WaitFor nothing here is
            // retried. Last throws if no entry has that placeholder.
            foreach (var (placeholder, text) in fields)
                page.Elements().OfType<Entry>().Last(e => e.Placeholder == placeholder).Text = text;
        });

        static async Task<AddressesPage> OpenAddressesAsync(Phone phone)
        {
            // This assumes the tabs are shown. The tests call ShowTabsAsync and sign up first.
            await phone.SelectTab("Account");
            var account = await phone.Shown<AccountPage>();
            await phone.Ui(() => account.TapText("My Addresses"));
            return await phone.Shown<AddressesPage>();
        }

        static async Task SignUpWithCardsAsync(Phone phone, params string[] cardNumbers)
        {
            // The tabs are shown and the customer signed up first, since cards need that
            // customer's CustomerEntityID.
            await phone.ShowTabsAsync();
            await phone.SignUpAsync();
            lock (phone.Store)
            {
                // Cards are added in argument order with the expiry "11/38". The first one is what
                // the tests expect as the default and the selected card.
                foreach (var number in cardNumbers)
                    phone.Store.AddCard(Customer(phone).CustomerEntityID.ToString(), number, "11/38", "Ann");
            }
        }

        /// <summary>
        /// The order summary of the Old Crown's Main Bar, opened on the Home tab with the app's navigation service.
        /// </summary>
        static async Task<OrderSummaryPage> OpenOrderSummaryAsync(Phone phone)
        {
            // The terminal is fetched through the app's cart service on the UI thread, and its
            // VenueEntityID links it to a venue.
            var terminal = await phone.UiAsync(() => phone.Resolve<ICartService>().GetTerminalById("33333333-0000-0000-0000-000000000001"));
            // Polls until Home has filled the venue cache with that terminal's venue. A null cache
            // or a missing venue keeps the wait going.
            var venue = await phone.WaitFor(() => phone.Resolve<IVenueService>().VenueCache?.FirstOrDefault(v => v.Id == terminal.VenueEntityID), "the venues on Home");
            // The model offers only this one terminal, which is enough to open the summary for it.
            var model = new VenueTerminalSelectionModel { Venue = venue, Terminals = new List<Terminal> { terminal } };
            await phone.UiAsync(() => phone.Resolve<IMvxNavigationService>().Navigate<OrderSummaryViewModel, VenueTerminalSelectionModel>(model));
            return await phone.Shown<OrderSummaryPage>();
        }

        /// <summary>
        /// Goes to the Account tab and back, and waits for the summary to fetch the cards again.
        /// </summary>
        static async Task ReturnToHomeTabAsync(Phone phone, OrderSummaryPage summary)
        {
            // The current cards value is kept by reference so the wait below can tell when a new
            // value has replaced it.
            var cards = await phone.Ui(() => summary.ViewModel.PaymentCards.Value);
            await phone.SelectTab("Account");
            await phone.Shown<AccountPage>();
            await phone.SelectTab("Home");
            // The comparison is by reference, so a refetch counts even when it returns the same
            // cards.
            await phone.WaitFor(() => summary.ViewModel.PaymentCards.Value != cards, "the cards fetched again");
        }

        /// <summary>
        /// Single throws unless the Store holds exactly one customer, so each test signs up only
        /// one.
        /// </summary>
        static Customer Customer(Phone phone) => phone.Store.Customers.Single();

        static async Task<PaymentMethodsPage> OpenPaymentMethodsAsync(Phone phone, params string[] cardNumbers)
        {
            // Called with no numbers, the customer has no cards, as the gateway test needs.
            await SignUpWithCardsAsync(phone, cardNumbers);
            await phone.SelectTab("Account");
            var account = await phone.Shown<AccountPage>();
            await phone.Ui(() => account.TapText("Payment Methods"));
            return await phone.Shown<PaymentMethodsPage>();
        }

        /// <summary>
        /// What a browser does with the gateway's page: loads it, fills the card fields and posts the form with its
        /// hidden fields, following the redirect; gives the text of the page landed on.
        /// </summary>
        static async Task<string> SubmitCardFormAsync(string url, string number, string expiry, string name)
        {
            // A separate HttpClient is used, so the app's own client and cookies play no part.
            using var http = new HttpClient();
            var html = await http.GetStringAsync(url);
            // Each hidden input is taken only when written exactly in this attribute order. Its
            // value is HTML-decoded before it is sent back.
            var fields = Regex.Matches(html, "<input type=\"hidden\" name=\"(\\w+)\" value=\"([^\"]*)\">")
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // The card fields are set after the hidden ones are copied, so they replace any hidden
            // input of the same name.
            fields["CardNumber"] = number;
            fields["ExpiryDate"] = expiry;
            fields["CardName"] = name;
            // The form's action is resolved against the page URL, so a relative action posts back
            // to the gateway's own host.
            var action = new Uri(new Uri(url), Regex.Match(html, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value);
            // HttpClient follows the redirect by default, so the reply read is the page landed on
            // after posting.
            var reply = await http.PostAsync(action, new FormUrlEncodedContent(fields));
            return await reply.Content.ReadAsStringAsync();
        }
    }
}
