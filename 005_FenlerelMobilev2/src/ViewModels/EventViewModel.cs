/*
 * Loads a venue's events, drops those whose schedule has already ended, and decides whether a
 * chosen event can take orders before opening the collection point screen. Prepare stores the
 * venue, and Initialize then calls GetEvents, which reads that venue's Id, so Prepare has to run
 * first. GetEvents fills Events and HasEvents for the view to bind to. EventSelected fetches the
 * event's terminals. Unless the schedule says collection only, it also requires a pre-order window
 * that is open right now. When the event passes these checks, it navigates on with the venue, the
 * terminals and the event.
 */
using MvvmCross.Logging;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Mobile.v2.Views;
using Fenlerel.Mobile.v2.Models;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Acr.UserDialogs;
using Fenlerel.Common.DomainClasses;
using static Fenlerel.Mobile.v2.Models.VenueTerminalSelectionModel;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class EventViewModel : ExtMvxNavigationViewModel<VenueResponse>
    {
        private readonly ICartService cartService;
        private readonly IUserDialogs userDialogs;

        public INC<VenueResponse> Venue;
        public INC<ObservableRangeCollection<EventResponse>> Events;
        public INC<bool> HasEvents;

        public EventViewModel(IMvxLogProvider logProvider, ICartService cartService, IMvxNavigationService navigationService,
           IUserDialogs userDialogs) : base (logProvider, navigationService)
        {
            this.cartService = cartService;
            this.userDialogs = userDialogs;

            Venue = new NC<VenueResponse>();
            Events = new NC<ObservableRangeCollection<EventResponse>>();
            // HasEvents starts as true, so the view is told there are events until GetEvents has
            // run and set the real value.
            HasEvents = new NC<bool>(true);
            NavBarBackgroundColor = (Color)Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
            NavBarSearchButtonVisible = true;


        }

        public override void Prepare(VenueResponse parameter)
        {
            Venue.Value = parameter;
        }

        public override async Task Initialize()
        {
            // The events are loaded before base.Initialize runs.
            await GetEvents();

            await base.Initialize();
        }

        public async Task GetEvents()
        {
            // Venue.Value comes from Prepare; if it were null, reading its Id here would throw.
            IList<EventResponse> events = await cartService.GetEvents(Venue.Value.Id.ToString());
            // A null result from the service comes back as an empty list.
            IList<EventResponse> validEvents =  ValidateEvents(events);
          
            Events.Value = new ObservableRangeCollection<EventResponse>(validEvents);
            HasEvents.Value = Events.Value.Count > 0;
            Log.Trace($"Found {Events.Value.Count} events");
        }

        /// <summary>
        /// Removes ended events from the list it is given and returns that same list, so the
        /// service's list is changed in place and not copied.
        /// </summary>
        private IList<EventResponse> ValidateEvents(IList<EventResponse> events)
        {
            if (events == null)
            {
                return new List<EventResponse>();
            }

            // Walks the list backwards so each removal only shifts items that have already been
            // checked. For example, removing index 2 of 4 leaves indexes 0 and 1 where they are.
            for (int i=events.Count - 1; i>=0; i--)
            {
                //Remove events that are over because of their schedule instances
                EventResponse er = events[i];
                // Item2 of the returned pair is the latest end time across the schedule instances.
                DateTime? endTime = ScheduleInstance.GetStartAndEndDateUTCFromInstances(er.ScheduleInstances).Item2;
                // An event with no end time is always kept. Because the test is >=, an event whose
                // end equals the current UTC time counts as over.
                if (endTime != null)
                {
                    if (DateTime.UtcNow >= endTime)
                    {
                        events.Remove(er);
                    }
                }
            }
            return events;
        }

        public async Task EventSelected(EventResponse eventResponse)
        {
            IList<Terminal> terminals = await cartService.GetTerminalsForEvent(eventResponse.EventEntityID.ToString());
            // With no terminals there is nowhere to order from, so the user is alerted and nothing
            // further happens.
            if (terminals.Count == 0)
            {
                await userDialogs.AlertAsync(new AlertConfig
                {
                    Title = "Event",
                    Message = "Sorry, this event is not currently accepting orders.",
                    OkText = "Ok"
                });
            }
            else
            {
                // Collection-only events skip the whole pre-order block and go straight to
                // navigation.
                ScheduleAction availability = ScheduleInstance.GetScheduleAvailability(eventResponse.ScheduleInstances, DateTime.Now, false);
                if (availability != ScheduleAction.CollectionOnly)
                {
                    if (eventResponse.PreOrdersStartDate != null)
                    {
                        if (eventResponse.PreOrdersEndDate != null)
                        {
                            // Pre-orders are accepted only when start <= UtcNow < end. For
                            // example, with start 10:00 and end 12:00 UTC, 10:00 is open and 12:00
                            // is closed.
                            bool preordersGood = true;
                            if (DateTime.UtcNow < eventResponse.PreOrdersStartDate.Value)
                            {
                                // The start time is shown in the device's local time so the user
                                // can see when pre-orders open.
                                await userDialogs.AlertAsync(new AlertConfig
                                {
                                    Title = "Pre-orders",
                                    Message = "Sorry, pre-orders are not yet open.\nPlease check back after " + eventResponse.PreOrdersStartDate.Value.ToLocalTime().ToString("H:mm on d MMM yyyy."),
                                    OkText = "Ok"
                                });
                                preordersGood = false;
                            }
                            else if (DateTime.UtcNow >= eventResponse.PreOrdersEndDate.Value)
                            {
                                await userDialogs.AlertAsync(new AlertConfig
                                {
                                    Title = "Pre-orders",
                                    Message = "Sorry, pre-orders have now closed.",
                                    OkText = "Ok"
                                });
                                preordersGood = false;
                            }
                            if (!preordersGood)
                            {
                                return;
                            }
                        }
                        else
                        {
                            // An event with a start date but no end date is treated as not
                            // accepting pre-orders.
                            await userDialogs.AlertAsync(new AlertConfig
                            {
                                Title = "Pre-orders",
                                Message = "Sorry, this event is not accepting pre-orders.",
                                OkText = "Ok"
                            });
                            return;
                        }
                    }
                    else
                    {
                        // An event with no start date is refused the same way, whether or not it
                        // has an end date.
                        await userDialogs.AlertAsync(new AlertConfig
                        {
                            Title = "Pre-orders",
                            Message = "Sorry, this event is not accepting pre-orders.",
                            OkText = "Ok"
                        });
                        return;
                    }

                    // Launch collection point screen
                    
                }

                // This is reached for collection-only events, or when the pre-order window is
                // open.
                await NavigationService.Navigate<CollectionPointViewModel, VenueTerminalSelectionModel>(
                    new VenueTerminalSelectionModel {
                        Venue = Venue.Value,
                        Terminals = terminals,
                        EventGuid = eventResponse.EventEntityID,
                        EventResponse = eventResponse
                    });
            }
        }
    }
}
