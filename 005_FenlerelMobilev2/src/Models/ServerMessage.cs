/*
 * Turns a server Message into a typed messenger message; only the menu-out-of-date notice is
 * recognised.
 */
using MvvmCross.Plugin.Messenger;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Mobile.v2.Models
{
    public class ServerMessage : MvxMessage
    {
        public enum ReasonCode
        {
            MenuOutOfDate
        };

        public ServerMessage(object sender, ReasonCode reason) : base(sender)
        {
            Reason = reason;
        }

        public ReasonCode Reason { get; private set; }

        public static ServerMessage CreateFromMessage(object sender, Message message)
        {
            // Matches only type "D" with text "MENU_OUT_OF_DATE"; any other message returns null,
            // so callers must check before publishing.
            if (message.type == "D" && message.text == "MENU_OUT_OF_DATE")
            {
                return new ServerMessage(sender, ReasonCode.MenuOutOfDate);
            }

            return null;
        }
    }
}
