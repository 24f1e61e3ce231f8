/*
 * Sets a price for one price level against a product, an option or both, since those two keys are
 * nullable.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class ProductPriceEntity : BaseEntity
    {
        public Guid ProductPriceEntityID { get; set; }
        public Guid PriceLevelEntityID { get; set; }
        public Guid? ProductEntityID { get; set; }
        public Guid? ProductOptionEntityID { get; set; }
        public decimal Price { get; set; }
    }
}
