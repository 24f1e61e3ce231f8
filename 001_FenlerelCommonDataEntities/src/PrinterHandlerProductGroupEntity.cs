/*
 * Links a printer handler to a product group; it does not inherit BaseEntity, and the product
 * group key is nullable.
 */
using System;


namespace Fenlerel.Common.DataEntities
{
    public class PrinterHandlerProductGroupEntity
    {
        /// <summary>
        /// Each new instance gets its own Guid.NewGuid() key.
        /// </summary>
        public PrinterHandlerProductGroupEntity() { PrinterHandlerProductGroupEntityID =Guid.NewGuid(); }

        public Guid PrinterHandlerProductGroupEntityID { get; set; }
        public Guid PrinterHandlerEntityID { get; set; }
        public Guid? ProductGroupEntityID { get; set; }
        
        public virtual ProductGroupEntity ProductGroupEntity { get; set; }
    }
}
