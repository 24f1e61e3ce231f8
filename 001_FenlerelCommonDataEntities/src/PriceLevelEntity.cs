/*
 * A named price level within a venue, with a remote ID; ProductPriceEntity rows set prices per
 * level.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class PriceLevelEntity : BaseEntity
    {
        public Guid PriceLevelEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string RemoteId { get; set; }
        public string Name { get; set; }
    }
}
