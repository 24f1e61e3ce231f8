/*
 * Lists a venue's collection points and turns a tap on one into the right ordering flow. Prepare
 * takes the venue, optional terminals, an optional event ID and the event response. Initialize
 * fetches terminals if none were passed and otherwise refreshes their schedules, then enables the
 * update timer. The timer-driven Update, view appearance and app resume all rebuild or refresh the
 * visible list, and a flag stops these from overlapping with a refresh. TerminalSelected weighs
 * the terminal's schedule, the event's schedule and pre-order availability to confirm, offer
 * pre-order or order now, pick a slot or refuse, and then navigates with that single terminal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Mobile.v2.Helpers;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Mobile.v2.Views;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class CollectionPointViewModel : ExtMvxNavigationViewModel<VenueTerminalSelectionModel>
    {
        private readonly ICartService cartService;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// The full terminal list, either passed in or fetched. Null means nothing is loaded, and
        /// every rebuild of Terminals starts from this list.
        /// </summary>
        private IList<Terminal> sourceTerminals;
        /// <summary>
        /// When this is non-null, the listing and selection follow the event and pre-order rules
        /// instead of the plain terminal rules.
        /// </summary>
        private EventResponse eventResponse;
        /// <summary>
        /// Holds one slot time for each distinct date that has an active slot, filled by
        /// UpdatePreOrder in slot order.
        /// </summary>
        private List<DateTime> preorderDates;
        /// <summary>
        /// The slots last fetched by UpdatePreOrder. ChoosePreOrderTime reads its time choices from
        /// here.
        /// </summary>
        private TerminalPreOrderSlotsViewModel preOrderSlots;

        public INC<VenueResponse> Venue = new NC<VenueResponse>();
        public INC<ObservableRangeCollection<TerminalItemViewModel>> Terminals = new NC<ObservableRangeCollection<TerminalItemViewModel>>(new ObservableRangeCollection<TerminalItemViewModel>());
        public INC<Guid?> Event = new NC<Guid?>();

        /// <summary>
        /// Set while RefreshTerminalSchedules runs, so overlapping refreshes are dropped and timer
        /// rebuilds pause until it finishes.
        /// </summary>
        private bool refreshingTerminalSchedules = false;

        public CollectionPointViewModel(IMvxLogProvider logProvider, ICartService cartService, IMvxNavigationService navigationService, IUserDialogs userDialogs) : base(logProvider, navigationService)
        {
            this.cartService = cartService;
            this.userDialogs = userDialogs;
            preorderDates = new List<DateTime>();

            NavBarBackgroundColor = (Color)Application.Current.Resources["TransparentMainBlue"];
            NavBarDrawBehind = true;
            NavBarSearchButtonVisible = true;
            // The interval is 60 * 1000 = 60000. Initialize turns the timer on only after the
            // terminals are loaded.
            UpdateTimerInterval = 60 * 1000;
        }

        public override void Prepare(VenueTerminalSelectionModel parameter)
        {
            Venue.Value = parameter.Venue;

            if (parameter.Terminals != null)
            {
                sourceTerminals = parameter.Terminals;
                // Builds the list straight away from the passed terminals, so it can show before
                // Initialize runs.
                UpdateTerminalAvailability();
            }

            if (parameter.EventGuid.HasValue)
            {
                Event.Value = parameter.EventGuid.Value;
            }

            eventResponse = parameter.EventResponse;
        }

        public override async Task Initialize()
        {
            // Passed-in terminals only have their schedules refreshed, while a missing list is
            // fetched from the cart service first.
            if (sourceTerminals == null)
            {
                await GetTerminals();
                UpdateTerminalAvailability();
            }
            else
            {
                await RefreshTerminalSchedules();
            }

            await base.Initialize();
            EnableUpdateTimer = true;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            
            // Schedules are refreshed each time the view appears. If the refresh started by
            // Initialize is still running, this call returns at once.
            MvxTaskCreate(RefreshTerminalSchedules());
        }

        public override void Update()
        {
            // Skipped while hidden or refreshing, because a running refresh rebuilds the list
            // itself when it finishes.
            if (ViewModelVisible && !refreshingTerminalSchedules)
            {
                UpdateTerminalAvailability();
            }
        }

        public override void OnLifecycleMessage(LifecycleMessage message)
        {
            // Refreshes schedules only for resume messages that arrive while this page is visible.
            if (ViewModelVisible && message.Reason == LifecycleMessage.ReasonCode.Resume)
            {
                MvxTaskCreate(RefreshTerminalSchedules());
            }
        }

        public async Task RefreshTerminalSchedules()
        {
            // A call made during a running refresh is dropped, not queued.
            if (refreshingTerminalSchedules || sourceTerminals == null)
            {
                return;
            }
            refreshingTerminalSchedules = true;
            
            try
            {
                // Terminals are refreshed one at a time, and the list is rebuilt once after all of
                // them.
                foreach (var terminal in sourceTerminals)
                {
                    await cartService.RefreshTerminalScheduleInstances(terminal);
                }

                UpdateTerminalAvailability();
            }
            finally
            {
                // Runs even if a service call throws, otherwise the flag would stay set and block
                // every later refresh and timer rebuild.
                refreshingTerminalSchedules = false;
            }
        }

        private void UpdateTerminalAvailability()
        {
            if (sourceTerminals == null)
            {
                return;
            }

            var viewModels = new List<TerminalItemViewModel>();

            foreach (var terminal in sourceTerminals)
            {
                // While the event takes pre-orders now, every terminal is listed as open whatever
                // its own schedule says.
                if (eventResponse != null && cartService.IsPreOrderAvailable(eventResponse, DateTime.Now))
                {
                    viewModels.Add(new TerminalItemViewModel
                    {
                        Terminal = terminal,
                        IsClosed = false
                    });
                }
                else
                {
                    // Otherwise the current schedule decides: NoBookings hides the terminal,
                    // Closed lists it as closed, and any other result lists it as open.
                    var availability = ScheduleInstance.GetScheduleAvailability(terminal.ScheduleInstances, DateTime.Now);

                    if (availability == ScheduleAction.NoBookings)
                    {
                        // do nothing
                    }
                    else if (availability == ScheduleAction.Closed)
                    {
                        viewModels.Add(new TerminalItemViewModel
                        {
                            Terminal = terminal,
                            IsClosed = true
                        });
                    }
                    else
                    {
                        viewModels.Add(new TerminalItemViewModel
                        {
                            Terminal = terminal,
                            IsClosed = false
                        });
                    }
                }
            }

            // Replaces the whole contents in one call instead of editing rows one by one.
            Terminals.Value.ReplaceRange(viewModels);
        }

        public async Task GetTerminals()
        {
            var terminals = await cartService.GetTerminals(Venue.Value.Id.ToString());
            sourceTerminals = terminals;

            if (sourceTerminals != null)
            {
                // A null result leaves sourceTerminals null, so later rebuilds and refreshes do
                // nothing.
                Log.Trace($"Found {sourceTerminals.Count} terminals");
            }
        }

        public async Task TerminalSelected(TerminalItemViewModel terminalVM)
        {
            TerminalSlots selectedSlot = null;

            // Only an Open result counts as open. The value is worked out once and used in every
            // branch below.
            bool terminalOpen = ScheduleInstance.GetScheduleAvailability(terminalVM.Terminal.ScheduleInstances) == ScheduleAction.Open;

            // show alert and check event closing times if event guid is present
            if (eventResponse != null)
            {
                // A "[Terminal]" placeholder in the message is replaced with the terminal's name.
                var terminalConfirmationMessage = terminalVM.Terminal.TerminalConfirmationMessage;

                if (!string.IsNullOrEmpty(terminalConfirmationMessage))
                {
                    terminalConfirmationMessage = terminalConfirmationMessage.Replace("[Terminal]", terminalVM.Terminal.Name);
                }

                var eventOpen = ScheduleInstance.GetScheduleAvailability(eventResponse.ScheduleInstances) == ScheduleAction.Open;

                if (cartService.IsPreOrderAvailable(eventResponse, DateTime.Now))
                {
                    // event open for pre-orders

                    if (!string.IsNullOrEmpty(terminalConfirmationMessage) && !await userDialogs.ConfirmAsync(terminalConfirmationMessage, "Confirmation", "Confirm", "Cancel"))
                    {
                        // dont confirm
                        return;
                    }

                    // Fills preorderDates and preOrderSlots for this terminal before the choice
                    // below is made.
                    await UpdatePreOrder(eventResponse, terminalVM.Terminal);

                    var availableSlots = preorderDates.Count > 0;
                    bool? preorderSelection = null;

                    // With slots available and both event and terminal open, the user chooses.
                    // "Order now" leaves preorderSelection null, so no slot is picked. With slots
                    // only, pre-order is forced, with openness only the order is placed now, and
                    // with neither an alert is shown.
                    if (availableSlots && eventOpen && terminalOpen)
                    {
                        var choice = await userDialogs.ActionSheetAsync
                        (
                            $"Service",
                            "Cancel",
                            null,
                            null,
                            new List<string> { "Pre-order", "Order now" }.ToArray()
                        );

                        if (choice == "Cancel")
                            return;

                        if (choice == "Pre-order")
                            preorderSelection = true;
                    }
                    else if (availableSlots)
                    {
                        preorderSelection = true;
                    }
                    else if (eventOpen && terminalOpen)
                    {
                        preorderSelection = false;
                    }
                    else
                    {
                        await userDialogs.AlertAsync("Sorry, there are no pre-order slots available and this collection point is currently closed.", "Availability");
                        return;
                    }

                    // Only an explicit pre-order choice asks for a slot, and a null slot means the
                    // user cancelled one of the two sheets.
                    if (preorderSelection == true)
                    {
                        selectedSlot = await ChoosePreOrderTime();

                        if (selectedSlot == null)
                        {
                            // cancel
                            return;
                        }
                    }
                }
                else
                {
                    // event closed for pre-orders

                    if (!eventOpen)
                    {
                        // When the event is not taking pre-orders, both the event and the terminal
                        // must be open, and the confirmation is asked only after both checks pass.
                        await userDialogs.AlertAsync("Sorry, this event is closed and not accepting pre-orders at this time.", "Availability");
                        return;
                    }

                    if (!terminalOpen)
                    {
                        await userDialogs.AlertAsync("Sorry, this collection point is not accepting orders at this time.", "Availability");
                        return;
                    }

                    if (!string.IsNullOrEmpty(terminalConfirmationMessage) && !await userDialogs.ConfirmAsync(terminalConfirmationMessage, "Confirmation", "Confirm", "Cancel"))
                    {
                        // dont confirm
                        return;
                    }

                    // both event and terminal are open, navigate as normal
                }
            }
            else if (!terminalOpen)
            {
                // normal terminal and closed terminal
                await userDialogs.AlertAsync("Sorry, this collection point is not accepting orders at this time.", "Availability");
                // Without an event, the only check is that the terminal is open, and no
                // confirmation message is shown.
                return;
            }

            // if no event guid in model, then this is a normal order
            // both event and terminal open or closed/open for pre-order
            await NavigationService.Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel
            {
                Terminals = new List<Terminal> { terminalVM.Terminal },
                Venue = Venue.Value,
                EventGuid = Event.Value,
                EventResponse = eventResponse,
                PreOrderSlot = selectedSlot
            });
        }

        /// <summary>
        /// Shows two action sheets in a row, date then time, and returns null if either is
        /// cancelled. Each label is mapped back to its entry by index, so two identical time labels
        /// on one date both resolve to the first slot.
        /// </summary>
        private async Task<TerminalSlots> ChoosePreOrderTime()
        {
            var rowNames = new List<string>();
            var rowDates = new List<DateTime>();

            TerminalSlots selectedSlot = null;

            foreach (var date in preorderDates)
            {
                rowDates.Add(date);
                // The quoted apostrophe in the format is printed literally before the two-digit
                // year.
                rowNames.Add(date.ToString("ddd, MMM d \"\'\"yy"));
            }

            var rowSelectionNames = await userDialogs.ActionSheetAsync($"Collection Date", "Cancel", null, null, rowNames.ToArray());
            if (rowSelectionNames != "Cancel")
            {
                var selectedDate = rowDates[rowNames.IndexOf(rowSelectionNames)];

                var rowTimes = new List<string>();
                var slots = new List<TerminalSlots>();

                foreach (var slot in preOrderSlots.Slots)
                {
                    // Only the calendar date is compared, because preorderDates holds full slot
                    // times. Slots that UpdatePreOrder marked inactive are left out.
                    if (slot.IsActive && slot.Time.Date == selectedDate.Date)
                    {
                        slots.Add(slot);
                    }
                }

                foreach (var slot in slots)
                {
                    rowTimes.Add(slot.Time.ToString("HH:mm"));
                }

                var rowSelectionTimes = await userDialogs.ActionSheetAsync($"Collection Time", "Cancel", null, null, rowTimes.ToArray());
                if (rowSelectionTimes != "Cancel")
                {
                    selectedSlot = slots[rowTimes.IndexOf(rowSelectionTimes)];
                }
            }

            return selectedSlot;
        }

        private async Task UpdatePreOrder(EventResponse eventResponse, Terminal terminal)
        {
            // Cleared on every call, so dates from a previously chosen terminal never carry over.
            preorderDates.Clear();
            var now = DateTime.Now;

            if (eventResponse != null && eventResponse.PreOrdersStartDate.HasValue)
            {
                // Slots are fetched only when the event has a pre-order start date. Otherwise
                // preorderDates stays empty.
                preOrderSlots = await cartService.GetTerminalTimeSlots(terminal.TerminalEntityID, eventResponse.EventEntityID);
                if ((preOrderSlots?.Slots.Count ?? 0) > 0)
                {
                    var previousSlotDate = DateTime.MinValue;
                    foreach (var slot in preOrderSlots.Slots)
                    {
                        if (slot.Time < now)
                        {
                            // Marks the fetched slot objects themselves, so ChoosePreOrderTime
                            // later skips past slots too.
                            slot.IsActive = false;
                        }

                        // make sure all slots are unique and on a different date to avoid duplicate preorder dates
                        if (slot.IsActive && slot.Time.Date != previousSlotDate.Date)
                        {
                            preorderDates.Add(slot.Time);
                            previousSlotDate = slot.Time;
                        }
                    }
                }
            }
        }

        public async Task OnPressWeb()
        {
            await Launcher.OpenAsync(new Uri(Venue.Value.Website));
        }

        public async Task OnPressTwitter()
        {
            await Launcher.OpenAsync(new Uri(MakeFullLink(Venue.Value.Twitter)));
        }

        public async Task OnPressEmail()
        {
            await Launcher.OpenAsync(new Uri("mailto:" + Venue.Value.Email));
        }

        public async Task OnPressPhone()
        {
            // Whitespace is removed from the phone number before it is used in the tel: URI.
            await Launcher.OpenAsync(new Uri("tel:" + Regex.Replace(Venue.Value.Phone, @"\s+", "")));
        }

        public async Task OnPressFacebook()
        {
            await Launcher.OpenAsync(new Uri(MakeFullLink(Venue.Value.Facebook)));
        }

        public string MakeFullLink(string link)
        {
            if (!link.StartsWith("http"))
            {
                link = "http://" + link;
            }

            return link;
        }

        #region ViewModels

        /// <summary>
        /// One list row. SetProperty raises change notifications, so the view updates when the
        /// terminal or its closed state changes.
        /// </summary>
        public class TerminalItemViewModel : MvxNotifyPropertyChanged
        {
            private Terminal terminal;
            public Terminal Terminal
            {
                get => terminal;
                set => SetProperty(ref terminal, value);
            }

            private bool isClosed;
            public bool IsClosed
            {
                get => isClosed;
                set => SetProperty(ref isClosed, value);
            }
        }

        #endregion
    }
}
