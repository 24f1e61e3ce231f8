/*
 * Holds a venue's terms and marketing consent texts with the date from which they apply; it does
 * not inherit the BaseEntity timestamps.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class ConsentEntity
    {
        public Guid ConsentEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public DateTime DateValidFrom { get; set; }

        public string Terms { get; set; }
        public string Marketing { get; set; }

        /// <summary>
        /// Both texts start as empty strings rather than null.
        /// </summary>
        public ConsentEntity()
        {
            Terms = string.Empty;
            Marketing = string.Empty;
        }
    }

}
