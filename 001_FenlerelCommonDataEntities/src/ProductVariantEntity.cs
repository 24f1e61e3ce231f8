using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DataEntities
{
    public partial class ProductVariantEntity : BaseEntity
    {
        /// <summary>
        /// Key declared explicitly.
        /// </summary>
        [Key]
        public Guid ProductVariantEntityID { get; set; }
        public Guid ProductEntityID { get; set; }
        [MaxLength(30)]
        public string RemoteID { get; set; }
        public string Name { get; set; } //also used as description
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Traditional. for caffeteria context
        ///- Required     size selection mandatory
        ///- Optional     size selection mandatory
        ///- Single       only one  size selection allowed
        ///- Multi        multi size selection allowed
        ///- &lt;min&gt;-&lt;max&gt;  size selection range between min and max for max unlimited
        /// </summary>
        public int RuleType { get; set; }
        /// <summary>
        /// minimum selection for given variant
        /// </summary>
        public int SelectionMin { get; set; }
        /// <summary>
        /// maximum selection for given variant
        /// </summary>
        public int SelectionMax { get; set; }

        /// <summary>
        /// weighted average = 0; or    Fixed value = &lt;positive number&gt;   
        /// </summary>
        public int PricingMethod { get; set; }
        /// <summary>
        /// if true options have defined quantities and prices, otherwisemenu price should apply
        /// </summary>
        public bool OptionQuantities { get; set; }
        /// <summary>
        /// soft deletion state
        /// </summary>
        public bool IsActive { get; set; }
        
        /// <summary>
        /// Options whose ProductVariantEntityID points here.
        /// </summary>
        public virtual List<ProductOptionEntity> ProductOption { get; set; }

    }
}
