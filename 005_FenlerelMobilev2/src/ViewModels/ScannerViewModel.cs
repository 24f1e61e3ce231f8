/*
 * Turns a scanned code into a message for the rest of the app. Setting ScanResult raises its
 * Changed event, whose handler first awaits the back-button handling so the scanner page goes
 * away, then publishes a ScannerMessage with the ScannedCode reason and the scanned text. A
 * separate helper checks the camera permission and only tells the user to change it in the phone
 * settings.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xamarin.Forms;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class ScannerViewModel : ExtMvxNavigationViewModel
    {
        private readonly IMvxMessenger messenger;
        private readonly IUserDialogs userDialogs;
        public INC<string> ScanResult = new NC<string>();

        public ScannerViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IMvxMessenger messenger, IUserDialogs userDialogs) : base(logProvider,navigationService)
        {
            this.messenger = messenger;
            this.userDialogs = userDialogs;
            Title = "Scan Code";

            // Changed expects a synchronous handler, so an async lambda wraps the task and the
            // event raiser does not wait for it to finish.
            ScanResult.Changed += async (object sender, EventArgs e) =>
            {
                await ScanResult_Changed(sender, e);

            };
        }

        private async Task ScanResult_Changed(object sender, EventArgs e)
        {
            // Publishing comes after this await, so subscribers get the code only once the
            // back-button handling has finished.
            await this.OnBackButtonPressed();
            messenger.Publish(new ScannerMessage(this, ScannerMessage.ReasonCode.ScannedCode, ScanResult.Value));        
        }

        public override void ViewAppeared()
        {

        }

        private async Task CheckPermissions()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

            // Any status other than Granted brings up the alert; it only informs the user and
            // requests no permission.
            if (cameraStatus != PermissionStatus.Granted)
            {
                await userDialogs.AlertAsync("Camera permissions have not been granted, please check your phone settings.", "Permissions");
            }
        }
    }
}
