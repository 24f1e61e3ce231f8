/*
 * Venue entry for HomeResponse lists that maps snake_case JSON keys onto PascalCase public fields.
 * Unlike ApiVenue, its venue_id is an int rather than a Guid, so the two types cannot read the
 * same venue_id value.
 */
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class Location
    {
        [JsonProperty("result_type")]
        public string ResultType;

        [JsonProperty("venue_sequence")]
        public int VenueSequence;

        [JsonProperty("venue_id")]
        public int VenueId;

        [JsonProperty("venue_name")]
        public string VenueName;

        [JsonProperty("venue_address")]
        public string VenueAddress;

        [JsonProperty("venue_image")]
        public string VenueImage;

        [JsonProperty("venue_long")]
        public double VenueLongitude;

        [JsonProperty("venue_lat")]
        public double VenueLatitude;
    };
}
