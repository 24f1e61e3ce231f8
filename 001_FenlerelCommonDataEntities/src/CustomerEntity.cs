/*
 * Extends BaseEntity with one Guid property, CustomerEntityID.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class CustomerEntity : BaseEntity
    {
        public Guid CustomerEntityID { get; set; }
    }
}
