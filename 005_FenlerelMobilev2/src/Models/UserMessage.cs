/*
 * Messenger message announcing a profile update and carrying the updated CUSTOMER_DETAIL, so
 * subscribers receive the new profile with the notice.
 */
using MvvmCross.Plugin.Messenger;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Mobile.v2.Models
{
    public class UserMessage : MvxMessage
    {
        public UserMessage(object sender, ReasonCode reason, CUSTOMER_DETAIL profile) : base(sender)
        {
            Reason = reason;
            Profile = profile;
        }

        public ReasonCode Reason { get; private set; }
        public CUSTOMER_DETAIL Profile { get; private set; }

        public enum ReasonCode
        {
            ProfileUpdate
        }
    }
}
