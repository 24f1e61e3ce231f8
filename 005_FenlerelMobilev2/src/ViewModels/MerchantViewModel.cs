using MvvmCross.Forms.Presenters.Attributes;
using Fenlerel.Mobile.v2.Controllers;
using Fenlerel.Mobile.v2.PlatformApis;

namespace Fenlerel.Mobile.v2.ViewModels
{
    [MvxTabbedPagePresentation(TabbedPosition.Root)]
    public class MerchantViewModel : BaseViewModel
    {
        private string printerPort;
        public string PrinterPort
        {
            get { return printerPort; }
            set
            {
                UpdateProperty(ref printerPort, value);
            }
        }

        private bool printOnAcceptToggle;
        public bool PrintOnAcceptToggle
        {
            get { return printOnAcceptToggle; }
            set
            {
                UpdateProperty(ref printOnAcceptToggle, value);
            }
        }

        /// <summary>
        /// Bound to the exit button; clears merchant mode, saves the printer settings and moves to
        /// the map screen.
        /// </summary>
        public void OnExit()
        {
            UserController userController = new UserController();
            userController.IsMerchant = false;
            DataController dataController = new DataController();
            // The settings are copied into MerchantModel first so that the keys passed to Save are
            // the MerchantModel property names.
            dataController.MerchantModel.AreYouAPrinter = PrintOnAcceptToggle;
            dataController.MerchantModel.Port = PrinterPort;
            Save(nameof(dataController.MerchantModel.AreYouAPrinter), dataController.MerchantModel.AreYouAPrinter);
            Save(nameof(dataController.MerchantModel.Port), dataController.MerchantModel.Port);

            // Called after the saves, so the map screen opens with the new settings already
            // written.
            ShowViewModel<UberMapViewModel>();
        }

        /// <summary>
        /// Always shows the "Unable to find Printer" alert; it does not search for a printer.
        /// </summary>
        public async void OnFindPrinter()
        {
            DisplayAlert("Error", "Unable to find Printer", "Ok");
            return;
        }
    }
}
