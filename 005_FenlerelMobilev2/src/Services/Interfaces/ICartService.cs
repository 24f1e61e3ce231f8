/*
 * Contract for the ordering flow, from venue, event and terminal lookup through schedules,
 * pre-order slots and menus to order submission, retrieval and deletion. Ids are taken both as
 * strings and as Guids depending on the member. Carts are obtained per terminal and cleared by
 * terminal id. The service also holds category filters and favourites that callers read and
 * replace through get and set pairs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Mobile.v2.Models;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface ICartService
    {
        Task<IList<Terminal>> GetTerminals(string venueId);

        Task<IList<Terminal>> GetTerminalsForEvent(string eventId);

        Task<IList<EventResponse>> GetEvents(string venueId);

        /// <summary>
        /// Both pre-order checks are synchronous and judge an event against a given moment rather
        /// than the current clock.
        /// </summary>
        bool IsPreOrderOnly(EventResponse eventResponse, DateTime dateTime);

        bool IsPreOrderAvailable(EventResponse eventResponse, DateTime dateTime);

        Task<IList<ScheduleInstance>> GetScheduleInstancesForTargetId(String terminalId);

        Task<bool> RefreshTerminalScheduleInstances(Terminal terminal);

        Task<MenuViewModel> GetMenu(String terminalId, String eventId);

        /// <summary>
        /// The tuple carries the new order id, which is nullable, alongside a list of messages. The
        /// nullable Guid and DateTime parameters, such as preOrderTime, eventId and
        /// addressEntityId, are optional parts of an order.
        /// </summary>
        Task<(Guid? OrderId, List<Message> errors)> SubmitOrder(
            CartModel cart,
            int securityCode,
            Guid? paymentCardId,
            DateTime? preOrderTime,
            Guid? eventId,
            Guid? addressEntityId,
            int customOption,
            String promotionCode);

        Task<OrderViewModel> GetOrder(Guid orderId);

        Task<List<OrderViewModel>> GetOrders();

        Task<TerminalPreOrderSlotsViewModel> GetTerminalTimeSlots(Guid terminalId, Guid? eventId);

        /// <summary>
        /// The refresh flag defaults to false.
        /// </summary>
        Task<List<CategoriesResponse>> GetCategories(bool refresh = false);

        Task<bool> DeleteOrder(Guid orderId);

        Task<DeliverySeat> GetDeliverySeat(Guid terminalId, Guid deliverySeatId, Guid? eventEntityId);

        Task<Terminal> GetTerminalById(String terminalId);

        /// <summary>
        /// Fills an existing cart from a previously placed order.
        /// </summary>
        Task<bool> PopulateFromOrderViewModel(CartModel cart, OrderViewModel order);

        Task<List<CategoriesResponse>> UpdateAndFilterCategories(List<CategoriesResponse> categories, IList<VenueResponse> venues);

        Task<List<String>> GetTablesForTerminalAndEvent(Guid terminalId, Guid? eventId);

        void ClearCart(Guid terminalId);

        /// <summary>
        /// Takes a whole Terminal, while ClearCart identifies the same cart by terminal Guid.
        /// </summary>
        CartModel GetCart(Terminal terminal);

        List<Guid> CategoryFilters();

        /// <summary>
        /// Replaces the list of category ids that CategoryFilters returns.
        /// </summary>
        void SetCategoryFilter(List<Guid> guids);

        List<CategoriesResponse> CategoryFavourites();

        void SetCategoryFavourites(List<CategoriesResponse> newFavs);
    }
}
