/*
 * A named accounting tag with a Guid key, which ProductEntity can reference through its optional
 * AccountingTagEntityID.
 */
using System;

namespace Fenlerel.Common.DataEntities
{ 
    public class AccountingTagEntity : BaseEntity
    {
        public AccountingTagEntity() { }
        //properties
        public Guid AccountingTagEntityID { get; set; }
        public string Name { get; set; }
    }
}
