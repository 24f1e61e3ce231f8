/*
 * Maps a seat range string within an event to an integer client ID and profit centre ID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DataEntities
{
    public class SeatFulfilmentRuleEntity : BaseEntity
    {
        public Guid SeatFulfilmentRuleEntityId { get; set; }
        public Guid EventEntityId { get; set; }
        public string SeatRange { get; set; }
        public int ClientId { get; set; }
        public int ProfitCentreId { get; set; }
    }
}
