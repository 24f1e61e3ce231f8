/*
 * Declares venue lookup, per-terminal consent and favourites; venue and consent calls are
 * asynchronous, while favourites are read and replaced synchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.Models;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IVenueService
    {
        /// <summary>
        /// Callers that omit coordinates get these fixed defaults.
        /// </summary>
        Task<IList<VenueResponse>> GetVenues(double latitude = 52.4862, double longitude = 1.8904);
        Task<GetConsentResponse> GetConsent(Guid terminalEntityID);
        Task<bool> SubmitConsent(VenueConsentModel consent);
        List<Guid> GetVenueFavourites();
        void SetVenueFavourites(List<Guid> newFavs);
        IList<VenueResponse> VenueCache { get; }
        Task RefreshVenueSchedules(VenueResponse venueResponse);
    }
}
