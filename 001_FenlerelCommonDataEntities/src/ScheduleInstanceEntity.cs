/*
 * Applies a schedule to a target record within a venue using an action code; EventEntity finds its
 * instances through TargetEntityID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DataEntities
{
    public class ScheduleInstanceEntity : BaseEntity
    {
        public Guid ScheduleInstanceEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public Guid ScheduleEntityID { get; set; }
        public Guid TargetEntityID { get; set; }
        public string ScheduleAction { get; set; }

        /// <summary>
        /// Binds the Schedule navigation to the ScheduleEntityID column.
        /// </summary>
        [ForeignKey("ScheduleEntityID")]
   
        public virtual ScheduleEntity Schedule { get; set; }

        public ScheduleInstanceEntity()
        {
            // The action code defaults to "N" for new instances.
            ScheduleAction = "N";
        }
    }
}
