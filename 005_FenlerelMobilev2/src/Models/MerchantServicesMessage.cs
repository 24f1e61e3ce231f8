using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    /// <summary>
    /// Lets parts of the app ask for merchant services to be on or off.
    /// </summary>
    public class MerchantServicesMessage : MvxMessage
    {
        public MerchantServicesMessage(object sender, ReasonCode code) : base(sender)
        {
            Reason = code;
        }

        public ReasonCode Reason { get; private set; }

        public enum ReasonCode
        {
            //The app wants merchant services enabled
            EnableMerchantServices,
            //The app no longer wants merchant services enabled
            DisableMerchantServices
        }
    }
}
