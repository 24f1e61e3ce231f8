/*
 * Link row that attaches an event to a terminal, with an optional price level. All three foreign
 * keys are nullable. The JsonIgnore attributes stop Newtonsoft.Json from following the
 * navigations. Without them, serializing a terminal with its TerminalEvents would lead back into
 * that terminal.
 */
using System;
using Newtonsoft.Json;

namespace Fenlerel.Common.DataEntities
{
    public class TerminalEventsEntity : BaseEntity
    {
        public TerminalEventsEntity()
        {
            TerminalEventsEntityID = new Guid();
        }
        public Guid TerminalEventsEntityID { get; set; }
        public Guid? EventEntityID { get; set; }
        public Guid? TerminalEntityID { get; set; }
        public Guid? PriceLevelEntityID { get; set; }

        [JsonIgnore]
        public virtual EventEntity EventEntity { get; set; }
        [JsonIgnore]
        public virtual TerminalEntity TerminalEntity { get; set; }

        /// <summary>
        /// Not stored in the table. It is only filled at run time.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime ServerTime { get; set; }
    }
}
