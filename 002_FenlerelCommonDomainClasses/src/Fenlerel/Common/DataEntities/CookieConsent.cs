/*
 * Records one named cookie consent value with the IP address it came from.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class CookieConsent : BaseEntity
    {
        public Guid CookieConsentEntityID { get; set; }
        public string ConsentName { get; set; }
        public string ConsentValue { get; set; }
        public DateTime ConsentDateTime { get; set; }
        public string IPAddress { get; set; }

        /// <summary>
        /// Unlike most entities here, the caller supplies the key. ConsentDateTime is not set here
        /// and stays DateTime.MinValue until assigned.
        /// </summary>
        public CookieConsent(Guid cookieConsentEntityID, string consentName, string consentValue, string iPAddress)
        {
            this.CookieConsentEntityID = cookieConsentEntityID;
            this.ConsentName = consentName;
            this.ConsentValue = consentValue;
            this.IPAddress = iPAddress;
        }
    }
}
