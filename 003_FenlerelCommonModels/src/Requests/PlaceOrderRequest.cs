/*
 * Carries a request to place an order: customer, terminal, payment card, delivery and seating
 * details, tip, total, promotion code and the item list. The constructor starts orderItems empty;
 * other reference fields start null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Fenlerel.Common.Models.Responses;

namespace Fenlerel.Common.Models.Requests
{
    public class PlaceOrderRequest
    {
        public PlaceOrderRequest()
        {
            orderItems = new List<OrderItemRequest>();
        }
        public string additionalComments { get; set; }
        public string deliveryType { get; set; }
        public Guid? eventEntityID { get; set; }
        public bool instantPay { get; set; }
        public bool isPreOrder { get; set; }
        public string paymentCardsEntityID { get; set; }
        public DateTime? preOrderDeliveryTime { get; set; }
        /// <summary>
        /// Stored as sent; nothing here derives it from the prices and quantities in orderItems.
        /// </summary>
        public decimal orderTotal { get; set; }
        public string seatNumber { get; set; }
        public int securityCode { get; set; }
        public string tableNumber { get; set; }
        public Guid terminalEntityID { get; set; }
        public decimal tip { get; set; }

        public bool isFingerAuthenticated { get; set; }
        public Guid? deliveryAddressEntityID { get; set; }
        public string room { get; set; }
        public int customOption { get; set; }
        public Guid customerEntityID { get; set; }
        public string deviceID { get; set; }
        public string promotionCode { get; set; }
        public List<OrderItemRequest> orderItems { get; set; }
        /// <summary>
        /// Returns a new PlaceOrderResponse on each call, taking nothing from this request, since
        /// the response type has no members.
        /// </summary>
        public PlaceOrderResponse GetOrderResponse ()
		{
            return new PlaceOrderResponse();
		}

	}
}
