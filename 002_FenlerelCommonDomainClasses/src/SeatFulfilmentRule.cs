/*
 * Ties a seat range string for one event to integer client and profit centre ids; each new rule
 * gets a fresh SeatFulfilmentRuleEntityId.
 */
using System;
using Fenlerel.Common.Models;

namespace Fenlerel.Common.DomainClasses
{
    public class SeatFulfilmentRule : BaseClass
    {
        public Guid SeatFulfilmentRuleEntityId { get; set; }

        public Guid EventEntityId { get; set; }

        public string SeatRange { get; set; }

        public int ClientId { get; set; }

        public int ProfitCentreId { get; set; }

        public SeatFulfilmentRule()
        {
            SeatFulfilmentRuleEntityId = Guid.NewGuid();
        }
    }
}
