/*
 * Messenger message carrying navigation bar search text, where Reason separates a TextChanged
 * notice from a SetText request.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class NavBarSearchMessage : MvxMessage
    {
        public NavBarSearchMessage(object sender, ReasonCode reason, string text) : base(sender)
        {
            Reason = reason;
            Text = text;
        }

        public ReasonCode Reason { get; private set; }
        public string Text { get; private set; }

        public enum ReasonCode {
            TextChanged,
            SetText
        }
    }
}
