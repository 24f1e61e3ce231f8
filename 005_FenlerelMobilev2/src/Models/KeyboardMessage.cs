/*
 * Messenger message announcing that the on-screen keyboard was shown or hidden, as given by
 * Reason.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class KeyboardMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }

        public KeyboardMessage(object sender, ReasonCode reason) : base(sender)
        {
            Reason = reason;
        }

        public enum ReasonCode
        {
            KeyboardShow,
            KeyboardHide
        }
    }
}
