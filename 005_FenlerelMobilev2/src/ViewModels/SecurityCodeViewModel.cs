/*
 * Drives a four-digit security-code keypad shown as a popup, working as a small state machine over
 * Mode. Prepare picks the starting mode, and Initialize switches a Check to Enter when the service
 * reports no stored code. Digits fill securityCode at CodeIndex, and the fourth digit runs the
 * mode's step: Check and PasswordCode ask the user service to validate the code, Enter stores the
 * first entry and moves to Verify, and Verify sets the code when both entries match. Results go
 * out as SecurityCodeMessage through the messenger, and the popup is closed through
 * PopupNavigation. CheckingCode blocks digit presses while a service call is awaited.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.FieldBinding;
using Rg.Plugins.Popup.Services;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Models;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class SecurityCodeViewModel : ExtMvxNavigationViewModel
    {
        /// <summary>
        /// Set code, you will be asked to confirm
        /// Change code, you will be asked for the old, then new, then confirm new
        /// Check code, you will be asked to confirm but just the one command and you will have an option to reset it if you forget
        /// </summary>
		public enum ModeType
        {
            /// <summary>
            /// Prepare turns Change into Check with change set, and neither SetTitleMessage nor
            /// OnPressDigit has a case for it.
            /// </summary>
            Change,
            Check,
            Enter,
            Verify,
            /// <summary>
            /// The password-reset path, where the code is checked against the email and phone
            /// number passed to Prepare.
            /// </summary>
            PasswordCode,
        }
        private readonly IMvxMessenger messenger;
        private readonly IUserService userService;
        private readonly IUserDialogs dialogs;

        /// <summary>
        /// The first entry made in Enter mode, which the Verify entry must equal and which
        /// SetSecurityCode stores and publishes.
        /// </summary>
        private int verifyAgainst = 0;
        /// <summary>
        /// True while changing an existing code; it picks the Check title, keeps the popup open
        /// after a good Check, and makes SetSecurityCode call ChangeSecurityCode instead of
        /// AddSecurityCode.
        /// </summary>
        private bool change = false;
        /// <summary>
        /// The current code accepted during a change, handed to ChangeSecurityCode as the old
        /// value.
        /// </summary>
        private int oldCode = 0;

        private string email;
        private string phoneNumber;
        /// <summary>
        /// Count of digits entered, from 0 to 4, and also the slot that the next digit fills.
        /// </summary>
        public INC<int> CodeIndex;
        /// <summary>
        /// Deleting only lowers CodeIndex, so a removed digit stays here until the next press
        /// overwrites it.
        /// </summary>
        private int[] securityCode = new int[4];
        /// <summary>
        /// True while a service check or set is awaited; OnPressDigit ignores presses during that
        /// time.
        /// </summary>
        public INC<bool> CheckingCode;

        public INC<ModeType> Mode;
        public INC<string> TitleMessage;

        public INC<bool> ShowForgottenCode;
        public INC<bool> ShowInvalid;

        public  SecurityCodeViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IUserDialogs dialogs, IMvxMessenger messenger, IUserService userService) : base(logProvider,navigationService)
        {
            this.messenger = messenger;
            this.userService = userService;
            this.dialogs = dialogs;
            CodeIndex = new NC<int>(0);
            CheckingCode = new NC<bool>();
            Mode = new NC<ModeType>();
            TitleMessage = new NC<string>();
            ShowForgottenCode = new NC<bool>();
            ShowInvalid = new NC<bool>();
            // Every mode change refreshes the title and shows the forgotten-code option only in
            // Check mode.
            Mode.Changed += ModeChanged;

            NavBarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TransparentMainBlue"]; // Set the Page to nothing
            NavBarDrawBehind = true; // Set the page to draw behind the abs layout inside the content header
        }

        private void ModeChanged(object sender, EventArgs e)
        {
            this.SetTitleMessage();
            ShowForgottenCode.Value = (Mode.Value == ModeType.Check);
        }

        private ICommand onPressDigitCommand;
        /// <summary>
        /// Created on first use; the bound int parameter is the pressed digit.
        /// </summary>
        public ICommand OnPressDigitCommand => onPressDigitCommand ??= new MvxCommand<int>((param) => OnPressDigit(param));

        /// <summary>
        /// change is set before Mode, because assigning Mode fires ModeChanged, and the title
        /// chosen for Check depends on change.
        /// </summary>
        public void Prepare(ModeType parameter, string email = null, string phoneNumber = null)
        {
            if (parameter == ModeType.Change)
            {
                change = true;
                parameter = ModeType.Check;
            }
            else
            {
                change = false;
            }
            this.email = email;
            this.phoneNumber = phoneNumber;
            Mode.Value = parameter;
        }

        public override async Task Initialize()
        {
            // With no stored code there is nothing to check or change, so a Check becomes Enter
            // and the flow adds a new code.
            var hasSecurityCode = await HasSecurityCode();
            if(Mode.Value== ModeType.Check&&!hasSecurityCode)
            {
                Mode.Value = ModeType.Enter;
                change = false;
            }
            await base.Initialize();
        }

        /// <summary>
        /// Change has no case here, so that value would leave the previous title in place.
        /// </summary>
        private void SetTitleMessage()
        {
            switch (Mode.Value)
            {
                case ModeType.Check:
                    if (change)
                    {
                        TitleMessage.Value = "Enter current security code";
                    }
                    else
                    {
                        TitleMessage.Value = "Enter security code to\nconfirm payment";
                    }
                    break;
                case ModeType.Enter:
                    TitleMessage.Value = "Please enter a new security code\nto authorize payments on this device";
                    break;
                case ModeType.Verify:
                    TitleMessage.Value = "Please verify your new\nsecurity code";
                    break;
                case ModeType.PasswordCode:
                    TitleMessage.Value = "Please enter the confirmation code\nyou received by email or phone";
                    break;
            }
        }

        private void OnPressDigit(int obj)
        {
            if(CheckingCode.Value)
            {
                return;
            }
            if (CodeIndex.Value<4)
            {
                securityCode[CodeIndex.Value] = obj;
                CodeIndex.Value++;

                // For example, pressing 1, 2, 3 and 4 fills slots 0 to 3, CodeIndex reaches 4, and
                // the mode's step runs once.
                if (CodeIndex.Value >= 4)
                {
                    switch (Mode.Value)
                    {
                        case ModeType.Check:
                            // Started without awaiting; a thrown exception goes to
                            // OnMvxNotifyTaskException, which reopens the keypad.
                            MvvmCross.ViewModels.MvxNotifyTask.Create(CheckSecurityCode(), OnMvxNotifyTaskException);
                            break;
                        case ModeType.Enter:
                            // No service call happens here: the first entry is kept, and the
                            // keypad clears for the confirming entry.
                            verifyAgainst = this.CreateSecurityCodeFromEntry();
                            Mode.Value = ModeType.Verify;
                            CodeIndex.Value = 0;
                            break;
                        case ModeType.Verify:
                            // On a mismatch the flow returns to Enter, so both entries must be
                            // typed again.
                            if (this.CreateSecurityCodeFromEntry() == verifyAgainst)
                            {
                                MvvmCross.ViewModels.MvxNotifyTask.Create(SetSecurityCode(verifyAgainst), OnMvxNotifyTaskException);
                            }
                            else
                            {
                                dialogs.Alert(new AlertConfig()
                                {
                                    Title="Error",
                                    Message = "Security codes don't match",
                                    OkText = "Try again",
                                });
                                Mode.Value = ModeType.Enter;
                                CodeIndex.Value = 0;
                            }
                            break;

                        case ModeType.PasswordCode: //The reset path - we are checking that the code is valid
                            MvvmCross.ViewModels.MvxNotifyTask.Create(CheckPasswordCode(), OnMvxNotifyTaskException);                            
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// The back button stays hidden while the service answers. On success SecurityCodeEntered
        /// is published with the code, and the popup closes unless a change is in progress, in
        /// which case the code is kept as oldCode and the flow moves to Enter. On failure
        /// ShowInvalid is set and the entry is cleared for another try.
        /// </summary>
        private async Task<bool> CheckSecurityCode()
        {
            CheckingCode.Value = true;
            NavBarBackButtonVisible = false;
            int code = this.CreateSecurityCodeFromEntry();

            if (await userService.CheckSecurityCode(code) == true)
            {
                ShowInvalid.Value = false;
                messenger.Publish(new SecurityCodeMessage(this, SecurityCodeMessage.ReasonCode.SecurityCodeEntered, code));

                if (!change)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
                CheckingCode.Value = false;
                NavBarBackButtonVisible = true;
                if (change)
                {
                    oldCode = code;
                    Mode.Value = ModeType.Enter;
                    CodeIndex.Value = 0;
                }
                return true;
            }
            else
            {
                ShowInvalid.Value = true;
                CodeIndex.Value = 0;
            }
            CheckingCode.Value = false;
            NavBarBackButtonVisible = true;
            return false;
        }

        /// <summary>
        /// Works like CheckSecurityCode, but it validates against the stored email and phone
        /// number, publishes PasswordResetCodeAccepted, and closes the popup on every success.
        /// </summary>
        private async Task<bool> CheckPasswordCode()
        {
            CheckingCode.Value = true;
            NavBarBackButtonVisible = false;
            int code = this.CreateSecurityCodeFromEntry();

            if (await userService.CheckConfirmationCode(this.email,this.phoneNumber,code) == true)
            {
                ShowInvalid.Value = false;
                messenger.Publish(new SecurityCodeMessage(this, SecurityCodeMessage.ReasonCode.PasswordResetCodeAccepted, code));

                await PopupNavigation.Instance.PopAsync(true);
                CheckingCode.Value = false;
                NavBarBackButtonVisible = true;
                return true;
            }
            else
            {
                ShowInvalid.Value = true;
                CodeIndex.Value = 0;
            }
            CheckingCode.Value = false;
            NavBarBackButtonVisible = true;
            return false;
        }

        private async Task<bool> HasSecurityCode()
        {
            return await userService.HasSecurityCode() == true;
        }

        /// <summary>
        /// Only OnPressDigit calls this, passing verifyAgainst, so the published messages carry the
        /// same code that was set.
        /// </summary>
        private async Task<bool> SetSecurityCode(int code)
        {
            CheckingCode.Value = true;
            NavBarBackButtonVisible = false;
            dialogs.ShowLoading("Processing");
            bool success;

            try
            {
                if (change)
                {
                    success = await userService.ChangeSecurityCode(oldCode, code);
                }
                else
                {
                    success = await userService.AddSecurityCode(code);
                }
            }
            catch (Exception exception)
            {
                // A call that throws is a failed set: the user is told and the popup closes.
                Log.Error(exception.Message);
                success = false;
            }
            // This comes after the try/catch, so the loading overlay hides whether the service
            // returned or threw.
            dialogs.HideLoading();
            if (success)
            {
                // The biometrics question is asked only after a successful set, and the answer is
                // saved through the user service.
                var authenticateFingerprint = await dialogs.ConfirmAsync("Do you want to use biometrics instead of your security code when you make a purchase?", "Biometrics", "Yes", "No");

                await userService.UpdateFingerPrintEnabled(authenticateFingerprint);
            }

            if (success)
            {
                // SecurityCodeChanged is published before SecurityCodeEntered, so subscribers also
                // treat the new code as entered for the pending payment.
                messenger.Publish(new SecurityCodeMessage(this, SecurityCodeMessage.ReasonCode.SecurityCodeChanged, verifyAgainst));
                messenger.Publish(new SecurityCodeMessage(this, SecurityCodeMessage.ReasonCode.SecurityCodeEntered, verifyAgainst));
            }
            else
            {
                dialogs.Alert("Could not set new security code!", "Error");
            }

            // The popup closes whether the set succeeded or failed.
            await PopupNavigation.Instance.PopAsync(true);
            CheckingCode.Value = false;
            NavBarBackButtonVisible = true;
            return success;
        }

        public void OnPressDelete()
        {
            // Math.Max keeps the index at zero, so a delete on an empty entry leaves 0, while 3
            // becomes 2.
            CodeIndex.Value = Math.Max(0, CodeIndex.Value - 1);
        }

        /// <summary>
        /// This only acts in Check mode; after a successful reset, change is cleared, so the next
        /// code is added rather than changed.
        /// </summary>
        public async Task OnForgottenSecurityCode()
        {
            if (Mode.Value == ModeType.Check)
            {
                if (await userService.ResetSecurityCode())
                {
                    CodeIndex.Value = 0;
                    this.Mode.Value = ModeType.Enter;
                    change = false;
                }
            }
        }

        

        /// <summary>
        /// For example, digits 0, 4, 7 and 2 give 472, so a leading zero does not show in the int
        /// value.
        /// </summary>
        private int CreateSecurityCodeFromEntry()
        {
            return securityCode[0] * 1000 + securityCode[1] * 100 + securityCode[2] * 10 + securityCode[3];
        }

        /// <summary>
        /// A check or set that throws leaves the keypad ready for the code to be entered again.
        /// </summary>
        private void OnMvxNotifyTaskException(Exception exception)
        {
            Log.Error(exception.Message);
            // The reset runs on the main thread because these fields drive the bound keypad and
            // navigation bar.
            Device.BeginInvokeOnMainThread(() =>
            {
                CodeIndex.Value = 0;
                CheckingCode.Value = false;
                NavBarBackButtonVisible = true;
            });
        }
        private void PressDigit(int param)
        {
            OnPressDigit(param);
        }
    }
}
