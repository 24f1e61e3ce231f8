/*
 * Login request plus the login and logout replies. LOGIN_Request can be built from typed or string
 * coordinates. The replies follow the wrapper pattern: the login body carries a token, int
 * settings, a polling period, country hints and Message notices, while the logout body adds
 * nothing.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public class LOGIN_Request : ITorvoraAPiResponse
    {
        /// <summary>
        /// Typed constructor that stores the coordinates as given; DeviceIP is not set and stays
        /// null.
        /// </summary>
        public LOGIN_Request( string p_email, string p_password, float p_lat, 
            float p_long, string p_DeviceToken, string p_client_type)
        {
            email = p_email;
            password = p_password;
            lat = p_lat;
            @long = p_long;
            DeviceToken = p_DeviceToken;
            client_type = p_client_type;
        }

        /// <summary>
        /// Constructor for raw string input that also records the device IP. A null or empty
        /// coordinate becomes 0 instead of failing, so p_lat "51.5" gives 51.5f and p_lat "" gives
        /// 0.
        /// </summary>
        public LOGIN_Request(string p_email, string p_password, string p_lat,
            string p_long, string p_ip, string p_DeviceToken, string p_client_type)
        {
            email = p_email;
            password = p_password;
            // Dot decimals whatever the server locale. Text that is not a number throws FormatException.
            lat = string.IsNullOrEmpty(p_lat) ? 0 : float.Parse(p_lat, CultureInfo.InvariantCulture);
            @long = string.IsNullOrEmpty(p_long) ? 0 : float.Parse(p_long, CultureInfo.InvariantCulture);
            DeviceIP = p_ip;
            DeviceToken = p_DeviceToken;
            client_type = p_client_type;
        }

        public string email { get; set; }
        public string password { get; set; }
        public float lat { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the property name, and the JSON key Json.NET writes for
        /// it, is long.
        /// </summary>
        public float @long { get; set; }
        public string DeviceIP { get; set; }
        public string DeviceToken { get; set; }
        public string client_type { get; set; }
    }

    public class LOGIN_Response : ITorvoraAPiResponse
    {
        public LOGIN_Response_Response response { get; set; }
    }

    public class LOGIN_Response_Response : BaseResponse
    {
        public LOGIN_Response_Response() { }
        public LOGIN_Response_Response(int Success) : base(Success) { }

        public string token { get; set; }
        /// <summary>
        /// These values are ints rather than bools, so they serialize as numbers.
        /// </summary>
        public int is_admin { get; set; }
        public int staff_discount { get; set; }
        public int polling_period { get; set; }
        public string location_country { get; set; }
        public string possible_location_country { get; set; }
        public string possible_location_country_name { get; set; }
        public List<Message> messages { get; set; }
    }

    public class LOGOUT_Response : ITorvoraAPiResponse
    {
        public LOGOUT_Response_Response response { get; set; }
    }

    public class LOGOUT_Response_Response : BaseResponse
    {
        public LOGOUT_Response_Response() { }
        /// <summary>
        /// The logout body carries only the members inherited from BaseResponse.
        /// </summary>
        public LOGOUT_Response_Response(int Success) : base(Success) { }
    }
}
