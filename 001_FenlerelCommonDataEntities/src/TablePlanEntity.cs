/*
 * A named table plan for a venue, with all its tables held in one string; EventEntity may point to
 * it.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class TablePlanEntity : BaseEntity
    {
        //properties
        public Guid TablePlanEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string Tables { get; set; }
        public TablePlanEntity() { }
    }

}
