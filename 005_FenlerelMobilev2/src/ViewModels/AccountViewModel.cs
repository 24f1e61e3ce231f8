/*
 * Backs the account screen. It copies the login and merchant state from the authentication service
 * into bindable flags, and turns each menu action into a navigation, a dialog or a service call.
 * ViewAppearing reads the current state and subscribes to AuthenticationMessage. ViewDisappearing
 * removes that subscription, so the flags follow messages only between those two calls. The
 * details, payment-method and address screens each fetch the customer profile fresh and receive it
 * as the navigation parameter; when the fetch returns null, an error alert is shown instead.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class AccountViewModel : ExtMvxNavigationViewModel
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs dialogs;
        private readonly IUserService userService;
        private readonly IFacebookService facebookService;

        /// <summary>
        /// Replaced by a new subscription on every ViewAppearing and used by ViewDisappearing to
        /// unsubscribe.
        /// </summary>
        private MvxSubscriptionToken authenticationMessageToken;
        /// <summary>
        /// IsLoggedIn and MerchantServicesEnabled start false and are filled from the service on
        /// each ViewAppearing and by OnAuthentication.
        /// </summary>
        public INC<bool> IsLoggedIn;
        public INC<bool> MerchantServicesEnabled;
        public INC<bool> IsAppleSignInAvailable;
        public INC<bool> IsGoogleSignInAvailable;

        public AccountViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService,
            IAuthenticationService authenticationService, IMvxMessenger messenger, IUserDialogs dialogs, IUserService userService,
            IFacebookService facebookService)
            : base(logProvider, navigationService)
        {
            this.messenger = messenger;
            this.authenticationService = authenticationService;
            this.dialogs = dialogs;
            this.userService = userService;
            this.facebookService = facebookService;
            
            IsLoggedIn = new NC<bool>();
            MerchantServicesEnabled = new NC<bool>();
            // Sign-in availability is read once here and never refreshed for the life of this view
            // model.
            IsAppleSignInAvailable = new NC<bool>(authenticationService.IsAppleSignInAvailable);
            IsGoogleSignInAvailable = new NC<bool>(authenticationService.IsGoogleSignInAvailable);

            NavBarBackButtonVisible = false;

            Title = "Account";
        }

        public override void ViewAppearing()
        {
            // State is re-read on every appearance because messages published while the view was
            // hidden were not received.
            IsLoggedIn.Value = authenticationService.IsLoggedIn;
            MerchantServicesEnabled.Value = authenticationService.IsMerchant;

            authenticationMessageToken = messenger.Subscribe<AuthenticationMessage>(OnAuthentication);

            if (IsLoggedIn.Value)
            {
                // The returned task is neither awaited nor read, so appearance does not wait for
                // the profile request.
                userService.GetProfile();
            }

            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            messenger.Unsubscribe<AuthenticationMessage>(authenticationMessageToken);
            base.ViewDisappearing();
        }

        public async Task OnMyDetails()
        {
            // The profile is fetched again on each tap rather than cached. A null result shows the
            // alert and opens nothing.
            CUSTOMER_DETAIL profile = await userService.GetProfile();
            if (profile != null)
            {
                await NavigationService.Navigate<MyDetailsViewModel, CUSTOMER_DETAIL>(profile);
            }
            else
            {
                await dialogs.AlertAsync("Could not retrieve your profile, please try again later.", "Error", null, null);
            }
        }

        public async Task OnMyOrders()
        {
            await NavigationService.Navigate<MyOrdersViewModel>();
        }

        public async Task OnPaymentMethod()
        {
            // Same fetch-then-navigate pattern as OnMyDetails, with a message specific to payment
            // methods.
            CUSTOMER_DETAIL profile = await userService.GetProfile();
            if (profile != null)
            {
                await NavigationService.Navigate<PaymentMethodsViewModel, CUSTOMER_DETAIL>(profile);
            }
            else
            {
                await dialogs.AlertAsync("Could not retrieve your payment methods, please try again later.", "Error", null, null);
            }
        }

        public async Task OnAddresses()
        {
            CUSTOMER_DETAIL profile = await userService.GetProfile();
            if (profile != null)
            {
                await NavigationService.Navigate<AddressesViewModel, CUSTOMER_DETAIL>(profile);
            }
            else
            {
                await dialogs.AlertAsync("Could not retrieve your addresses, please try again later.", "Error", null, null);
            }
        }

        public void OnMerchantServices()
        {
            // Only publishes the request; the flag here changes only through OnAuthentication or
            // the next ViewAppearing.
            messenger.Publish<MerchantServicesMessage>(new MerchantServicesMessage(this, MerchantServicesMessage.ReasonCode.EnableMerchantServices));
        }

        public async Task OnLogIn()
        {
            await NavigationService.Navigate<LoginViewModel>();
        }

        public async Task OnLogInWithFacebook()
        {
            // The overlay covers the whole await. No result is read here, so IsLoggedIn changes
            // only through OnAuthentication or the next ViewAppearing.
            dialogs.ShowLoading("Signing in", MaskType.Black);
            await authenticationService.LogInWithFacebookAsync();
            dialogs.HideLoading();
        }

        public async Task OnLogInWithApple()
        {
            dialogs.ShowLoading("Signing in", MaskType.Black);
            await authenticationService.LogInWithAppleAsync();
            dialogs.HideLoading();
        }

        public async Task OnLogInWithGoogle()
        {
            dialogs.ShowLoading("Signing in", MaskType.Black);
            await authenticationService.LogInWithGoogleAsync();
            dialogs.HideLoading();
        }

        public async Task OnLogOut()
        {
            // Flags are not cleared here; they change when a LogOut message reaches
            // OnAuthentication.
            await authenticationService.LogOutAsync();
        }

        public async Task OnSignup()
        {
            await NavigationService.Navigate<SignupViewModel>();
        }

        public void OnAuthentication(AuthenticationMessage message)
        {
            // Other reason codes are ignored. Merchant state is re-read from the service on both
            // paths rather than set to a fixed value.
            switch (message.Reason)
            {
                case AuthenticationMessage.ReasonCode.LogInSuccess:
                    IsLoggedIn.Value = true;
                    MerchantServicesEnabled.Value = authenticationService.IsMerchant;
                    break;
                case AuthenticationMessage.ReasonCode.LogOut:
                    IsLoggedIn.Value = false;
                    MerchantServicesEnabled.Value = authenticationService.IsMerchant;
                    break;
            }
        }

        public async Task OnViewTCs()
        {
            // Html is given a name ending in .html, not markup text.
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(new HtmlViewerViewModelParams{ Title = "Terms and Conditions", Html = "Html.Terms.html" });
        }

        public async Task OnViewPrivacy()
        {
            await NavigationService.Navigate<HtmlViewerViewModel, HtmlViewerViewModelParams>(new HtmlViewerViewModelParams { Title = "Privacy Policy", Html = "Html.PrivacyPolicy.html" });
        }
    }
}
