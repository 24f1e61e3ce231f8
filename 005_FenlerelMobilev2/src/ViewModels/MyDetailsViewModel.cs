/*
 * Lets the customer edit their first name, email and phone, and switch biometric sign-in and
 * marketing on or off. Each text field and its validity flag raise Changed, which recomputes
 * SaveOption: it is true only when all three flags are true and at least one text value differs
 * from the stored profile. Prepare loads the profile passed in navigation and attaches the two
 * toggle handlers only after giving the toggles their starting values. ViewAppearing subscribes to
 * messenger messages and reloads the fields from the profile, and ViewDisappearing unsubscribes.
 * Toggle changes go to the user service, and a saved profile closes the page.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using Fenlerel.Mobile.v2.Behaviours;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MyDetailsViewModel : ExtMvxNavigationViewModel<CUSTOMER_DETAIL>
    {
        private readonly IUserService userService;
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs dialogs;
        private readonly IFacebookService facebookService;
        private readonly IAuthenticationService authenticationService;
        private MvxSubscriptionToken userMessageToken;
        private MvxSubscriptionToken securityCodeMessageSubscription;
        /// <summary>
        /// Last known server copy of the customer's details. HasEntryChanged compares the edited
        /// text fields against it, and the toggle handlers compare the toggles against it to tell a
        /// user flip from a refresh. UpdateFromProfile replaces it.
        /// </summary>
        private CUSTOMER_DETAIL profile;

        /// <summary>
        /// Gates OnSave: it is set by UpdateSaveOption, and OnSave does nothing while it is false.
        /// </summary>
        public INC<bool> SaveOption;

        public INC<string> Name;
        public INC<bool> NameValid;

        public INC<string> Email;
        public INC<bool> EmailValid;

        public INC<string> PhoneNumber;
        public INC<bool> PhoneNumberValid;

        public INC<bool> BiometricToggle;
        public INC<bool> MarketingToggle;

        public INC<bool> SignedInWithFacebook;

        public MyDetailsViewModel(IMvxLogProvider logProvider, IAuthenticationService authenticationService, IUserService userService, IMvxMessenger messenger, IMvxNavigationService navigationService, IUserDialogs dialogs, IBiometricService biometricService, IFacebookService facebookService) : base(logProvider, navigationService)
        {
            this.userService = userService;
            this.messenger = messenger;
            this.dialogs = dialogs;
            this.facebookService = facebookService;
            this.authenticationService = authenticationService;
            ClosePageOnLogout = true;

            SaveOption = new NC<bool>();

            Name = new NC<string>();
            // Every text and validity field hooks SavePropertyChanged, so any edit or validity
            // flip recomputes SaveOption.
            Name.Changed += SavePropertyChanged;
            NameValid = new NC<bool>();
            NameValid.Changed += SavePropertyChanged;

            Email = new NC<string>();
            Email.Changed += SavePropertyChanged;
            EmailValid = new NC<bool>();
            EmailValid.Changed += SavePropertyChanged;

            PhoneNumber = new NC<string>();
            PhoneNumber.Changed += SavePropertyChanged;
            PhoneNumberValid = new NC<bool>();
            PhoneNumberValid.Changed += SavePropertyChanged;

            // No handlers are attached here; Prepare attaches them after setting the starting
            // values.
            BiometricToggle = new NC<bool>(false);
            MarketingToggle = new NC<bool>(false);
            SignedInWithFacebook = new NC<bool>(facebookService.IsLoggedIn());
            Title = "Profile";
        }

        public override void Prepare(CUSTOMER_DETAIL parameter)
        {
            profile = parameter;
            // With a null parameter the fields stay empty and the validity flags stay false, so
            // SaveOption can never become true.
            if (profile != null)
            {
                UpdateFromProfile(profile);
                NameValid.Value = NameValidationBehaviour.CheckValid(Name.Value);
                EmailValid.Value = EmailValidationBehaviour.CheckValid(Email.Value);
                PhoneNumberValid.Value = MobileNumberValidationBehaviour.CheckValid(PhoneNumber.Value);
            }

            // A null isFingerPrintEnabled counts as off, the same rule UpdateFromProfile uses.
            var biometric = profile?.isFingerPrintEnabled != null && profile.isFingerPrintEnabled.Value;
            BiometricToggle.Value = biometric;
            // The handler is attached after the value is assigned, so loading the initial state
            // does not start a server update.
            BiometricToggle.Changed += BiometricToggleChanged;
            MarketingToggle.Value = profile != null ? profile.marketing : false;
            MarketingToggle.Changed += MarketingToggleChanged;
        }

        void BiometricToggleChanged(object sender, EventArgs e)
        {
            if (profile == null)
            {
                return;
            }

            // Example: the profile has fingerprint true, and a refresh sets the toggle to true, so
            // the values are equal and the handler returns. If the user flips it to false, the
            // values differ and SetFingerPrintEnabled(false) runs. If enabling fails, the toggle
            // is reset to false, which re-enters here and returns when the profile already says
            // false.
            if (BiometricToggle.Value == (profile.isFingerPrintEnabled ?? false))
            {
                // Change is due to the result of an update so, ignore it.
                return;
            }

            // Started without awaiting. Any exception is passed to OnMvxNotifyTaskException and
            // only logged.
            MvxNotifyTask.Create(SetFingerPrintEnabled(BiometricToggle.Value), OnMvxNotifyTaskException);
        }

        void MarketingToggleChanged(object sender, EventArgs e)
        {
            if (profile == null)
            {
                return;
            }

            // When SetMarketingEnabled reverts the toggle to profile.marketing after a failure,
            // that change arrives here, matches the profile, and is ignored, so no second request
            // is sent.
            if (MarketingToggle.Value == profile.marketing)
            {
                // Change is due to the result of an update so, ignore it.
                return;
            }

            MvxNotifyTask.Create(SetMarketingEnabled(MarketingToggle.Value), OnMvxNotifyTaskException);
        }

        void SavePropertyChanged(object sender, EventArgs e)
        {
            UpdateSaveOption();
        }

        public override void ViewAppearing()
        {
            // The tokens are kept in fields so ViewDisappearing can unsubscribe them, which limits
            // the subscriptions to the time the page is visible.
            securityCodeMessageSubscription = messenger.Subscribe<SecurityCodeMessage>(OnSecurityCodeMessage);
            userMessageToken = messenger.Subscribe<UserMessage>(OnUserMessage);

            if (profile != null)
            {
                // Overwrites the text fields with the stored profile, so unsaved edits are
                // discarded each time the page reappears.
                UpdateFromProfile(profile);
            }
            SignedInWithFacebook.Value = facebookService.IsLoggedIn();

            // Recomputed here whether or not any field raised Changed during the reload.
            UpdateSaveOption();
            base.ViewAppearing();
        }

        public override void ViewDisappearing()
        {
            messenger.Unsubscribe<SecurityCodeMessage>(securityCodeMessageSubscription);
            messenger.Unsubscribe<UserMessage>(userMessageToken);
            base.ViewDisappearing();
        }

        async Task<bool> SetMarketingEnabled(bool enabled)
        {
            // The handler only calls this when enabled differs from profile.marketing, so previous
            // is always the opposite of enabled and restoring it undoes the flip.
            var previous = profile.marketing;
            if (!await userService.UpdateMarketingEnabled(enabled))
            {
                await dialogs.AlertAsync("Could not update marketing preferences at this time!", "Error");
                MarketingToggle.Value = previous;
                return false;
            }
            return true;
        }

        async Task<bool> SetFingerPrintEnabled(bool enabled)
        {
            // If this was enabled, check that the security code exists, otherwise display an error message.
            if (enabled)
            {
                // Enabling is refused unless a security code already exists. The toggle is put
                // back to false before returning.
                var hasCode = await userService.HasSecurityCode();
                if (!hasCode)
                {
                    await dialogs.AlertAsync("You cannot enable biometrics until you create a security code!", "Error");
                    BiometricToggle.Value = false;
                    return false;
                }

                // Update the user on the web service.
                var success = await userService.UpdateFingerPrintEnabled(enabled);
                if (!success)
                {
                    await dialogs.AlertAsync("Could not enable biometric security.", "Error");
                    BiometricToggle.Value = false;
                    return false;
                }
                return true;
            }

            var disabled = await userService.UpdateFingerPrintEnabled(enabled);
            if (!disabled)
            {
                await dialogs.AlertAsync("Could not disable biometric security.", "Error");
                return false;
            }

            return true;
        }

        void UpdateSaveOption()
        {
            // Example: all three fields are valid and only the phone differs from the profile, so
            // the result is true. If the email then becomes invalid, the result is false.
            SaveOption.Value = AllEntriesValid() && HasEntryChanged();
        }

        bool AllEntriesValid()
        {
            return PhoneNumberValid.Value && NameValid.Value && EmailValid.Value;
        }

        bool HasEntryChanged()
        {
            // Only the first name, phone and email count. Toggle changes are saved on their own
            // and never enable Save.
            return profile != null && (profile.firstname != Name.Value || profile.phone != PhoneNumber.Value || profile.email != Email.Value);
        }

        public void OnUserMessage(UserMessage message)
        {
            switch (message.Reason)
            {
                // Only profile updates are handled; any other reason is ignored.
                case UserMessage.ReasonCode.ProfileUpdate:
                    UpdateFromProfile(message.Profile);
                    break;
            }
        }

        void UpdateFromProfile(CUSTOMER_DETAIL newProfile)
        {
            // The profile is replaced before the fields are assigned. The toggle Changed handlers
            // then compare against the new profile, find the values equal, and make no server
            // call.
            profile = newProfile;
            Name.Value = newProfile.firstname;
            PhoneNumber.Value = newProfile.phone;
            Email.Value = newProfile.email;
            BiometricToggle.Value = newProfile.isFingerPrintEnabled != null && newProfile.isFingerPrintEnabled.Value;
            MarketingToggle.Value = newProfile.marketing;
        }

        public async Task OnSave()
        {
            // Also guards against the save command being invoked while an entry is invalid or
            // unchanged.
            if (SaveOption.Value)
            {
                dialogs.ShowLoading("Updating Profile");

                (bool, List<Message>) results = await userService.UpdateProfile(new UpdateProfileRequest()
                {
                    FirstName = Name.Value,
                    LastName = "",
                    Email = Email.Value,
                    Phone = PhoneNumber.Value
                });

                bool updateSuccess = results.Item1;

                List<Message> messages = results.Item2;

                // The loading indicator is hidden before any alert or navigation, so it does not
                // cover them.
                dialogs.HideLoading();

                if (!updateSuccess)
                {
                    // User update failed, so warn the user.
                    if (messages != null && messages.Count > 0)
                    {
                        // Only the first server message is shown.
                        dialogs.Alert(messages[0].text, "Error");
                    }
                    else
                    {
                        dialogs.Alert("Could not update user profile", "Error");
                    }
                }
                else
                {
                    // User update was a success, so return to close the page.
                    await NavigationService.Close(this);
                }
            }
        }

        public async Task OnChangePassword()
        {
            await NavigationService.Navigate<ChangePasswordViewModel>();
        }

        public async Task OnChangeSecurityCode()
        {
            // Initialise the ViewModel
            var viewModel = Mvx.IoCProvider.IoCConstruct<SecurityCodeViewModel>();
            // The popup is pushed through PopupNavigation instead of the MvvmCross navigation
            // service, so Prepare and Initialize are called here by hand before the page is shown.
            viewModel.Prepare(SecurityCodeViewModel.ModeType.Change);

            // Initialise the page, available for use.
            var popup = new SecurityCodePage();
            popup.BindingContext = viewModel;
            await viewModel.Initialize();

            // Push the page to the top of the navigation stack.
            await PopupNavigation.Instance.PushAsync(popup);
        }

        public async Task OnResetSecurityCode()
        {
            await userService.ResetSecurityCode();
        }

        public async Task OnDeleteAccount()
        {
            // The user is logged out only after a successful deletion. On failure nothing is
            // shown.
            var success = await userService.DeleteAccount();
            if (success)
            {
                await authenticationService.LogOutAsync();
            }
        }

        void OnSecurityCodeMessage(SecurityCodeMessage obj)
        {
            switch (obj.Reason)
            {
            }
        }

        void OnMvxNotifyTaskException(Exception exception)
        {
            // Only the exception message is logged.
            Log.Error(exception.Message);
        }
    }
}
