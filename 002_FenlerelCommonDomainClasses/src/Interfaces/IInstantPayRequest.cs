/*
 * Contract pairing a Guid identifier with an order held as a JSON string.
 */
using System;
namespace Fenlerel.Common.DomainClasses.Interfaces
{
    public interface IInstantPayRequest
    {
        Guid Id { get; set; }
        string OrderJson { get; set; }
    }
}
