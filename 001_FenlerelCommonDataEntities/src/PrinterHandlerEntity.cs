using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DataEntities
{
    /// <summary>
    /// Rule for a terminal and printer: which print job type runs and on which trigger.
    /// </summary>
    public class PrinterHandlerEntity : BaseEntity
    {
        public PrinterHandlerEntity() { }

        //properties
        public Guid PrinterHandlerEntityID { get; set; }
        public Guid TerminalEntityID { get; set; }
        public Guid PrinterEntityID { get; set; }
        //Print job type - determinees what we triggered by and what we select.
        public string Type { get; set; }   // Order, Payment, Receipt, etc.
        public string Trigger { get; set; } // Payment #online #cash #card
        /// <summary>
        /// Product groups this handler covers.
        /// </summary>
        public virtual ICollection<PrinterHandlerProductGroupEntity> PrinterHandlerProductGroupEntity { get; set; }
    }
}
