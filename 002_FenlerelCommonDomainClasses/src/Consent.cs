/*
 * Consent record for a venue: terms and marketing strings with the date they apply from.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class Consent : BaseClass
    {
        public Guid VenueEntityID { get; set; }
        public DateTime DateValidFrom { get; set; }
        public string Terms { get; set; }
        public string Marketing { get; set; }
    }
}
