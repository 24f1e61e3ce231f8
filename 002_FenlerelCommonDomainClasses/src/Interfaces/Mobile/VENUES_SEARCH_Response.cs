/*
 * Venue search reply in the wrapper pattern: a list of ApiVenue items plus min and max latitude
 * and longitude. It has the same fields as HOME_Response_Response_Response, but the two types are
 * separate.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    using System;
    using System.Collections.Generic;

    public class VENUES_SEARCH_Response : ITorvoraAPiResponse
    {
        public VENUES_SEARCH_Response_Response response { get; set; }
    }

    public class VENUES_SEARCH_Response_Response : BaseResponse
    {
        public VENUES_SEARCH_Response_Response() { }
        public VENUES_SEARCH_Response_Response(int Success): base(Success) { }

        public List<ApiVenue> venues { get; set; }
        public Double map_lat_min { get; set; }
        public Double map_lat_max { get; set; }
        public Double map_long_min { get; set; }
        public Double map_long_max { get; set; }
    }
}
