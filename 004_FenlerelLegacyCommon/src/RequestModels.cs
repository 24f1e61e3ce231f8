/*
 * Defines request body shapes for menus, venues, products, orders, events, printers, schedules,
 * terminals and related records, as nested classes inside RequestModels, which itself holds no
 * state. Entity ids are mostly carried as strings, with Guid used in a few places. Most of the
 * classes stamp three timestamps when an instance is built: some as settable public fields and
 * others as get-only properties. Products nest option lists and price lists, and each option nests
 * its own price list, so one product request can carry data two levels deep.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Legacy.Common
{
    public class RequestModels
    {
        /// <summary>
        /// The timestamps are public fields, each filled by its own read of DateTime.UtcNow at
        /// construction, so the three can differ by a few ticks and anything holding the instance
        /// may overwrite them. MenuEntityId and name are fields while the rest are properties, so a
        /// serializer that binds only properties would leave those two null.
        /// </summary>
        public class MenuRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string MenuEntityId;
            public string name;
            public string parentMenuID { get; set; }
            public bool isActive { get; set; }
            public bool isDeleted { get; set; }
            public string remoteId { get; set; }
            public string image { get; set; }
            public int DisplayOrder { get; set; }
        }

        /// <summary>
        /// The timestamps are get-only auto-properties set once when the instance is built, so
        /// unlike the field timestamps on MenuRequest they cannot be assigned through the property
        /// afterwards.
        /// </summary>
        public class VenueRequest
        {
            public DateTime DateOccurred { get; } = DateTime.UtcNow;
            public DateTime DateAdded { get; } = DateTime.UtcNow;
            public DateTime DateUpdated { get; } = DateTime.UtcNow;

            /// <summary>
            /// Ids are plain strings, and this type does not check whether they hold Guid text.
            /// </summary>
            public string VenueEntityID { get; set; }
            public string DivisionEntityID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Phone { get; set; }
            public string Email { get; set; }
            public string EmailContent { get; set; }
            public string Website { get; set; }
            public string Twitter { get; set; }
            public string Facebook { get; set; }
            public string Image { get; set; }
            public string ThumbnailImage { get; set; }
            public bool MenuServiceStatus { get; set; }
            public bool PaymentServiceStatus { get; set; }
            /// <summary>
            /// MaxOrderValue, the service-charge amounts, Fee and ChargeBack are decimal, so a
            /// value such as 0.10 is held exactly rather than as a binary fraction.
            /// </summary>
            public decimal MaxOrderValue { get; set; }
            public int MaxPendingOrders { get; set; }
            public int MaxProximityKm { get; set; }
            public bool OrderServiceStatus { get; set; }
            public bool KitchenServiceStatus { get; set; }
            public bool AllowCollectionStatus { get; set; }
            public bool TableServiceStatus { get; set; }
            public bool TableServiceNumbersStatus { get; set; }
            public bool AcceptCashPayments { get; set; }
            public bool AcceptCardPayments { get; set; }
            public string ServiceChargeText { get; set; }
            public decimal ServiceChargeDefault { get; set; }
            public decimal ServiceChargeMin { get; set; }
            public decimal ServiceChargeIncrements { get; set; }
            public bool ServiceChargeTableService { get; set; }
            public bool ServiceChargeCollection { get; set; }
            public bool AlwaysShowEvents { get; set; }
            public decimal Fee { get; set; }
            public decimal ChargeBack { get; set; }
            public bool VisibleVenue { get; set; }
            public string OrderingServiceStoreId { get; set; }
            public string PaymentServiceStoreId { get; set; }
            public bool FirstDataStatus { get; set; }
            /// <summary>
            /// Stays null unless a value is supplied; nothing here defaults it to an empty list.
            /// </summary>
            public List<String> seletedeCategories { get; set; }
            public String TermsAndConditions { get; set; }
            public bool IsActive { get; set; }
            /// <summary>
            /// float keeps 24 significant bits, so near 51 degrees the step between storable values
            /// is 2^-18, about 0.0000038 degrees.
            /// </summary>
            public float Lat { get; set; }
            public float Long { get; set; }
            public string Address { get; set; }

            public string VATNo { get; set; }
            public string CompanyNumber { get; set; }
        }
        /// <summary>
        /// Options travel in sizes and price-level prices in ProductPrice. Each option also carries
        /// its own productPrice list, so a price can attach at product level or at option level.
        /// </summary>
        public class ProductRequest
        {
            public DateTime DateOccurred { get; } = DateTime.UtcNow;
            public DateTime DateAdded { get; } = DateTime.UtcNow;
            public DateTime DateUpdated { get; } = DateTime.UtcNow;

            public string ProductEntityID { get; set; }
            public string Name { get; set; }
            public string Image { get; set; }
            public string Product_text { get; set; }
            public string Quick_text { get; set; }
            public string Quantity_select { get; set; }
            public string Additional_data { get; set; }
            public string Additional_data_colour { get; set; }
            public IList<ProductOptionRequest> sizes { get; set; }
            public string MenuEntityID { get; set; }
            /// <summary>
            /// This is the product's own amount and is kept apart from the entries in ProductPrice.
            /// </summary>
            public decimal Price { get; set; }
            public bool IsActive { get; set; }
            public string RemoteId { get; set; }
            public string Sku { get; set; }
            public bool IsAlcoholic { get; set; }
            public int DisplayOrder { get; set; }
            public string AccountingTagEntityID { get; set; }
            /// <summary>
            /// An int, so an omitted value leaves 0, which cannot be told from a stated zero.
            /// </summary>
            public int QuantityInStock { get; set; }
            public string ProductGroupEntityID { get; set; }
            public IList<ProductPriceRequest> ProductPrice { get; set; }
        }

        /// <summary>
        /// productEntityID links the option back to its product by string, while
        /// productVariantEntityID is a non-nullable Guid.
        /// </summary>
        public class ProductOptionRequest
        {
            public DateTime DateOccurred { get; } = DateTime.UtcNow;
            public DateTime DateAdded { get; } = DateTime.UtcNow;
            public DateTime DateUpdated { get; } = DateTime.UtcNow;

            public string productOptionEntityID { get; set; }
            public string size_text { get; set; }
            /// <summary>
            /// The amount is decimal, and its currency travels as free text in size_price_ccy,
            /// which nothing here checks.
            /// </summary>
            public decimal size_price { get; set; }
            public string size_price_ccy { get; set; }
            public string size_quick_text { get; set; }
            public string size_additional_data { get; set; }
            public string size_additional_data_colour { get; set; }
            public string productEntityID { get; set; }
            public string remoteId { get; set; }
            public string Sku { get; set; }
            public Guid productVariantEntityID { get; set; }
            public bool isAlcoholic { get; set; }
            public int displayOrder { get; set; }
            public bool isActive { get; set; }
            public bool isDefault { get; set; }
            public string productGroupEntityID { get; set; }
            public IList<ProductPriceRequest> productPrice { get; set; }
        }

        /// <summary>
        /// Carries only an order id plus the construction timestamps.
        /// </summary>
        public class OrderRequest
        {
            public DateTime DateOccurred { get; } = DateTime.UtcNow;
            public DateTime DateAdded { get; } = DateTime.UtcNow;
            public DateTime DateUpdated { get; } = DateTime.UtcNow;

            public string Id { get; set; }
        }

        /// <summary>
        /// Status is a bare int; the values it may take are not defined in these classes.
        /// </summary>
        public class OrderStatusUpdateRequest
        {
            public string OrderEntityID { get; set; }
            public int Status { get; set; }
        }

        /// <summary>
        /// The same id and status as OrderStatusUpdateRequest, plus free-text Comments.
        /// </summary>
        public class OrderMessageSendRequest
        {
            public string OrderEntityID { get; set; }
            public int Status { get; set; }

            public string Comments { get; set; }
        }

        /// <summary>
        /// Holds the same two fields as OrderStatusUpdateRequest.
        /// </summary>
        public class OrderRefundRequest
        {
            public string OrderEntityID { get; set; }
            public int Status { get; set; }
        }

        /// <summary>
        /// Public fields that pair a terminal id with a price level id; this is the element type of
        /// EventRequest.selectedTerminals.
        /// </summary>
        public class TerminalEventRequest
        {
            public string terminalID;
            public string pricelevelID;
        }

        public class EventRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string EventEntityID { get; set; }
            public string Name { get; set; }
            public string Image { get; set; }
            public string VenueEntityId { get; set; }
            public List<RequestModels.TerminalEventRequest> selectedTerminals { get; set; }
            /// <summary>
            /// Pre-order start date and start time are separate nullable values, as are end time
            /// and end date, so either part can be absent on its own.
            /// </summary>
            public DateTime? PreOrdersStartDate { get; set; }
            public DateTime? PreOrdersStartTime { get; set; }
            public DateTime? PreOrdersEndTime { get; set; }
            public int PreOrdersTimeInterval { get; set; }
            public DateTime? PreOrdersEndDate { get; set; }
            public int PreOrdersDelayHours { get; set; }
            /// <summary>
            /// Plain ints, so omitted values read as 0.
            /// </summary>
            public int OrdersTimeInterval { get; set; }
            public int OrdersPerTimeSlot { get; set; }
            /// <summary>
            /// Nullable Guids, unlike the string ids above, so an event can leave out either link.
            /// </summary>
            public Guid? DeliverySeatEntityID { get; set; }
            public DateTime? OpeningTime { get; set; }
            public DateTime? ClosingTime { get; set; }
            public Guid? TablePlanEntityID { get; set; }
            public string NotesDescriptor { get; set; }
            public bool NotesMandatory { get; set; }
            public string TerminalConfirmationMessage { get; set; }
        }

        public class PrinterRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string PrinterEntityID { get; set; }
            public string VenueEntityID { get; set; }

            public string Name { get; set; }
            public string Mac { get; set; }
            public string Status { get; set; }
            public string StatusCode { get; set; }
            /// <summary>
            /// Nullable, so a request can carry no connection time at all.
            /// </summary>
            public DateTime? LastConnect { get; set; }
        }

        /// <summary>
        /// Links one job to its printer, venue, terminal, order and handler by string ids; Type is
        /// free text, with no allowed values defined here.
        /// </summary>
        public class PrinterJobRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string PrinterJobEntityID { get; set; }
            public string PrinterEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string TerminalEntityID { get; set; }
            public string OrderEntityID { get; set; }
            public string PrinterHandlerEntityID { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Unlike most requests here, the order id is a Guid, so it arrives already parsed; the
        /// receipts and tickets flags are independent and both false unless set.
        /// </summary>
        public class CreatePrinterJobsRequest
        {
            public Guid OrderEntityID { get; set; }
            public bool receipts { get; set; }
            public bool tickets { get; set; }
        }

        /// <summary>
        /// Ties a terminal to a printer. Type and Trigger are free text, and SelectedProductGroups
        /// stays null unless it is sent.
        /// </summary>
        public class PrinterHandlerRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string PrinterHandlerEntityID { get; set; }
            public string TerminalEntityID { get; set; }
            public string PrinterEntityID { get; set; }

            public string Type { get; set; }
            public string Trigger { get; set; }
            public List<string> SelectedProductGroups { get; set; }
        }

        public class ProductGroupRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string ProductGroupEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string Name { get; set; }
            public string OrderSubcategory { get; set; }
        }

        /// <summary>
        /// Belongs to a terminal through TerminalEntityID; IsActive is false on construction until
        /// it is set.
        /// </summary>
        public class PromotionCodeRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string PromotionCodeEntityID { get; set; }
            public string TerminalEntityID { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
            public bool IsActive { get; set; }
        }

        /// <summary>
        /// StartDate is the one non-nullable date, so an omitted value reads as DateTime.MinValue.
        /// Each weekday has its own nullable start and end, so any day can be left unset.
        /// </summary>
        public class ScheduleRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string ScheduleEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string Name { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public DateTime? MonStart { get; set; }
            public DateTime? MonEnd { get; set; }
            public DateTime? TueStart { get; set; }
            public DateTime? TueEnd { get; set; }
            public DateTime? WedStart { get; set; }
            public DateTime? WedEnd { get; set; }
            public DateTime? ThuStart { get; set; }
            public DateTime? ThuEnd { get; set; }
            public DateTime? FriStart { get; set; }
            public DateTime? FriEnd { get; set; }
            public DateTime? SatStart { get; set; }
            public DateTime? SatEnd { get; set; }
            public DateTime? SunStart { get; set; }
            public DateTime? SunEnd { get; set; }
            /// <summary>
            /// Free text; no repeat pattern is parsed here.
            /// </summary>
            public string Repeat { get; set; }        
            /// <summary>
            /// Three states: true, false, or null when no value is given.
            /// </summary>
            public bool? Override { get; set; }
        }

        /// <summary>
        /// Applies a schedule to a target by string ids. TargetEntityID does not record what kind
        /// of entity the target is, and ScheduleAction is free text.
        /// </summary>
        public class ScheduleInstanceRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string ScheduleInstanceEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string ScheduleEntityID { get; set; }
            public string TargetEntityID { get; set; }
            public string ScheduleAction { get; set; }
        }

        /// <summary>
        /// SeatRange is a single string whose format is not parsed here; ClientId and
        /// ProfitCentreId are ints, unlike the string entity ids.
        /// </summary>
        public class SeatFulfilmentRuleRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string SeatFulfilmentRuleEntityId { get; set; }
            public string EventEntityId { get; set; }
            public string SeatRange { get; set; }
            public int ClientId { get; set; }
            public int ProfitCentreId { get; set; }
        }

        /// <summary>
        /// Holds a terminal's service switches, time-slot sizing, remote integer ids and email
        /// texts. Each of the seven service switches has a matching Throttle flag, and
        /// ThrottlePreorders has no service switch beside it.
        /// </summary>
        public class TerminalRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string TerminalEntityID { get; set; }
            public string EventEntityID { get; set; }
            public string DivisionEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string MenuEntityID { get; set; }
            public string Name { get; set; }
            public string EventName { get; set; }
            public string VenueName { get; set; }
            public bool  takeAwayEnabled { get; set; }
            public bool collectAtBar { get; set; }
            public bool tableService { get; set; }
            public bool SeatDelivery { get; set; }
            public bool Delivery { get; set; }
            public bool RoomService { get; set; }
            public bool TicketService { get; set; }
            /// <summary>
            /// decimal, so a premium such as 0.50 is held exactly.
            /// </summary>
            public decimal PremiumPrice { get; set; }
            public string Description { get; set; }            
            public string Image { get; set; }
            public string ThumbnailImage { get; set; }
            public string Email { get; set; }
            public string Facebook { get; set; }
            public string Phone { get; set; }
            public string Twitter { get; set; }
            public string Website { get; set; }
            public string TermsAndConditions { get; set; }
            public bool AllowTip { get; set; }

            /// <summary>
            /// The remote ids are ints and default to 0 when omitted, unlike the string entity ids
            /// above.
            /// </summary>
            public int RemoteTerminalID { get; set; }

            public int RemoteClientID { get; set; }

            public int RemoteMemberID { get; set; }

            public int RemoteMenuID { get; set; }

            public int RemotePaymentTypeID { get; set; }

            public int RemoteDiscountProductID { get; set; }

            public Guid? DeliverySeatEntityID { get; set; }

            public Guid? TablePlanEntityID { get; set; }

            public int OrdersTimeInterval { get; set; }

            public int OrdersPerTimeSlot { get; set; }

            public bool ThrottleTakeAway { get; set; }

            public bool ThrottleCollection { get; set; }

            public bool ThrottleTable { get; set; }

            public bool ThrottleSeat { get; set; }

            public bool ThrottleDelivery { get; set; }

            public bool ThrottleRoomService { get; set; }

            public bool ThrottleTicket { get; set; }

            public bool ThrottlePreorders { get; set; }

            /// <summary>
            /// Non-nullable here, unlike on EventRequest, so an omitted opening or closing time
            /// reads as DateTime.MinValue.
            /// </summary>
            public DateTime OpeningTime { get; set; }

            public DateTime ClosingTime { get; set; }

            public bool InstantPay { get; set; }

            public bool VertedaIntegration { get; set; }

            public string CallevanMerchantId { get; set; }

            public bool DevelopmentMode { get; set; }

            public string CustomOptions { get; set; }

            /// <summary>
            /// Four separate email texts: one general and three named for collection, delivery and
            /// pre-order; nothing here picks between them.
            /// </summary>
            public string EmailContent { get; set; }
            public string EmailContentCollection { get; set; }
            public string EmailContentDelivery { get; set; }
            public string EmailContentPreorder { get; set; }

            public bool RequiresPromotionCode { get; set; }

            public String AllergensConfirmation { get; set; }

            public string TerminalConfirmationMessage { get; set; }
        }

        /// <summary>
        /// Pairs a string menu entity id with integer client, location and menu ids. The delete,
        /// replace and skipProducts flags are independent and all false unless they are sent.
        /// </summary>
        public class ImportMenuRequest
        {
            public string menuEntityId { get; set; }
            public int clientId { get; set; }
            public int locationId { get; set; }
            public int menuId { get; set; }
            public bool delete { get; set; }
            public bool replace { get; set; }
            public bool skipProducts { get; set; }
        }

        /// <summary>
        /// Identifies an image by a Guid, together with its file name and type as plain strings.
        /// </summary>
        public class DeleteImageRequest
        {
            public Guid Id { get; set; }
            public string FileName { get; set; }
            public string FileType { get; set; }
        }

        /// <summary>
        /// Tables is a single string; any structure inside it is not parsed here.
        /// </summary>
        public class TablePlanRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string TablePlanEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string Name { get; set; }
            public string Tables { get; set; }
        }

        public class DeleteTagRequest
        {
            public Guid TagEntityID { get; set; }
        }

        /// <summary>
        /// RemoteId is a string here, unlike the int remote ids on TerminalRequest.
        /// </summary>
        public class PriceLevelRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string PriceLevelEntityID { get; set; }
            public string VenueEntityID { get; set; }
            public string RemoteId { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// One price at one price level, attached to a product id, an option id or both; the type
        /// requires neither id.
        /// </summary>
        public class ProductPriceRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string ProductPriceEntityID { get; set; }
            public string PriceLevelEntityID { get; set; }
            public string ProductEntityID { get; set; }
            public string ProductOptionEntityID { get; set; }
            public decimal Price { get; set; }
        }
    }
}
