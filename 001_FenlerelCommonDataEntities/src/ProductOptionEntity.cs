/*
 * An option or size of a product, with its own text, price and currency, remote ID, SKU, alcohol
 * flag, display order and default flag. ProductEntityID and ProductVariantEntityID are both
 * nullable, so an option can hang from a product, a variant or neither. It may also carry a
 * product group and per-level prices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DataEntities
{
    public partial class ProductOptionEntity : BaseEntity
    {
        public Guid ProductOptionEntityID { get; set; }
        public string size_text { get; set; }
        public decimal size_price { get; set; }
        public string size_price_ccy { get; set; }
        public string size_quick_text { get; set; }
        public string size_additional_data { get; set; }
        public string size_additional_data_colour { get; set; }
        [MaxLength(30)]
        public string RemoteId { get; set; }
        public string Sku { get; set; }
        public bool IsAlcoholic { get; set; }      
        public Guid? ProductEntityID { get; set; }
        public Guid? ProductVariantEntityID { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Binds the ProductEntity navigation to the nullable ProductEntityID column.
        /// </summary>
        [ForeignKey("ProductEntityID")]
        public virtual ProductEntity ProductEntity { get; set; }
        
        public Guid? ProductGroupEntityID { get; set; }
        public virtual ProductGroupEntity ProductGroup { get; set; }
        public bool IsActive { get; set; }
        public virtual List<ProductPriceEntity> ProductPrice { get; set; }
    }
}
