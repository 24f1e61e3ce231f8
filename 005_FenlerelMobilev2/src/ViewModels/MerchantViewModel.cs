/*
 * Backs the merchant settings tab. The print-on-accept toggle starts from the value stored in
 * IMerchantService and writes every change straight back to it, with no separate save step. The
 * printer port field has a change handler attached but nothing reads it. Leaving publishes a
 * message asking to disable merchant services, and the find-printer action only shows an error
 * alert.
 */
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Common.Models.Requests;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MerchantViewModel : ExtMvxNavigationViewModel
    {
        private readonly IMerchantService merchantService;
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs dialogs;

        public INC<string> PrinterPort;
        public INC<bool> PrintOnAcceptToggle;


        public MerchantViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IMvxMessenger messenger,
            IMerchantService merchantService, IUserDialogs dialogs)
        : base(logProvider, navigationService)
        {
            this.merchantService = merchantService;
            this.messenger = messenger;
            this.dialogs = dialogs;
            // The port starts empty (merchantService does not keep one); the toggle starts from the
            // stored value.
            PrinterPort = new NC<string>("");
            PrintOnAcceptToggle = new NC<bool>(merchantService.PrintOnAccept);
            // Handlers are attached only after both fields are built, so later changes reach them.
            PrintOnAcceptToggle.Changed += PrintOnAcceptToggleChanged;
            PrinterPort.Changed += PrinterPortChanged;
            // The view is shown as a tab (see MerchantPage), which has no page to go back to.
            NavBarBackButtonVisible = false;
        }


        private void PrintOnAcceptToggleChanged(object sender, EventArgs e)
        {
            // Writes straight to the service, so the stored setting follows each flip of the
            // toggle.
            merchantService.PrintOnAccept = PrintOnAcceptToggle.Value;
        }
        private void PrinterPortChanged(object sender, EventArgs e)
        {
        }
        public override void ViewAppearing()
        {
            base.ViewAppearing();
        }

        public void OnExit()
        {
            // Passes this view model as the sender so subscribers can tell where the disable
            // request came from.
            messenger.Publish<MerchantServicesMessage>(new MerchantServicesMessage(this, MerchantServicesMessage.ReasonCode.DisableMerchantServices));
        }

        public async Task OnFindPrinter()
        {
            // The awaited task finishes only after the user dismisses the alert with "Ok".
            await dialogs.AlertAsync("Unable to find Printer", "Error", "Ok");
        }

        private void OnMvxNotifyTaskException(Exception exception)
        {
            // Logs the message text only; the stack trace and inner exceptions are not recorded.
            Log.Error(exception.Message);
        }
    }
}
