/*
 * Persisted description of a single ordering terminal at a venue. It holds its opening hours,
 * which services it offers, order throttling settings, contact and email text, and links to its
 * division, venue, menu and events. Most fields are plain columns. Those marked NotMapped or
 * Obsolete are handled differently by the mapper and the compiler.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DataEntities
{
    public class TerminalEntity:BaseEntity
    {
        public TerminalEntity() { }
        public Guid TerminalEntityID { get; set; }
        public string Name { get; set; }
        public Guid DivisionEntityID { get; set; }
        public string VenueName { get; set; }
        public Guid VenueEntityID { get; set; }
        /// <summary>
        /// Obsolete without the error flag, so existing uses of AvailableFrom and AvailableTo still
        /// compile with a warning.
        /// </summary>
        [Obsolete("Deprecated, now use scheduler")]
        public DateTime? AvailableFrom { get; set; }
        [Obsolete("Deprecated, now use scheduler")]
        public DateTime? AvailableTo { get; set; }
        /// <summary>
        /// OpeningTime and ClosingTime are non-nullable, so an unset terminal holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime OpeningTime { get; set; }
        public DateTime ClosingTime { get; set; }
        /// <summary>
        /// Each service flag stands on its own, so a terminal may offer any combination of them,
        /// including none.
        /// </summary>
        public bool TakeAwayEnabled { get; set; }
        public bool CollectAtBar { get; set; }
        public bool TableService { get; set; }
        public bool SeatDelivery { get; set; }
        public bool Delivery { get; set; }
        public bool RoomService { get; set; }
        public bool TicketService { get; set; }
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
        /// Obsolete with the error flag set to true: any code that reads or writes these pre-order
        /// members fails to compile. They stay only as mapped properties.
        /// </summary>
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public DateTime? PreOrdersStartDate { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public DateTime? PreOrdersStartTime { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public DateTime? PreOrdersEndTime { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public int PreOrdersTimeInterval { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public int PreOrdersOrdersPerTimeSlot { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public DateTime? PreOrdersEndDate { get; set; }
        [Obsolete("Deprecated, pre-orders are controlled by events", true)]
        public int PreOrdersDelayHours { get; set; }

        /// <summary>
        /// Integer identifiers for the same terminal, client, member, menu, payment type and
        /// discount product in another system. They default to 0 when not set.
        /// </summary>
        public int RemoteTerminalID { get; set; }
        public int RemoteClientID { get; set; }
        public int RemoteMemberID { get; set; }
        public int RemoteMenuID { get; set; }
        public int RemotePaymentTypeID { get; set; }
        public int RemoteDiscountProductID { get; set; }


        /// <summary>
        /// Limit the number of orders per unit time
        /// </summary>
        public int OrdersTimeInterval { get; set; }
        /// <summary>
        /// OrdersTimeInterval and OrdersPerTimeSlot together make up the limit. The throttle flags
        /// below decide which services it applies to.
        /// </summary>
        public int OrdersPerTimeSlot { get; set; }

        // Control how the limiting is applied, choose which services are subjected to the limits
        public bool ThrottleTakeAway { get; set; }
        /// <summary>
        /// These flags mirror the seven service flags above, plus ThrottlePreorders. Enabling a
        /// throttle flag does not turn the service on.
        /// </summary>
        public bool ThrottleCollection { get; set; }
        public bool ThrottleTable { get; set; }
        public bool ThrottleSeat { get; set; }
        public bool ThrottleDelivery { get; set; }
        public bool ThrottleRoomService { get; set; }
        public bool ThrottleTicket { get; set; }
        public bool ThrottlePreorders { get; set; }

        /// <summary>
        /// The menu link is optional: MenuEntityID may be null, and then Menu is not set.
        /// </summary>
        public Guid? MenuEntityID { get; set; }
        public virtual MenuEntity Menu { get; set; }


        public Guid? DeliverySeatEntityID { get; set; }

        public Guid? TablePlanEntityID { get; set; }

        public bool InstantPay { get; set; }

        public virtual ICollection<TerminalEventsEntity> TerminalEvents { get; set; }


        /// <summary>
        /// The ForeignKey attribute binds this navigation to DivisionEntityID. It does so
        /// explicitly rather than by naming convention.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("DivisionEntityID")]
        public virtual DivisionEntity DivisionEntity { get; set; }
        public virtual VenueEntity VenueEntity { get; set; }
        /// <summary>
        /// NotMapped keeps ServerTime out of the table. It is only a value carried on the object at
        /// run time.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime ServerTime { get; set; }
        public bool VertedaIntegration { get; set; }
        public string CallevanMerchantId { get; set; }

        public bool DevelopmentMode { get; set; }

        /// <summary>
        /// CustomOptions is a free-form string. This entity does not parse or check its format.
        /// </summary>
        public string CustomOptions { get; set; }

        public string EmailContent { get; set; }
        public string EmailContentCollection { get; set; }
        public string EmailContentDelivery { get; set; }
        public string EmailContentPreorder { get; set; }

        public bool RequiresPromotionCode { get; set; }
        public string AllergensConfirmation { get; set; }
        public string TerminalConfirmationMessage { get; set; }
    }
}
