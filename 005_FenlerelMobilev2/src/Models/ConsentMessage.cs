/*
 * Messenger message reporting the outcome of a consent step: either the consent requirements were
 * met or the user declined.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class ConsentMessage : MvxMessage
    {
        public ConsentMessage(object sender, ReasonCode code) : base(sender)
        {
            Reason = code;
        }

        public ReasonCode Reason { get; private set; }

        public enum ReasonCode
        {
            ConsentRequirementsMet,
            ConsentDeclined,
        }
    }
}
