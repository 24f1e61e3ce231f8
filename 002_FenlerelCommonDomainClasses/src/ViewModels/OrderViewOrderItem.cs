/*
 * Nested display shapes for an order: an item holds variants and each variant holds options, with
 * every id carried as a string. Both constructors that own a list start it empty, so a new item or
 * variant exposes no null list until a caller assigns one. Option prices are decimals kept apart
 * from the item's own Price and Quantity, and nothing here combines them.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    /// <summary>
    /// An order line as shown in the app; every id is a string.
    /// </summary>
    public class OrderViewOrderItem
    {
        public OrderViewOrderItem()
        {
            ProductVariants = new List<OrderViewProductVariant>();
        }

        public string Id { get; set; }
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public List<OrderViewProductVariant> ProductVariants { get; set; }
    }

    public class OrderViewProductVariant
    {
        public OrderViewProductVariant()
        {
            ProductOption = new List<OrderViewProductOption>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public List<OrderViewProductOption> ProductOption { get; set; }
    }

    public class OrderViewProductOption
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
    }
}
