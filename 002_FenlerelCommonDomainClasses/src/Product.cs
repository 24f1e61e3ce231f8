/*
 * Holds the data for a product on a menu: identity, display text, base price, stock and flags. It
 * also links to its menu, accounting tag, optional product group, variants, size options and
 * per-level prices. The only behaviour is a constructor that sets defaults and a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class Product: BaseClass
    {
        /// <summary>
        /// Each new product gets a fresh ProductEntityID rather than Guid.Empty, and Sizes starts
        /// as an empty list, not null.
        /// </summary>
        public Product()
        {
            ProductEntityID = Guid.NewGuid();
            Sizes = new List<ProductOption>();
            IsActive = false;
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
        public string RemoteId { get; set; }
        public string Sku { get; set; }
        public bool IsAlcoholic { get; set; }
        public int DisplayOrder { get; set; }
        public int QuantityInStock { get; set; }
        public IList<ProductOption> Sizes { get; set; }
        public Guid MenuEntityID { get; set; }
        public virtual Menu Menu { get; set; }
        public Guid AccountingTagEntityID { get; set; }
        public virtual AccountingTag AccountingTag { get; set; }
        public virtual List<ProductVariant> ProductVariant { get; set; }
        public Guid? ProductGroupEntityID { get; set; }
        /// <summary>
        /// Names ProductGroupEntityID as the key for this navigation; since that id is nullable, a
        /// product may belong to no group.
        /// </summary>
        [ForeignKey("ProductGroupEntityID")]
        public virtual ProductGroup ProductGroup { get; set; }
        
        public virtual List<ProductPrice> ProductPrice { get; set; }

        /// <summary>
        /// MemberwiseClone copies field values, so the copy keeps the same ProductEntityID and
        /// shares the same Sizes list and navigation objects; changing the contents of the copy's
        /// Sizes changes the original's as well.
        /// </summary>
        public Product ShallowCopy()
        {
            return (Product)this.MemberwiseClone();
        }

    }
}
