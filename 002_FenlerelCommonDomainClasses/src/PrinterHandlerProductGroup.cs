using System;

namespace Fenlerel.Common.DomainClasses
{
    public class PrinterHandlerProductGroup : BaseClass
    {
        public PrinterHandlerProductGroup()
        {
            // new Guid() is Guid.Empty, not a random value, so every instance starts with the same
            // key until it is assigned.
            PrinterHandlerProductGroupEntityID = new Guid();
        }
        public Guid PrinterHandlerProductGroupEntityID { get; set; }
        public Guid PrinterHandlerEntityID { get; set; }
        public Guid? ProductGroupEntityID { get; set; }
        public virtual ProductGroup ProductGroupEntity { get; set; }
    }
}
