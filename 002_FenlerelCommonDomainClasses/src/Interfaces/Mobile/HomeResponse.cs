/*
 * Two models of the home screen reply. HomeResponse and OtherVenues use JsonProperty public fields
 * that hold Location items. HOME_Response nests HOME_Response_Response, whose snake_case
 * properties hold ApiVenue items and a set of map bounds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class HomeResponse : BaseResponse
    {
        [JsonProperty("location")]
        public ICollection<Location> Location;

        [JsonProperty("other_venues")]
        public OtherVenues OtherVenues;
    }

    public class OtherVenues
    {
        [JsonProperty("title")]
        public string Title;

        [JsonProperty("venues")]
        public ICollection<Location> Venues;
    }

    /// <summary>
    /// Wrapper that nests the reply under "response", as every ITorvoraAPiResponse type here does.
    /// </summary>
    public class HOME_Response : ITorvoraAPiResponse
    {
        public HOME_Response_Response response { get; set; }
    }

    public class HOME_Response_Response : BaseResponse
    {
        public HOME_Response_Response(){}
        /// <summary>
        /// Declaring the Success constructor removes the implicit parameterless one, so the empty
        /// constructor above is written out for callers and deserializers that need it.
        /// </summary>
        public HOME_Response_Response(int Success): base(Success){}

        public HOME_Response_Response_Response other_venues { get; set; }
        public ApiVenue location { get; set; }
    }

    public class HOME_Response_Response_Response
    {
        public List<ApiVenue> venues { get; set; }
        /// <summary>
        /// Minimum and maximum latitude and longitude values kept beside the venues list; nothing
        /// here computes them from it.
        /// </summary>
        public Double map_lat_min { get; set; }
        public Double map_lat_max { get; set; }
        public Double map_long_min { get; set; }
        public Double map_long_max { get; set; }
    }
}
