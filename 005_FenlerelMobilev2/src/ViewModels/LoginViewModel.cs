/*
 * Drives the sign-in form. A submit starts a customer or merchant log-in without waiting for it
 * and puts the button into a busy state. The outcome arrives later as an AuthenticationMessage on
 * the messenger. That message is only received between ViewAppearing and ViewDisappearing, which
 * subscribe and unsubscribe with the stored token. A success closes this page, and a failure shows
 * the reason in LoginError and in an alert.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Acr.UserDialogs;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using Fenlerel.Common.DomainClasses;
using Plugin.DeviceInfo;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class LoginViewModel : ExtMvxNavigationViewModel
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs dialogs;
        private readonly IPushNotificationService pushNotificationService;
        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Token for the AuthenticationMessage subscription; it is set on each appearance and used
        /// to unsubscribe on disappearance.
        /// </summary>
        private MvxSubscriptionToken authenticationSubscriptionToken;

        #region

        public INC<string> EmailAddress;
        public INC<string> Password;

        public INC<string> LoginError;
        public INC<bool> LoginInProgress;

        public INC<string> SubmitButtonText;

        #endregion

        public LoginViewModel(IMvxLogProvider logProvider, IAuthenticationService authenticationService, IMvxMessenger messenger, IMvxNavigationService navigationService, IUserDialogs dialogs, IPushNotificationService pushNotificationService) : base(logProvider, navigationService)
        {
            this.messenger = messenger;
            this.navigationService = navigationService;
            this.authenticationService = authenticationService;
            this.dialogs = dialogs;
            this.pushNotificationService = pushNotificationService;

            EmailAddress = new NC<string>();
            Password = new NC<string>();

            LoginError = new NC<string>();
            LoginInProgress = new NC<bool>();

            SubmitButtonText = new NC<string>();

            SubmitButtonText.Value = "Submit";
            LoginError.Value = "";
            Title = "Sign In";
        }

        public override void ViewAppearing()
        {
            this.authenticationSubscriptionToken = this.messenger.Subscribe<AuthenticationMessage>(this.OnAuthenticationMessage);
            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            this.messenger.Unsubscribe<AuthenticationMessage>(this.authenticationSubscriptionToken);
            base.ViewDisappearing();
        }

        

        public void OnSubmit()
        {
            // The call is not awaited. The push ID comes from the push service's current token and
            // the device ID from the device info plugin.
            authenticationService.LogInAsync(new LoginRequest { email = EmailAddress.Value, password = Password.Value, firebaseID = pushNotificationService.NotificationToken, deviceID = CrossDeviceInfo.Current.Id });
            // The button text stays blank until OnAuthenticationMessage restores "Submit" and
            // clears LoginInProgress.
            SubmitButtonText.Value = "";
            LoginInProgress.Value = true;

        }

        public void OnSubmitMerchant()
        {
            // Merchant log-in sends a User with the form's email as Username and no push or device
            // IDs. Its result comes back through the same message handler.
            authenticationService.LogInMerchantAsync(new User { Username = EmailAddress.Value, Password = Password.Value });
            SubmitButtonText.Value = "";
            LoginInProgress.Value = true;

        }

        public void OnForgottenPassword()
        {
            this.NavigationService.Navigate<ForgotPasswordViewModel>();
        }

        private void OnAuthenticationMessage(AuthenticationMessage message)
        {
            // The busy state is reset for every reason code, including codes the switch below does
            // not handle; those leave the page open without an error.
            this.LoginInProgress.Value = false;
            this.SubmitButtonText.Value = "Submit";

            switch(message.Reason)
            {
                case AuthenticationMessage.ReasonCode.LogInSuccess:
                    this.navigationService.Close(this);
                    break;

                case AuthenticationMessage.ReasonCode.LogInFailed:
                    this.LoginError.Value = message.Info;
                    dialogs.AlertAsync(LoginError.Value, "Couldn't Log In");
                    break;
            }

        }

    }
}
