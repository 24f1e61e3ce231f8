/*
 * Links a printer handler to a product group; ProductGroupEntityID is nullable, and
 * ProductGroupEntity holds the group object itself.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class PrinterHandlerProductGroup : BaseClass
    {
        public PrinterHandlerProductGroup()
        {
            PrinterHandlerProductGroupEntityID = Guid.NewGuid();
        }
        public Guid PrinterHandlerProductGroupEntityID { get; set; }
        public Guid PrinterHandlerEntityID { get; set; }
        public Guid? ProductGroupEntityID { get; set; }
        public virtual ProductGroup ProductGroupEntity { get; set; }
    }
}
