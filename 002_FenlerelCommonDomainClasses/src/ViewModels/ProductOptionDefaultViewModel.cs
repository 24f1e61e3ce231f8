/*
 * Marks one product option within a variant as default or not.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class ProductOptionDefaultViewModel
    {
        public Guid id { get; set; }
        public bool isDefault { get; set; }
        public Guid variantId { get; set; }
    }
}
