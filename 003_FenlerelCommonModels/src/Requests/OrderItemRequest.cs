/*
 * Describes one line of an order: product id, description and option, price, quantity and a
 * RemoteId string.
 */
using System;

namespace Fenlerel.Common.Models.Requests
{
    public class OrderItemRequest
    {
        public decimal Price { get; set; }
        public string ProductDescription { get; set; }
        public Guid ProductEntityID { get; set; }
        public string ProductOption { get; set; }
        public int Quantity { get; set; }
        public string RemoteId { get; set; }
    }
}
