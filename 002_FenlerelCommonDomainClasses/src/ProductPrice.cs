/*
 * Ties a price at one price level to a product and/or a product option through nullable ids; every
 * new instance gets a fresh ProductPriceEntityID.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class ProductPrice: BaseClass
    {
        public Guid ProductPriceEntityID { get; set; }
        public Guid PriceLevelEntityID { get; set; }
        public Guid? ProductEntityID { get; set; }
        public Guid? ProductOptionEntityID { get; set; }
        public decimal Price { get; set; }

        public ProductPrice()
        {
            ProductPriceEntityID = Guid.NewGuid();
        }
    }
}
