/*
 * Joins a tag to a venue, one pair per row, with ForeignKey binding the Tag navigation to
 * TagEntityID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DataEntities
{
    public class TagVenueEntity : BaseEntity
    {
        public Guid TagVenueEntityID { get; set; }
        public Guid TagEntityID { get; set; }
        public Guid VenueEntityID { get; set; }

        [ForeignKey("TagEntityID")]
        public virtual TagEntity Tag { get; set; }
        public TagVenueEntity()
        {
        }
    }
}
