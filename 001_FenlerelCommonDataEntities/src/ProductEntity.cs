/*
 * A sellable menu item with display texts, a price, a stock count, a SKU and an alcohol flag. It
 * carries a menu key and may carry an accounting tag and a product group. Its options are owned
 * through Sizes, its variants through ProductVariant and its per-level prices through
 * ProductPrice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DataEntities
{
    public partial class ProductEntity : BaseEntity
    {

        public ProductEntity() {

            // Only Sizes is created empty here, while ProductVariant and ProductPrice stay null
            // until they are loaded or assigned.
            Sizes = new List<ProductOptionEntity>();
        }

        public Guid ProductEntityID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Product_text { get; set; }
        public string Quick_text { get; set; }
        public string Quantity_select { get; set; }
        public string Additional_data { get; set; }
        public string Additional_data_colour { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// MaxLength(30) caps RemoteId for validation and column sizing.
        /// </summary>
        [MaxLength(30)]
        public string RemoteId { get; set; }
        public string Sku { get; set; }
        public bool IsAlcoholic { get; set; }
        public int DisplayOrder { get; set; }
        public int QuantityInStock { get; set; }
        /// <summary>
        /// Obsolete without the error flag, so code that uses it still compiles but gets a warning.
        /// </summary>
        [Obsolete("Deprecated, now use scheduler")]
        public DateTime? AvailableFrom { get; set; }
        [Obsolete("Deprecated, now use scheduler")]
        public DateTime? AvailableTo{ get; set; }

        //1:1 Mandatory
        public Guid MenuEntityID { get; set; }
        /// <summary>
        /// Menu navigates to the record named by MenuEntityID, a non-nullable Guid, so every
        /// product carries a menu key.
        /// </summary>
        public virtual MenuEntity Menu { get; set; }

        //0..1
        public Guid? AccountingTagEntityID { get; set; }
        public virtual AccountingTagEntity AccountingTag { get; set; }

        public virtual List<ProductVariantEntity> ProductVariant { get; set; }

        public virtual ICollection<ProductOptionEntity> Sizes { get; set; }

        /// <summary>
        /// Nullable, so a product may belong to no product group.
        /// </summary>
        public Guid? ProductGroupEntityID { get; set; }
        public virtual ProductGroupEntity ProductGroup { get; set; }
        public virtual List<ProductPriceEntity> ProductPrice { get; set; }
    }
}
