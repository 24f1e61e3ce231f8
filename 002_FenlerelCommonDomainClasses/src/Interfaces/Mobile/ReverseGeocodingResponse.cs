/*
 * Models of a Google Maps geocoding reply, read through Json.NET attributes.
 * GoogleMapsPlaceIdsResponse holds the status string and the results. Each result has address
 * components, a formatted address, geometry, a place id and type tags. Geometry holds one point
 * and a viewport built from two points of the same lat/lng type. The root also derives from
 * BaseResponse, so it carries that class's members besides the geocoding fields.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class GoogleMapsPlaceIdsResponse: BaseResponse
    {
        [JsonProperty("results")]
        public List<GoogleMapsPlaceIds_Result> Results { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class GoogleMapsPlaceIds_Result
    {
        [JsonProperty("address_components")]
        public List<GoogleMapsPlaceIds_AddressComponent> AddressComponents { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        [JsonProperty("geometry")]
        public GoogleMapsPlaceIds_Geometry Geometry { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }

    public class GoogleMapsPlaceIds_AddressComponent
    {
        [JsonProperty("long_name")]
        public string LongName { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }

        /// <summary>
        /// Type tags such as locality or country, kept as plain strings.
        /// </summary>
        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }

    public class GoogleMapsPlaceIds_Geometry
    {
        [JsonProperty("location")]
        public GoogleMapsPlaceIds_Location Location { get; set; }

        [JsonProperty("location_type")]
        public string LocationType { get; set; }

        [JsonProperty("viewport")]
        public GoogleMapsPlaceIds_Viewport Viewport { get; set; }
    }

    public class GoogleMapsPlaceIds_Location
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        /// <summary>
        /// The JSON key is lng, so a reply using lon or long would leave this value at 0.
        /// </summary>
        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    public class GoogleMapsPlaceIds_Viewport
    {
        [JsonProperty("northeast")]
        public GoogleMapsPlaceIds_Location Northeast { get; set; }

        [JsonProperty("southwest")]
        public GoogleMapsPlaceIds_Location Southwest { get; set; }
    }
}
