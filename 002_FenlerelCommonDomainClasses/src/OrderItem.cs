/*
 * One order line: product reference, quantity, price, option and accounting tag text, plus an
 * attached Product object.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class OrderItem : BaseClass
    {
        public OrderItem() {
            OrderItemEntityID = Guid.NewGuid();
        }

        /// <summary>
        /// Attaches a new blank Product rather than loading one, so only ProductEntityID identifies
        /// the real product; the parameterless form leaves Product null.
        /// </summary>
        public OrderItem(Guid orderEntityID, Guid productEntityID, int quantity, decimal price) {
            OrderItemEntityID = Guid.NewGuid();
            OrderEntityID = orderEntityID;
            ProductEntityID = productEntityID;
            Quantity = quantity;
            Price = price;
            Product = new Product();
        }

        public Guid OrderItemEntityID { get; set; }

        public Guid OrderEntityID { get; set; }

        public Guid ProductEntityID { get; set; }
        public string ProductDescription { get; set; }

        public string ProductOption { get; set; }

        public int Quantity { get; set; }

        public decimal Price { get; set; }

        public string AccountingTag { get; set; }


        public Product Product { get; set; }
    }
}
