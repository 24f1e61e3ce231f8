/*
 * Accounting tag record: a key and a name, plus the inherited timestamp fields.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class AccountingTag : BaseClass
    {
        public Guid AccountingTagEntityID { get; set; }

        public string Name { get; set; }

    }
}
