/*
 * Messenger message announcing that the set of favourite venues changed; it has a single reason
 * code.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class VenueMessage : MvxMessage
    {
        public VenueMessage(object sender, ReasonCode code) : base(sender)
        {
            Reason = code;
        }

        public enum ReasonCode
        {
            VenueFavouritesChanged
        };

        public ReasonCode Reason { get; private set; }
    }
}
