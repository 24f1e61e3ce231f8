/*
 * Printer at a venue, identified by name and Mac, with last reported status text, a status code
 * and a nullable last connection time; the constructor generates its key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class Printer : BaseClass
    {
        #region Properties
        public Guid PrinterEntityID { get; set; }

        public Guid VenueEntityID { get; set; }

        public string Name { get; set; }

        public string Mac { get; set; }

        public string Status { get; set; }

        public string StatusCode { get; set; }

        public DateTime? LastConnect { get; set; }
        #endregion

        public Printer()
        {
            PrinterEntityID = System.Guid.NewGuid();
        }
    }
}
