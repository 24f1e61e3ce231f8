/*
 * Messenger message carrying a latitude and longitude with a Reason that tells whether the
 * position came from a GPS update or from a selection on the map; the values are stored as passed.
 */
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.Models
{
    public class LocationMessage : MvxMessage
    {
        public ReasonCode Reason { get; private set; }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public LocationMessage(object sender, ReasonCode reason, double latitude, double longitude) : base(sender)
        {
            Reason = reason;
            Latitude = latitude;
            Longitude = longitude;
        }

        public enum ReasonCode
        {
            GpsUpdate,
            MapSelection
        }
    }
}
