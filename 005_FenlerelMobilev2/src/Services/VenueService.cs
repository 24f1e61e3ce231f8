/*
 * Fetches venues near a location from the backend, keeps the last non-empty result, and links each
 * venue's terminals to their schedule instances and schedules. Favourite venue ids are held in
 * memory, loaded from Xamarin.Essentials Preferences in the constructor, saved back as JSON, and
 * announced on the messenger when their content changes. GetVenues loads cart categories first,
 * times the venue request and reports success or failure to analytics. Consent reads and writes go
 * through the authentication service's authenticated request method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.Models.Requests;
using Fenlerel.Mobile.v2.Helpers;
using Fenlerel.Mobile.v2.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Fenlerel.Mobile.v2.Services.Interfaces;


namespace Fenlerel.Mobile.v2.Services
{
    public class VenueService : BaseHttpService, IVenueService
    {
        /// <summary>
        /// Preferences key holding the JSON array of favourite venue Guids.
        /// </summary>
        private const string venueFavouritesKey = "venue_favourites";
        
        private readonly IMvxLog log;
        private readonly ICartService cartService;
        private readonly IAuthenticationService authenticationService;
        
        private readonly IMvxMessenger messenger;
        private readonly IAnalyticsService analyticsService;

        /// <summary>
        /// Set only when a response has at least one venue, so it stays null until the first such
        /// response.
        /// </summary>
        private IList<VenueResponse> venueCache;
        public IList<VenueResponse> VenueCache
        {
            get
            {
                return venueCache;
            }
        }

        /// <summary>
        /// Starts empty. The constructor can replace it with stored data, and SetVenueFavourites
        /// can replace it with any list or null.
        /// </summary>
        private List<Guid> venueFavourites = new List<Guid>();
        public VenueService(IMvxLogProvider logProvider, ICartService cartService, IAuthenticationService authenticationService, IMvxMessenger messenger, IAnalyticsService analyticsService)
        {
            log = logProvider.GetLogFor<VenueService>();
            this.cartService = cartService;
            this.authenticationService = authenticationService;
            this.messenger = messenger;
            this.analyticsService = analyticsService;

            // Unreadable stored JSON is swallowed, which leaves the empty list in place.
            var favsData = Preferences.Get(venueFavouritesKey, null);
            if (favsData != null)
            {
                try
                {
                    venueFavourites = JsonConvert.DeserializeObject<List<Guid>>(favsData);
                }
                catch { }
            }
        }
        
        public List<Guid> GetVenueFavourites()
        {
            // A copy is returned so callers cannot change the stored list without going through
            // SetVenueFavourites; favourites cleared with null read as an empty list.
            return new List<Guid>(venueFavourites ?? new List<Guid>());
        }
        /// <summary>
        /// Change detection compares count and membership, not order. For example, old [A,B] and
        /// new [B,A] publish nothing, but the new order is still stored. Duplicates can also mask a
        /// change: [A,A] to [A,B] has equal counts and A is found both times, so no message is
        /// sent. Null to null is unchanged. The caller's list is stored by reference.
        /// </summary>
        public void SetVenueFavourites(List<Guid> newFavs)
        {
            bool changed = false;
            if (venueFavourites == null && newFavs != null)
            {
                changed = true;
            }
            else if (venueFavourites != null && newFavs == null)
            {
                changed = true;
            }
            else if (newFavs != null)
            {
                if (venueFavourites.Count != newFavs.Count)
                {
                    changed = true;
                }
                else
                {
                    foreach (var oldFav in venueFavourites)
                    {
                        if (false == newFavs.Contains(oldFav))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
            }

            // Storage is rewritten even when nothing changed. Null removes the key, so the next
            // start begins with an empty list.
            venueFavourites = newFavs;
            
            if (venueFavourites != null)
            {
                Preferences.Set(venueFavouritesKey, JsonConvert.SerializeObject(venueFavourites));
            }
            else
            {
                Preferences.Remove(venueFavouritesKey);
            }
            
            if (changed)
            {
                messenger.Publish(new VenueMessage(this, VenueMessage.ReasonCode.VenueFavouritesChanged));
            }
        }

        /// <summary>
        /// A call that arrives while another is still awaiting returns the current cache, possibly
        /// null, instead of sending a second request. The finally block resets the flag. It is a
        /// plain bool, not a lock.
        /// </summary>
        bool gettingVenues = false;
        public async Task<IList<VenueResponse>> GetVenues(double latitude, double longitude)
        {
            string categoryID = "";
            
            if (gettingVenues)
            {
                return VenueCache;
            }
            gettingVenues = true;

            try
            {
                // Awaited before the venue request, so an exception here skips the request, and
                // the finally block still clears the guard.
                await cartService.GetCategories(false);

                // The elapsed milliseconds cover only the venue request and are reported in both
                // the success and the failure event.
                var watch = Stopwatch.StartNew();
                (var venues, var messages) = await SendRequestAsync<VenueResponse[]>(EndPointHelper.GenerateGetVenuesHomeEndPoint(latitude, longitude, categoryID), HttpMethod.Get);
                watch.Stop();
				if (venues != null)
                {
                    log.Trace("GetVenues: received {0} entries", venues.Length);
                
                    var analyticsParams = new Dictionary<string, string>()
                    {
                        { IAnalyticsService.paramNumber, venues.Length.ToString() },
                        { IAnalyticsService.paramTime, watch.ElapsedMilliseconds.ToString() }
                    };
                    analyticsService.LogEvent(IAnalyticsService.getVenuesSuccess, analyticsParams);
                
                    // Cleanup results
                    foreach (var venue in venues)
                    {
                        // Missing image names are replaced with the placeholder resource name
                        // instead of being left null.
                        if (venue.ThumbnailImage == null)
                        {
                            venue.ThumbnailImage = "icon_placeholder";
                        }
                        if (venue.Image == null)
                        {
                            venue.Image = "icon_placeholder";
                        }
                    }

                    foreach (var venue in venues)
                    {
                        // Descriptions are converted from HTML to plain text, and terminals are
                        // linked to their schedules before the array is cached or returned.
                        venue.Description = venue.Description.HtmlToText();
                        FixupVenueTerminals(venue);
                    }
                }

				// An empty array counts as failure. With 0 venues, getVenuesSuccess is logged with
				// number 0, then getVenuesFailed is logged, and the previous cache is returned
				// instead of the empty array. The failure reason is the first server message's
				// text when one exists.
				if (venues != null && venues.Count() > 0)
                {
                    venueCache = venues;
                }
                else
                {
                    var failReason = messages != null && messages.Count > 0 ? messages[0].text : "GetVenues failed, unknown reason";
                    var analyticsParams = new Dictionary<string, string>()
                    {
                        { IAnalyticsService.paramError, failReason },
                        { IAnalyticsService.paramTime, watch.ElapsedMilliseconds.ToString() }
                    };
                    analyticsService.LogEvent(IAnalyticsService.getVenuesFailed, analyticsParams);

                    return venueCache;
                }

				return venues;
            }
            finally
            {
                gettingVenues = false;
            }
        }
        /// <summary>
        /// Gives each terminal the instances whose TargetEntityID equals its TerminalEntityID, and
        /// points each instance at the first schedule with a matching ScheduleEntityID, or null if
        /// none matches. Does nothing if any of the three collections is null.
        /// </summary>
        private void FixupVenueTerminals(VenueResponse venue)
        {
            if (venue.Terminals == null || venue.ScheduleInstances == null || venue.Schedules == null)
            {
                return;
            }

            foreach (var terminal in venue.Terminals)
            {
                terminal.ScheduleInstances = venue.ScheduleInstances.Where(si => si.TargetEntityID == terminal.TerminalEntityID).ToList();
                foreach (var scheduleInstance in terminal.ScheduleInstances)
                {
                    scheduleInstance.Schedule = venue.Schedules.Where(s => s.ScheduleEntityID == scheduleInstance.ScheduleEntityID).FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// Schedules and instances are fetched in two separate requests. They are linked and stored
        /// on the venue only when both arrive; otherwise the old collections stay. Terminals are
        /// relinked in either case.
        /// </summary>
        public async Task RefreshVenueSchedules(VenueResponse venueResponse)
        {
            if (venueResponse == null)
                return;
                
            (var schedules, _) = await SendRequestAsync<IList<Schedule>>(EndPointHelper.GenerateGetSchedulesForVenueEndpoint(venueResponse.Id.ToString()), HttpMethod.Get);

            (var scheduleInstances, _) = await SendRequestAsync<IList<ScheduleInstance>>(EndPointHelper.GenerateGetScheduleInstancesForVenueEndpoint(venueResponse.Id.ToString()), HttpMethod.Get);

            if (schedules != null && scheduleInstances != null)
            {
                foreach (var scheduleInstance in scheduleInstances)
                {
                    scheduleInstance.Schedule = schedules.Where(s => s.ScheduleEntityID == scheduleInstance.ScheduleEntityID).FirstOrDefault();
                }

                venueResponse.Schedules = schedules;
                venueResponse.ScheduleInstances = scheduleInstances;
            }

            FixupVenueTerminals(venueResponse);
        }
        
        /// <summary>
        /// The terminal id is sent in a PlaceOrderRequest body, and whatever the authenticated call
        /// deserialized is returned.
        /// </summary>
        public async Task<GetConsentResponse> GetConsent(Guid terminalEntityID)
        {
            var request = new PlaceOrderRequest()
            {
                terminalEntityID = terminalEntityID
            };

            (var consent, _) = await authenticationService.SendRequestAuthAsync<GetConsentResponse>(GlobalSettings.Instance.GetVenueConsentEndpoint, HttpMethod.Post, null, request);
            return consent;
        }
        
        /// <summary>
        /// Copies the terminal id and both consent flags into the request, and returns the bool
        /// deserialized from the response.
        /// </summary>
        public async Task<bool> SubmitConsent(VenueConsentModel consent)
        {
            var request = new AcceptConsentResponse()
            {
                terminalEntityID = consent.Terminal.TerminalEntityID,
                Terms = consent.TermsConsent,
                Marketing = consent.MarketingConsent
            };

            (var success, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.SubmitConsentEndpoint, HttpMethod.Post, null, request);
            return success;
        }
    }
}
