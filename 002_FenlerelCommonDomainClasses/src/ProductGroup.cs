/*
 * Names a group of products for one venue, with an order subcategory string; each new instance
 * gets a fresh ProductGroupEntityID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses {
    public class ProductGroup: BaseClass
    {
        public Guid ProductGroupEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string OrderSubcategory { get; set; }
        public ProductGroup()
        {
            ProductGroupEntityID = Guid.NewGuid();
        }
    }
}
