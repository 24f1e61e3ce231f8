/*
 * Record of one mobile sign-in for a customer. It holds the device position and IP, FirebaseID,
 * client type, hashes of the access and refresh tokens with their expiry times, and optional FB_
 * values. Both constructors assign a new random MobileAPILoginEntityID, so every instance has its
 * own key before it is stored. DateLoggedOut is not set by either constructor.
 */
using System;

namespace Fenlerel.Common.DomainClasses.Interfaces
{
    public class MobileAPILogin : BaseClass
    {
        /// <summary>
        /// Copies each argument into its property. The FB_ parameters are optional and default to
        /// false, empty strings and 0, so callers that leave them out get those values rather than
        /// null.
        /// </summary>
        public MobileAPILogin(Guid customerId, float latitude, float longitude, string deviceIP, string firebaseID, string accessTokenHash, DateTimeOffset accessTokenExpiresDateTime, string refreshTokenIdHash, DateTimeOffset refreshTokenExpiresDateTime, string clientType, Boolean fB_SessionKey = false, String fB_AccessToken = "", Int32 fB_ExpiresIn = 0, String fB_Sig = "", String fB_Secret = "")
        {
            MobileAPILoginEntityID = Guid.NewGuid();
            
            CustomerEntityID = customerId;

            Latitude = latitude;

            Longitude = longitude;

            DeviceIP = deviceIP;

            FirebaseID = firebaseID;

            AccessTokenHash = accessTokenHash;

            AccessTokenExpiresDateTime = accessTokenExpiresDateTime;

            RefreshTokenIdHash = refreshTokenIdHash;

            ClientType = clientType;

            RefreshTokenExpiresDateTime = refreshTokenExpiresDateTime;

            FB_SessionKey = fB_SessionKey;
            FB_AccessToken = fB_AccessToken;
            FB_ExpiresIn = fB_ExpiresIn;
            FB_Sig = fB_Sig;
            FB_Secret = fB_Secret;
        }

        /// <summary>
        /// Sets only the key. Strings stay null, coordinates stay 0 and both expiry times stay at
        /// DateTimeOffset's default.
        /// </summary>
        public MobileAPILogin()
        {
            MobileAPILoginEntityID = Guid.NewGuid();
        }


        public Guid MobileAPILoginEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }

        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public string DeviceIP { get; set; }
        public string FirebaseID { get; set; }
        /// <summary>
        /// Null until a logout time is stored.
        /// </summary>
        public DateTime? DateLoggedOut  { get; set; }
        public string ClientType { get; set; }

        //Token entity
        public  string AccessTokenHash { get; set; }
        /// <summary>
        /// Only hashes of the tokens are held. The expiry times are DateTimeOffset, so their UTC
        /// offset is kept along with them.
        /// </summary>
        public  DateTimeOffset AccessTokenExpiresDateTime { get; set; }
        public  string RefreshTokenIdHash { get; set; }
        public  DateTimeOffset RefreshTokenExpiresDateTime { get; set; }
        //End token entity

        // FB extras
        public  Boolean FB_SessionKey { get; set; }
        public  String FB_AccessToken { get; set; }
        public  Int32 FB_ExpiresIn { get; set; }
        public  String FB_Sig { get; set; }
        public  String FB_Secret { get; set; }

        public virtual Customer Customer { get; set; }
    }
}
