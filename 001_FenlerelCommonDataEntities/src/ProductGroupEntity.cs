/*
 * A named product group within a venue, with an order subcategory; products, options and printer
 * handler links refer to it.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class ProductGroupEntity : BaseEntity
    {
        public Guid ProductGroupEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string OrderSubcategory { get; set; }    
    }
}
