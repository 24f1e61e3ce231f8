/*
 * Join row linking one category to one venue. Both foreign keys are required Guids, so every row
 * names exactly one of each.
 */
using System;
using Newtonsoft.Json;
namespace Fenlerel.Common.DataEntities
{
    public class VenueCategoriesEntity : BaseEntity
    {
        public VenueCategoriesEntity()
        {
            VenueCategoriesEntityID = new Guid();
        }
        public Guid VenueCategoriesEntityID { get; set; }
        public Guid CategoryEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        /// <summary>
        /// The navigation names differ from the key names VenueEntityID and CategoryEntityID.
        /// </summary>
        public virtual VenueEntity VenuesEntity { get; set; }
        public virtual CategoryEntity Categories { get; set; }
    }

}
