/*
 * Links a terminal to a printer, with a handler type and a trigger held as enum values; the
 * constructor generates its own key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class PrinterHandler : BaseClass
    {
        #region Properties
        public Guid PrinterHandlerEntityID { get; set; }

        public Guid TerminalEntityID { get; set; }

        public Guid PrinterEntityID { get; set; }

        public PrinterHandlerType Type { get; set; }

        public PrinterHandlerTrigger Trigger { get; set; }
        #endregion

        public PrinterHandler()
        {
            PrinterHandlerEntityID = System.Guid.NewGuid();
        }
    }
}
