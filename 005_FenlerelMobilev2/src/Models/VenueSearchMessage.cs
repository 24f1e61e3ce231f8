/*
 * Messenger message carrying venue search text; it has no reason code, only the text.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class VenueSearchMessage : MvxMessage
    {
        public VenueSearchMessage(object sender, string search) : base(sender)
        {
            Search = search;
        }

        public string Search { get; private set; }
    }
}
