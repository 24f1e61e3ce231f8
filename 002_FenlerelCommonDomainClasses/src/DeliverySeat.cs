using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// The key is nullable but the constructor always assigns a new GUID.
    /// </summary>
    public class DeliverySeat : BaseClass
    {
        public DeliverySeat()
        {
            DeliverySeatEntityID = Guid.NewGuid();
        }
        public Guid? DeliverySeatEntityID { get; set; }
        /// <summary>
        /// FK to Venue.VenueEntityID
        /// </summary>
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Navigation property for delivery seat rows
        /// </summary>
        public virtual ICollection<DeliverySeatRow> DeliverySeatRow { get; set; }
    }
    public class DeliverySeatRow : BaseClass
    {
        public DeliverySeatRow()
        {
            DeliverySeatRowEntityID = Guid.NewGuid();
        }
        /// <summary>
        /// Nullable key, though the constructor always assigns a new GUID.
        /// </summary>
        public Guid? DeliverySeatRowEntityID { get; set; }
        /// <summary>
        /// FK to DeliverySeat.DeliverySeatEntityID
        /// </summary>
        public Guid DeliverySeatEntityID { get; set; }
        /// <summary>
        /// Row name e.g. "North Stand".
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Comma-separated seat numbers e.g. "1,2,5,6,9,10"
        /// </summary>
        public string SeatNumbers { get; set; }
        /// <summary>
        /// Numeric order to display list of rows in drop-down.
        /// </summary>
        public int DisplayOrder { get; set; }
    }
}
