/*
 * Holds the state of a venue consent flow: the venue, terminal and consent response, the current
 * stage (Terms or Marketing), and the terms and marketing answers.
 */
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Mobile.v2.Models
{
    public class VenueConsentModel
    {
        public VenueResponse Venue { get; set; }
        public Terminal Terminal { get; set; }
        public GetConsentResponse Consent { get; set; }

        public enum EConsentStage
        {
            Terms,
            Marketing
        }

        public EConsentStage ConsentState { get; set; }
        public bool TermsConsent { get; set; }
        public bool MarketingConsent { get; set; }
    }
}
