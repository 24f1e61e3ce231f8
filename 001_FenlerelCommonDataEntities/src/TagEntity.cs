/*
 * A named tag; TagVenueEntity rows attach it to venues.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class TagEntity : BaseEntity
    {
        public Guid TagEntityID { get; set; }
        public string Name { get; set; }
        public TagEntity()
        {           
        }
    }
}
