using System;
using Newtonsoft.Json.Linq;

namespace Fenlerel.Mobile.v2
{
    public enum EnvironmentType { DEV, UAT, STAGING, NAKED, LOCAL }

    /// <summary>
    /// App-wide settings: the server's base URL and endpoint paths, keys, and the texts the remote
    /// configuration can replace. The base URL comes from the FENLEREL_API_URL setting, else the
    /// API server on this machine.
    /// </summary>
    public class GlobalSettings
    {
        public static GlobalSettings Instance { get; } = new GlobalSettings();

        public EnvironmentType Environment { get; set; } = EnvironmentType.LOCAL;

#if DEBUG
        public bool IsDebugBuild => true;
#else
        public bool IsDebugBuild => false;
#endif
        public bool IsUATBuild => false;

        public string BaseURL => System.Environment.GetEnvironmentVariable("FENLEREL_API_URL") ?? "http://localhost:5080";
        public string ProdBaseURL => BaseURL;

        public string GoogleMapsAPIKey { get; set; } = string.Empty;
        public string CallevanEndpoint => BaseURL + "/Callevan/HostedForm?";
        public string CallevanMID { get; set; } = "LOCAL";

        public string AlcoholAlertMessage { get; set; } = "Your order contains alcohol. You must be 18 or over to buy alcohol.";
        public string AlcoholConfirmMessage { get; set; } = "Are you over 18?";

        /// <summary>
        /// Applies the keys of the remote configuration; a null configuration or a missing key
        /// keeps the current value.
        /// </summary>
        public void UpdateConfiguration(JObject config)
        {
            AlcoholAlertMessage = (string)config?["AlcoholAlertMessage"] ?? AlcoholAlertMessage;
            AlcoholConfirmMessage = (string)config?["AlcoholConfirmMessage"] ?? AlcoholConfirmMessage;
        }

        public string LoginEndpoint => "api/mobile/login";
        public string LoginWithFacebookEndpoint => "api/mobile/login/facebook";
        public string LoginWithAppleEndpoint => "api/mobile/login/apple";
        public string LoginWithGoogleEndpoint => "api/mobile/login/google";
        public string MerchantLoginEndpoint => "api/merchant/login";
        public string SignupEndpoint => "api/mobile/register";
        public string GetProfileEndpoint => "api/mobile/profile";
        public string UpdateProfileEndpoint => "api/mobile/profile/update";
        public string GetAddressesEndpoint => "api/mobile/addresses";
        public string AddAddressEndpoint => "api/mobile/addresses/add";
        public string UpdateAddressEndpoint => "api/mobile/addresses/update";
        public string DeleteAddressEndpoint => "api/mobile/addresses/delete";
        public string AddressLookupEndpoint => "api/mobile/addresses/lookup";
        public string GetPaymentCardsEndpoint => "api/mobile/cards";
        public string DeletePaymentMethodEndpoint => "api/mobile/cards/delete";
        public string SetDefaultPaymentMethodEndpoint => "api/mobile/cards/default";
        public string CheckSecurityCodeEndpoint => "api/mobile/security-code/check";
        public string HasSecurityCodeEndpoint => "api/mobile/security-code/exists";
        public string AddSecurityCodeEndpoint => "api/mobile/security-code/add";
        public string ChangeSecurityCodeEndpoint => "api/mobile/security-code/change";
        public string ResetSecurityCodeEndpoint => "api/mobile/security-code/reset";
        public string DeleteAccountEndpoint => "api/mobile/account/delete";
        public string ChangePasswordEndpoint => "api/mobile/password/change";
        public string ForgotPasswordEndpoint => "api/mobile/password/forgot";
        public string CheckConfirmationCodeEndpoint => "api/mobile/password/check-code";
        public string ForgotPasswordConfirmationEndpoint => "api/mobile/password/reset";
        public string UpdateFingerPrintEnabledEndpoint => "api/mobile/profile/fingerprint";
        public string UpdateMarketingEnabledEndpoint => "api/mobile/profile/marketing";
        public string PlaceOrderEndpoint => "api/mobile/orders/place";
        public string GetOrderEndpoint => "api/mobile/orders/get";
        public string GetOrdersEndpoint => "api/mobile/orders";
        public string DeleteOrderEndpoint => "api/mobile/orders/hide";
        public string GetDeliverySeatEndpoint => "api/mobile/delivery-seat";
        public string GetCategoriesEndpoint => "api/mobile/categories";
        public string GetVenueConsentEndpoint => "api/mobile/consent";
        public string SubmitConsentEndpoint => "api/mobile/consent/submit";
        public string RemoteConfigEndpoint => "api/mobile/config";
        public string MerchantGetOrdersEndpoint => "api/merchant/orders";
        public string MerchantUpdateOrderEndpoint => "api/merchant/orders/status";
        public string MerchantSendMessageEndpoint => "api/merchant/orders/message";
    }
}
