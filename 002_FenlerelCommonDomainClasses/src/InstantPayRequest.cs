/*
 * Holds an order serialized as JSON under a freshly generated ID.
 */
using System;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Common.DomainClasses
{
    public class InstantPayRequest : IInstantPayRequest
    {
        public InstantPayRequest()
        {
            this.Id = Guid.NewGuid();
        }
        public Guid Id { get; set; }
        public string OrderJson { get; set; }
    }
}
