/*
 * Event held at a venue, with an optional pre-order window, delivery seat and table plan
 * references, notes settings and a soft-delete flag. Both constructors generate a new key.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    public class Event : BaseClass
    {
        public Event() {
            this.EventEntityID = Guid.NewGuid();
        }

        /// <summary>
        /// Assigns the key, name and venue; every other property, including the pre-order dates,
        /// keeps its default.
        /// </summary>
        public Event(string name,
            DateTime date,
            Guid VenueId,
            DateTime endDate
        ) {
            this.EventEntityID = Guid.NewGuid();
            this.Name = name;
            this.VenueEntityID = VenueId;
        }
        public Guid EventEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Both pre-order dates are nullable and neither constructor sets them.
        /// </summary>
        public DateTime? PreOrdersStartDate { get; set; }
        public DateTime? PreOrdersEndDate { get; set; }
        public int PreOrdersTimeInterval { get; set; }
        public Guid? DeliverySeatEntityID { get; set; }
        public Guid? TablePlanEntityID { get; set; }
        /// <summary>
        /// Used for "Notes" (e.g. "Side of Plate")
        /// </summary>
        public string NotesDescriptor { get; set; }
        /// <summary>
        /// Indicates if Notes are required to place an order (i.e. Optional / Required)
        /// </summary>
        public bool NotesMandatory { get; set; } = false;
        /// <summary>
        /// Neither constructor initialises the navigation collections, so they stay null until
        /// assigned.
        /// </summary>
        public virtual ICollection<Terminal> TerminalEntity { get; set; }

        public virtual ICollection<ScheduleInstance> ScheduleInstanceEntity { get; set; }
        public bool IsDeleted { get; set; } = false;

    }
}
