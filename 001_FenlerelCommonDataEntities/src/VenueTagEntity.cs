/*
 * Named venue tag keyed by a Guid.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class VenueTagEntity : BaseEntity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public VenueTagEntity() { }
    }
}
