/*
 * Venue record whose snake_case property names become its JSON keys without attributes. Lists of
 * it fill the venues of the home and venue search replies, and a single one fills the home reply's
 * location.
 */
using System;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class ApiVenue
    {
        public int venue_sequence { get; set; }
        public Guid venue_id { get; set; }
        public string venue_name { get; set; }
        public string venue_address { get; set; }
        public string venue_image { get; set; }
        public string venue_thumbimage { get; set; }
        /// <summary>
        /// Coordinates here are doubles, unlike the long fields of IGpsLocation.
        /// </summary>
        public double venue_lat { get; set; }
        public double venue_long { get; set; }
        public int menu_service_status { get; set; }
        public int payment_service_status { get; set; }
        public string result_type { get; set; }

        public string description { get; set; }
    }
}
