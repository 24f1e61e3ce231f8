/*
 * A venue event that customers order against, with pre-order dates, interval and delay settings,
 * optional opening and closing times, and optional links to a delivery seat layout and a table
 * plan. Schedule instances attach to it through their TargetEntityID, and terminals link to it
 * through two collections. Several older date and throttling members remain only as obsolete
 * members, and IsDeleted flags removal without dropping the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DataEntities
{
    public class EventEntity : BaseEntity
    {

        public EventEntity() { }

        //properties
        public Guid EventEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// Obsolete with the error flag set, so any source that reads or writes this member fails
        /// to compile.
        /// </summary>
        [Obsolete("Deprecated, events now use scheduler", true)]
        public DateTime EventDate { get; set; }
        [Obsolete("Deprecated, events now use scheduler", true)]
        public DateTime EventEndDate { get; set; }
        public DateTime? PreOrdersStartDate { get; set; }
        public DateTime? PreOrdersEndDate { get; set; }
        [Obsolete("Deprecated, events now use scheduler", true)]
        public DateTime? PreOrdersStartTime { get; set; }
        [Obsolete("Deprecated, events now use scheduler", true)]
        public DateTime? PreOrdersEndTime { get; set; }
        public int PreOrdersTimeInterval { get; set; }
        /// <summary>
        /// The throttling members here and below carry the same compile-error flag.
        /// </summary>
        [Obsolete("Deprecated, throttling is controlled by terminals", true)]
        public int PreOrdersOrdersPerTimeSlot { get; set; }
        public int PreOrdersDelayHours { get; set; }
        [Obsolete("Deprecated, throttling is controlled by terminals", true)]
        public int OrdersTimeInterval { get; set; }
        [Obsolete("Deprecated, throttling is controlled by terminals", true)]
        public int OrdersPerTimeSlot { get; set; }
        /// <summary>
        /// Nullable, so an event may have no delivery seat layout; TablePlanEntityID below is
        /// optional in the same way.
        /// </summary>
        public Guid? DeliverySeatEntityID { get; set; }
        public DateTime? OpeningTime { get; set; }
        public DateTime? ClosingTime { get; set; }
        public Guid? TablePlanEntityID { get; set; }
        public string NotesDescriptor { get; set; }
        public bool NotesMandatory { get; set; }
        [Obsolete("Deprecated, message is now on terminals", true)]
        public string TerminalConfirmationMessage { get; set; }
  
        /// <summary>
        /// Binds the VenueEntity navigation to the VenueEntityID column by name.
        /// </summary>
        [ForeignKey("VenueEntityID")]
        public virtual VenueEntity VenueEntity { get; set; }
        public virtual ICollection<TerminalEntity> TerminalEntity { get; set; }
        public virtual ICollection<TerminalEventsEntity> TerminalEventsEntity { get; set; }

        /// <summary>
        /// On a collection, ForeignKey names the key property on the dependent type, so each
        /// ScheduleInstanceEntity joins to this event through its TargetEntityID.
        /// </summary>
        [ForeignKey("TargetEntityID")]
        public virtual ICollection<ScheduleInstanceEntity> ScheduleInstanceEntity { get; set; }

        public bool IsDeleted { get; set; }

    }
}
