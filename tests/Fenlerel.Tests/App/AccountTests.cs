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
    // Jobs 10-14 and 20: log in (e-mail, staff, social), sign up, log out and the Account tab.
    public class AccountTests
    {
        /// <summary>
        /// Job10: a customer already known to the server logs in with e-mail and password. The test
        /// passes when the Account page is back with Log Out on it and the authentication service
        /// reports a session.
        /// </summary>
        [Fact]
        public async Task Job10_EmailLogInClosesPageAndShowsSignedInAccount()
        {
            // await using disposes the phone when the test ends, even when an assertion throws
            // first.
            await using var phone = await Phone.StartAsync();
            // Seeds the account in the server state before any page opens; the log-in page is then
            // given the same e-mail and password.
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var account = await AccountSteps.OpenAccountAsync(phone);

            // OpenLogInAsync taps Log In and fills both entries but does not submit, so the test
            // picks the button.
            var login = await AccountSteps.OpenLogInAsync(phone, account, "bob@example.com", "secret1");
            await phone.Ui(() => login.TapText("Submit"));

            // Shown waits for the log-in page to give way to the Account page. Log Out is then
            // polled with WaitFor rather than asserted at once, so a hub that switches to its
            // signed-in view a moment later still passes.
            await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Log Out"), "the signed-in hub");
            Assert.True(phone.Resolve<IAuthenticationService>().IsLoggedIn);
        }

        /// <summary>
        /// Three refused log-ins: right e-mail with the wrong password, an unknown e-mail, and both
        /// fields blank. Each must give the same alert text, leave the page open and start no
        /// session.
        /// </summary>
        [Theory]
        [InlineData("bob@example.com", "wrong-password")]
        [InlineData("nobody@example.com", "secret1")]
        [InlineData("", "")]
        public async Task LogIn_RefusedAlertsServerTextAndStaysOnPage(string email, string password)
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "bob@example.com", "secret1");
            var account = await AccountSteps.OpenAccountAsync(phone);
            var login = await AccountSteps.OpenLogInAsync(phone, account, email, password);

            await phone.Ui(() => login.TapText("Submit"));

            // WaitFor hands back the alert once UserDialogs.LastAlert holds one; title and message
            // are compared as a single tuple.
            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Couldn't Log In", "Email or password is incorrect"), (alert.Title, alert.Message));
            // Submit shows again once the request has finished. Assert.Same then proves the very
            // same LogInPage instance is still shown, not a new one.
            await phone.WaitFor(() => login.FindText("Submit"), "Submit shown again");
            Assert.Same(login, await phone.Shown<LogInPage>());
            Assert.False(phone.Resolve<IAuthenticationService>().IsLoggedIn);
        }

        /// <summary>
        /// Job11: staff log-in with credentials that are not registered by the test, so they must
        /// already be in the phone's starting server state. Success shows Merchant Services on the
        /// hub and stores a merchant token.
        /// </summary>
        [Fact]
        public async Task Job11_StaffLogInStoresMerchantTokenAndShowsMerchantServices()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            var login = await AccountSteps.OpenLogInAsync(phone, account, "manager@oldcrown.example", "crown123");

            await phone.Ui(() => login.TapText("Staff Log In"));

            await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Merchant Services"), "Merchant Services");
            // The token type is kept as the text "True" for a merchant token. The stored token
            // must map back, through the store's merchant token table, to the account that logged
            // in.
            Assert.Equal("True", await phone.Resolve<ISecureStorageService>().Get("authentication_token_type"));
            var token = await phone.Resolve<ISecureStorageService>().Get("authentication_token");
            lock (phone.Store)
                Assert.Equal("manager@oldcrown.example", phone.Store.MerchantForToken(token)?.Username);
        }

        /// <summary>
        /// A wrong staff password must alert "Login failed!", leave IsMerchant false and issue no
        /// merchant token at all.
        /// </summary>
        [Fact]
        public async Task StaffLogIn_WrongPasswordAlertsLoginFailed()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            var login = await AccountSteps.OpenLogInAsync(phone, account, "manager@oldcrown.example", "nope");

            await phone.Ui(() => login.TapText("Staff Log In"));

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Couldn't Log In", "Login failed!"), (alert.Title, alert.Message));
            Assert.False(phone.Resolve<IAuthenticationService>().IsMerchant);
            lock (phone.Store)
                Assert.Empty(phone.Store.MerchantTokens);
        }

        [Theory]
        [InlineData("Continue with Apple", "STUB_APPLE_SIGNIN=apl-001|ann@icloud.example|Ann Apple")]
        [InlineData("Continue with Facebook", "STUB_FACEBOOK_PROFILE={\"id\":\"fb-001\",\"email\":\"ann@fb.example\",\"first_name\":\"Ann\"};STUB_FACEBOOK_TOKEN=fb-token")]
        public async Task Job12_SocialLogInReachesServerAndSignsIn(string button, string settings)
        {
            // The variables are set before Phone.StartAsync and cleared in finally, so they never
            // reach another test, even when this one fails.
            var names = AccountSteps.Set(settings);
            try
            {
                await using var phone = await Phone.StartAsync();
                var account = await AccountSteps.OpenAccountAsync(phone);

                await phone.Ui(() => account.TapText(button));

                await phone.WaitFor(() => account.FindText("Log Out"), "the signed-in hub");
                lock (phone.Store)
                {
                    // The store starts with no customers (the cancelled Facebook test asserts
                    // that), so Single also proves that the social log-in created exactly one.
                    var customer = phone.Store.Customers.Single();
                    // The Apple row is expected to fill APL_UserId and the Facebook row FB_UserId;
                    // ?? takes whichever of the two is set.
                    Assert.Equal(button.EndsWith("Apple") ? "apl-001" : "fb-001", customer.APL_UserId ?? customer.FB_UserId);
                    Assert.Equal("Ann", customer.Firstname);
                }
            }
            finally
            {
                AccountSteps.Clear(names);
                // CrossFacebookClient.Current is one shared instance, so it is logged out here to
                // keep its signed-in state from carrying into the next test.
                Plugin.FacebookClient.CrossFacebookClient.Current.Logout();
            }
        }

        /// <summary>
        /// Even with Google settings present, the Google button must stay off the hub while the
        /// Facebook button shows.
        /// </summary>
        [Fact]
        public async Task Job12_GoogleButtonStaysHiddenAsItsServiceIsOff()
        {
            var names = AccountSteps.Set("STUB_GOOGLE_USER=g-001|ann@gmail.example|Ann Google;STUB_GOOGLE_TOKEN=g-token");
            try
            {
                await using var phone = await Phone.StartAsync();
                var account = await AccountSteps.OpenAccountAsync(phone);

                Assert.Null(await phone.Ui(() => account.FindText("Continue with Google")));
                Assert.NotNull(await phone.Ui(() => account.FindText("Continue with Facebook")));
            }
            finally
            {
                AccountSteps.Clear(names);
            }
        }

        /// <summary>
        /// No Facebook settings are set here, so the Facebook log-in gets no profile and counts as
        /// cancelled. The test waits only for the loading mask to go, then expects the signed-out
        /// hub and no customer in the store.
        /// </summary>
        [Fact]
        public async Task SocialLogIn_CancelledFacebookStaysSignedOut()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);

            await phone.Ui(() => account.TapText("Continue with Facebook"));

            await phone.WaitFor(() => !UserDialogs.IsLoading, "the loading mask gone");
            Assert.NotNull(await phone.Ui(() => account.FindText("Log In")));
            Assert.False(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            lock (phone.Store)
                Assert.Empty(phone.Store.Customers);
        }

        /// <summary>
        /// Job13: sign-up registers the customer, logs in and opens the security code popup. The
        /// code is keyed in, and the test ends on the signed-in hub.
        /// </summary>
        [Fact]
        public async Task Job13_SignUpRegistersLogsInAndSetsSecurityCode()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            var signup = await AccountSteps.OpenSignupAsync(phone, account, "Cat", "cat@example.com", "07700900789", "secret1");

            await phone.Ui(() => signup.TapText("Submit"));
            // The session must already exist once the popup appears, before any code is keyed.
            var popup = await AccountSteps.PopupAsync(phone);
            Assert.True(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            // UserDialogs.Answers hands answers to dialogs in order. "No" is queued before the
            // keys are pressed so it is waiting when the app asks its question during code entry.
            UserDialogs.Answers.Enqueue("No");
            // The same code is keyed twice, a second entry to confirm the first. The store must
            // then hold exactly one security code, the number 2468.
            await AccountSteps.KeyInAsync(phone, popup, "2468");
            await AccountSteps.KeyInAsync(phone, popup, "2468");

            await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Log Out"), "the signed-in hub");
            lock (phone.Store)
            {
                var customer = phone.Store.Customers.Single();
                // The stored customer must carry the name and mobile number typed into the form.
                Assert.Equal(("Cat", "07700900789"), (customer.Firstname, customer.Phone));
                Assert.Equal(2468, phone.Store.SecurityCodes.Single().SecurityCode);
            }
        }

        /// <summary>
        /// Rows: blank name, an e-mail with no dot in its domain, a two-digit mobile, a
        /// three-letter password, and a fully valid form with terms unticked. The last row shows
        /// that the terms box alone blocks registration.
        /// </summary>
        [Theory]
        [InlineData("", "cat@example.com", "07700900789", "secret1", false)]
        [InlineData("Cat", "cat@example", "07700900789", "secret1", false)]
        [InlineData("Cat", "cat@example.com", "12", "secret1", false)]
        [InlineData("Cat", "cat@example.com", "07700900789", "abc", false)]
        [InlineData("Cat", "cat@example.com", "07700900789", "secret1", true)]
        public async Task SignUp_InvalidFormAlertsAndRegistersNobody(string name, string email, string mobile, string password, bool untickTerms)
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            var signup = await AccountSteps.OpenSignupAsync(phone, account, name, email, mobile, password);
            // The terms box starts ticked, so one tap on the CheckboxView unticks it.
            if (untickTerms)
                await phone.Ui(() => signup.Find<CheckboxView>().Tap());

            await phone.Ui(() => signup.TapText("Submit"));

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal(("Error", "Please complete form to register."), (alert.Title, alert.Message));
            lock (phone.Store)
                Assert.Empty(phone.Store.Customers);
        }

        /// <summary>
        /// An e-mail that already exists in the server state must alert the server's text after the
        /// app's own prefix, start no session and push no popup.
        /// </summary>
        [Fact]
        public async Task SignUp_DuplicateEmailAlertsServerText()
        {
            await using var phone = await Phone.StartAsync();
            AccountSteps.Register(phone, "cat@example.com", "secret1");
            var account = await AccountSteps.OpenAccountAsync(phone);
            var signup = await AccountSteps.OpenSignupAsync(phone, account, "Cat", "cat@example.com", "07700900789", "secret2");

            await phone.Ui(() => signup.TapText("Submit"));

            var alert = await phone.WaitFor(() => UserDialogs.LastAlert, "an alert");
            Assert.Equal("Could not create account: An account with this email address already exists", alert.Message);
            Assert.False(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            // An empty PopupStack shows that the security code popup never opened.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        /// <summary>
        /// Job14: after Log Out the hub returns to its signed-out view. The stored token is
        /// expected to read back as an empty string.
        /// </summary>
        [Fact]
        public async Task Job14_LogOutShowsSignedOutAccount()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            await phone.SignUpAsync();
            await phone.WaitFor(() => account.FindText("Log Out"), "the signed-in hub");

            await phone.Ui(() => account.TapText("Log Out"));

            await phone.WaitFor(() => account.FindText("Log In"), "the signed-out hub");
            Assert.False(phone.Resolve<IAuthenticationService>().IsLoggedIn);
            Assert.Equal("", await phone.Resolve<ISecureStorageService>().Get("authentication_token"));
        }

        /// <summary>
        /// Each row opens one account page while signed in. Clearing Sessions in the store ends the
        /// session on the server side, and the test then switches tabs away and back. It expects
        /// the signed-out Account page rather than the page that was open.
        /// </summary>
        [Theory]
        [InlineData("Profile", typeof(MyDetailsPage))]
        [InlineData("My Addresses", typeof(AddressesPage))]
        [InlineData("Payment Methods", typeof(PaymentMethodsPage))]
        public async Task LogOut_SessionEndedClosesAccountPages(string cell, Type pageType)
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            await phone.SignUpAsync();
            await phone.Ui(() => account.TapText(cell));
            // The page type comes from the row, so the shown page is matched with IsInstanceOfType
            // instead of a generic Shown call.
            await phone.WaitFor(() => pageType.IsInstanceOfType(phone.Start.Platform.ShownPage), pageType.Name);

            // Clearing all sessions leaves the phone's stored token pointing at no session.
            lock (phone.Store)
                phone.Store.Sessions.Clear();
            await phone.SelectTab("My Orders");
            await phone.SelectTab("Account");

            await phone.Shown<AccountPage>();
            await phone.WaitFor(() => account.FindText("Log In"), "the signed-out hub");
        }

        /// <summary>
        /// Job20: each text of the signed-out hub must be present and each text of the signed-in
        /// hub absent, then the reverse after sign-up.
        /// </summary>
        [Fact]
        public async Task Job20_AccountHubShowsSignedOutThenSignedInView()
        {
            await using var phone = await Phone.StartAsync();
            var account = await AccountSteps.OpenAccountAsync(phone);
            var signedOut = new[] { "Register", "Log In", "Continue with Facebook" };
            var signedIn = new[] { "Profile", "Payment Methods", "My Addresses", "Log Out" };
            await phone.Ui(() =>
            {
                Assert.All(signedOut, text => Assert.NotNull(account.FindText(text)));
                // Merchant Services is added to the absent list in both states, since a customer
                // sign-up must not show it.
                Assert.All(signedIn.Append("Merchant Services"), text => Assert.Null(account.FindText(text)));
            });

            await phone.SignUpAsync();

            await phone.WaitFor(() => account.FindText("Log Out"), "the signed-in hub");
            await phone.Ui(() =>
            {
                Assert.All(signedIn, text => Assert.NotNull(account.FindText(text)));
                Assert.All(signedOut.Append("Merchant Services"), text => Assert.Null(account.FindText(text)));
            });
        }
    }

    /// <summary>
    /// The steps the account and profile tests share: a user's way to the account pages, typing and the keypad.
    /// </summary>
    static class AccountSteps
    {
        /// <summary>
        /// A customer the server already knows (registered earlier, on another phone).
        /// </summary>
        public static void Register(Phone phone, string email, string password)
        {
            // The name, phone and ticked terms are fixed here; only the e-mail and password vary
            // between callers.
            lock (phone.Store)
                phone.Store.Register(new RegisterRequest { firstname = "Bob", email = email, password = password, phone = "07700900456", terms = true });
        }

        /// <summary>
        /// ShowTabsAsync is awaited first so the tabs exist before SelectTab looks for Account.
        /// </summary>
        public static async Task<AccountPage> OpenAccountAsync(Phone phone)
        {
            await phone.ShowTabsAsync();
            await phone.SelectTab("Account");
            return await phone.Shown<AccountPage>();
        }

        /// <summary>
        /// Stops short of submitting so each test chooses Submit or Staff Log In itself.
        /// </summary>
        public static async Task<LogInPage> OpenLogInAsync(Phone phone, AccountPage account, string email, string password)
        {
            await phone.Ui(() => account.TapText("Log In"));
            var login = await phone.Shown<LogInPage>();
            await phone.Ui(() =>
            {
                // Both entries are filled in one UI call, each found by its placeholder text.
                Type(login, "Email address", email);
                Type(login, "Password", password);
            });
            return login;
        }

        /// <summary>
        /// Same steps as OpenLogInAsync for the Register page's four entries, again without
        /// submitting.
        /// </summary>
        public static async Task<SignupPage> OpenSignupAsync(Phone phone, AccountPage account, string name, string email, string mobile, string password)
        {
            await phone.Ui(() => account.TapText("Register"));
            var signup = await phone.Shown<SignupPage>();
            await phone.Ui(() =>
            {
                Type(signup, "Name", name);
                Type(signup, "Email address", email);
                Type(signup, "Mobile number", mobile);
                Type(signup, "Password", password);
            });
            return signup;
        }

        /// <summary>
        /// Types the text into the entry with this placeholder, as the keyboard does.
        /// </summary>
        public static void Type(Page page, string placeholder, string text) =>
            page.Find<Entry>(e => e.Placeholder == placeholder).Text = text;

        /// <summary>
        /// The as cast gives null while the topmost popup is anything other than a
        /// SecurityCodePage, or while the stack is empty, so WaitFor keeps polling.
        /// </summary>
        public static Task<SecurityCodePage> PopupAsync(Phone phone) =>
            phone.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as SecurityCodePage, "the security code popup");

        /// <summary>
        /// Presses the keypad's keys for these digits: each key is the round button under its digit label.
        /// </summary>
        public static Task KeyInAsync(Phone phone, SecurityCodePage popup, string digits) => phone.Ui(() =>
        {
            // For each character, the label showing that digit is found. InputTransparent keeps
            // the search to labels that pass taps through to the button beneath. For "2468", four
            // keys are pressed in that order.
            foreach (var digit in digits)
            {
                var label = popup.Find<Label>(l => l.Text == digit.ToString() && l.InputTransparent);
                var grid = (Grid)label.Parent;
                // The key is the ExtImageButton sharing the label's row and column in the label's
                // Grid. Single throws if that cell holds no button or more than one.
                grid.Children.OfType<ExtImageButton>()
                    .Single(b => Grid.GetRow(b) == Grid.GetRow(label) && Grid.GetColumn(b) == Grid.GetColumn(label))
                    .Tap();
            }
        });

        /// <summary>
        /// Sets the stand-ins' settings "NAME=value;NAME=value" and gives their names back for Clear.
        /// </summary>
        public static string[] Set(string settings)
        {
            // Split('=', 2) cuts only at the first '=', so a value may hold '='. For example,
            // "A=1;B=x=y" sets A to "1" and B to "x=y" and returns A and B. A ';' inside a value
            // would split it, and a pair with no '=' throws on pair[1].
            var pairs = settings.Split(';').Select(p => p.Split('=', 2)).ToArray();
            foreach (var pair in pairs)
                Environment.SetEnvironmentVariable(pair[0], pair[1]);
            return pairs.Select(p => p[0]).ToArray();
        }

        /// <summary>
        /// Setting a variable to null removes it from the process environment.
        /// </summary>
        public static void Clear(string[] names)
        {
            foreach (var name in names)
                Environment.SetEnvironmentVariable(name, null);
        }
    }
}
