/*
 * Shows one payment card passed in at navigation and lets the user set it as the default or delete
 * it. Prepare copies the card's IsDefault into IsDefaultCard, and every later change to that
 * switch fires IsDefaultCardChanged. The handler starts UpdateCardDefault in the background only
 * when the switch and the card differ. On failure the switch is reset to the card's flag; with the
 * values equal again, no further call is made. Deleting asks for confirmation, calls the user
 * service and closes the page only on success.
 */
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Services;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ViewPaymentMethodViewModel : ExtMvxNavigationViewModel<PaymentCardsViewModel>
    {

        private readonly IUserService userService;
        private readonly IUserDialogs dialogs;

        public INC<PaymentCardsViewModel> PaymentMethod;
        public INC<bool> IsDefaultCard;

        public ViewPaymentMethodViewModel(
            IMvxLogProvider logProvider,
            IMvxNavigationService navigationService,
            IUserService userService,
            IUserDialogs dialogs
        ) : base(logProvider, navigationService)
        {
            ClosePageOnLogout = true;
            this.userService = userService;
            this.dialogs = dialogs;
            PaymentMethod = new NC<PaymentCardsViewModel>();
            IsDefaultCard = new NC<bool>();
            // Subscribed in the constructor, so the assignment in Prepare can also raise it; the
            // values match then, so nothing is sent.
            IsDefaultCard.Changed += IsDefaultCardChanged;

            Title = "Payment Card";
        }
        
        private void IsDefaultCardChanged(object sender, EventArgs e)
        {
            // Checked here and again inside UpdateCardDefault, because the switch can change
            // before the background task runs.
            if(IsDefaultCard.Value != PaymentMethod.Value.IsDefault)
                MvxNotifyTask.Create(async () => await UpdateCardDefault(), OnMvxNotifyTaskException);
        }

        private async Task<bool> UpdateCardDefault()
        {
            if (IsDefaultCard.Value != PaymentMethod.Value.IsDefault)
            {
                var result = await userService.SetDefaultPaymentMethod(PaymentMethod.Value.PaymentCardsEntityID, IsDefaultCard.Value);

                if(result)
                {
                    // The local card is updated only after the server accepts, so later toggles
                    // are compared against the saved state.
                    PaymentMethod.Value.IsDefault = IsDefaultCard.Value;
                    userService.SelectedCard = null;
                    return result;
                }
                else
                {
                    await dialogs.AlertAsync("Could not set card as default.", "Error");
                    // Nothing was saved, so the switch goes back to the card's flag.
                    IsDefaultCard.Value = PaymentMethod.Value.IsDefault;
                }
            }
            return false;      
        }

        public override void Prepare(PaymentCardsViewModel parameter)
        {
            // PaymentMethod is set before IsDefaultCard because the change handler reads
            // PaymentMethod.Value.
            base.Prepare();
            PaymentMethod.Value = parameter;
            IsDefaultCard.Value = PaymentMethod.Value.IsDefault;
        }

        public void OnEdit()
        {
        }

        public async Task OnDelete()
        {
            if( await dialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = "Delete",
                Message = "Are you sure you want to delete this payment method?",
                CancelText = "Cancel",
                OkText = "Delete"

            }))
            {
                // With no card loaded, a confirmed delete does nothing.
                if (PaymentMethod.Value != null)
                {
                    // Loading is shown only around the delete call and hidden before the result is
                    // checked.
                    dialogs.ShowLoading("Processing");
                    var result = await userService.DeletePaymentMethod(PaymentMethod.Value.PaymentCardsEntityID);
                    dialogs.HideLoading();

                    if(result)
                    {
                        // The page closes only on success; on failure it stays open after the
                        // alert.
                        await NavigationService.Close(this);
                    }
                    else
                    {
                        await dialogs.AlertAsync("Could not delete payment method!", "Error", "Close");
                    }
                }
            }
        }

        private void OnMvxNotifyTaskException(Exception exception)
        {
            // Only the exception message is logged; the switch is not reset here.
            Log.Error(exception.Message);
        }
    }
}
