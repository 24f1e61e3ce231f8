/*
 * Drives the forgot-password page, where the user supplies an email address or a phone number and
 * submits a reset request for whichever fields are marked valid. On success it shows a security
 * code popup and waits on a wait handle until that popup disappears. A SecurityCodeMessage
 * received during the wait tells it whether the code was accepted and what the code was. With an
 * accepted code it navigates to the reset page and closes itself when that page returns true; each
 * other outcome ends in an error alert.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;
using System.Threading;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ForgotPasswordViewModel : ExtMvxNavigationViewModel
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IMvxNavigationService navigationService;
        private readonly IUserDialogs dialogs;

        private readonly IUserService userService;

        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken authenticationSubscriptionToken;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken securityCodeSubscriptionToken;

        /// <summary>
        /// Written by OnSecurityCodeMessage while the popup is open and read after it closes; reset
        /// before each popup so an earlier acceptance does not carry over.
        /// </summary>
        private bool passwordResetCodeAccepted;
        private int passwordResetCode;

        public INC<string> EmailAddress;
        public INC<string> PhoneNumber;
        public INC<bool> EmailValid;
        public INC<bool> MobileNumberValid;
        /// <summary>
        /// True when at least one of the two fields is valid, since either one is enough to submit.
        /// </summary>
        public INC<bool> AllValid;
        public INC<bool> LoginInProgress = new NC<bool>(false);

        public ForgotPasswordViewModel(IMvxLogProvider logProvider, IAuthenticationService authenticationService, IMvxMessenger messenger, IMvxNavigationService navigationService, IUserDialogs dialogs, IUserService userService) : base(logProvider, navigationService)
        {
            this.messenger = messenger;
            this.navigationService = navigationService;
            this.authenticationService = authenticationService;
            this.userService = userService;
            this.dialogs = dialogs;

            AllValid = new NC<bool>();
            EmailAddress = new NC<string>();
            PhoneNumber = new NC<string>();
            EmailValid = new NC<bool>(false);
            // Both validity flags feed the same handler, so AllValid is recomputed whenever either
            // one changes.
            EmailValid.Changed += OnValidationChange;
            MobileNumberValid = new NC<bool>(false);
            MobileNumberValid.Changed += OnValidationChange;

            Title = "Forgot your Password?";
        }

        private void OnValidationChange(object sender, EventArgs e)
        {
            AllValid.Value = EmailValid.Value || MobileNumberValid.Value;
        }

        public override void ViewAppearing()
        {
            // These subscriptions last only while the page is visible; ViewDisappearing releases
            // both tokens.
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

        public async Task OnSubmit()
        {
            // Only fields marked valid are sent and any other field goes as null, so with both
            // fields valid, both are sent.
            dialogs.ShowLoading("Processing");

            (bool success, var messages) = await userService.ForgotPassword(EmailValid.Value ? EmailAddress.Value : null, MobileNumberValid.Value ? PhoneNumber.Value : null);

            dialogs.HideLoading();

            if (success)
            {
                passwordResetCodeAccepted = false;

                using EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                // The popup's view model is built and prepared directly rather than through
                // navigation. It is put in PasswordCode mode with the same contact details sent in
                // the reset request.
                var securityVM = Mvx.IoCProvider.IoCConstruct<SecurityCodeViewModel>();
                securityVM.Prepare(SecurityCodeViewModel.ModeType.PasswordCode, EmailValid.Value ? EmailAddress.Value : null, MobileNumberValid.Value ? PhoneNumber.Value : null);

                var securityPage = new Views.SecurityCodePage();
                // Disappearing sets the handle, so the wait below resumes once the popup is gone,
                // however it was closed.
                securityPage.Disappearing += (sender, e) => { waitHandle.Set(); };
                securityPage.BindingContext = securityVM;

                await securityVM.Initialize();

                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(securityPage);

                // Wait for it to disappear
                await Task.Run(() => { return waitHandle.WaitOne(); });

                // Stays false if no accepted-code message arrived before the popup disappeared.
                if (passwordResetCodeAccepted)
                {
                    // The reset page receives the contact details and the accepted code and
                    // returns true when the reset succeeded; only then does this page close.
                    if (await NavigationService.Navigate<ResetPasswordViewModel, ResetPasswordParams, bool>(new ResetPasswordParams { email = EmailValid.Value ? EmailAddress.Value : null, phoneNumber = MobileNumberValid.Value ? PhoneNumber.Value : null, code = passwordResetCode }))
                    {
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        await dialogs.AlertAsync("It was not possible to reset your password, please try again later.", "Error");
                    }
                }
                else
                {
                    await dialogs.AlertAsync("The security code was not entered correctly, please try again!", "Error");
                }

            }
            else
            {
                // The first server message is shown when there is one; otherwise a generic message
                // is shown.
                string message = messages.Count > 0 ? messages[0].text : "Could not send reset password notification, please check email or phone number.";
                dialogs.Alert(message, "Error");
            }

            dialogs.HideLoading();
        }

        private void OnSecurityCodeMessage(SecurityCodeMessage obj)
        {
            // Only PasswordResetCodeAccepted is handled; SecurityNumber becomes the code that is
            // later passed to the reset page.
            if (obj.Reason == SecurityCodeMessage.ReasonCode.PasswordResetCodeAccepted)
            {
                passwordResetCodeAccepted = true;
                passwordResetCode = obj.SecurityNumber;

            }
        }

        private void OnAuthenticationMessage(AuthenticationMessage message)
        {

        }
    }
}
