using System;

namespace Fenlerel.Common.DataEntities
{
    //entity to store Cookie consent according to GDPR compliance

    public class CookieConsentEntity : BaseEntity
    {
        /// <summary>
        /// Each row records one consent choice with the time and IP address it was given from.
        /// </summary>
        public Guid CookieConsentEntityID { get; set; }
        public string ConsentName { get; set; }
        public string ConsentValue { get; set; }
        /// <summary>
        /// Kept apart from the BaseEntity dates, which the parameterless constructor sets to the
        /// current time.
        /// </summary>
        public DateTime ConsentDateTime { get; set; }
        public string IPAddress { get; set; }

        public CookieConsentEntity()
        { }
    }
}
