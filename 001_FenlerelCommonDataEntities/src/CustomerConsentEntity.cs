/*
 * Records when a customer ticked a venue's terms and marketing consents; both dates are nullable,
 * so a row can hold neither, one or both.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    //entity to store Customer's GDPR compliance consents
    public class CustomerConsentEntity
    {
        public Guid CustomerConsentEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public DateTime? TermsDateTicked { get; set; }
        public DateTime? MarketingDateTicked { get; set; }

        public CustomerConsentEntity()
        { }
    }
}
