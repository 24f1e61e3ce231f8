/*
 * Backs a change-password form in which submitting is enabled only when both validity flags are
 * true. Each of the four bound fields raises Changed, and SubmitPropertyChanged then recomputes
 * SubmitOption from the two flags, which this class reads but never sets. OnSubmit does nothing
 * while SubmitOption is false. Otherwise it shows a loading indicator while the user service
 * changes the password, then closes the page on success or shows an alert on failure.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ChangePasswordViewModel : ExtMvxNavigationViewModel
    {
        #region Private Members

        private readonly IUserService userService;
        private readonly IUserDialogs dialogs;

        #endregion

        #region Public Members

        public INC<bool> SubmitOption = new NC<bool>();

        public INC<string> CurrentPassword = new NC<string>();
        public INC<bool> CurrentPasswordValid = new NC<bool>();

        public INC<string> NewPassword = new NC<string>();
        public INC<bool> NewPasswordValid = new NC<bool>();

        #endregion

        #region Construction and Initialisation

        public ChangePasswordViewModel(IMvxLogProvider logProvider, IUserService userService, IMvxNavigationService navigationService, IUserDialogs dialogs) : base(logProvider, navigationService)
        {
            this.userService = userService;
            this.dialogs = dialogs;

            ClosePageOnLogout = true;

            // The text fields are subscribed as well, but SubmitOption depends only on the two
            // validity flags, so a text change simply recomputes the same value.
            CurrentPassword.Changed += SubmitPropertyChanged;
            CurrentPasswordValid.Changed += SubmitPropertyChanged;

            NewPassword.Changed += SubmitPropertyChanged;
            NewPasswordValid.Changed += SubmitPropertyChanged;

            Title = "Change Password";
        }

        #endregion

        #region Private Helper Methods

        private void SubmitPropertyChanged(object sender, EventArgs e)
        {
            // Both flags must be true, so a valid new password alone leaves submit disabled.
            SubmitOption.Value = CurrentPasswordValid.Value && NewPasswordValid.Value;
        }

        #endregion

        public async Task OnSubmit()
        {
            // A guard that repeats the enabled check, so a submit triggered while the form is
            // invalid makes no service call.
            if (!SubmitOption.Value)
            {
                return;
            }

            dialogs.ShowLoading("Processing");
            var success = await userService.ChangePassword(CurrentPassword.Value, NewPassword.Value);
            // The indicator is hidden before the result is checked, so it is already gone when the
            // page closes or the error alert appears.
            dialogs.HideLoading();

            if (success)
            {
                await NavigationService.Close(this);
            }
            else
            {
                dialogs.Alert("Could not change password!", "Error");
            }
        }
    }
}
