/*
 * Venue details reply that nests an ApiVenueDetails body under response.
 */
namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{

    public class VENUE_DETAILS_Response : ITorvoraAPiResponse
    {
        public ApiVenueDetails response { get; set; }
    }
}
