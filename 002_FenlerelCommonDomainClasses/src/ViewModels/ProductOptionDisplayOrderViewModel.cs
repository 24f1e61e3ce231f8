/*
 * Sets the display order of one product option within its variant.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class ProductOptionDisplayOrderViewModel
    {
        public Guid id { get; set; }
        public int displayOrder { get; set; }
        public Guid variantId { get; set; }
    }
}
