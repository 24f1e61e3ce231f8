/*
 * Groups the options a product offers under one named variant, with display order, integer rule
 * and pricing codes, selection limits and its list of options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class ProductVariant: BaseClass
    {
        /// <summary>
        /// Every new instance starts with its own fresh ProductVariantEntityID rather than
        /// Guid.Empty.
        /// </summary>
        public ProductVariant()
        {
            ProductVariantEntityID = Guid.NewGuid();
        }
        public Guid ProductVariantEntityID { get; set; }
        public string RemoteID { get; set; }
        public string Name { get; set; }
        public Guid ProductEntityID { get; set; }
        public int DisplayOrder { get; set; }
        public int RuleType { get; set; }
        public int SelectionMin { get; set; }
        public int SelectionMax { get; set; }
        public int PricingMethod { get; set; }
        public bool OptionQuantities { get; set; }
        public bool IsActive { get; set; }

		public virtual List<ProductOption> ProductOption { get; set; }

    }
}
