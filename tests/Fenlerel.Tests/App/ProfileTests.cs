/*
 * Drives the app end to end through a Phone host to check password recovery, password change,
 * profile editing, the marketing and biometric switches, the security code keypad and account
 * deletion. Each test starts its own phone and reaches its page through the helpers at the bottom,
 * which sign Ann up or walk from the Account tab to the log-in screens. It then acts on the UI
 * inside phone.Ui and polls with WaitFor or Shown before asserting. Server-side state is read from
 * phone.Store under a lock on that object. Dialog answers are queued in UserDialogs.Answers before
 * the tap that raises them, and phone.ApiFails() scopes the steps meant to meet a failing server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using Fenlerel.Host;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Tests.App
{
    // Jobs 15-19 and 21-23: passwords, the profile, its switches, the security code and deleting the account.
    public class ProfileTests
    {
        /// <summary>
        /// Full label text of the marketing switch. SwitchOf matches a cell's Text against it
        /// exactly, so any change to the label's wording breaks Job19.
        /// </summary>
        const string Marketing = "I agree to receiving notifications relating to discounts, rewards and priority offers for concert ticketing and events etc. From Fenlerel or companies within the app, these promotions can be blocked or unblocked on a venue by venue basis.";

        /// <summary>
        /// Each row puts one identifier of Bob's account into its own field, and either one must
        /// lead to the code popup and then to the reset page.
        /// </summary>
        [Theory]
        [InlineData("Email address", "bob@example.com")]
        [InlineData("Phone number", "07700900456")]
        public async Task Job15_ForgotPasswordSendsCodeAndOpensReset(string field, string text)
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            // Register runs first so the server has a customer to find, and so ResetCode has
            // exactly one customer to read the code from.
            var forgot = await OpenForgotPasswordAsync(phone);

            await phone.Ui(() => { AccountSteps.Type(forgot, field, text); forgot.TapText("Send"); });
            var popup = await AccountSteps.PopupAsync(phone);
            // Keys in the code the store holds, as the user would. The popup must then be gone and
            // the reset page shown.
            await AccountSteps.KeyInAsync(phone, popup, ResetCode(phone));

            await phone.Shown<ResetPasswordPage>();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task ForgotPassword_SendEnabledOnlyByValidEmailOrPhone()
        {
            await using var phone = await Phone.StartAsync();
            var forgot = await OpenForgotPasswordAsync(phone);
            // A local function so that both assertions read the button's state from inside
            // phone.Ui, after their own typing.
            bool SendEnabled() => ((Button)forgot.FindText("Send")).IsEnabled;

            // An email with no part after the domain dot and a two-digit phone number together
            // must leave Send disabled.
            Assert.False(await phone.Ui(() => { AccountSteps.Type(forgot, "Email address", "bob@example"); AccountSteps.Type(forgot, "Phone number", "12"); return SendEnabled(); }));
            // Only the phone number is corrected and the bad email stays, so a valid phone number
            // on its own is enough to enable Send.
            Assert.True(await phone.Ui(() => { AccountSteps.Type(forgot, "Phone number", "07700900456"); return SendEnabled(); }));
        }

        [Fact]
        public async Task ForgotPassword_UnknownAccountAlertsServerText()
        {
            await using var phone = await Phone.StartAsync();
            var forgot = await OpenForgotPasswordAsync(phone);

            // Nothing is registered in this test, so no customer matches and the server's refusal
            // text is expected verbatim in the alert.
            await phone.Ui(() => { AccountSteps.Type(forgot, "Email address", "nobody@example.com"); forgot.TapText("Send"); });

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Error", "We could not find an account with those details"), (alert.Title, alert.Message));
            // A failed lookup must not open the code popup.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task ForgotPassword_WrongCodeShowsInvalidAndKeepsPopup()
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var forgot = await OpenForgotPasswordAsync(phone);
            await phone.Ui(() => { AccountSteps.Type(forgot, "Email address", "bob@example.com"); forgot.TapText("Send"); });
            var popup = await AccountSteps.PopupAsync(phone);
            // Builds a code that is wrong but still four digits. A stored 0042 gives 0043, and
            // 9999 wraps to 0000 through the modulo.
            var wrong = ((int.Parse(ResetCode(phone)) + 1) % 10000).ToString("0000");

            await AccountSteps.KeyInAsync(phone, popup, wrong);

            await phone.WaitFor(() => popup.FindText("Invalid security code, please try again."), "the invalid code label");
            // The same popup instance stays the only one on the stack, so the user can key again
            // without reopening it.
            Assert.Same(popup, PopupNavigation.Instance.PopupStack.Single());
        }

        [Fact]
        public async Task Job16_ResetPasswordSetsNewPassword()
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var reset = await OpenResetPasswordAsync(phone);
            // The first Submit runs while ApiFails() is in scope. Waiting for the loading
            // indicator to clear makes sure that attempt is over before the scope ends.
            using (phone.ApiFails())
            {
                await phone.Ui(() =>
                {
                    AccountSteps.Type(reset, "New password", "newpass1");
                    AccountSteps.Type(reset, "Confirm password", "newpass1");
                    reset.TapText("Submit");
                });
                await phone.WaitFor(() => !UserDialogs.IsLoading, "the failed submit to end");
            }

            // The second tap comes with the server working again and reuses the typed passwords.
            // This shows a failed submit can be retried from the same page.
            await phone.Ui(() => reset.TapText("Submit"));

            await phone.Shown<LogInPage>();
            Assert.Equal("Your password has now been changed.", UserDialogs.LastAlert.Message);
            // The stored password is a hash, so the expected value is made with the store's own
            // Hash method.
            lock (phone.Store)
                Assert.Equal(phone.Store.Hash("newpass1"), phone.Store.Customers.Single().Password);
        }

        /// <summary>
        /// One row mismatches the two entries, and the other matches but has only three characters.
        /// Both must remove Submit from the page rather than disable it, which is why FindText is
        /// expected to return null.
        /// </summary>
        [Theory]
        [InlineData("newpass1", "newpass2")]
        [InlineData("abc", "abc")]
        public async Task ResetPassword_MismatchedOrShortPasswordsKeepSubmitHidden(string password, string confirm)
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var reset = await OpenResetPasswordAsync(phone);

            var submit = await phone.Ui(() =>
            {
                AccountSteps.Type(reset, "New password", password);
                AccountSteps.Type(reset, "Confirm password", confirm);
                return reset.FindText("Submit");
            });

            Assert.Null(submit);
        }

        [Fact]
        public async Task Job17_ChangePasswordKeepsNewTokenAndStaysLoggedIn()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            // The token is read before the change so the test can show afterwards that a different
            // one was stored.
            var oldToken = await phone.Resolve<ISecureStorageService>().Get("authentication_token");
            await phone.Ui(() => details.TapText("Change password"));
            var change = await phone.Shown<ChangePasswordPage>();

            await phone.Ui(() =>
            {
                AccountSteps.Type(change, "Current password", "secret1");
                AccountSteps.Type(change, "New password", "secret2");
                change.TapText("Submit");
            });

            await phone.Shown<MyDetailsPage>();
            var token = await phone.Resolve<ISecureStorageService>().Get("authentication_token");
            // The new token must differ from the old one and must still resolve in the store to
            // the only customer. Together these show the app kept the replaced token and stays
            // logged in with it.
            Assert.NotEqual(oldToken, token);
            Assert.True(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            lock (phone.Store)
            {
                Assert.Same(phone.Store.Customers.Single(), phone.Store.CustomerForToken(token));
                Assert.Equal(phone.Store.Hash("secret2"), phone.Store.Customers.Single().Password);
            }
        }

        [Fact]
        public async Task ChangePassword_WrongCurrentPasswordAlerts()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            await phone.Ui(() => details.TapText("Change password"));
            var change = await phone.Shown<ChangePasswordPage>();

            await phone.Ui(() =>
            {
                // Differs from secret1, which Job17 accepts as Ann's current password.
                AccountSteps.Type(change, "Current password", "wrong-1");
                AccountSteps.Type(change, "New password", "secret2");
                change.TapText("Submit");
            });

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Error", "Could not change password!"), (alert.Title, alert.Message));
            // Shown returns the same page instance, so no navigation happened after the refusal
            // and the session survives it.
            Assert.Same(change, await phone.Shown<ChangePasswordPage>());
            Assert.True(phone.Resolve<IAuthenticationService>().IsLoggedIn);
        }

        [Fact]
        public async Task ChangePassword_ShortPasswordHidesSubmit()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            await phone.Ui(() => details.TapText("Change password"));
            var change = await phone.Shown<ChangePasswordPage>();

            var submit = await phone.Ui(() =>
            {
                AccountSteps.Type(change, "Current password", "secret1");
                // Three characters, the same length the reset theory rejects. Submit is absent
                // even though the current password is right.
                AccountSteps.Type(change, "New password", "abc");
                return change.FindText("Submit");
            });

            Assert.Null(submit);
        }

        [Fact]
        public async Task Job18_ProfileShowsDetailsAndSaveUpdatesThem()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            // Fields are found by placeholder. Save is not on the page until something is edited,
            // so the untouched profile must show none.
            Assert.Equal(new[] { "Ann", "ann@example.com", "07700900123" }, await phone.Ui(() => new[] { "Name", "Email address", "Mobile number" }.Select(p => details.Find<Entry>(e => e.Placeholder == p).Text).ToArray()));
            Assert.Null(await phone.Ui(() => details.FindText("Save")));

            await phone.Ui(() => { AccountSteps.Type(details, "Name", "Annie"); details.TapText("Save"); });

            // Saving leads back to the Account page. Only Firstname is checked because only Name
            // was edited.
            await phone.Shown<AccountPage>();
            lock (phone.Store)
                Assert.Equal("Annie", phone.Store.Customers.Single().Firstname);
        }

        [Theory]
        [InlineData("Name", "")]
        [InlineData("Email address", "ann@example")]
        [InlineData("Mobile number", "12")]
        public async Task Profile_InvalidFieldHidesSave(string field, string text)
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);

            // Name is changed first so the form has an edit that would otherwise show Save. The
            // row's field is then made invalid, and for the Name row the empty text overwrites
            // Annie.
            var save = await phone.Ui(() =>
            {
                AccountSteps.Type(details, "Name", "Annie");
                AccountSteps.Type(details, field, text);
                return details.FindText("Save");
            });

            Assert.Null(save);
        }

        [Fact]
        public async Task Profile_TakenEmailAlertsServerText()
        {
            await using var phone = await Phone.StartAsync();
            // Bob exists before Ann signs up, so Ann's change to Bob's email collides.
            // OpenMyDetailsAsync still finds Ann by her email among the two customers.
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var details = await OpenMyDetailsAsync(phone);

            await phone.Ui(() => { AccountSteps.Type(details, "Email address", "bob@example.com"); details.TapText("Save"); });

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Error", "An account with this email address already exists"), (alert.Title, alert.Message));
            Assert.Same(details, await phone.Shown<MyDetailsPage>());
        }

        [Fact]
        public async Task Job19_MarketingAndBiometricSwitchesAreStored()
        {
            // The variable is process-wide, so it is set before the phone starts and cleared in
            // finally to keep it from reaching later tests.
            Environment.SetEnvironmentVariable("STUB_FINGERPRINT", "pass");
            try
            {
                await using var phone = await Phone.StartAsync();
                // Ann needs a security code here, because without one the biometric switch is
                // refused, as the first row of the next theory shows.
                var details = await OpenMyDetailsAsync(phone, code: 1111);

                await phone.Ui(() => { SwitchOf(details, Marketing).IsToggled = true; SwitchOf(details, "Use biometric security").IsToggled = true; });

                // Polls under the store lock until the customer's Marketing flag and the
                // fingerprint flag on the single security code are both set. Afterwards no alert
                // may have appeared.
                await phone.WaitFor(() => { lock (phone.Store) return phone.Store.Customers.Single().Marketing && phone.Store.SecurityCodes.Single().IsFingerPrintEnabled == true; }, "both stored");
                Assert.Null(UserDialogs.LastAlert);
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_FINGERPRINT", null);
            }
        }

        /// <summary>
        /// The first row has no security code at all. The other two have one but set
        /// STUB_FINGERPRINT to fail or unavailable, and both of those expect the same message.
        /// </summary>
        [Theory]
        [InlineData(null, "pass", "You cannot enable biometrics until you create a security code!")]
        [InlineData(1111, "fail", "Could not enable biometric security.")]
        [InlineData(1111, "unavailable", "Could not enable biometric security.")]
        public async Task Biometrics_RefusedAlertsAndSwitchesBack(int? code, string fingerprint, string message)
        {
            Environment.SetEnvironmentVariable("STUB_FINGERPRINT", fingerprint);
            try
            {
                await using var phone = await Phone.StartAsync();
                var details = await OpenMyDetailsAsync(phone, code);

                await phone.Ui(() => SwitchOf(details, "Use biometric security").IsToggled = true);

                var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
                Assert.Equal(("Error", message), (alert.Title, alert.Message));
                // The switch must flip itself back off after the refusal, so the test polls until
                // it does.
                await phone.WaitFor(() => !SwitchOf(details, "Use biometric security").IsToggled, "the switch back off");
                lock (phone.Store)
                    Assert.True(phone.Store.SecurityCodes.All(c => c.IsFingerPrintEnabled != true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_FINGERPRINT", null);
            }
        }

        /// <summary>
        /// A new code has no current code to key, so the empty string keys nothing. The other row
        /// keys 1111 first. In both rows the fresh code is keyed twice, once to enter it and once
        /// to confirm it.
        /// </summary>
        [Theory]
        [InlineData(null, "", "5678")]
        [InlineData(1111, "1111", "5678")]
        public async Task Job21_SecurityCodeSetOrChangedWithKeypad(int? code, string current, string fresh)
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone, code);
            await phone.Ui(() => details.TapText("Change security code"));
            var popup = await AccountSteps.PopupAsync(phone);
            // Queued before the keypad steps, so the answer is already waiting when a confirm
            // dialog comes up during the flow.
            UserDialogs.Answers.Enqueue("No");

            await AccountSteps.KeyInAsync(phone, popup, current);
            await phone.WaitFor(() => popup.FindText("Please enter a new security code\nto authorize payments on this device"), "the new code asked");
            await AccountSteps.KeyInAsync(phone, popup, fresh);
            await AccountSteps.KeyInAsync(phone, popup, fresh);

            // The popup closing marks the end of the save. After that, the single stored code must
            // equal the fresh one.
            await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
            lock (phone.Store)
                Assert.Equal(int.Parse(fresh), phone.Store.SecurityCodes.Single().SecurityCode);
        }

        [Fact]
        public async Task SecurityCode_MismatchAlertsAndAsksAgain()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            await phone.Ui(() => details.TapText("Change security code"));
            var popup = await AccountSteps.PopupAsync(phone);

            // With no code stored, the first entry is taken as the new code and the second as its
            // confirmation, and 1234 against 4321 mismatches.
            await AccountSteps.KeyInAsync(phone, popup, "1234");
            await AccountSteps.KeyInAsync(phone, popup, "4321");

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Error", "Security codes don't match"), (alert.Title, alert.Message));
            Assert.NotNull(await phone.Ui(() => popup.FindText("Please enter a new security code\nto authorize payments on this device")));
            // Nothing may be saved after a mismatch.
            lock (phone.Store)
                Assert.Empty(phone.Store.SecurityCodes);
        }

        [Fact]
        public async Task SecurityCode_SetThatCannotReachTheServerAlertsAndClosesThePopup()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            await phone.Ui(() => details.TapText("Change security code"));
            var popup = await AccountSteps.PopupAsync(phone);
            // This first entry goes through normally. Only the confirming entry, which triggers
            // the save, runs under ApiFails.
            await AccountSteps.KeyInAsync(phone, popup, "5678");

            using (phone.ApiFails())
            {
                await AccountSteps.KeyInAsync(phone, popup, "5678");
                await phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
            }

            // The null-conditional reads make a missing alert fail the equality instead of
            // throwing. The loading indicator must also be cleared after the failure.
            Assert.Equal(("Error", "Could not set new security code!"), (UserDialogs.LastAlert?.Title, UserDialogs.LastAlert?.Message));
            Assert.False(UserDialogs.IsLoading);
        }

        [Fact]
        public async Task SecurityCode_WrongCurrentCodeShowsInvalid()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone, code: 1111);
            await phone.Ui(() => details.TapText("Change security code"));
            var popup = await AccountSteps.PopupAsync(phone);

            // 9999 differs from the stored 1111. The popup must stay on the current-code step, and
            // the stored code must be unchanged.
            await AccountSteps.KeyInAsync(phone, popup, "9999");

            await phone.WaitFor(() => popup.FindText("Invalid security code, please try again."), "the invalid code label");
            Assert.NotNull(await phone.Ui(() => popup.FindText("Enter current security code")));
            lock (phone.Store)
                Assert.Equal(1111, phone.Store.SecurityCodes.Single().SecurityCode);
        }

        [Fact]
        public async Task Job22_ResetSecurityCodeRemovesCodeAndCards()
        {
            await using var phone = await Phone.StartAsync();
            // A code and a card are seeded so the test can show the reset removes both. Continue
            // is queued for the confirm dialog before the tap.
            var details = await OpenMyDetailsAsync(phone, code: 1111, card: true);
            UserDialogs.Answers.Enqueue("Continue");

            await phone.Ui(() => details.TapText("Reset security code"));

            // Waits for the code to go, then checks the cards, which must be gone by that point
            // too.
            await phone.WaitFor(() => { lock (phone.Store) return phone.Store.SecurityCodes.Count == 0; }, "the code removed");
            lock (phone.Store)
                Assert.Empty(phone.Store.Customers.Single().Cards);
        }

        [Theory]
        [InlineData("Continue")]
        [InlineData("Cancel")]
        public async Task ResetSecurityCode_ForgottenLinkInPopupAsksForNewCodeOnlyWhenConfirmed(string answer)
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone, code: 1111, card: true);
            await phone.Ui(() => details.TapText("Change security code"));
            var popup = await AccountSteps.PopupAsync(phone);
            UserDialogs.Answers.Enqueue(answer);

            await phone.Ui(() => popup.TapText("Forgotten security code?"));

            // Continue moves the popup on to the new-code prompt, and Cancel leaves it on the
            // current-code prompt. In both cases the Reset Security Code dialog must have been
            // shown first.
            var title = answer == "Continue" ? "Please enter a new security code\nto authorize payments on this device" : "Enter current security code";
            await phone.WaitFor(() => UserDialogs.Shown.Any(d => d.Title == "Reset Security Code") && popup.FindText(title) != null, title);
            // Expects code and card both kept only for Cancel. For Continue, the assertion only
            // requires that they are not both still there.
            lock (phone.Store)
                Assert.Equal(answer == "Cancel", phone.Store.SecurityCodes.Count == 1 && phone.Store.Customers.Single().Cards.Count == 1);
        }

        [Fact]
        public async Task Job23_DeleteAccountLogsOutAndAccountCannotLogInAgain()
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            // Two Continue answers, one for each confirm dialog that Delete account passes
            // through, as the cancel theory below counts.
            UserDialogs.Answers.Enqueue("Continue");
            UserDialogs.Answers.Enqueue("Continue");

            await phone.Ui(() => details.TapText("Delete account"));

            var account = await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Log In"), "the signed-out hub");
            // The alert must appear among all dialogs shown, with its text matched exactly as the
            // app writes it.
            Assert.Contains(UserDialogs.Shown, d => d.Kind == UserDialogs.DialogKind.Alert && d.Title == "Delete Account" && d.Message == "Your account has been sucessfully deleted!");
            lock (phone.Store)
                Assert.Empty(phone.Store.Customers);
            // Ann's original credentials must now be refused. This shows the account was removed
            // on the server and not only logged out locally.
            var login = await AccountSteps.OpenLogInAsync(phone, account, "ann@example.com", "secret1");
            await phone.Ui(() => login.TapText("Submit"));
            await phone.WaitFor(() => UserDialogs.LastAlert?.Message == "Email or password is incorrect", "the log-in refused");
        }

        /// <summary>
        /// The first row cancels at the first confirm. The second row gets past the first confirm
        /// and cancels at the second.
        /// </summary>
        [Theory]
        [InlineData("Cancel")]
        [InlineData("Continue", "Cancel")]
        public async Task DeleteAccount_CancelledConfirmKeepsAccount(params string[] answers)
        {
            await using var phone = await Phone.StartAsync();
            var details = await OpenMyDetailsAsync(phone);
            foreach (var answer in answers)
                UserDialogs.Answers.Enqueue(answer);

            await phone.Ui(() => details.TapText("Delete account"));

            // Waits until as many confirms were shown as answers were queued, 1 or 2, so the
            // cancelling step has been reached before checking that nothing changed.
            await phone.WaitFor(() => UserDialogs.Shown.Count(d => d.Kind == UserDialogs.DialogKind.Confirm) == answers.Length, "the confirms");
            Assert.Same(details, await phone.Shown<MyDetailsPage>());
            Assert.True(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            lock (phone.Store)
                Assert.Single(phone.Store.Customers);
        }

        /// <summary>
        /// Goes from the Account tab to Log In and then to the Forgotten password? link. No account
        /// is needed to get there.
        /// </summary>
        static async Task<ForgotPasswordPage> OpenForgotPasswordAsync(Phone phone)
        {
            var account = await AccountSteps.OpenAccountAsync(phone);
            await phone.Ui(() => account.TapText("Log In"));
            var login = await phone.Shown<LogInPage>();
            await phone.Ui(() => login.TapText("Forgotten password?"));
            return await phone.Shown<ForgotPasswordPage>();
        }

        static async Task<ResetPasswordPage> OpenResetPasswordAsync(Phone phone)
        {
            var forgot = await OpenForgotPasswordAsync(phone);
            await phone.Ui(() => { AccountSteps.Type(forgot, "Email address", "bob@example.com"); forgot.TapText("Send"); });
            var popup = await AccountSteps.PopupAsync(phone);
            await AccountSteps.KeyInAsync(phone, popup, ResetCode(phone));
            return await phone.Shown<ResetPasswordPage>();
        }

        /// <summary>
        /// The reset code the server wrote to its log (and keeps), as the customer reads it in their e-mail.
        /// </summary>
        static string ResetCode(Phone phone)
        {
            // Single() needs exactly one customer in the store, which holds for the callers
            // because they register only Bob. The 0000 format pads to four digits, so a code of 42
            // reads as 0042.
            lock (phone.Store)
                return phone.Store.Customers.Single().ConfirmationCode.ToString("0000");
        }

        /// <summary>
        /// Ann signed up (with a security code and a saved card when asked) and her profile open from the Account tab.
        /// </summary>
        static async Task<MyDetailsPage> OpenMyDetailsAsync(Phone phone, int? code = null, bool card = false)
        {
            // The Account page is opened before sign-up so the same instance can later be polled
            // for the signed-in Profile link.
            var account = await AccountSteps.OpenAccountAsync(phone);
            await phone.SignUpAsync();
            // The code and card are written straight into the store under its lock instead of
            // through the UI. Ann is picked by email because the test may have registered Bob as
            // well.
            lock (phone.Store)
            {
                var customer = phone.Store.Customers.Single(c => c.Email == "ann@example.com");
                if (code != null)
                    phone.Store.AddCode(customer, new SecurityCodeRequest { securityCode = code.Value });
                if (card)
                    phone.Store.AddCard(customer.CustomerEntityID.ToString(), "4111111111111111", "12/39", "Ann");
            }
            // Waits until the hub shows Profile after the sign-up, then opens it.
            await phone.WaitFor(() => account.FindText("Profile"), "the signed-in hub");
            await phone.Ui(() => account.TapText("Profile"));
            return await phone.Shown<MyDetailsPage>();
        }

        /// <summary>
        /// Finds the cell by its exact text and returns the one Switch among its view's elements.
        /// Single throws if there is none or more than one.
        /// </summary>
        static Switch SwitchOf(Page page, string text) =>
            page.Find<SwitchViewCell>(c => c.Text == text).View.Elements().OfType<Switch>().Single();
    }
}
