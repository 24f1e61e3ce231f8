/*
 * One row of a delivery seat layout, which keeps all its seat numbers in a single string and uses
 * DisplayOrder to sort rows within the parent layout.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class DeliverySeatRowEntity : BaseEntity
    {

        public DeliverySeatRowEntity() { }

        //properties
        public Guid DeliverySeatRowEntityID { get; set; }
        public Guid DeliverySeatEntityID { get; set; }
        public string Name { get; set; }
        public string SeatNumbers { get; set; }
        public int DisplayOrder { get; set; }

    }

}
