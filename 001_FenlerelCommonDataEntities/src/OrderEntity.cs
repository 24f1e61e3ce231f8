/*
 * A customer order placed at a terminal, holding payment references, delivery details, monetary
 * amounts, pre-order timing, event and seat targeting, and push-notification state. Its line items
 * sit in OrderItems, while the Terminal and EventEntity navigations expose the related records.
 * The payment reference fields match those kept on PaymentTransactionEntity.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DataEntities
{
    public partial class OrderEntity : BaseEntity
    {
        /// <summary>
        /// OrderItems starts as an empty list, so items can be added to a new order without a null
        /// check.
        /// </summary>
        public OrderEntity() { OrderItems = new List<OrderItemEntity>(); }

        //properties
        public Guid OrderEntityID { get; set; }
        public int OrderRef { get; set; }
        public Guid TerminalEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }
        public Guid PaymentCardsEntityID { get; set; }
        public string PaymentProcessorReference { get; set; }
        public string PaymentCrossReference { get; set; }
        public string PaymentProcessorLog { get; set; }
        public string DeviceIP { get; set; }
        public string Comments { get; set; }
        public string DeliveryType { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The amounts are decimal, so currency values stay exact and avoid binary floating-point
        /// rounding.
        /// </summary>
        public decimal Total { get; set; }
        public decimal ServiceCharge { get; set; }
        public decimal Tip { get; set; }
        public decimal PremiumCharge { get; set; }
        public decimal Discount { get; set; }
        public string TableNumber { get; set; }
        public bool HideFromClient { get; set; }
        public virtual TerminalEntity Terminal { get; set; } //Navigation property for the terminal
        public virtual ICollection<OrderItemEntity> OrderItems { get; set; }

        public bool IsPreOrder { get; set; }        //   Indicates that the order will be processed as pre-order, rather than directly;
        public DateTime? PreOrderDeliveryTime { get; set; }      //    DateTime value set on client app to differentiate selection: choose()or ASAP; 

        // remote order id
        public int RemoteOrderID { get; set; }

        // event targeting
        public Guid? EventEntityID { get; set; }
        public string SeatNumber { get; set; }
        public bool InstantPay { get; set; }
        /// <summary>
        /// PushNotificationSent is an int rather than a flag, and PushNotificationDate stays null
        /// until it is set.
        /// </summary>
        public int PushNotificationSent { get; set; }
        public DateTime? PushNotificationDate { get; set; }
        public bool IsVisited { get; set; }
        /// <summary>
        /// The address ID is nullable, while DeliveryAddress and Room hold text on the order
        /// itself.
        /// </summary>
        public Guid? DeliveryAddressEntityID { get; set; }
        public string DeliveryAddress { get; set; }
        public string Room { get; set; }
        public string CustomOption { get; set; }
        public string PromotionCode { get; set; }
        public virtual EventEntity EventEntity { get; set; }

    }
}
