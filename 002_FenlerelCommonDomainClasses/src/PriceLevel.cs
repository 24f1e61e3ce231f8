/*
 * Named price level for a venue, tied to a RemoteId; the constructor generates its key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class PriceLevel : BaseClass
    {
        public Guid PriceLevelEntityID { get; set; }

        public Guid VenueEntityID { get; set; }

        public string RemoteId { get; set; }

        public string Name { get; set; }

        public PriceLevel()
        {
            PriceLevelEntityID = System.Guid.NewGuid();
        }

    }
}
