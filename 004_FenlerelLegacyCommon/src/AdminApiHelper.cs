/*
 * Turns the legacy admin API's request models, which carry identifiers as strings, into the shared
 * domain classes, and validates product requests. ValidateProductRequestModel gathers readable
 * messages for a product request. Each ConvertRequestModelTo* method builds a new domain object,
 * parses each identifier string with the Guid constructor and copies the other fields one to one.
 * The product and product option converters pass their nested price lists through
 * ConvertRequestModelToProductPrice. The class holds no state, but the product converter parses
 * the menu and accounting tag IDs without checking them, so it relies on input that has already
 * passed the validator.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Legacy.Common
{
    /// <summary>
    /// Every method builds its result only from its argument and the current time. The converters
    /// share a few rules. A date left at DateTime.MinValue, the default for an unset DateTime,
    /// becomes the current time. DateUpdated is stamped at conversion. An optional ID string that
    /// is null or empty leaves its target unassigned. Any other string goes to the Guid
    /// constructor, which throws FormatException if it cannot parse the text, and that includes
    /// whitespace-only text.
    /// </summary>
    public class AdminApiHelper
    {
        /// <summary>
        /// Returns one message per failed rule, so an empty list means the request passed. A
        /// missing value adds a message rather than throwing. Non-empty text that is not a GUID
        /// makes the Guid constructor throw FormatException, which reaches the caller. Example:
        /// Name of "  " and MenuEntityID null, with other fields valid, gives two messages: the
        /// name message and the menu message.
        /// </summary>
        public IList<string> ValidateProductRequestModel(RequestModels.ProductRequest value, bool isNew)
        {
            List<string> errorList = new List<string>();
            // When isNew is true this block is skipped, so ProductEntityID may be null or empty
            // for that call.
            if (isNew == false)
            {
                // A null, empty or whitespace value is caught first, so the parse in the else
                // branch never sees blank text. A string that parses to Guid.Empty gets the same
                // message, so each field contributes at most one message.
                if (String.IsNullOrWhiteSpace(value.ProductEntityID))
                { errorList.Add("A product must be specified."); }
                else if (new Guid(value.ProductEntityID) == Guid.Empty)
                { errorList.Add("A product must be specified."); }

            }
            // Whitespace-only names count as missing because IsNullOrWhiteSpace is used rather
            // than IsNullOrEmpty.
            if (String.IsNullOrWhiteSpace(value.Name))
            { errorList.Add("A product name must be specified."); }
            // Same two-step check as the product ID. The menu ID is always checked, whatever isNew
            // is, because the product converter parses it unconditionally.
            if (String.IsNullOrWhiteSpace(value.MenuEntityID))
            { errorList.Add("A menu must be specified."); }
            else if (new Guid(value.MenuEntityID) == Guid.Empty)
            { errorList.Add("A menu must be specified."); }
            // Zero passes. Only a negative price produces this message.
            if (value.Price < 0)
            { errorList.Add("A price must be specified."); }
            // Same two-step check. ConvertRequestModelToProduct also parses this ID without a
            // guard.
            if (String.IsNullOrWhiteSpace(value.AccountingTagEntityID))
            { errorList.Add("A accounting tag must be specified."); }
            else if (new Guid(value.AccountingTagEntityID) == Guid.Empty)
            { errorList.Add("A accounting tag must be specified."); }
            // ProductGroupEntityID, ProductPrice and the sizes list are not inspected here. Any
            // parse failure in them appears only when ConvertRequestModelToProduct runs.
            return errorList;
        }

        /// <summary>
        /// Builds a Product with its nested prices and sizes. MenuEntityID and
        /// AccountingTagEntityID are parsed without an emptiness check, so null throws
        /// ArgumentNullException and empty text throws FormatException. Calling
        /// ValidateProductRequestModel first rules out both. sizes is enumerated without a null
        /// check, so the request must carry a list, which may be empty.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Product ConvertRequestModelToProduct(Legacy.Common.RequestModels.ProductRequest value)
        {
            Fenlerel.Common.DomainClasses.Product product = new Fenlerel.Common.DomainClasses.Product();
            // Optional. A request without a product ID leaves ProductEntityID unassigned on the
            // new Product.
            if (string.IsNullOrEmpty(value.ProductEntityID) == false)
            {
            product.ProductEntityID = new Guid(value.ProductEntityID);
            }
            // An omitted DateAdded arrives as DateTime.MinValue and is replaced with the local
            // current time. Any later value is kept exactly as sent.
            product.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            product.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            // DateUpdated ignores the request and records the moment of conversion.
            product.DateUpdated = DateTime.Now;
            product.Additional_data = value.Additional_data;
            product.Additional_data_colour = value.Additional_data_colour;
            product.MenuEntityID = new Guid(value.MenuEntityID);
            product.Image = value.Image;
            product.Name = value.Name;
            product.Product_text = value.Product_text;
            product.Quantity_select = value.Quantity_select;
            product.Quick_text = value.Quick_text;
            product.RemoteId = value.RemoteId;
            product.IsActive = value.IsActive;
            // Copied as sent. The negative-price check exists only in the validator.
            product.Price = value.Price;
            product.Sku = value.Sku;
            product.IsAlcoholic = value.IsAlcoholic;
            product.IsActive = value.IsActive;
            product.DisplayOrder = value.DisplayOrder;
            product.QuantityInStock = value.QuantityInStock;
            product.AccountingTagEntityID = new Guid(value.AccountingTagEntityID);
            // Optional. Unlike the menu and accounting tag IDs, an empty group ID is allowed here.
            if (string.IsNullOrEmpty(value.ProductGroupEntityID) == false)
            {
            product.ProductGroupEntityID = new Guid(value.ProductGroupEntityID);
            }
            // A null list leaves ProductPrice unassigned, while an empty list produces an empty
            // List. The two cases give different results on the Product.
            if (value.ProductPrice != null)
            {
                product.ProductPrice = new List<Fenlerel.Common.DomainClasses.ProductPrice>();
                foreach (Legacy.Common.RequestModels.ProductPriceRequest requestModelPrice in value.ProductPrice)
                {
                    // Each nested price goes through the shared price converter, so its MinValue
                    // date rule and optional-ID rules apply to every entry.
                    Fenlerel.Common.DomainClasses.ProductPrice productPrice = ConvertRequestModelToProductPrice(requestModelPrice);
                    product.ProductPrice.Add(productPrice);
                }
            }
            // Sizes are mapped inline rather than through ConvertRequestModelToProductOption, and
            // fewer fields are copied. IsDefault, DisplayOrder, RemoteId, ProductVariantEntityID,
            // IsAlcoholic, IsActive and the option's own price list are not carried over. A field
            // added to one mapping does not appear in the other.
            foreach (Legacy.Common.RequestModels.ProductOptionRequest requestModelOption in value.sizes)
            {
                Fenlerel.Common.DomainClasses.ProductOption size = new Fenlerel.Common.DomainClasses.ProductOption();
                // Optional. A size without its own ID keeps ProductOptionEntityID unassigned.
                if (string.IsNullOrEmpty(requestModelOption.productOptionEntityID) == false)
                {
                size.ProductOptionEntityID = new Guid(requestModelOption.productOptionEntityID);
                }
                // Each size gets its own timestamps by the same MinValue rule, independent of the
                // parent product's dates.
                size.DateAdded = requestModelOption.DateAdded > DateTime.MinValue ? requestModelOption.DateAdded : DateTime.Now;
                size.DateOccurred = requestModelOption.DateOccurred > DateTime.MinValue ? requestModelOption.DateOccurred : DateTime.Now;
                size.DateUpdated = DateTime.Now;
                // Parsed unconditionally, so every size must name a product. Null throws
                // ArgumentNullException and empty text throws FormatException.
                size.ProductEntityID = new Guid(requestModelOption.productEntityID);
                size.size_additional_data = requestModelOption.size_additional_data;
                size.size_additional_data_colour = requestModelOption.size_additional_data_colour;
                size.size_price = requestModelOption.size_price;
                size.size_price_ccy = requestModelOption.size_price_ccy;
                size.size_quick_text = requestModelOption.size_quick_text;
                size.size_text = requestModelOption.size_text;
                size.Sku = requestModelOption.Sku;
                // Optional per size, so a size can carry a different group from the product or
                // none at all.
                if (string.IsNullOrEmpty(requestModelOption.productGroupEntityID) == false)
                {
                size.ProductGroupEntityID = new Guid(requestModelOption.productGroupEntityID);
                }
                // Sizes is not created in this method. This line adds to the collection the new
                // Product already exposes.
                product.Sizes.Add(size);
            }
            return product;
        }

        /// <summary>
        /// Maps a MenuRequest, whose properties are mostly lower camel case, onto Menu. The menu's
        /// own ID follows the optional rule, but the parent ID uses an explicit value when it is
        /// missing.
        /// </summary>
        public Menu ConvertRequestModelToMenu(Legacy.Common.RequestModels.MenuRequest value)
        {
            Menu menu = new Menu();
            if (string.IsNullOrEmpty(value.MenuEntityId) == false)
            {
            menu.MenuEntityID = new Guid(value.MenuEntityId);
            }
            // Same MinValue rule as the other converters: an unset date becomes the local current
            // time.
            menu.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            menu.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            menu.DateUpdated = DateTime.Now;
            menu.Name = value.name;
            // A missing parent maps to Guid.Empty instead of leaving the property alone, so the
            // property is set either way. Example: parentMenuID null gives Guid.Empty, and a GUID
            // string gives that GUID.
            menu.ParentMenuID = String.IsNullOrEmpty(value.parentMenuID) == true ? Guid.Empty : new Guid(value.parentMenuID);
            menu.IsActive = value.isActive;
            menu.RemoteId = value.remoteId;
            menu.IsDeleted = value.isDeleted;
            menu.Image = value.image;
            menu.DisplayOrder = value.DisplayOrder;
            return menu;
        }

        /// <summary>
        /// Only VenueEntityID is optional. DivisionEntityID is parsed unconditionally, so null
        /// throws ArgumentNullException and empty or non-GUID text throws FormatException. Every
        /// other field is copied unchanged with no range checks, so values such as MaxOrderValue,
        /// MaxPendingOrders or MaxProximityKm pass through even if negative or zero.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Venue ConvertRequestModelToVenue(Legacy.Common.RequestModels.VenueRequest value)
        {
            Fenlerel.Common.DomainClasses.Venue venue = new Fenlerel.Common.DomainClasses.Venue();
            if (string.IsNullOrEmpty(value.VenueEntityID) == false)
            {
                venue.VenueEntityID = new Guid(value.VenueEntityID);
            }
            venue.DivisionEntityID = new Guid(value.DivisionEntityID); 
            venue.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            venue.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            venue.DateUpdated = DateTime.Now;
            // From here on, each venue setting is a direct copy. Adding a property to VenueRequest
            // has no effect on the Venue until a line is added here.
            venue.AcceptCardPayments = value.AcceptCardPayments;
            venue.AcceptCashPayments = value.AcceptCashPayments;
            venue.AllowCollectionStatus = value.AllowCollectionStatus;
            venue.AlwaysShowEvents = value.AlwaysShowEvents;
            venue.ChargeBack = value.ChargeBack;
            venue.Description = value.Description;
            venue.Email = value.Email;
            venue.EmailContent = value.EmailContent;
            venue.Facebook = value.Facebook;
            venue.Fee = value.Fee;
            venue.FirstDataStatus = value.FirstDataStatus;
            venue.Image = value.Image;
            venue.KitchenServiceStatus = value.KitchenServiceStatus;
            venue.MaxOrderValue = value.MaxOrderValue;
            venue.MaxPendingOrders = value.MaxPendingOrders;
            venue.MaxProximityKm = value.MaxProximityKm;
            venue.MenuServiceStatus = value.MenuServiceStatus;
            venue.Name = value.Name;
            venue.OrderingServiceStoreId = value.OrderingServiceStoreId;
            venue.OrderServiceStatus = value.OrderServiceStatus;
            venue.PaymentServiceStatus = value.PaymentServiceStatus;
            venue.PaymentServiceStoreId = value.PaymentServiceStoreId;
            venue.Phone = value.Phone;
            venue.ServiceChargeCollection = value.ServiceChargeCollection;
            venue.ServiceChargeDefault = value.ServiceChargeDefault;
            venue.ServiceChargeIncrements = value.ServiceChargeIncrements;
            venue.ServiceChargeMin = value.ServiceChargeMin;
            venue.ServiceChargeTableService = value.ServiceChargeTableService;
            venue.ServiceChargeText = value.ServiceChargeText;
            venue.TableServiceNumbersStatus = value.TableServiceNumbersStatus;
            venue.TableServiceStatus = value.TableServiceStatus;
            venue.ThumbnailImage = value.ThumbnailImage;
            venue.Twitter = value.Twitter;
            venue.VisibleVenue = value.VisibleVenue;
            venue.Website = value.Website;
            venue.TermsAndConditions = value.TermsAndConditions;
            venue.IsActive = value.IsActive;
            venue.Lat = value.Lat;
            venue.Long = value.Long;
            venue.Address = value.Address;
            venue.VATNo = value.VATNo;
            venue.CompanyNumber = value.CompanyNumber;
            return venue;
        }

        /// <summary>
        /// Full mapping of a single option. It includes IsDefault, DisplayOrder, RemoteId,
        /// ProductVariantEntityID, IsAlcoholic, IsActive and nested prices, none of which the
        /// inline size mapping in ConvertRequestModelToProduct copies. productEntityID is required.
        /// The option's own ID and productGroupEntityID are optional.
        /// </summary>
        public Fenlerel.Common.DomainClasses.ProductOption ConvertRequestModelToProductOption(Legacy.Common.RequestModels.ProductOptionRequest value)
        {
            Fenlerel.Common.DomainClasses.ProductOption productOption = new Fenlerel.Common.DomainClasses.ProductOption();
            if (string.IsNullOrEmpty(value.productOptionEntityID) == false)
            {
            productOption.ProductOptionEntityID = new Guid(value.productOptionEntityID);
            }
            productOption.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            productOption.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            productOption.DateUpdated = DateTime.Now;
            // Parsed unconditionally, so an option request without a product ID throws rather than
            // producing an unattached option.
            productOption.ProductEntityID = new Guid(value.productEntityID);
            productOption.size_additional_data = value.size_additional_data;
            productOption.size_additional_data_colour = value.size_additional_data_colour;
            productOption.size_price = value.size_price;
            productOption.size_price_ccy = value.size_price_ccy;
            productOption.size_quick_text = value.size_quick_text;
            productOption.size_text = value.size_text;
            productOption.IsDefault = value.isDefault;
            productOption.DisplayOrder = value.displayOrder;
            productOption.RemoteId = value.remoteId;
            // Assigned directly without Guid parsing, unlike the other IDs, so it has the same
            // type on both models.
            productOption.ProductVariantEntityID = value.productVariantEntityID;
            productOption.Sku = value.Sku;
            productOption.IsAlcoholic = value.isAlcoholic;
            if (string.IsNullOrEmpty(value.productGroupEntityID) == false)
            {
            productOption.ProductGroupEntityID = new Guid(value.productGroupEntityID);
            }
            productOption.IsActive = value.isActive;
            // Same null-versus-empty rule as the product's price list: null leaves ProductPrice
            // unassigned, and an empty list gives an empty List.
            if (value.productPrice != null)
            {
                productOption.ProductPrice = new List<Fenlerel.Common.DomainClasses.ProductPrice>();
                foreach (Legacy.Common.RequestModels.ProductPriceRequest requestModelPrice in value.productPrice)
                {
                    Fenlerel.Common.DomainClasses.ProductPrice productPrice = ConvertRequestModelToProductPrice(requestModelPrice);
                    productOption.ProductPrice.Add(productPrice);
                }
            }
            return productOption;
        }

        /// <summary>
        /// Both EventEntityID and VenueEntityId are optional, so an event can be converted without
        /// a venue. Only DateAdded and DateOccurred get the MinValue fallback. The pre-order dates
        /// and interval are copied exactly as sent.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Event ConvertRequestModelToEvent(Legacy.Common.RequestModels.EventRequest value)
        {
            Fenlerel.Common.DomainClasses.Event eventObject = new Fenlerel.Common.DomainClasses.Event();
            if (!(string.IsNullOrEmpty(value.EventEntityID)))
            {
            eventObject.EventEntityID = new Guid(value.EventEntityID);
            }
            eventObject.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            eventObject.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            eventObject.DateUpdated = DateTime.Now;
            eventObject.Image = value.Image;
            eventObject.Name = value.Name;
            if (!(string.IsNullOrEmpty(value.VenueEntityId)))
            {
            eventObject.VenueEntityID = new Guid(value.VenueEntityId);
            }
            eventObject.PreOrdersStartDate = value.PreOrdersStartDate;
            eventObject.PreOrdersEndDate = value.PreOrdersEndDate;
            eventObject.PreOrdersTimeInterval = value.PreOrdersTimeInterval;
            // These two IDs are assigned directly rather than parsed from strings, so their
            // request types already match the domain types.
            eventObject.DeliverySeatEntityID = value.DeliverySeatEntityID;
            eventObject.TablePlanEntityID = value.TablePlanEntityID;
            eventObject.NotesDescriptor = value.NotesDescriptor;
            eventObject.NotesMandatory = value.NotesMandatory;
            return eventObject;
        }

        /// <summary>
        /// Both IDs are optional. Status, StatusCode and LastConnect are copied verbatim, so no
        /// connection time is stamped here. Only DateUpdated reflects the conversion.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Printer ConvertRequestModelToPrinter(Legacy.Common.RequestModels.PrinterRequest value)
        {
            Fenlerel.Common.DomainClasses.Printer printer = new Fenlerel.Common.DomainClasses.Printer();
            printer.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            printer.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            printer.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PrinterEntityID)))
            {
                printer.PrinterEntityID = new Guid(value.PrinterEntityID);                
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                printer.VenueEntityID = new Guid(value.VenueEntityID);               
            }
            printer.Name = value.Name;
            printer.Mac = value.Mac;
            printer.Status = value.Status;
            printer.StatusCode = value.StatusCode;
            printer.LastConnect = value.LastConnect;
            return printer;
        }

        /// <summary>
        /// Each of the six IDs is optional and parsed independently, so a job may reference any
        /// subset of printer, venue, terminal, order and handler. Type is assigned as sent, whereas
        /// the handler converter parses its string Type into an enum.
        /// </summary>
        public Fenlerel.Common.DomainClasses.PrinterJob ConvertRequestModelToPrinterJob(Legacy.Common.RequestModels.PrinterJobRequest value)
        {
            Fenlerel.Common.DomainClasses.PrinterJob printerJob = new Fenlerel.Common.DomainClasses.PrinterJob();
            printerJob.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            printerJob.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            printerJob.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PrinterJobEntityID)))
            {
                printerJob.PrinterJobEntityID = new Guid(value.PrinterJobEntityID);
            }
            if (!(string.IsNullOrEmpty(value.PrinterEntityID)))
            {
                printerJob.PrinterEntityID = new Guid(value.PrinterEntityID);
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                printerJob.VenueEntityID = new Guid(value.VenueEntityID);
            }
            if (!(string.IsNullOrEmpty(value.TerminalEntityID)))
            {
                printerJob.TerminalEntityID = new Guid(value.TerminalEntityID);
            }
            if (!(string.IsNullOrEmpty(value.OrderEntityID)))
            {
                printerJob.OrderEntityID = new Guid(value.OrderEntityID);
            }
            if (!(string.IsNullOrEmpty(value.PrinterHandlerEntityID)))
            {
                printerJob.PrinterHandlerEntityID = new Guid(value.PrinterHandlerEntityID);
            }
            printerJob.Type = value.Type;
            return printerJob;
        }

        /// <summary>
        /// Maps a handler and converts its Type and Trigger strings into PrinterHandlerType and
        /// PrinterHandlerTrigger. A string that cannot be parsed falls back to a fixed member
        /// instead of failing. The three IDs follow the optional rule.
        /// </summary>
        public Fenlerel.Common.DomainClasses.PrinterHandler ConvertRequestModelToPrinterHandler(Legacy.Common.RequestModels.PrinterHandlerRequest value)
        {
            Fenlerel.Common.DomainClasses.PrinterHandler printerHandler = new Fenlerel.Common.DomainClasses.PrinterHandler();
            printerHandler.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            printerHandler.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            printerHandler.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PrinterHandlerEntityID)))
            {
                printerHandler.PrinterHandlerEntityID = new Guid(value.PrinterHandlerEntityID);
            }
            if (!(string.IsNullOrEmpty(value.PrinterEntityID)))
            {
                printerHandler.PrinterEntityID = new Guid(value.PrinterEntityID);
            }
            if (!(string.IsNullOrEmpty(value.TerminalEntityID)))
            {
                printerHandler.TerminalEntityID = new Guid(value.TerminalEntityID);
            }
            // Enum.Parse here is case-sensitive. It throws ArgumentNullException for null and
            // ArgumentException for empty text or a name that matches no member. Any such failure
            // is caught and the type becomes CloudPrint. Text made of digits parses to that
            // numeric value even when no member has it, so that case does not reach the fallback.
            try
            {
                printerHandler.Type = (Fenlerel.Common.DomainClasses.PrinterHandlerType)Enum.Parse(typeof(Fenlerel.Common.DomainClasses.PrinterHandlerType), value.Type);
            }
            catch (Exception)
            {
                printerHandler.Type = PrinterHandlerType.CloudPrint;
            }
            // Parsed in its own try block, so a bad Type does not affect Trigger. Example: Trigger
            // null becomes OrderCollection, while a correctly cased member name is kept.
            try
            {
                printerHandler.Trigger = (Fenlerel.Common.DomainClasses.PrinterHandlerTrigger)Enum.Parse(typeof(Fenlerel.Common.DomainClasses.PrinterHandlerTrigger), value.Trigger);
            }
            catch (Exception)
            {
                printerHandler.Trigger = PrinterHandlerTrigger.OrderCollection;
            }
            return printerHandler;
        }

        /// <summary>
        /// Maps a product group. VenueEntityID and ProductGroupEntityID are both optional, so a
        /// group can be converted without a venue. Name and OrderSubcategory are copied as sent.
        /// </summary>
        public Fenlerel.Common.DomainClasses.ProductGroup ConvertRequestModelToProductGroup(Legacy.Common.RequestModels.ProductGroupRequest value)
        {
            Fenlerel.Common.DomainClasses.ProductGroup productGroup = new Fenlerel.Common.DomainClasses.ProductGroup();
            productGroup.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            productGroup.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            productGroup.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                productGroup.VenueEntityID = new Guid(value.VenueEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ProductGroupEntityID)))
            {
                productGroup.ProductGroupEntityID = new Guid(value.ProductGroupEntityID);
            }
            productGroup.Name = value.Name;
            productGroup.OrderSubcategory = value.OrderSubcategory;
            return productGroup;
        }

        /// <summary>
        /// Maps a promotion code. Both IDs are optional. Code is copied as sent, with no trimming
        /// or case change.
        /// </summary>
        public Fenlerel.Common.DomainClasses.PromotionCode ConvertRequestModelToPromotionCode(Legacy.Common.RequestModels.PromotionCodeRequest value)
        {
            Fenlerel.Common.DomainClasses.PromotionCode promotionCode = new Fenlerel.Common.DomainClasses.PromotionCode();
            promotionCode.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            promotionCode.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            promotionCode.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PromotionCodeEntityID)))
            {
                promotionCode.PromotionCodeEntityID = new Guid(value.PromotionCodeEntityID);
            }
            if (!(string.IsNullOrEmpty(value.TerminalEntityID)))
            {
                promotionCode.TerminalEntityID = new Guid(value.TerminalEntityID);
            }
            promotionCode.Code = value.Code;
            promotionCode.Description = value.Description;
            promotionCode.IsActive = value.IsActive;
            return promotionCode;
        }

        /// <summary>
        /// Maps a schedule. StartDate, EndDate and the fourteen per-day start and end values are
        /// copied as sent. The order of a start and its end is not enforced here. Repeat and
        /// Override are also copied unchanged.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Schedule ConvertRequestModelToSchedule(Legacy.Common.RequestModels.ScheduleRequest value)
        {
            Fenlerel.Common.DomainClasses.Schedule schedule = new Fenlerel.Common.DomainClasses.Schedule();
            schedule.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            schedule.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            schedule.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                schedule.VenueEntityID = new Guid(value.VenueEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ScheduleEntityID)))
            {
                schedule.ScheduleEntityID = new Guid(value.ScheduleEntityID);
            }
            schedule.Name = value.Name;
            schedule.StartDate = value.StartDate;
            schedule.EndDate = value.EndDate;
            schedule.MonStart = value.MonStart;
            schedule.MonEnd = value.MonEnd;
            schedule.TueStart = value.TueStart;
            schedule.TueEnd = value.TueEnd;
            schedule.WedStart = value.WedStart;
            schedule.WedEnd = value.WedEnd;
            schedule.ThuStart = value.ThuStart;
            schedule.ThuEnd = value.ThuEnd;
            schedule.FriStart = value.FriStart;
            schedule.FriEnd = value.FriEnd;
            schedule.SatStart = value.SatStart;
            schedule.SatEnd = value.SatEnd;
            schedule.SunStart = value.SunStart;
            schedule.SunEnd = value.SunEnd;
            schedule.Repeat = value.Repeat;
            schedule.Override = value.Override;
            return schedule;
        }

        /// <summary>
        /// Each of the four IDs is optional and parsed independently. TargetEntityID gets the same
        /// Guid handling as the others, and ScheduleAction is copied as sent.
        /// </summary>
        public Fenlerel.Common.DomainClasses.ScheduleInstance ConvertRequestModelToScheduleInstance(Legacy.Common.RequestModels.ScheduleInstanceRequest value)
        {
            Fenlerel.Common.DomainClasses.ScheduleInstance scheduleInstance = new Fenlerel.Common.DomainClasses.ScheduleInstance();
            scheduleInstance.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            scheduleInstance.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            scheduleInstance.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.ScheduleInstanceEntityID)))
            {
                scheduleInstance.ScheduleInstanceEntityID = new Guid(value.ScheduleInstanceEntityID);
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                scheduleInstance.VenueEntityID = new Guid(value.VenueEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ScheduleEntityID)))
            {
                scheduleInstance.ScheduleEntityID = new Guid(value.ScheduleEntityID);
            }
            if (!(string.IsNullOrEmpty(value.TargetEntityID)))
            {
                scheduleInstance.TargetEntityID = new Guid(value.TargetEntityID);
            }
            scheduleInstance.ScheduleAction = value.ScheduleAction;
            return scheduleInstance;
        }

        /// <summary>
        /// The terminal, division and venue IDs are optional and are parsed before the dates are
        /// set. MenuEntityID follows the explicit Guid.Empty rule used for a menu's parent. The
        /// remaining settings are copied one to one: service flags, throttles, opening and closing
        /// times, remote identifiers and email content.
        /// </summary>
        public Fenlerel.Common.DomainClasses.Terminal ConvertRequestModelToTerminal(Legacy.Common.RequestModels.TerminalRequest value)
        {
            Fenlerel.Common.DomainClasses.Terminal terminal = new Fenlerel.Common.DomainClasses.Terminal();
            if (!(string.IsNullOrEmpty(value.TerminalEntityID)))
            {
            terminal.TerminalEntityID = new Guid(value.TerminalEntityID);
            }
            if (!(string.IsNullOrEmpty(value.DivisionEntityID)))
            {
            terminal.DivisionEntityID = new Guid(value.DivisionEntityID);
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
            terminal.VenueEntityID = new Guid(value.VenueEntityID);
            }
            terminal.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            terminal.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            terminal.DateUpdated = DateTime.Now;
            terminal.Name = value.Name;
            terminal.VenueName = value.VenueName;
            terminal.CollectAtBar = value.collectAtBar;
            terminal.TableService = value.tableService;
            terminal.TakeAwayEnabled = value.takeAwayEnabled;
            // Unlike the three optional IDs above, a missing menu maps to Guid.Empty rather than
            // leaving the property unassigned. Example: MenuEntityID "" gives Guid.Empty.
            terminal.MenuEntityID = string.IsNullOrEmpty(value.MenuEntityID) == true ? Guid.Empty : new Guid(value.MenuEntityID);
            terminal.PremiumPrice = value.PremiumPrice;
            terminal.Description = value.Description;
            terminal.Image = value.Image;
            terminal.ThumbnailImage = value.ThumbnailImage;
            terminal.Email = value.Email;
            terminal.Facebook = value.Facebook;
            terminal.Phone = value.Phone;
            terminal.Twitter = value.Twitter;
            terminal.Website = value.Website;
            terminal.TermsAndConditions = value.TermsAndConditions;
            terminal.AllowTip = value.AllowTip;
            terminal.RemoteClientID = value.RemoteClientID;
            terminal.RemoteTerminalID = value.RemoteTerminalID;
            terminal.RemoteMemberID = value.RemoteMemberID;
            terminal.RemoteMenuID = value.RemoteMenuID;
            terminal.RemotePaymentTypeID = value.RemotePaymentTypeID;
            terminal.RemoteDiscountProductID = value.RemoteDiscountProductID;
            terminal.SeatDelivery = value.SeatDelivery;
            terminal.Delivery = value.Delivery;
            terminal.RoomService = value.RoomService;
            terminal.TicketService = value.TicketService;
            terminal.DeliverySeatEntityID = value.DeliverySeatEntityID;
            terminal.TablePlanEntityID = value.TablePlanEntityID;
            // Time-slot and throttle settings are copied without relating them to each other or to
            // the opening and closing times.
            terminal.OrdersTimeInterval = value.OrdersTimeInterval;
            terminal.OrdersPerTimeSlot = value.OrdersPerTimeSlot;
            terminal.ThrottleTakeAway = value.ThrottleTakeAway;
            terminal.ThrottleCollection = value.ThrottleCollection;
            terminal.ThrottleTable = value.ThrottleTable;
            terminal.ThrottleSeat = value.ThrottleSeat;
            terminal.ThrottleDelivery = value.ThrottleDelivery;
            terminal.ThrottleRoomService = value.ThrottleRoomService;
            terminal.ThrottleTicket = value.ThrottleTicket;
            terminal.ThrottlePreorders = value.ThrottlePreorders;
            terminal.OpeningTime = value.OpeningTime;
            terminal.ClosingTime = value.ClosingTime;
            terminal.InstantPay = value.InstantPay;
            terminal.VertedaIntegration = value.VertedaIntegration;
            terminal.CallevanMerchantId = value.CallevanMerchantId;
            terminal.DevelopmentMode = value.DevelopmentMode;
            terminal.CustomOptions = value.CustomOptions;
            terminal.EmailContent = value.EmailContent;
            terminal.EmailContentCollection = value.EmailContentCollection;
            terminal.EmailContentDelivery = value.EmailContentDelivery;
            terminal.EmailContentPreorder = value.EmailContentPreorder;
            terminal.RequiresPromotionCode = value.RequiresPromotionCode;
            terminal.AllergensConfirmation = value.AllergensConfirmation;
            terminal.TerminalConfirmationMessage = value.TerminalConfirmationMessage;
            return terminal;
        }

        /// <summary>
        /// This is the one converter that takes its date defaults and DateUpdated from
        /// DateTime.UtcNow instead of DateTime.Now. A table plan's timestamps are in UTC, while
        /// every other converter here uses the server's local time.
        /// </summary>
        public Fenlerel.Common.DomainClasses.TablePlan ConvertRequestModelToTablePlan(Legacy.Common.RequestModels.TablePlanRequest value)
        {
            Fenlerel.Common.DomainClasses.TablePlan tablePlan = new Fenlerel.Common.DomainClasses.TablePlan();
            tablePlan.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.UtcNow;
            tablePlan.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.UtcNow;
            tablePlan.DateUpdated = DateTime.UtcNow;
            if (!(string.IsNullOrEmpty(value.TablePlanEntityID)))
            {
                tablePlan.TablePlanEntityID = new Guid(value.TablePlanEntityID);
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                tablePlan.VenueEntityID = new Guid(value.VenueEntityID);
            }
            tablePlan.Name = value.Name;
            // Tables is assigned directly. If it is a reference type, the plan and the request
            // share the same instance after this line.
            tablePlan.Tables = value.Tables;
            return tablePlan;
        }

        /// <summary>
        /// Both IDs are optional. ProfitCentreId, ClientId and SeatRange are copied as sent, and
        /// SeatRange is not parsed or validated here.
        /// </summary>
        public Fenlerel.Common.DomainClasses.SeatFulfilmentRule ConvertRequestModelToSeatFulfilmentRule(Legacy.Common.RequestModels.SeatFulfilmentRuleRequest value)
        {
            Fenlerel.Common.DomainClasses.SeatFulfilmentRule rule = new Fenlerel.Common.DomainClasses.SeatFulfilmentRule();
            rule.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;           
            rule.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;           
            rule.DateUpdated = DateTime.Now;          
            if (!(string.IsNullOrEmpty(value.SeatFulfilmentRuleEntityId)))
            {
                rule.SeatFulfilmentRuleEntityId = new Guid(value.SeatFulfilmentRuleEntityId);
            }
            if (!(string.IsNullOrEmpty(value.EventEntityId)))
            {
                rule.EventEntityId = new Guid(value.EventEntityId);
            }
            rule.ProfitCentreId = value.ProfitCentreId;
            rule.ClientId = value.ClientId;
            rule.SeatRange = value.SeatRange;
            return rule;
        }

        /// <summary>
        /// Maps a price level. Both IDs are optional. RemoteId and Name are copied as sent.
        /// </summary>
        public Fenlerel.Common.DomainClasses.PriceLevel ConvertRequestModelToPriceLevel(Legacy.Common.RequestModels.PriceLevelRequest value)
        {
            Fenlerel.Common.DomainClasses.PriceLevel priceLevel = new Fenlerel.Common.DomainClasses.PriceLevel();
            priceLevel.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            priceLevel.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            priceLevel.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PriceLevelEntityID)))
            {
                priceLevel.PriceLevelEntityID = new Guid(value.PriceLevelEntityID);
            }
            if (!(string.IsNullOrEmpty(value.VenueEntityID)))
            {
                priceLevel.VenueEntityID = new Guid(value.VenueEntityID);
            }
            priceLevel.RemoteId = value.RemoteId;
            priceLevel.Name = value.Name;
            return priceLevel;
        }

        /// <summary>
        /// Shared by the product and product option converters for their nested price lists, so its
        /// rules apply to every nested price. All four IDs are optional, which lets a price name a
        /// product, an option, both or neither. Example: a request with only PriceLevelEntityID and
        /// Price set gets that level, that price and three timestamps. Its product and option IDs
        /// stay unassigned.
        /// </summary>
        public Fenlerel.Common.DomainClasses.ProductPrice ConvertRequestModelToProductPrice(Legacy.Common.RequestModels.ProductPriceRequest value)
        {
            Fenlerel.Common.DomainClasses.ProductPrice productPrice = new Fenlerel.Common.DomainClasses.ProductPrice();
            productPrice.DateAdded = value.DateAdded > DateTime.MinValue ? value.DateAdded : DateTime.Now;
            productPrice.DateOccurred = value.DateOccurred > DateTime.MinValue ? value.DateOccurred : DateTime.Now;
            productPrice.DateUpdated = DateTime.Now;
            if (!(string.IsNullOrEmpty(value.PriceLevelEntityID)))
            {
                productPrice.PriceLevelEntityID = new Guid(value.PriceLevelEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ProductPriceEntityID)))
            {
                productPrice.ProductPriceEntityID = new Guid(value.ProductPriceEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ProductEntityID)))
            {
                productPrice.ProductEntityID = new Guid(value.ProductEntityID);
            }
            if (!(string.IsNullOrEmpty(value.ProductOptionEntityID)))
            {
                productPrice.ProductOptionEntityID = new Guid(value.ProductOptionEntityID);
            }
            // Copied as sent. The validator's negative check covers only the product's own Price,
            // not nested prices.
            productPrice.Price = value.Price;
            return productPrice;
        }
    }
}
