/*
 * Drives a map-and-list home screen that loads nearby venues, keeps their open, hidden, favourite
 * and distance state current, and shows a filtered, sorted subset along with matching map pins.
 * GetVenues fetches around the target location and builds originalVenuesList. The Update* methods
 * then mutate those entries in place, and ApplySearchAndFilter turns them into the bound Venues
 * collection and Pins. Messenger handlers for location, search, category, favourite, scanner and
 * lifecycle events re-run those steps as inputs change. A semaphore plus a dirty flag collapse
 * overlapping filter requests into repeated passes.
 */
using Acr.UserDialogs;
using DuoVia.FuzzyStrings;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;

using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Terminal = Fenlerel.Common.DomainClasses.Terminal;
using Location = Xamarin.Essentials.Location;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class HomeViewModel : ExtMvxNavigationViewModel
    {
        /// <summary>
        /// Bindable wrapper around one VenueResponse that adds per-screen display state: favourite
        /// flag, subtitle, distance text and the closed/hidden flags computed by
        /// UpdateVenueAvailability. VenuePin is built once per fetch and reused by UpdatePins, so
        /// pins are not recreated on each filter pass.
        /// </summary>
        public class VenueEntry : MvxNotifyPropertyChanged
        {
            private VenueResponse venue = null;
            private bool isFavourite = false;
            private string subtitle = null;
            private string distance = null;
            private bool isClosed = false;
            private bool isHidden = false;

            public Pin VenuePin { get; set; }
            
            public VenueResponse Venue
            {
                get => venue;
                set => SetProperty(ref venue, value);
            }

            public bool IsFavourite
            {
                get => isFavourite;
                set => SetProperty(ref isFavourite, value);
            }

            public string Subtitle
            {
                get => subtitle;
                set => SetProperty(ref subtitle, value);
            }
            public string Distance
            {
                get => distance;
                set => SetProperty(ref distance, value);
            }

            public bool IsClosed
            {
                get => isClosed;
                set => SetProperty(ref isClosed, value);
            }

            public bool IsHidden
            {
                get => isHidden;
                set => SetProperty(ref isHidden, value);
            }
        }

        /// <summary>
        /// Pairs a category with a highlight flag for the favourite-category strip; IsSelected is
        /// rewritten wholesale by UpdateCategorySelection rather than toggled directly.
        /// </summary>
        public class CategoryFavourite : MvxNotifyPropertyChanged
        {
            private CategoriesResponse category = null;
            private bool isSelected = false;

            public CategoriesResponse Category
            {
                get => category;
                set => SetProperty(ref category, value);
            }

            public bool IsSelected
            {
                get => isSelected;
                set => SetProperty(ref isSelected, value);
            }
        }

        private readonly ILocationService locationService = null;
        private readonly IMvxMessenger messenger;
        private readonly IAuthenticationService authenticationService;
        private readonly IKeyboardService keyboardService;
        private readonly IPopupNavigation popupNavigation;
        private readonly ICartService cartService;
        private readonly IVenueService venueService = null;

        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// The filtered, sorted list the view shows; ApplySearchAndFilter replaces its contents
        /// rather than assigning a new collection.
        /// </summary>
        public INC<MvxObservableCollection<VenueEntry>> Venues;
        public INC<bool> IsMyLocationEnabled;
        public INC<bool> IsFindingVenues;
        /// <summary>
        /// Also rewritten by MoveMapTo, so it tracks the last camera target as well as the initial
        /// one.
        /// </summary>
        public INC<CameraUpdate> InitialCameraUpdate;
        public AnimateCameraRequest AnimateCameraRequest { get; } = new AnimateCameraRequest();
        public INC<GridLength> MapButtonsRowHeight;
        public INC<GridLength> MapRowHeight;
        public INC<bool> VenueSearchActive;
        /// <summary>
        /// True only when exactly one category filter is active, which is the case where one
        /// favourite chip is highlighted.
        /// </summary>
        public INC<bool> SingleCategorySelection = new NC<bool>(false);
        public MvxObservableCollection<CategoryFavourite> CategoryFavs = new MvxObservableCollection<CategoryFavourite>();
        public MvxObservableCollection<CategoryFavourite> Categories => CategoryFavs;

        /// <summary>
        /// The messenger tokens are held in fields because MvvmCross's messenger keeps
        /// subscriptions only as long as their token is referenced by default.
        /// </summary>
        MvxSubscriptionToken locationMessageToken = null;
        MvxSubscriptionToken venueSearchMessageToken = null;
        MvxSubscriptionToken scannerMessageToken = null;
        MvxSubscriptionToken categoryMessageToken = null;
        MvxSubscriptionToken venueMessageToken = null;

        /// <summary>
        /// usersPosition is the last GPS fix; targetLocation is where venues are searched and where
        /// the map is centred, which can differ after a map selection.
        /// </summary>
        Position usersPosition;
        Position targetLocation;

        /// <summary>
        /// Set from VenueSearchMessage; null or empty means the list is sorted by distance instead
        /// of by fuzzy name match.
        /// </summary>
        string lastSearch;
        /// <summary>
        /// Holds a scanned code between OnScannerMessage and the next ViewAppearing, which is where
        /// it is processed.
        /// </summary>
        string scannerMessage;

        IList<CategoriesResponse> allCategories = null;
        /// <summary>
        /// Every entry from the last successful fetch, including hidden ones; all availability,
        /// distance and favourite updates are applied here before filtering.
        /// </summary>
        IList<VenueEntry> originalVenuesList = new List<VenueEntry>();
        IList<VenueEntry> filteredVenuesList = new List<VenueEntry>();

        BitmapDescriptor mapIcon;
        /// <summary>
        /// Both start at DateTime.MinValue, so the first appearance always fetches venues and a
        /// resume without a recorded sleep always counts as a long absence.
        /// </summary>
        DateTime lastVenueUpdate;
        DateTime timeWhenSleep;

        public ObservableCollection<Pin> Pins { get; set; }

        public IMvxCommand<VenueEntry> OnToggleFavouriteCommand { get; private set; }

        public HomeViewModel(IMvxLogProvider logProvider,
                             ILocationService locationService,
                             IMvxMessenger messenger,
                             IVenueService venueService,
                             IUserDialogs userDialogs,
                             IMvxNavigationService navigationService,
                             IAuthenticationService authenticationService,
                             IKeyboardService keyboardService,
                             IPopupNavigation popupNavigation,
                             ICartService cartService) : base(logProvider, navigationService)
        {
            this.locationService = locationService;
            this.messenger = messenger;
            this.venueService = venueService;
            this.authenticationService = authenticationService;
            this.keyboardService = keyboardService;
            this.popupNavigation = popupNavigation;
            this.cartService = cartService;
            this.userDialogs = userDialogs;
            Venues = new NC<MvxObservableCollection<VenueEntry>>(new MvxObservableCollection<VenueEntry>());
            IsFindingVenues = new NC<bool>();
            IsMyLocationEnabled = new NC<bool>();
            InitialCameraUpdate = new NC<CameraUpdate>();
            MapButtonsRowHeight = new NC<GridLength>(new GridLength(56));
            MapRowHeight = new NC<GridLength>(new GridLength(1, GridUnitType.Star));
            VenueSearchActive = new NC<bool>();
            // Search focus drives the layout: OnVenueSearchFocus collapses the map rows while the
            // search field is active.
            VenueSearchActive.Changed += OnVenueSearchFocus;
            OnToggleFavouriteCommand = new MvxCommand<VenueEntry>(OnToggleFavourite);

            // Placeholder camera target at zoom 15 until ViewAppearing replaces it with the
            // location service's latest position.
            usersPosition = new Position(52.4862, 1.8904); // Initial camera POV
            targetLocation = usersPosition;
            InitialCameraUpdate.Value = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(usersPosition.Latitude, usersPosition.Longitude), 15));
            NavBarBackButtonVisible = false;
            NavBarHelpButtonVisible = true;
            NavBarCameraButtonVisible = true;

            lastVenueUpdate = DateTime.MinValue;
            timeWhenSleep = DateTime.MinValue;

            UpdateTimerInterval = 60 * 1000;

            Title = "fenlerel";
        }

        public override Task Initialize()
        {
            // Loaded once here, before any fetch, because GetVenues assigns it to every pin it
            // builds.
            mapIcon = BitmapDescriptorFactory.FromBundle("icon_map_marker");

            // Events may have included scanner codes
            scannerMessageToken = messenger.Subscribe<ScannerMessage>(OnScannerMessage);
            // Category, venue and scanner subscriptions live for the view model's whole lifetime,
            // unlike the location and search subscriptions taken in ViewAppearing.
            categoryMessageToken = messenger.Subscribe<CategoryMessage>(OnCategoryMessage);
            venueMessageToken = messenger.Subscribe<VenueMessage>(OnVenueMessage);

            // Builds the favourite chips from the cart service's stored favourites and applies the
            // current filter highlight.
            UpdateCategoryFavourites(cartService.CategoryFavourites());

            EnableUpdateTimer = true;

            return base.Initialize();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Location and search messages are only wanted while the screen is visible;
            // ViewDisappearing unsubscribes both and stops location listening.
            locationMessageToken = messenger.Subscribe<LocationMessage>(OnLocationMessage);
            venueSearchMessageToken = messenger.Subscribe<VenueSearchMessage>(OnVenueSearchMessage);

            usersPosition = new Position(locationService.LatestPosition.Latitude, locationService.LatestPosition.Longitude);
            InitialCameraUpdate.Value = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(usersPosition.Latitude, usersPosition.Longitude), 15));

            // Started without awaiting so appearing is not blocked by the venue fetch or the
            // filter pass.
            MvxTaskCreate(ViewAppearingAsync());

            // A code scanned while this screen was covered is handled only once it reappears.
            if (!String.IsNullOrEmpty(scannerMessage))
            {
                // Scanned terminal code, terminal view displayed on top of event view
                MvxTaskCreate(ProcessScannerCode());
            }
        }

        private async Task ViewAppearingAsync()
        {
            await locationService.StartListening();

            // Example: last fetch at 10:00 and reappearing at 11:05 gives 1.08 hours, so the list
            // is refetched; at 10:40 only distances, availability and the filter are refreshed on
            // the cached entries.
            if (DateTime.Now.Subtract(lastVenueUpdate).TotalHours > 1) // Get venue list when we may have changed time periods
            {
                await GetVenues();
            }
            else
            {
                UpdateDistances(originalVenuesList);
                UpdateVenueAvailability(originalVenuesList);
                await ApplySearchAndFilter();
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            messenger.Unsubscribe<LocationMessage>(locationMessageToken);
            messenger.Unsubscribe<VenueSearchMessage>(venueSearchMessageToken);
            locationService.StopListening();
        }

        /// <summary>
        /// Refreshes open/closed and hidden flags against the current time, skipped while a fetch
        /// is rebuilding originalVenuesList so the old list is not touched mid-replace.
        /// </summary>
        public override void Update()
        {
            if (ViewModelVisible && !gettingVenues)
            {
                UpdateVenueAvailability(originalVenuesList);
            }
        }

        /// <summary>
        /// Every chip starts unselected; UpdateCategorySelection then re-applies the highlight from
        /// the stored filters.
        /// </summary>
        private void UpdateCategoryFavourites(List<CategoriesResponse> categories)
        {
            CategoryFavs.ReplaceWith(categories.ConvertAll<CategoryFavourite>(item => new CategoryFavourite { Category = item, IsSelected = false }));
            UpdateCategorySelection();
        }

        private void UpdateCategorySelection()
        {
            var categoryFilters = cartService.CategoryFilters();
            // Example: filters [A] selects the chip whose CategoryEntityID is A; filters [A, B],
            // an empty list or null clear every chip.
            SingleCategorySelection.Value = categoryFilters != null && categoryFilters.Count == 1;

            if (CategoryFavs != null)
            {
                if (SingleCategorySelection.Value)
                {
                    var selection = categoryFilters.First();
                    foreach (var cat in CategoryFavs)
                    {
                        cat.IsSelected = cat.Category.CategoryEntityID == selection;
                    }
                }
                else
                {
                    foreach (var cat in CategoryFavs)
                    {
                        cat.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// A favourites change re-reads the flags and re-sorts, since favourites are ordered first
        /// in every filter branch.
        /// </summary>
        private void OnVenueMessage(VenueMessage message)
        {
            if (message.Reason == VenueMessage.ReasonCode.VenueFavouritesChanged)
            {
                UpdateVenueFavourites();
                UpdateVenueAvailability(originalVenuesList);
                MvxTaskCreate(ApplySearchAndFilter());
            }
        }

        private void OnCategoryMessage(CategoryMessage message)
        {
            switch (message.Reason)
            {
                // A filter change can alter which venues pass the category test, so selection,
                // availability and the visible list are all recomputed.
                case CategoryMessage.ReasonCode.CategoriesChanged:
                {
                    UpdateCategorySelection();
                    UpdateVenueAvailability(originalVenuesList);
                    MvxTaskCreate(ApplySearchAndFilter());
                    break;
                }

                // Only the chip strip is rebuilt here; the venue list does not depend on favourite
                // categories.
                case CategoryMessage.ReasonCode.CategoryFavouritesChanged:
                {
                    UpdateCategoryFavourites(cartService.CategoryFavourites());
                    break;
                }
            }
        }

        public override void OnLifecycleMessage(LifecycleMessage message)
        {
            switch (message.Reason)
            {
                case LifecycleMessage.ReasonCode.Sleep:
                {
                    timeWhenSleep = DateTime.Now;
                    break;
                }

                case LifecycleMessage.ReasonCode.Resume:
                {
                    // Example: asleep 45 seconds, so firstTimeFlow is reset, the map re-centres on
                    // the last fix and venues are refetched; asleep 10 seconds, so only
                    // availability is refreshed.
                    if (DateTime.Now.Subtract(timeWhenSleep).TotalSeconds > 30)
                    {
                        firstTimeFlow = true;
                        CenterOnMyLocation();
                        MvxTaskCreate(GetVenues());
                    }
                    UpdateVenueAvailability(originalVenuesList);
                    break;
                }
            }
        }

        /// <summary>
        /// Tapping the chip that is the sole active filter clears the filter; tapping any other
        /// chip makes it the sole filter, replacing any multi-category selection. Only the stored
        /// filter changes here, and the chips are redrawn by UpdateCategorySelection when a
        /// CategoriesChanged message arrives.
        /// </summary>
        public void OnCategoryFavourite(CategoryFavourite category)
        {
            var filters = cartService.CategoryFilters();

            if (filters != null && filters.Count == 1 && filters[0] == category.Category.CategoryEntityID)
            {
                cartService.SetCategoryFilter(null);
            }
            else
            {
                cartService.SetCategoryFilter(new List<Guid>() { category.Category.CategoryEntityID });
            }
        }

        /// <summary>
        /// Only the code is stored; navigation waits for ViewAppearing, which runs
        /// ProcessScannerCode.
        /// </summary>
        private void OnScannerMessage(ScannerMessage message)
        {
            if (message.Reason == ScannerMessage.ReasonCode.ScannedCode)
            {
                scannerMessage = message.Code;
            }
        }

        private async Task ProcessScannerCode()
        {
            // Example: "TERMINAL 123" yields the ID "123" after the prefix and its trailing space
            // are removed.
            if (scannerMessage.Contains("TERMINAL"))
            {
                var terminalID = scannerMessage.Replace("TERMINAL ", "");
                var terminal = await cartService.GetTerminalById(terminalID);
                if (terminal != null)
                {
                    // The terminal's venue must be in the currently loaded list; if it is not, no
                    // page is opened.
                    var entry = originalVenuesList.FirstOrDefault(item => item.Venue.Id == terminal.VenueEntityID);
                    if (entry != null)
                    {
                        // Same routing rule as VenueSelected: venues with events, or flagged to
                        // always show them, open the event page first.
                        if (entry.Venue.EventCount > 0 || entry.Venue.AlwaysShowEvents)
                        {
                            // Display event page, with terminal dialog next page down
                            await NavigationService.Navigate<EventViewModel, VenueResponse>(entry.Venue);
                        }
                        else
                        {
                            // Display terminal dialog
                            await NavigationService.Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel { Venue = entry.Venue, Terminals = new List<Terminal> { terminal } });
                        }
                    }
                }
                // Cleared so the same code is not processed again on the next appearance.
                scannerMessage = null;
            }
        }

        public override void OnCameraButtonPressed()
        {
            NavigationService.Navigate<ScannerViewModel>();
        }

        private void OnVenueSearchFocus(object sender, EventArgs e)
        {
            // Zero heights hide the map and its button row while searching; 56 and one star
            // restore them.
            MapButtonsRowHeight.Value = VenueSearchActive.Value ? new GridLength(0) : new GridLength(56);
            MapRowHeight.Value = VenueSearchActive.Value ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
        }

        public async Task OnCategory()
        {
            await DisplayPopup<Views.CategoryPage, CategoryViewModel>(this);
        }

        public async Task OnFavouriteCategories()
        {
            // A result with fewer than five categories is treated as a failed load, and the popup
            // is not shown.
            var cats = await cartService.GetCategories(false);
            if (cats.Count < 5)
            {
                await userDialogs.AlertAsync("Could not load categories, please try again later.", "Error", "Ok");
                return;
            }

            await DisplayPopup<Views.CategoryFavouritesPage, CategoryFavouritesViewModel>(this);
        }

        #region Core methods

        /// <summary>
        /// navigateToVenue blocks re-entry into VenueSelected during a navigation. firstTimeFlow
        /// marks that the next GPS fix should centre the map and fully re-filter. gettingVenues
        /// blocks overlapping fetches. filterDirty records a filter request that arrived while a
        /// pass was running.
        /// </summary>
        bool navigateToVenue = false;
        bool firstTimeFlow = true;
        bool gettingVenues = false;
        bool filterDirty = false;

        /// <summary>
        /// Counts one, acquired with a zero timeout in ApplySearchAndFilter, so at most one filter
        /// pass runs and later callers mark filterDirty instead of waiting.
        /// </summary>
        private SemaphoreSlim filterSemaphore = new SemaphoreSlim(1, 1);

        public void OnLocationMessage(LocationMessage message)
        {
            switch (message.Reason)
            {
                case LocationMessage.ReasonCode.GpsUpdate:
                {
                    usersPosition = new Position(message.Latitude, message.Longitude);
                    Log.Trace($"Received GPR update {usersPosition.Latitude}, {usersPosition.Longitude}");
                    // Written only on change, so property-changed notifications are not raised on
                    // every fix.
                    if (IsMyLocationEnabled.Value != locationService.HasPermissions)
                    {
                        IsMyLocationEnabled.Value = locationService.HasPermissions;
                    }
                    if (firstTimeFlow)
                    {
                        CenterOnTargetLocation(usersPosition);
                    }
                    // The first fix re-sorts the full list by the new distances; later fixes only
                    // refresh distance text on the visible entries, leaving order unchanged until
                    // another filter pass runs.
                    if (firstTimeFlow)
                    {
                        UpdateDistances(originalVenuesList);
                        MvxTaskCreate(ApplySearchAndFilter());
                    }
                    else
                    {
                        UpdateDistances(Venues.Value);
                    }
                    break;
                }

                // A map pick moves the search centre; since UpdateDistances uses the GPS fix when
                // permissions are granted, distances then stay measured from the user rather than
                // the picked point.
                case LocationMessage.ReasonCode.MapSelection:
                {
                    Log.Trace($"Received map selection {message.Latitude}, {message.Longitude}");
                    CenterOnTargetLocation(new Position(message.Latitude, message.Longitude));
                    UpdateDistances(originalVenuesList);
                    MvxTaskCreate(ApplySearchAndFilter());
                    break;
                }
            }
            // Cleared after any location message, including a map selection, so only the very
            // first message gets the first-fix handling.
            firstTimeFlow = false;
        }

        public void CenterOnTargetLocation(Position position)
        {
            // Moving the target changes where the next GetVenues searches, not just where the map
            // looks.
            targetLocation = position;
            MoveMapTo(position.Latitude, position.Longitude, 15);
        }

        /// <summary>
        /// Recentres on the last GPS fix and re-sorts; it does not refetch, so the venue set stays
        /// the one fetched around the previous target.
        /// </summary>
        public void CenterOnMyLocation()
        {
            CenterOnTargetLocation(usersPosition);
            UpdateDistances(originalVenuesList);
            MvxTaskCreate(ApplySearchAndFilter());
        }

        public async Task VenueSelected(VenueEntry entry)
        {
            // A second selection while the first navigation is still awaited returns immediately,
            // which stops double taps from pushing two pages.
            if (navigateToVenue)
            {
                return;
            }
            navigateToVenue = true;
            var venue = entry.Venue;
            MoveMapTo(venue.Latitude, venue.Longitude, 15);
            if (venue.EventCount > 0 || venue.AlwaysShowEvents)
            {
                await NavigationService.Navigate<EventViewModel, VenueResponse>(venue);
            }
            else
            {
                // More than one available terminal opens the collection-point chooser; exactly one
                // opens that terminal directly; none still opens the terminal page with a null
                // list.
                var terminals = GetAvailableTerminalsForVenue(venue);
                if (terminals.Count > 1)
                {
                    await NavigationService.Navigate<CollectionPointViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel { Venue = venue, Terminals = null, EventGuid = venue.Event?.EventEntityID });
                }
                else if (terminals.Count > 0)
                {
                    await NavigationService.Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel { Venue = venue, Terminals = terminals, EventGuid = venue.Event?.EventEntityID });
                }
                else
                {
                    await NavigationService.Navigate<TerminalViewModel, VenueTerminalSelectionModel>(new VenueTerminalSelectionModel { Venue = venue, Terminals = null, EventGuid = venue.Event?.EventEntityID });
                }
            }
            navigateToVenue = false;
        }

        /// <summary>
        /// Only terminals whose schedule reports Closed right now are dropped; Open and every other
        /// state, such as opening later, count as available.
        /// </summary>
        private List<Terminal> GetAvailableTerminalsForVenue(VenueResponse venue)
        {
            var terminals = new List<Terminal>();
            if (venue.Terminals == null)
            {
                return terminals;
            }
            foreach (var terminal in venue.Terminals)
            {
                var availability = ScheduleInstance.GetScheduleAvailability(terminal.ScheduleInstances, DateTime.Now);
                switch (availability)
                {
                    case ScheduleAction.Closed: break;
                    case ScheduleAction.Open: terminals.Add(terminal); break; // Open until
                    default: terminals.Add(terminal); break; // Opens at
                }
            }
            return terminals;
        }

        /// <summary>
        /// The stored favourites are toggled here; entry flags and ordering are refreshed when the
        /// venue service sends VenueFavouritesChanged.
        /// </summary>
        public void OnToggleFavourite(VenueEntry entry)
        {
            // Edits the stored set in place and writes it back; entry flags are left to the
            // VenueFavouritesChanged handler as the summary describes.
            var favs = venueService.GetVenueFavourites();
            if (favs.Contains(entry.Venue.Id))
            {
                favs.Remove(entry.Venue.Id);
            }
            else
            {
                favs.Add(entry.Venue.Id);
            }
            venueService.SetVenueFavourites(favs);
        }

        public void RefreshVenues()
        {
            MvxTaskCreate(GetVenues());
        }

        private async Task GetVenues()
        {
            // A fetch already in flight wins; this call returns without queuing another.
            if (gettingVenues)
            {
                return;
            }

            gettingVenues = true;
            Log.Trace("GetVenues");

            IsFindingVenues.Value = true;
            try
            {
                // Categories are refreshed alongside venues on each fetch.
                allCategories = await cartService.GetCategories(false);
                IList<VenueResponse> venues = await venueService.GetVenues(targetLocation.Latitude, targetLocation.Longitude);
                // A null result keeps the previous list and lastVenueUpdate, so the next
                // appearance within the hour will not retry.
                if (venues != null)
                {
                    // Each fetch builds fresh entries, so flags set on the old entries are lost
                    // and must be recomputed by the three calls that follow.
                    originalVenuesList = new List<VenueResponse>(venues).ConvertAll(item =>
                        new VenueEntry
                        {
                            Venue = item,
                            Distance = item.Distance,
                            IsFavourite = false,
                            Subtitle = SubtitleForVenue(item),
                            VenuePin = new Pin
                            {
                                Type = PinType.Place,
                                Position = new Position(item.Latitude, item.Longitude),
                                Label = item.Name,
                                Icon = mapIcon,
                            }
                        }
                    );

                    // Availability, distances and favourites must be set before filtering, because
                    // the filter reads IsHidden and IsFavourite and sorts by DistanceMeters.
                    UpdateVenueAvailability(originalVenuesList);
                    UpdateDistances(originalVenuesList);
                    UpdateVenueFavourites();

                    MvxTaskCreate(ApplySearchAndFilter());
                    lastVenueUpdate = DateTime.Now;
                }
            }
            finally
            {
                // Reset in finally so a failed fetch does not leave the spinner on or block later
                // fetches.
                IsFindingVenues.Value = false;
                gettingVenues = false;
            }
        }

        /// <summary>
        /// Rules per venue: a null terminal list gives open and visible; an empty list gives closed
        /// but visible; otherwise a venue is hidden unless some terminal is open or in preorder,
        /// and is marked closed unless some terminal is open.
        /// </summary>
        private void UpdateVenueAvailability(IList<VenueEntry> venues)
        {
            if (venues == null)
            {
                return;
            }

            foreach (var entry in venues)
            {
                bool isClosed, isHidden;
                if (entry.Venue.Terminals != null)
                {
                    // An empty terminal list reads as closed but still listed, unlike a null list,
                    // which is treated as always open.
                    if (entry.Venue.Terminals.Count > 0)
                    {
                        var preorder = false;
                        var open = false;
                        foreach (var terminal in entry.Venue.Terminals)
                        {
                            var availability = ScheduleInstance.GetScheduleAvailability(terminal.ScheduleInstances, DateTime.Now);
                            // States other than Open and Preorder, such as Closed, leave both
                            // flags unchanged.
                            switch (availability)
                            {
                                case ScheduleAction.Open:
                                    open = true;
                                    break; // Open until
                                case ScheduleAction.Preorder:
                                    preorder = true;
                                    break; // Opens at
                            }
                        }

                        // Example: terminals in Preorder and Closed give open false and preorder
                        // true, so the venue is listed but marked closed; all Closed gives hidden.
                        isClosed = !open;
                        isHidden = !(preorder || open);
                    }
                    else
                    {
                        isClosed = true;
                        isHidden = false;
                    }
                }
                else
                {
                    isClosed = false;
                    isHidden = false;
                }

                entry.IsClosed = isClosed;
                entry.IsHidden = isHidden;
            }
        }

        private void UpdateVenueFavourites()
        {
            var favs = venueService.GetVenueFavourites();
            // Reads the favourites once and flags every loaded entry, hidden ones included, so
            // they are correct if they become visible later.
            foreach (var item in originalVenuesList)
            {
                item.IsFavourite = favs.Contains(item.Venue.Id);
            }
        }

        private async Task ApplySearchAndFilter()
        {
            // A zero timeout never waits: if a pass is running, this call only sets filterDirty so
            // that pass loops again.
            if (await filterSemaphore.WaitAsync(0))
            {
                if (originalVenuesList != null)
                {
                    // Sorting, including fuzzy matching, runs on a worker thread; only the
                    // collection replace is marshalled back to the main thread.
                    await Task.Run(async () =>
                    {
                        do
                        {
                            List<VenueEntry> filtered;
                            // Cleared at the start of each pass so a request arriving during this
                            // pass forces another iteration with fresh inputs.
                            filterDirty = false;
                            var filters = cartService.CategoryFilters();
                            if (String.IsNullOrEmpty(lastSearch))
                            {
                                if (filters != null)
                                {
                                    // Venues with no categories always pass; others need at least
                                    // one category in the filter list. A non-null empty filter
                                    // list therefore shows only venues with no categories.
                                    filtered =
                                        (from item in originalVenuesList
                                         where item.IsHidden == false && (item.Venue.Categories == null || item.Venue.Categories.Intersect(cartService.CategoryFilters()).Any())
                                         orderby item.IsFavourite descending, item.Venue.DistanceMeters ascending
                                         select item).ToList();
                                }
                                else
                                {
                                    filtered =
                                        (from item in originalVenuesList
                                         where item.IsHidden == false
                                         orderby item.IsFavourite descending, item.Venue.DistanceMeters ascending
                                         select item).ToList();
                                }
                            }
                            else
                            {
                                // With a search term, favourites still come first, then venues
                                // ordered by fuzzy similarity of their name to the term, highest
                                // first.
                                if (filters != null)
                                {
                                    filtered =
                                       (from item in originalVenuesList
                                        where item.IsHidden == false && (item.Venue.Categories == null || item.Venue.Categories.Intersect(cartService.CategoryFilters()).Any())
                                        orderby item.IsFavourite descending, lastSearch.FuzzyMatch(item.Venue.Name) descending
                                        select item).ToList();
                                }
                                else
                                {
                                    filtered =
                                       (from item in originalVenuesList
                                        where item.IsHidden == false
                                        orderby item.IsFavourite descending, lastSearch.FuzzyMatch(item.Venue.Name) descending
                                        select item).ToList();
                                }
                            }

                            // A result computed while a newer request arrived is discarded rather
                            // than shown briefly and then replaced.
                            if (!filterDirty)
                            {
                                await MainThread.InvokeOnMainThreadAsync(() =>
                                {
                                    Venues.Value.ReplaceWith(filtered);
                                    UpdatePins();
                                });
                            }
                        }
                        while (filterDirty == true);
                    });
                }
                filterSemaphore.Release();
                // A request marked after the pass's last check would otherwise be lost.
                if (filterDirty && originalVenuesList != null)
                {
                    await ApplySearchAndFilter();
                }
            }
            else
            {
                // The running pass sees this flag at its loop check and recomputes with the latest
                // search and filters.
                filterDirty = true;
            }
        }

        string SubtitleForVenue(VenueResponse venue)
        {
            return venue.Description;
        }

        /// <summary>
        /// Runs for every search message, relying on the dirty flag to merge rapid keystrokes into
        /// fewer published passes.
        /// </summary>
        public void OnVenueSearchMessage(VenueSearchMessage message)
        {
            lastSearch = message.Search;
            MvxTaskCreate(ApplySearchAndFilter());
        }

        private void UpdatePins()
        {
            // Pins is assigned by the view; until then there is nothing to update.
            if (Pins == null) return;

            Pins.Clear();
            if (Venues.Value == null) return;

            try
            {
                // Pins mirror the filtered list exactly, so hidden and filtered-out venues get no
                // marker.
                foreach (var ven in Venues.Value)
                {
                    Pins.Add(ven.VenuePin);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }

        }

        private void UpdateDistances(IList<VenueEntry> venues)
        {
            // Distances are measured from the GPS fix when permissions are granted, otherwise from
            // the target location, which may be the placeholder start position.
            var centerPos = locationService.HasPermissions ? new Location(usersPosition.Latitude, usersPosition.Longitude) : new Location(targetLocation.Latitude, targetLocation.Longitude);

            foreach (var item in venues)
            {
                // Example: 1.609 km times 1000 gives 1609 metres, times 0.000621 gives 0.999,
                // formatted as "1.0 miles".
                item.Venue.DistanceMeters = centerPos.CalculateDistance(item.Venue.Latitude, item.Venue.Longitude, DistanceUnits.Kilometers) * 1000;
                item.Venue.Distance = (item.Venue.DistanceMeters * 0.000621f).ToString("N1") + " miles";
                // Copied to the entry as well as the response, since the entry's Distance is the
                // bound property that raises change notifications.
                item.Distance = item.Venue.Distance;
            }
        }

        private void MoveMapTo(double latitude, double longitude, double zoom = 1)
        {
            // Assigning InitialCameraUpdate keeps it matching the animated camera as well as
            // moving the map.
            var cameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(latitude, longitude), zoom));
            InitialCameraUpdate.Value = cameraUpdate;
            AnimateCameraRequest.AnimateCamera(cameraUpdate);
        }


        #endregion
    }
}
