/*
 * Print job record tying together a printer, venue, terminal and order, with an optional handler.
 * Type is free text here, unlike the enum on PrinterHandler. The constructor generates the key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class PrinterJob : BaseClass
    {

        #region Properties
        public Guid PrinterJobEntityID { get; set; }
        
        public Guid PrinterEntityID { get; set; }

        public Guid VenueEntityID { get; set; }

        public Guid TerminalEntityID { get; set; }

        public Guid OrderEntityID { get; set; }

        public Guid? PrinterHandlerEntityID { get; set; }

        public string Type { get; set; }
        #endregion

        public PrinterJob()
        {
            PrinterJobEntityID = System.Guid.NewGuid();
        }
    }
}
