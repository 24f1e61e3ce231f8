/*
 * Client-side ordering service: it fetches terminals, events, menus, pre-order slots, tables and
 * past orders from the server, keeps one in-memory cart per terminal, builds and submits order
 * requests, and manages the category list together with the user's category filter and favourites.
 * Anonymous reads go through the base SendRequestAsync, while order placement and order history go
 * through the authentication service's SendRequestAuthAsync. GetMenu also serves
 * PopulateFromOrderViewModel, which rebuilds a cart from a past order. The category filter and
 * favourites live in fields that the constructor restores from Preferences and the setters write
 * back, and changes are announced through the messenger. Default favourites are derived from
 * categoryCache, so GetCategories has to have loaded categories before CategoryFavourites can
 * return anything but an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Requests;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using Fenlerel.Mobile.v2.Helpers;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;
using Newtonsoft.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Logging;
using System.Diagnostics;

namespace Fenlerel.Mobile.v2.Services
{
    /// <summary>
    /// Carts, the category cache, the filter and the favourites are all instance state, so every
    /// caller holding the same instance sees the same carts and category choices.
    /// </summary>
    public class CartService : BaseHttpService, ICartService
    {
        /// <summary>
        /// Preferences keys under which the filter and the favourites are stored as JSON; renaming
        /// them leaves values users already saved unread.
        /// </summary>
        const string categoryFilterKey = "category_filter";
        const string categoryFavouritesKey = "category_favourites";


        IMvxLog log;
        IMvxMessenger messenger;
        /// <summary>
        /// Used for every call that needs the signed-in user: placing orders and reading, listing
        /// or hiding past orders.
        /// </summary>
        IAuthenticationService authenticationService;
        IAnalyticsService analyticsService;
        

        /// <summary>
        /// One cart per terminal, held only in memory: GetCart creates it on first use and
        /// ClearCart removes it.
        /// </summary>
        private List<CartModel> carts = new List<CartModel>();
        /// <summary>
        /// Selected category IDs; null means no filter, and in that case SetCategoryFilter also
        /// removes the stored key.
        /// </summary>
        private List<Guid> categoryFilter;
        /// <summary>
        /// The user's favourites, or null when none have been set or restored; null makes
        /// CategoryFavourites compute defaults from categoryCache instead.
        /// </summary>
        private List<CategoriesResponse> categoryFavourites = null;
        /// <summary>
        /// Matched by substring against cached category names in CategoryFavourites, in this order,
        /// so earlier names come first in the default list.
        /// </summary>
        private string[] defaultFavourites = new string[] { "Pubs and Bars", "Coffee Shops", "Cafes", "Restaurants", "Takeaways" };
        /// <summary>
        /// Names compared exactly, after the coming-soon suffix is stripped, in
        /// UpdateAndFilterCategories; matching categories are dropped from its result.
        /// </summary>
        private string[] removeCategories = new string[] { "Pet Care", "Places of Worship", "Services", "Commercial", "Trades People", "Markets", "Wholesale", "Retail", "Theme Parks", "Events", "Attractions", "Health Care" };
        /// <summary>
        /// Last non-empty category list returned by the server; it stays null until GetCategories
        /// gets one.
        /// </summary>
        private List<CategoriesResponse> categoryCache;

        /// <summary>
        /// A missing key leaves the field null, and JSON that fails to parse is also turned into
        /// null, so a corrupt saved value behaves as if nothing had been saved.
        /// </summary>
        public CartService(IMvxLogProvider logProvider, IMvxMessenger messenger, IAuthenticationService authenticationService, IAnalyticsService analyticsService)
        {
            log = logProvider.GetLogFor<CartService>();
            this.messenger = messenger;
            this.authenticationService = authenticationService;
            this.analyticsService = analyticsService;

            var categoryFilterSaved = Preferences.Get(categoryFilterKey, null);
            if (categoryFilterSaved != null)
            {
                try
                {
                    categoryFilter = JsonConvert.DeserializeObject<List<Guid>>(categoryFilterSaved);
                }
                catch
                {
                    categoryFilter = null;
                }
            }

            var categoryFavouritesSaved = Preferences.Get(categoryFavouritesKey, null);
            if (categoryFavouritesSaved != null)
            {
                try
                {
                    categoryFavourites = JsonConvert.DeserializeObject<List<CategoriesResponse>>(categoryFavouritesSaved);
                }
                catch
                {
                    categoryFavourites = null;
                }
            }
        }

        #region Terminals

        /// <summary>
        /// Terminals for a venue, with placeholder images filled in; a null response is passed
        /// through ProcessTerminals, which ignores it, and returned as null.
        /// </summary>
        public async Task<IList<Terminal>> GetTerminals(string venueId)
        {
            var (terminals, messages) = await SendRequestAsync<Terminal[]>(EndPointHelper.GenerateGetTerminalsEndPoint(venueId), HttpMethod.Get);
            ProcessTerminals(terminals);

            if (terminals != null)
            {
                log.Trace("GetTerminals: received {0} entries", terminals?.Length);
            }
            else
            {
                log.Trace("GetTerminals: received null");
            }
            return terminals;
        }

        /// <summary>
        /// Returns the server's list as is, or null when the request yields no data.
        /// </summary>
        public async Task<IList<ScheduleInstance>> GetScheduleInstancesForTargetId(string terminalId)
        {
            var (scheduleInstances, messages) = await SendRequestAsync<IList<ScheduleInstance>>(EndPointHelper.GenerateGetScheduleInstancesForTargetIdEndpoint(terminalId), HttpMethod.Get);

            return scheduleInstances;
        }

        /// <summary>
        /// Replaces the terminal's schedule instances in place; on a null response the old
        /// instances are kept and false is returned, while an empty list counts as success.
        /// </summary>
        public async Task<bool> RefreshTerminalScheduleInstances(Terminal terminal)
        {
            var scheduleInstances = await GetScheduleInstancesForTargetId(terminal.TerminalEntityID.ToString());
            if (scheduleInstances != null)
            {
                terminal.ScheduleInstances = scheduleInstances;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty lists are skipped; null entries inside the list are left to
        /// ProcessTerminal, which ignores them.
        /// </summary>
        private void ProcessTerminals(IList<Terminal> terminals)
        {
            if (terminals == null || terminals.Count == 0)
                return;

            foreach (var terminal in terminals)
            {
                ProcessTerminal(terminal);
            }
        }

        private void ProcessTerminal(Terminal terminal)
        {
            if (terminal == null)
                return;

            //Assigns default placeholder images if missing
            if (terminal.ThumbnailImage == null)
                terminal.ThumbnailImage = "icon_placeholder";
            if (terminal.Image == null)
                terminal.Image = "icon_placeholder";
        }

        /// <summary>
        /// ProcessTerminal ignores null, so a failed request simply returns null here.
        /// </summary>
        public async Task<Terminal> GetTerminalById(string terminalId)
        {
            var (terminal, messages) = await SendRequestAsync<Terminal>(EndPointHelper.GenerateGetTerminalByIdEndpoint(terminalId), HttpMethod.Get);

            ProcessTerminal(terminal);

            return terminal;
        }

        /// <summary>
        /// The null-conditional in the trace means a null response logs an empty count rather than
        /// throwing.
        /// </summary>
        public async Task<IList<Terminal>> GetTerminalsForEvent(string eventId)
        {
            var (terminals, messages) = await SendRequestAsync<Terminal[]>(EndPointHelper.GenerateGetTerminalsForEventEndPoint(eventId), HttpMethod.Get);
            ProcessTerminals(terminals);

            log.Trace("GetTerminalsForEvent: received {0} entries", terminals?.Length);
            return terminals;
        }

        #endregion

        #region Events

        public async Task<IList<EventResponse>> GetEvents(string venueId)
        {
            var (events, messages) = await SendRequestAsync<IList<EventResponse>>(EndPointHelper.GenerateGetEventsEndPoint(venueId), HttpMethod.Get);

            log.Trace("GetEvents: received {0} entries", events?.Count);
            return events;
        }

        /// <summary>
        /// True only when the pre-order window contains dateTime while the schedule reports Close
        /// for that time, meaning the customer can pre-order but cannot order now; a null event
        /// gives false.
        /// </summary>
        public bool IsPreOrderOnly(EventResponse eventResponse, DateTime dateTime)
        {
            if (eventResponse == null)
                return false;

            var preOrderAvailable = IsPreOrderAvailable(eventResponse, dateTime);
            var instantPayAvailable = ScheduleInstance.GetScheduleAvailability(eventResponse.ScheduleInstances, dateTime, false) != ScheduleAction.Close;

            return preOrderAvailable && !instantPayAvailable;
        }

        /// <summary>
        /// The window is half-open and compared in UTC: start &lt;= t &lt; end. With start 10:00Z
        /// and end 12:00Z, 11:59Z is inside and 12:00Z is not. A null event or a missing start or
        /// end gives false.
        /// </summary>
        public bool IsPreOrderAvailable(EventResponse eventResponse, DateTime dateTime)
        {
            // A local or unspecified dateTime is converted to UTC here; a UTC value passes through
            // unchanged.
            var dateTimeUTC = dateTime.ToUniversalTime();
            bool preOrderAvailable = false;
            if (eventResponse != null
                && eventResponse.PreOrdersStartDate != null
                && eventResponse.PreOrdersEndDate != null
                && eventResponse.PreOrdersStartDate.Value <= dateTimeUTC
                && dateTimeUTC < eventResponse.PreOrdersEndDate.Value)
            {
                preOrderAvailable = true;
            }
            return preOrderAvailable;
        }

        #endregion

        #region Products

        /// <summary>
        /// Fetches the menu through the endpoint built without an event ID and logs success or
        /// failure with the elapsed time; within this class it is called only as GetMenu's
        /// fallback.
        /// </summary>
        private async Task<MenuViewModel> GetMenuOld(string terminalId)
        {
            // The stopwatch spans only the request, so the logged time excludes the analytics work
            // that follows.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var (menu, messages) = await SendRequestAsync<MenuViewModel>(EndPointHelper.GenerateGetMenuEndpointOld(terminalId), HttpMethod.Get);
            watch.Stop();

            if (menu != null)
            {
                var eve = new Dictionary<string, string>
                {
                    [IAnalyticsService.paramGuid] = terminalId,
                    [IAnalyticsService.paramTime] = watch.ElapsedMilliseconds.ToString(),
                };
                analyticsService.LogEvent(IAnalyticsService.getMenuSuccess, eve);

                foreach (var cat in menu.Categories)
                {
                    foreach (var product in cat.Products)
                    {
                        var image = product.Image;
                    }
                }
            }
            else
            {
                // The first server message text becomes the logged error, with a fixed text when
                // the server sent none.
                var message = (messages != null && messages.Count > 0)
                   ? messages[0].text
                   : "GetMenus failed, unknown reason";

                var evf = new Dictionary<string, string>
                {
                    [IAnalyticsService.paramGuid] = terminalId,
                    [IAnalyticsService.paramTime] = watch.ElapsedMilliseconds.ToString(),
                    [IAnalyticsService.paramError] = message,
                };
                analyticsService.LogEvent(IAnalyticsService.getMenuFailed, evf);
            }

            return menu;
        }

        /// <summary>
        /// Fetches the terminal's menu for an optional event and reports the request time to
        /// analytics under the terminal ID.
        /// </summary>
        public async Task<MenuViewModel> GetMenu(string terminalId, string eventId)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var (menu, messages) = await SendRequestAsync<MenuViewModel>(EndPointHelper.GenerateGetMenuEndpoint(terminalId, eventId), HttpMethod.Get);
            watch.Stop();

            if (menu != null)
            {
                var eve = new Dictionary<string, string>
                {
                    [IAnalyticsService.paramGuid] = terminalId,
                    [IAnalyticsService.paramTime] = watch.ElapsedMilliseconds.ToString(),
                };
                analyticsService.LogEvent(IAnalyticsService.getMenuSuccess, eve);

                foreach (var cat in menu.Categories)
                {
                    foreach (var product in cat.Products)
                    {
                        var image = product.Image;
                    }
                }
            }
            else
            {
                // In UAT and debug builds a failed request is retried through GetMenuOld, whose
                // result is returned and which logs its own analytics, so this failure is not
                // logged separately; other builds log the failure and return null.
                if (GlobalSettings.Instance.IsUATBuild || GlobalSettings.Instance.IsDebugBuild)
                {
                    return await GetMenuOld(terminalId);
                }

                var message = (messages != null && messages.Count > 0)
                    ? messages[0].text
                    : "GetMenus failed, unknown reason";

                var evf = new Dictionary<string, string>
                {
                    [IAnalyticsService.paramGuid] = terminalId,
                    [IAnalyticsService.paramTime] = watch.ElapsedMilliseconds.ToString(),
                    [IAnalyticsService.paramError] = message,
                };
                analyticsService.LogEvent(IAnalyticsService.getMenuFailed, evf);
            }

            return menu;
        }

        #endregion

        #region Cart

        /// <summary>
        /// Repeated calls for the same terminal return the same cart instance, created empty on
        /// first use, until ClearCart removes it.
        /// </summary>
        public CartModel GetCart(Terminal terminal)
        {
            var cart = carts.FirstOrDefault(item => item.TerminalId == terminal.TerminalEntityID);

            if (cart == null)
            {
                cart = new CartModel(terminal);
                carts.Add(cart);
            }

            return cart;
        }

        /// <summary>
        /// Rebuilds cart contents from a past order; instant-pay orders carry only a total, so the
        /// cart is set up for instant pay with that total and no menu is fetched.
        /// </summary>
        public async Task<bool> PopulateFromOrderViewModel(CartModel cart, OrderViewModel order)
        {
            if (order.InstantPay)
            {
                cart.SetupInstantPay(order.Total);
                return true;
            }

            // The menu is loaded for the order's own terminal and event; if it cannot be loaded
            // the cart is left untouched and false is returned.
            var menu = await GetMenu(order.TerminalEntityID.ToString(), order.EventEntityID?.ToString());
            if (menu == null)
                return false;

            // Each order item must resolve against the current menu by ID string: its product,
            // every variant and every option. The first one not found returns false, and
            // quantities already set for earlier items stay in the cart.
            foreach (var orderItem in order.OrderItems)
            {
                var category = menu.Categories.FirstOrDefault(item => item.Products.Exists(x => x.Id.ToString() == orderItem.ProductId));
                if (category == null)
                    return false;

                var product = category.Products.FirstOrDefault(item => item.Id.ToString() == orderItem.ProductId);
                if (product == null)
                    return false;

                // Options from all variants of an item go into one flat list: a variant with
                // options A and B plus another with C gives [A, B, C]. An item with no options
                // passes null instead of an empty list.
                var options = new List<Guid>();
                foreach (var orderVariant in orderItem.ProductVariants)
                {
                    var variant = product.ProductVariants.FirstOrDefault(item => item.Id.ToString() == orderVariant.Id);
                    if (variant == null)
                        return false;

                    foreach (var orderOption in orderVariant.ProductOption)
                    {
                        var option = variant.ProductOption.FirstOrDefault(item => item.Id.ToString() == orderOption.Id);
                        if (option == null)
                            return false;

                        options.Add(new Guid(orderOption.Id));
                    }
                }

                cart.SetProductQuantity(new Guid(orderItem.ProductId), options.Count > 0 ? options : null, orderItem.Quantity);
            }

            return true;
        }

        /// <summary>
        /// Builds a PlaceOrderRequest from the cart and posts it with authentication, returning the
        /// new order ID with the server messages on success or null with the messages on failure.
        /// When the cart is neither instant pay nor holds items, nothing is sent and null with an
        /// empty list comes back.
        /// </summary>
        public async Task<(Guid? OrderId, List<Message> errors)> SubmitOrder(
            CartModel cart, 
            int securityCode,
            Guid? paymentCardId,
            DateTime? preOrderTimeUTC,
            Guid? eventId,
            Guid? addressEntityId,
            int customOption,
            string promotionCode)
        {
            var orderItems = cart.GenerateOrderItemRequest();

            PlaceOrderRequest orderRequest = null;
            // Instant-pay requests carry no items, a zero tip and delivery type 0, and are never
            // pre-orders, so preOrderTimeUTC and addressEntityId are not used here.
            if (cart.IsInstantPay)
            {
                // A securityCode of -1 marks fingerprint authentication: the request sends code 0
                // and sets isFingerAuthenticated, while any other value is sent unchanged with the
                // flag false.
                orderRequest = new PlaceOrderRequest
                {
                    deliveryType = "0",
                    orderTotal = cart.TotalPrice(),
                    additionalComments = cart.Comments,
                    terminalEntityID = cart.TerminalId,
                    tip = 0,
                    eventEntityID = eventId,
                    instantPay = true,
                    isPreOrder = false,
                    securityCode = securityCode == -1 ? 0 : securityCode,
                    paymentCardsEntityID = paymentCardId?.ToString(),
                    isFingerAuthenticated = securityCode == -1,
                    customOption = customOption,
                    promotionCode = promotionCode,
                };
            }
            else if (orderItems != null && orderItems.Count > 0)
            {
                // isPreOrder follows whether a pre-order time was given, and deliveryType is the
                // integer value of the cart's delivery type sent as a string.
                orderRequest = new PlaceOrderRequest
                {
                    orderItems = orderItems,
                    orderTotal = cart.TotalPrice(),
                    additionalComments = cart.Comments,
                    seatNumber = cart.SeatNumber,
                    tableNumber = cart.TableNumber,
                    room = cart.Room,
                    terminalEntityID = cart.TerminalId,
                    tip = cart.TipAmount(),
                    preOrderDeliveryTime = preOrderTimeUTC,
                    eventEntityID = eventId,
                    instantPay = false,
                    isPreOrder = preOrderTimeUTC.HasValue,
                    deliveryType = ((int)cart.DeliveryType).ToString(),
                    securityCode = securityCode == -1 ? 0 : securityCode,
                    paymentCardsEntityID = paymentCardId?.ToString(),
                    deliveryAddressEntityID = addressEntityId,
                    isFingerAuthenticated = securityCode == -1,
                    customOption = customOption,
                    promotionCode = promotionCode,
                };
            }

            if (orderRequest != null)
            {
                var (response, messages) = await authenticationService.SendRequestAuthAsync<ORDER_SUBMIT_Response>(GlobalSettings.Instance.PlaceOrderEndpoint, HttpMethod.Post, null, orderRequest);

                if (response != null)
                {
                    // The order ID is parsed from the response before analytics runs, so it is
                    // returned even if logging the event fails.
                    var orderGuid = new Guid(response.response.order_id);
                    // Analytics in both branches sits in a try block with an empty catch, so an
                    // exception while building or logging the event cannot change the returned
                    // result.
                    try
                    {
                        // Instant-pay orders have no item list, so their count is logged as 0.
                        var itemCount = orderItems != null ? orderItems.Count : 0;
                        var eve = new Dictionary<string, string>
                        {
                            [IAnalyticsService.paramGuid] = orderGuid.ToString(),
                            [IAnalyticsService.paramTerminalGuid] = orderRequest.terminalEntityID.ToString(),
                            [IAnalyticsService.paramValue] = orderRequest.orderTotal.ToString(),
                            [IAnalyticsService.paramNumber] = itemCount.ToString(),
                        };
                        analyticsService.LogEvent(IAnalyticsService.placeOrderSuccess, eve);
                    }
                    catch (Exception) { }
                    

                    return (orderGuid, messages);
                }
                else
                {
                    try
                    {
                        var itemCount = orderItems != null ? orderItems.Count : 0;
                        var message = (messages != null && messages.Count > 0)
                                    ? messages[0].text
                                    : "Failed to place order, unknown error";

                        var evf = new Dictionary<string, string>
                        {
                            [IAnalyticsService.paramError] = message,
                            [IAnalyticsService.paramTerminalGuid] = orderRequest.terminalEntityID.ToString(),
                            [IAnalyticsService.paramValue] = orderRequest.orderTotal.ToString(),
                            [IAnalyticsService.paramNumber] = itemCount.ToString(),
                        };
                        analyticsService.LogEvent(IAnalyticsService.placeOrderFailed, evf);
                    }
                    catch (Exception) { }
                   

                    log.Debug("Failed to place order");
                    return (null, messages);
                }
            }


            return (null, new List<Message>());
        }

        #endregion

        #region Order Management

        /// <summary>
        /// A response without an OrderItems list is treated the same as no response and yields
        /// null.
        /// </summary>
        public async Task<OrderViewModel> GetOrder(Guid orderId)
        {
            log.Trace("Get order: " + orderId.ToString());
            var (order, messages) = await authenticationService.SendRequestAuthAsync<OrderViewModel>(GlobalSettings.Instance.GetOrderEndpoint, HttpMethod.Post, null, new GetCustomerOrderRequest { OrderEntityId = orderId });

            if (order != null && order.OrderItems != null)
            {
                log.Trace("Received order");
                return order;
            }

            log.Debug("Could not retrieve order");
            return null;
        }

        /// <summary>
        /// Returns an empty list instead of null when the request fails.
        /// </summary>
        public async Task<List<OrderViewModel>> GetOrders()
        {
            var (orders, messages) = await authenticationService.SendRequestAuthAsync<List<OrderViewModel>>(GlobalSettings.Instance.GetOrdersEndpoint, HttpMethod.Post, null, new GetCustomerOrdersRequest());
            return orders ?? new List<OrderViewModel>();
        }

        /// <summary>
        /// Hides the order by posting a one-element ID list to the delete endpoint and returns the
        /// boolean from the response.
        /// </summary>
        public async Task<bool> DeleteOrder(Guid orderId)
        {
            var (result, messages) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.DeleteOrderEndpoint, HttpMethod.Post, null, new HideCustomerOrdersRequest { OrderEntityId = new List<Guid> { orderId } });
            return result;
        }

        /// <summary>
        /// Slots for the terminal, narrowed to the event when one is given; null when the request
        /// yields no data.
        /// </summary>
        public async Task<TerminalPreOrderSlotsViewModel> GetTerminalTimeSlots(Guid terminalId, Guid? eventId)
        {
            var (slots, messages) = await SendRequestAsync<TerminalPreOrderSlotsViewModel>(EndPointHelper.GenerateGetTerminalTimeSlotsEndpoint(terminalId.ToString(), eventId?.ToString()), HttpMethod.Get);
            return slots;
        }

        /// <summary>
        /// Posted without authentication through SendRequestAsync, with the IDs in the request
        /// body; null on failure.
        /// </summary>
        public async Task<DeliverySeat> GetDeliverySeat(Guid terminalId, Guid deliverySeatId, Guid? eventEntityId)
        {
            var (ds, messages) = await SendRequestAsync<DeliverySeat>(GlobalSettings.Instance.GetDeliverySeatEndpoint, HttpMethod.Post, null, new DeliverySeatRequest { DeliverySeatEntityID = deliverySeatId, TerminalEntityID = terminalId, EventEntityID = eventEntityId });
            return ds;
        }

        /// <summary>
        /// Table names for the terminal and optional event; null on failure.
        /// </summary>
        public async Task<List<string>> GetTablesForTerminalAndEvent(Guid terminalId, Guid? eventId)
        {
            var (tables, messages) = await SendRequestAsync<List<String>>(EndPointHelper.GenerateGetTablesForTerminalAndEventEndpoint(terminalId.ToString(), eventId?.ToString()), HttpMethod.Get);
            return tables;
        }

        #endregion

        #region Publics


        public void ClearCart(Guid terminalId)
        {
            // Publishes Cleared only when a cart was actually removed. Carts are keyed by till ID,
            // so the terminalId passed here is compared with TerminalId.
            if (carts.RemoveAll(cart => cart.TerminalId == terminalId) > 0)
            {
                messenger.Publish(new CartMessage(this, CartMessage.ReasonCode.Cleared, terminalId));
            }
        }

        /// <summary>
        /// Serves the cache unless refresh is requested or the cache is empty. A null or empty
        /// server answer leaves the previous cache in place, and an empty list is returned instead
        /// of null when nothing has ever loaded.
        /// </summary>
        public async Task<List<CategoriesResponse>> GetCategories(bool refresh)
        {
            if (refresh || categoryCache == null || categoryCache.Count == 0)
            {
                var (categories, messages) = await SendRequestAsync<List<CategoriesResponse>>(GlobalSettings.Instance.GetCategoriesEndpoint, HttpMethod.Get);

                if (categories != null && categories.Count > 0)
                {
                    categoryCache = categories;

                    // With no favourites set, the defaults derived from the new cache are saved,
                    // but only when exactly five were found; otherwise nothing is saved and
                    // CategoryFavourites recomputes them on each call.
                    if (categoryFavourites == null)
                    {
                        var fa = CategoryFavourites();
                        if (fa.Count == 5)
                        {
                            SetCategoryFavourites(fa);
                        }
                    }
                }
            }

            return categoryCache != null ? categoryCache : new List<CategoriesResponse>();
        }

        /// <summary>
        /// Marks and orders categories against the given venues, changing the CategoriesResponse
        /// objects in place. A null venues list returns the input untouched, and a null categories
        /// list returns null.
        /// </summary>
        public async Task<List<CategoriesResponse>> UpdateAndFilterCategories(List<CategoriesResponse> categories, IList<VenueResponse> venues)
        {
            if (categories == null)
                return null;

            List<CategoriesResponse> filteredCategories = new List<CategoriesResponse>();

            if (venues != null)
            {
                // In debug builds pointing at a server other than production, thumbnail URLs are
                // rewritten from the production base URL to the current one.
                var remapEndpoints = GlobalSettings.Instance.IsDebugBuild && GlobalSettings.Instance.ProdBaseURL != GlobalSettings.Instance.BaseURL;

                // The work runs on a thread-pool thread; filteredCategories is filled inside and
                // returned once the task finishes.
                await Task.Run(() =>
                {
                    List<CategoriesResponse> soonCategories = new List<CategoriesResponse>();
                    foreach (var cat in categories)
                    {
                        if (venues != null)
                        {
                            // A category is kept as is when any venue lists its ID; others get the
                            // coming-soon suffix and follow all kept ones, each group in input
                            // order. With Cafes and Bakeries and one venue listing only Cafes, the
                            // result is Cafes then Bakeries (coming soon).
                            var include = venues.FirstOrDefault(item => item.Categories.Contains(cat.CategoryEntityID)) != null;
                            // The suffix is stripped first so calling this again on the same
                            // objects never adds it twice.
                            cat.Name = cat.Name.Replace(" (coming soon)", "").Trim();

                            if (!removeCategories.Contains(cat.Name))
                            {
                                if (!include)
                                {
                                    cat.Name = cat.Name + " (coming soon)";
                                }

                                if (remapEndpoints)
                                {
                                    cat.Thumbnail = cat.Thumbnail.Replace(GlobalSettings.Instance.ProdBaseURL, GlobalSettings.Instance.BaseURL);
                                }

                                if (include)
                                {
                                    filteredCategories.Add(cat);
                                }
                                else
                                {
                                    soonCategories.Add(cat);
                                }
                            }
                        }
                    }

                    if (soonCategories.Count > 0)
                    {
                        filteredCategories.AddRange(soonCategories);
                    }
                });

                return filteredCategories;
            }
            else
            {
                return categories;
            }
        }

        /// <summary>
        /// Returns the stored list itself, or null when no filter is set.
        /// </summary>
        public List<Guid> CategoryFilters()
        {
            return categoryFilter;

        }

        /// <summary>
        /// Returns the stored favourites, or computes defaults without saving them: categories
        /// whose names contain each default name, in that order, then the first categories not yet
        /// picked until there are five. With no cache loaded the result is empty.
        /// </summary>
        public List<CategoriesResponse> CategoryFavourites()
        {
            if (categoryFavourites != null)
            {
                return categoryFavourites;
            }
            else
            {
                List<CategoriesResponse> fav = new List<CategoriesResponse>();
                if (categoryCache != null)
                {
                    foreach (var name in defaultFavourites)
                    {
                        // The first cached category whose name contains the default name is taken,
                        // so a longer name containing it also matches.
                        var item = categoryCache.FirstOrDefault(category => category.Name.Contains(name));
                        if (item != null)
                        {
                            fav.Add(item);
                        }
                    }

                    if (fav.Count < 5)
                    {
                        // Each pass adds the first cached category not already picked, so three
                        // name matches lead to two more taken from the top of the cache; passes
                        // add nothing once the cache has no unpicked entries.
                        var remain = 5 - fav.Count;
                        for (int i = 0; i < remain; i++)
                        {
                            var item = categoryCache.FirstOrDefault(category => !fav.Exists(favorite => favorite.CategoryEntityID == category.CategoryEntityID));
                            if (item != null)
                            {
                                fav.Add(item);
                            }
                        }
                    }

                }

                return fav;
            }
        }

        /// <summary>
        /// Stores the new favourites, persists them when not null, and publishes
        /// CategoryFavouritesChanged only when the set of IDs differs from the previous one.
        /// </summary>
        public void SetCategoryFavourites(List<CategoriesResponse> newFavs)
        {
            bool publish = false;

            // A change is a switch between null and non-null, a different count, or an old ID
            // missing from the new list; order is ignored, so [A, B] replaced by [B, A] publishes
            // nothing while [A, B] replaced by [A, C] does.
            if ((categoryFavourites != null) != (newFavs != null))
            {
                publish = true;
            }
            else if (newFavs != null)
            {
                if (categoryFavourites.Count != newFavs.Count)
                {
                    publish = true;
                }
                else
                {
                    foreach (var cat in categoryFavourites)
                    {
                        if (!newFavs.Exists(item => item.CategoryEntityID == cat.CategoryEntityID))
                        {
                            publish = true;
                            break;
                        }
                    }
                }
            }

            // The field is replaced even when no change was detected, so CategoryFavourites then
            // returns the list passed in.
            categoryFavourites = newFavs;

            if (categoryFavourites != null)
            {
                Preferences.Set(categoryFavouritesKey, JsonConvert.SerializeObject(categoryFavourites));
            }

            if (publish)
            {
                messenger.Publish(new CategoryMessage(this, CategoryMessage.ReasonCode.CategoryFavouritesChanged));
            }
        }

        /// <summary>
        /// Uses the same change rules as SetCategoryFavourites, comparing IDs directly, and
        /// publishes CategoriesChanged; a null filter also removes the stored key, so the next
        /// launch starts with no filter.
        /// </summary>
        public void SetCategoryFilter(List<Guid> guids)
        {
            bool publish = false;

            if ((categoryFilter != null) != (guids != null))
            {
                publish = true;
            }
            else if (guids != null)
            { 
                if (categoryFilter.Count != guids.Count)
                {
                    publish = true;
                }
                else
                {
                    foreach (var guid in categoryFilter)
                    {
                        if (!guids.Contains(guid))
                        {
                            publish = true;
                            break;
                        }
                    }
                }
            }

            categoryFilter = guids;

            if (categoryFilter != null)
            {
                Preferences.Set(categoryFilterKey, JsonConvert.SerializeObject(categoryFilter));
            }
            else
            {
                Preferences.Remove(categoryFilterKey);
            }

            if (publish)
            {
                messenger.Publish(new CategoryMessage(this, CategoryMessage.ReasonCode.CategoriesChanged));
            }
        }

        #endregion

    }


}
