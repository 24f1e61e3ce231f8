/*
 * Builds the address of an external card-entry page from global settings and the customer's id,
 * for a web view to display. Prepare stores the profile and builds the URL at once, so the profile
 * must be non-null when Prepare runs.
 */
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class AddPaymentMethodViewModel: ExtMvxNavigationViewModel<CUSTOMER_DETAIL>
    {
        private CUSTOMER_DETAIL profile;

        /// <summary>
        /// One UrlWebViewSource instance is kept for the life of the view model; CreateCallevanURL
        /// sets its Url rather than replacing Value.
        /// </summary>
        public INC<Xamarin.Forms.UrlWebViewSource> CallevanURL = new NC<Xamarin.Forms.UrlWebViewSource>(new Xamarin.Forms.UrlWebViewSource());

        public AddPaymentMethodViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
            ClosePageOnLogout = true;

            Title = "Add Card";
        }

        public override void Prepare(CUSTOMER_DETAIL parameter)
        {
            this.profile = parameter;
            CreateCallevanURL();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
        }

        private void CreateCallevanURL()
        {
            // Parameters are joined as plain strings, so the settings values and the profile id
            // are inserted exactly as they are. Both return addresses are built from BaseURL, and
            // PaymentReference carries the customer id.
            this.CallevanURL.Value.Url = GlobalSettings.Instance.CallevanEndpoint +
                "CssUrl=" + GlobalSettings.Instance.BaseURL + "/css/callevan.css" +
                "&Amount=0000" +
                "&CountryCode=826" +
                "&CurrencyCode=826" +
                "&Dispatch=NOW" +
                "&MerchantID=" + GlobalSettings.Instance.CallevanMID + "" +
                "&MessageType=EVERIFY_KEYED" +
                "&ResponseAction=REDIRECT" +
                "&ThreeDSPassword=YOUR_3DS_PASSWORD" +
                "&ThreeDSAction=NONE" +
                "&ShowAddressDetails=NO" +
                "&EchoReceiptInformation=YES" +
                "&ShowContactDetails=NO" +
                "&" +
                "&RetOKAddress=" + GlobalSettings.Instance.BaseURL + "/Callevan/Added" +
                "&RetNotOKAddress=" + GlobalSettings.Instance.BaseURL + "/Callevan/NotAdded" +
                "&PaymentReference=" + profile.id.ToString();

        }
    }
}
