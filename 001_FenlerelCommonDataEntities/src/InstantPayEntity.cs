/*
 * Stores an order as a JSON string under a Guid key; the second constructor fills OrderJson
 * directly.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class InstantPayEntity : BaseEntity
    {
        public InstantPayEntity() { }

        public InstantPayEntity(string _orderJson) { OrderJson = _orderJson; }

        public Guid Id { get; set; }
        public String OrderJson { get; set; }
    }
}
