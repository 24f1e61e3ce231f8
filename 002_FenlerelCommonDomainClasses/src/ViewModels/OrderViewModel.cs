/*
 * Flat view of one order: payment references, delivery details, money amounts, pre-order timing
 * and its items. The constructor creates OrderItems as an empty list. OrderItems is a public
 * field, while every other member is a property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class OrderViewModel
    {
        public OrderViewModel()
        {
            OrderItems = new List<OrderViewOrderItem>();
        }

        /// <summary>
        /// OrderEntityID and CustomerID are strings here, while PaymentCardsEntityID and
        /// TerminalEntityID are Guid.
        /// </summary>
        public string OrderEntityID { get; set; }
        public Guid PaymentCardsEntityID { get; set; }

        public string PaymentProcessorReference { get; set; }
        public string PaymentCrossReference { get; set; }
        public string PaymentProcessorLog { get; set; }
        public string OrderRef { get; set; }
        public string CustomerID { get; set; }
        public string DeliveryType { get; set; }
        public string TableNumber { get; set; }
        public string Comments { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Amounts are decimal. ServiceCharge, Discount, PremiumCharge and Tip are held apart from
        /// Total, and this class computes none of them.
        /// </summary>
        public decimal Total { get; set; }
        public decimal ServiceCharge { get; set; }
        public DateTime Date { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string Venue { get; set; }
        public string Terminal { get; set; }
        public decimal Discount { get; set; }
        public decimal PremiumCharge { get; set; }
        public decimal Tip { get; set; }
        public string Image { get; set; }
        public bool IsPreOrder { get; set; }
        /// <summary>
        /// Nullable, so an order that is not a pre-order can leave it null; DeliveryDate is not
        /// nullable and defaults to DateTime.MinValue.
        /// </summary>
        public DateTime? PreOrderDeliveryTime { get; set; }
        public Guid TerminalEntityID { get; set; }
        public Guid? EventEntityID { get; set; }
        public string SeatNumber { get; set; }
        public bool InstantPay { get; set; }
        public List<OrderViewOrderItem> OrderItems;
        public bool IsVisited { get; set; }
        public bool IsVerteda { get; set; }
        public string EmailContent { get; set; }
        public bool AlwaysShowEvents { get; set; }
        /// <summary>
        /// The delivery address can be given as a nullable id, as text, or as both.
        /// </summary>
        public Guid? DeliveryAddressEntityID { get; set; }        
        public string DeliveryAddress { get; set; }
        public string Room { get; set; }
        public string CustomOption { get; set; }
        public string PromotionCode { get; set; }
    }
}
