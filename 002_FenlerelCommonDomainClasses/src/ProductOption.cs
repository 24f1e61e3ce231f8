/*
 * Describes one selectable option of a product, such as a size, with its own text, price and
 * currency, flags and display order. It links to its product, its variant, an optional group and
 * its per-level prices, and can be shallow-copied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class ProductOption: BaseClass
    {
        public ProductOption()
        {
            ProductOptionEntityID = Guid.NewGuid();
        }
        public Guid ProductOptionEntityID { get; set; }
        public string size_text { get; set; }
        public decimal size_price { get; set; }
        public string size_price_ccy { get; set; }
        public string size_quick_text { get; set; }
        public string size_additional_data { get; set; }
        public string size_additional_data_colour { get; set; }
        public string RemoteId { get; set; }
        public string Sku { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDefault { get; set; }
        public bool IsAlcoholic { get; set; }
        public bool IsActive { get; set; }
        public Guid ProductEntityID { get; set; }
        public Guid ProductVariantEntityID { get; set; }
        public Guid? ProductGroupEntityID { get; set; }
        /// <summary>
        /// Names ProductGroupEntityID as the key for this navigation; because it is nullable, an
        /// option may have no group.
        /// </summary>
        [ForeignKey("ProductGroupEntityID")]
        public virtual ProductGroup ProductGroup { get; set; }
        public virtual List<ProductPrice> ProductPrice { get; set; }
        /// <summary>
        /// The copy keeps the same ProductOptionEntityID and shares the ProductGroup object and the
        /// ProductPrice list with the original.
        /// </summary>
        public ProductOption ShallowCopy()
        {
            return (ProductOption)this.MemberwiseClone();
        }

    }
}
