/*
 * Sets the display order of one product variant within its product.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class ProductVariantDisplayOrderViewModel
    {
        public Guid id { get; set; }
        public int displayOrder { get; set; }
        public Guid productId { get; set; }
    }
}
