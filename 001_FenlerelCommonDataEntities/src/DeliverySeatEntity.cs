/*
 * A named seating layout for a venue, made up of DeliverySeatRowEntity rows; EventEntity can point
 * to one through its optional DeliverySeatEntityID.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DataEntities
{
    public class DeliverySeatEntity : BaseEntity
    {
        public DeliverySeatEntity() { }

        //properties
        public Guid DeliverySeatEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public virtual ICollection<DeliverySeatRowEntity> DeliverySeatRow { get; set; }


    }

}
