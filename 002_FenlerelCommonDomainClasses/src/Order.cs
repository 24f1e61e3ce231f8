/*
 * Customer order placed at a terminal. It carries payment references, delivery details, money
 * amounts, pre-order timing, notification state and its line items. The full constructor starts an
 * order as SUBMITTED with zero totals. It leaves OrderRef, RemoteOrderID and the payment
 * references unset.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Common.DomainClasses
{
    public class Order : BaseClass
    {
        /// <summary>
        /// Gives only a key and an empty item list.
        /// </summary>
        public Order() {
            OrderEntityID = Guid.NewGuid();
            OrderItems = new List<OrderItem>();
        }

        /// <summary>
        /// Takes the delivery type as text and converts it. The event ID is required here even
        /// though EventEntityID itself is nullable.
        /// </summary>
        public Order(Guid customerId, Guid paymentCardId, 
            Guid terminalEntityID, Guid eventEntityID, string deliveryType, 
            string comments, List<OrderItem> orderItems, string tableNumber, string seatNumber,
            bool isPreOrder, DateTime? preOrderDeliveryTime,
            Guid? deliveryAddressEntityId, string deliveryAddress, string room, string promotionCode
        ) {
            this.OrderEntityID = Guid.NewGuid();
            this.CustomerEntityID = customerId;
            this.PaymentCardsEntityID = paymentCardId;
            this.TerminalEntityID = terminalEntityID;
            this.EventEntityID = eventEntityID;
            // Enum.Parse is case-sensitive. An unknown name throws ArgumentException and null
            // throws ArgumentNullException. A numeric string such as "7" parses even when no
            // member has that value.
            this.DeliveryType = (OrderDelivery)Enum.Parse(typeof(OrderDelivery), deliveryType);
            this.TableNumber = tableNumber;
            this.SeatNumber = seatNumber;
            this.Comments = comments;
            // Money fields start at zero; Tip and PremiumCharge are not set here, but decimals
            // default to zero anyway.
            this.Status = OrderStatus.SUBMITTED;
            this.Total = 0;
            this.ServiceCharge = 0;
            this.Discount = 0;
            // Stores the caller's list reference, so later changes to that list show up in the
            // order; a null argument leaves OrderItems null.
            this.OrderItems = orderItems;
            this.HideFromClient = false;
            this.IsPreOrder = isPreOrder;
            this.PreOrderDeliveryTime = preOrderDeliveryTime;
            this.IsVisited = false;
            this.DeliveryAddress = deliveryAddress;
            this.DeliveryAddressEntityID = deliveryAddressEntityId;
            this.Room = room;
            this.PromotionCode = promotionCode;
        }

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
        public OrderDelivery DeliveryType { get; set; }
        public OrderStatus Status { get; set; }
        public decimal Total { get; set; }
        public decimal ServiceCharge { get; set; }
        public decimal Tip { get; set; }
        public decimal PremiumCharge { get; set; }
        public decimal Discount { get; set; }
        public string TableNumber { get; set; }
        public bool HideFromClient { get; set; }
        public IList<OrderItem> OrderItems { get; set; }
        public bool IsPreOrder { get; set; }
        public DateTime? PreOrderDeliveryTime { get; set; }
        public int RemoteOrderID { get; set; }
        public Guid? EventEntityID { get; set; }
        public string SeatNumber { get; set; }
        public bool InstantPay { get; set; }
        public int PushNotificationSent { get; set; }
        public DateTime? PushNotificationDate { get; set; }
        public bool IsVisited { get; set; } = false;
        public Guid? DeliveryAddressEntityID { get; set; }
        public string DeliveryAddress { get; set; }
        public string Room { get; set; }
        public string CustomOption { get; set; }
        public string PromotionCode { get; set; }
        public virtual Terminal Terminal { get; set; }
    }
}
