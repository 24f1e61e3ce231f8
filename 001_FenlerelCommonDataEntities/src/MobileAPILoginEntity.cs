using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class MobileAPILoginEntity : BaseEntity
    {
        //primary key
        public Guid MobileAPILoginEntityID { get; set; }

        /// <summary>
        /// Login session for one customer on one device.
        /// </summary>
        public Guid CustomerEntityID { get; set; }

        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string DeviceIP { get; set; }
        public string FirebaseID { get; set; }
        /// <summary>
        /// Browser, Android, IOS, WindowPhone, Roku, etc.
        /// </summary>
        public string ClientType { get; set; }
        /// <summary>
        /// Null while the session has not been logged out.
        /// </summary>
        public DateTime? DateLoggedOut { get; set; }

        /* OAuth2.0 bearer tokens*/

        public string AccessTokenHash { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the offset, unlike the local DateTime fields in BaseEntity.
        /// </summary>
        public DateTimeOffset AccessTokenExpiresDateTime { get; set; }

        public string RefreshTokenIdHash { get; set; }

        public DateTimeOffset RefreshTokenExpiresDateTime { get; set; }

        /* Facebook integration*/
        public bool FB_SessionKey { get; set; }
        /// <summary>
        /// Complex string containing an encrypted version of the unique Facebook ID session.
        /// </summary>
        public string FB_AccessToken { get; set; }
        /// <summary>
        /// Approximate time in seconds before Facebook session expires.
        /// </summary>
        public int FB_ExpiresIn { get; set; }
        /// <summary>
        /// Crypografic hash signature for authentication of the data.
        /// </summary>
        public string FB_Sig { get; set; }
        /// <summary>
        /// Kept next to the other Facebook session fields.
        /// </summary>
        public string FB_Secret { get; set; }
        public virtual CustomerEntity Customer { get; set; }
        public MobileAPILoginEntity()
        { }
    }
}
