/*
 * Carries the outcome of placing an order. One constructor marks success and fills the order
 * reference, id and amount. The other holds only a message and a flag that is false unless the
 * caller passes true, which leaves the order fields null and the amount zero.
 */
using System;

namespace Fenlerel.Legacy.Common
{
    public class PlaceOrderResponse
    {
        public bool success { get; set; }
        public string OrderMessage { get; set; }
        public string OrderRef { get; set; }
        public string OrderId { get; set; }
        public decimal OrderAmount { get; set; }
        public PlaceOrderResponse()
        {
        }
        public PlaceOrderResponse(String orderMessage, String orderRef, String orderId, decimal orderAmount)
        {
            this.success = true;
            this.OrderMessage = orderMessage;
            this.OrderRef = orderRef;
            this.OrderId = orderId;
            this.OrderAmount = orderAmount;
        }
        public PlaceOrderResponse(String orderMessage, bool isSuccess = false)
        {
            this.success = isSuccess;
            this.OrderMessage = orderMessage;
        }
    }
}
