/*
 * Runs the last step of a password reset, where the user types a new password twice and it is sent
 * to the user service together with the email, phone number and code handed over in Prepare. Each
 * change to either password or either validity flag recomputes SubmitOption, and OnSubmit does
 * nothing until that flag is true. The page closes with a true result only when the service
 * reports success; a failure shows an alert and leaves the page open.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ResetPasswordParams
    {
        public string email;
        public string phoneNumber;
        public int code;            //Locally held for second phase of process - needed to match exactly what is typed in dialog
    }
    /// <summary>
    /// The bool result type is what the page returns when it closes, and OnSubmit closes it with
    /// true after a successful change.
    /// </summary>
    public class ResetPasswordViewModel : ExtMvxNavigationViewModel<ResetPasswordParams, bool>
    {
        private readonly IUserService userService;
        private readonly IUserDialogs dialogs;

        /// <summary>
        /// Last property to update with validation code ensuring this viewmodel is complete (see ConfirmPasswordValid,NewPasswordValid,ConfirmPassword,NewPassword)
        /// </summary>
        public INC<bool> SubmitOption;

        public INC<string> ConfirmPassword;
        public INC<bool> ConfirmPasswordValid;
        public INC<string> NewPassword;
        public INC<bool> NewPasswordValid;


        public ResetPasswordViewModel(IMvxLogProvider logProvider, IUserService userService, IMvxNavigationService navigationService, IUserDialogs dialogs) : base(logProvider, navigationService)
        {
            this.userService = userService;
            this.dialogs = dialogs;

            SubmitOption = new NC<bool>();

            ConfirmPassword = new NC<string>();
            ConfirmPassword.Changed += SubmitPropertyChanged;

            ConfirmPasswordValid = new NC<bool>();
            ConfirmPasswordValid.Changed += SubmitPropertyChanged;

            NewPassword = new NC<string>();
            NewPassword.Changed += SubmitPropertyChanged;

            NewPasswordValid = new NC<bool>();
            NewPasswordValid.Changed += SubmitPropertyChanged;


            Title = "Forgot your Password?";
        }

        /// <summary>
        /// All four fields call this, so SubmitOption is true only when both validity flags are
        /// true and the two texts are equal; for example "abc" against "abd" gives false even with
        /// both flags set.
        /// </summary>
        private void SubmitPropertyChanged(object sender, EventArgs e)
        {
            SubmitOption.Value = ConfirmPasswordValid.Value && NewPasswordValid.Value && ConfirmPassword.Value == NewPassword.Value;
        }

        /// <summary>
        /// Prepare must have run first, since the service call reads the email, phone number and
        /// code from resetParams.
        /// </summary>
        public async Task OnSubmit()
        {
            if (!SubmitOption.Value)
            {
                return;
            }
            dialogs.ShowLoading("Processing");

            bool changePasswordSuccess;
            try
            {
                changePasswordSuccess = await userService.ForgotPasswordConfirmation(resetParams.email,resetParams.phoneNumber,resetParams.code,NewPassword.Value);
            }
            finally
            {
                // Hiding the overlay in finally clears it even when the service call throws; the
                // exception then leaves OnSubmit without any alert.
                dialogs.HideLoading();
            }
            if (changePasswordSuccess)
            {
                await dialogs.AlertAsync("Your password has now been changed.", "Complete");
                await NavigationService.Close(this, true);
            }
            else
            {
                await dialogs.AlertAsync("Could not change password!", "Error");
            }            
        }

        /// <summary>
        /// Set only by Prepare and read only by OnSubmit.
        /// </summary>
        ResetPasswordParams resetParams;
        public override void Prepare(ResetPasswordParams parameter)
        {
            resetParams = parameter;
        }
    }
}
