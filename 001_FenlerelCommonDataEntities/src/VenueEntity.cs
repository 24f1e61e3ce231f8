/*
 * Extends BaseEntity with one Guid property, VenueEntityID.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class VenueEntity : BaseEntity
    {
        public Guid VenueEntityID { get; set; }
    }
}
