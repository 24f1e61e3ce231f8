/*
 * Joins one tag to one venue by their ids, with a Tag navigation. Each constructor creates a fresh
 * TagVenueEntityID, and the second also fills both ids, so a complete link can be built in one
 * call.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class TagVenue: BaseClass
    {
        public TagVenue() {
            TagVenueEntityID = Guid.NewGuid();
        }

        public TagVenue(Guid tagEntityID, Guid venueEntityID) {
            TagVenueEntityID = Guid.NewGuid();
            TagEntityID = tagEntityID;
            VenueEntityID = venueEntityID;
        }
        public Guid TagVenueEntityID { get; set; }
        public Guid TagEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public virtual Tag Tag { get; set; }
    }
}
