/*
 * A typed print job for one order, naming the printer, venue and terminal, with an optional
 * printer handler ID.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class PrinterJobEntity : BaseEntity
    {
        public PrinterJobEntity() { }

        //properties
        public Guid PrinterJobEntityID { get; set; }
        public Guid PrinterEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public Guid TerminalEntityID { get; set; }
        public Guid OrderEntityID { get; set; }
        public Guid? PrinterHandlerEntityID { get; set; }
        public string Type { get; set; }
    }
}
