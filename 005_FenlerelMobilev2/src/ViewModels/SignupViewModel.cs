/*
 * Drives account creation from bound form fields and checkboxes. Four validity flags plus the
 * terms checkbox are combined into AllValid whenever any of them raises Changed. OnSubmit checks
 * AllValid, calls SignupAsync with a RegisterRequest built from the fields, and on success shows a
 * security code popup and waits for it to disappear before closing this view model. Failure text
 * reaches SignupError only through AuthenticationMessage, which is subscribed in ViewAppearing and
 * released in ViewDisappearing.
 */
using Acr.UserDialogs;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;

using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using static Fenlerel.Legacy.Common.MobileRequestModels;

using Rg.Plugins.Popup.Services;
using Fenlerel.Mobile.v2.Views;
using System;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class SignupViewModel : ExtMvxNavigationViewModel
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs dialogs;
        private readonly IPushNotificationService pushNotificationService;

        public INC<string> Name;
        public INC<string> EmailAddress;
        public INC<string> MobileNumber;
        public INC<string> Password;
        /// <summary>
        /// Filled only by OnAuthenticationMessage, and read by the failure alert after SignupAsync
        /// returns false.
        /// </summary>
        public INC<string> SignupError;
        /// <summary>
        /// Re-entry guard for OnSubmit: it is true only from just before the SignupAsync call until
        /// the end of OnSubmit.
        /// </summary>
        public INC<bool> SignupProgress;
        public INC<string> SubmitButtonText;

        public INC<bool> NameValid;
        public INC<bool> EmailValid;
        public INC<bool> MobileNumberValid;
        public INC<bool> PasswordValid;
        /// <summary>
        /// Starts ticked and counts toward AllValid; TickMarketing only goes into the request and
        /// has no Changed handler.
        /// </summary>
        public INC<bool> TickTCs;
        public INC<bool> TickMarketing;
        public INC<bool> AllValid;

        private MvxSubscriptionToken authenticationSubscriptionToken;
        private MvxSubscriptionToken securityCodeSubscriptionToken;


        public SignupViewModel(IMvxLogProvider logProvider, IMvxMessenger messenger, 
            IMvxNavigationService navigationService, 
            IAuthenticationService authenticationService, 
            IUserDialogs dialogs,
            IPushNotificationService pushNotificationService,
            IUserService userService)
            : base(logProvider, navigationService)
        {
            this.messenger = messenger;
            this.authenticationService = authenticationService;
            this.dialogs = dialogs;
            this.pushNotificationService = pushNotificationService;

            Name = new NC<string>();
            EmailAddress = new NC<string>();
            Password = new NC<string>();
            MobileNumber = new NC<string>();

            SignupError = new NC<string>();
            SignupProgress = new NC<bool>();
            SubmitButtonText = new NC<string>();

            // The four validity flags start false and are never set in this class, so AllValid
            // stays false until whatever binds them marks each one true.
            NameValid = new NC<bool>(false);
            NameValid.Changed += OnValidationChange;
            EmailValid = new NC<bool>(false);
            EmailValid.Changed += OnValidationChange;
            MobileNumberValid = new NC<bool>(false);
            MobileNumberValid.Changed += OnValidationChange;
            PasswordValid = new NC<bool>(false);
            PasswordValid.Changed += OnValidationChange;
            AllValid = new NC<bool>();

            TickTCs = new NC<bool>(true);
            TickTCs.Changed += OnValidationChange;
            TickMarketing = new NC<bool>();

            SignupError.Value = @"";
            SubmitButtonText.Value = @"Submit";

            NavBarBackButtonVisible = true;
            Title = @"Create Account";
        }

        public override void ViewAppearing()
        {
            authenticationSubscriptionToken = messenger.Subscribe<AuthenticationMessage>(OnAuthenticationMessage);
            securityCodeSubscriptionToken = messenger.Subscribe<SecurityCodeMessage>(OnSecurityCodeMessage);

            base.ViewAppearing();
        }
        public override void ViewDisappearing()
        {
            messenger.Unsubscribe<AuthenticationMessage>(authenticationSubscriptionToken);
            messenger.Unsubscribe<SecurityCodeMessage>(securityCodeSubscriptionToken);

            base.ViewDisappearing();
        }

        #region Private Methods
        private void OnValidationChange(object sender, EventArgs e)
        {
            // Recomputed from all five inputs on every change, so the order of updates does not
            // matter. For example, all four flags true with TickTCs toggled off by OnClickTCs
            // gives false.
            AllValid.Value =
                NameValid.Value && EmailValid.Value && MobileNumberValid.Value && PasswordValid.Value && TickTCs.Value;
        }
        #endregion

        #region ViewModel Specific
        public void OnClickTCs()
        {
            TickTCs.Value = !TickTCs.Value;

        }
        public void OnClickMarketing()
        {
            TickMarketing.Value = !TickMarketing.Value;

        }
        public async Task<bool> OnSubmit()
        {
            // A second tap while a submit is running returns false before the button text is
            // touched.
            if (SignupProgress.Value)
                return false;

            // The label is cleared while the submit runs and restored when it fails.
            SubmitButtonText.Value = "";

            if (!AllValid.Value)
            {
                await dialogs.AlertAsync(@"Please complete form to register.", "Error" );
                SubmitButtonText.Value = @"Submit";
                return false;
            }

            // Set before SignupAsync is awaited, so a tap during the server call hits the guard
            // above.
            SignupProgress.Value = true;

            dialogs.ShowLoading("Processing", MaskType.Black);

            // lastname is sent empty and birthday as the fixed string 1900-01-01. The device id
            // comes from the device info plugin and firebaseID from the push notification
            // service's token.
            bool success = await authenticationService.SignupAsync(
                new RegisterRequest
                {
                    firstname = Name.Value,
                    lastname = "",
                    email = EmailAddress.Value,
                    password = Password.Value,
                    phone = MobileNumber.Value,
                    birthday = @"1900-01-01",
                    terms = TickTCs.Value,
                    marketing = TickMarketing.Value,

                    deviceID = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                    firebaseID = pushNotificationService.NotificationToken
                });

            // Hidden before either branch so neither the popup nor the alert appears under the
            // loading mask.
            dialogs.HideLoading();


            if (success)
            {
                using EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                // The popup is pushed through PopupNavigation rather than MvvmCross navigation. So
                // the view model is built from the container, and Prepare and then Initialize are
                // called by hand before the page is shown.
                var securityVM = Mvx.IoCProvider.IoCConstruct<SecurityCodeViewModel>();
                securityVM.Prepare(SecurityCodeViewModel.ModeType.Change);
                var page = new SecurityCodePage();
                // Releases the wait below when the popup page raises Disappearing.
                page.Disappearing += (object sender, EventArgs e) => { waitHandle.Set(); };
                page.BindingContext = securityVM;

                await securityVM.Initialize();

                await PopupNavigation.Instance.PushAsync(page);
                
                // WaitOne blocks a thread-pool thread, not the UI thread, so the popup stays
                // usable; this view model closes only after the popup has disappeared.
                await Task.Run(() => { return waitHandle.WaitOne(); });
                await NavigationService.Close(this);
            }
            else
            {
                // Shows the text most recently put into SignupError by OnAuthenticationMessage. It
                // is empty if no failure message arrived since construction or since the last
                // LogInSuccess.
                await dialogs.AlertAsync($"Could not create account: {SignupError.Value }", "Error" );
                SubmitButtonText.Value = @"Submit";
            }

            // Reached on both outcomes; on success it runs only after the popup has gone and Close
            // has been awaited.
            SignupProgress.Value = false;

            return success;

        }

        private void OnSecurityCodeMessage(SecurityCodeMessage obj)
        {

        }

        private void OnAuthenticationMessage(AuthenticationMessage message)
        {
            // LogInFailed and SignupFailed copy message.Info into SignupError, LogInSuccess clears
            // it, and every other reason leaves it unchanged.
            switch (message.Reason)
            {
                case AuthenticationMessage.ReasonCode.LogInSuccess:
                    SignupError.Value = "";
                    break;
                case AuthenticationMessage.ReasonCode.LogInFailed:
                    SignupError.Value = message.Info;
                    break;
                case AuthenticationMessage.ReasonCode.LogOut:
                case AuthenticationMessage.ReasonCode.SignupSuccess:
                    break;
                case AuthenticationMessage.ReasonCode.SignupFailed:
                    SignupError.Value = message.Info;
                    break;
              
                case AuthenticationMessage.ReasonCode.SecurityCodeSuccess:
                    break;

                default:
                    break;
            }
        }

        public async Task OnViewTCs()
        {
            // Opens the same Terms and Conditions resource as the settings screen; OnViewPrivacy
            // likewise opens the same privacy page.
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "Terms and Conditions",
                    Html = "Html.Terms.html"
                });
		}

        public async Task	OnViewPrivacy()
        {
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(
                new HtmlViewerViewModelParams
                {
                    Title = "Privacy Policy",
                    Html = "Html.PrivacyPolicy.html"
                });

        }
        #endregion
    }
}
