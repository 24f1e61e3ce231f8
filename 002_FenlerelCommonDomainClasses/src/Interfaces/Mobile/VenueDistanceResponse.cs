/*
 * Venue id paired with an optional distance in meters, null when absent.
 */
using System;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class VenueDistanceResponse
    {
        public Guid VenueEntityID { get; set; }
        public double? Meters { get; set; }
    }
}
