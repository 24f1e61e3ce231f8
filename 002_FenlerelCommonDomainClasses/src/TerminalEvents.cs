using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DomainClasses
{
    //Notes: This Entity table does not map one-to-one and has no row identifier.
    //It is used to join Event, Terminal and PriceLevel.
    public class TerminalEvents: BaseClass
    {
        public TerminalEvents() {
            // Left as the empty Guid, because rows are identified by the event, terminal and price
            // level keys rather than by this field.
            TerminalEventsEntityID = default(Guid);
        }
        public Guid TerminalEventsEntityID { get; set; }
        public Guid EventEntityID { get; set; }
        public Guid TerminalEntityID { get; set; }
        /// <summary>
        /// Nullable, so an event and terminal pairing need not name a price level.
        /// </summary>
        public Guid? PriceLevelEntityID { get; set; }

        [ForeignKey("EventEntityID")]
        public virtual Event Event { get; set; }

        [ForeignKey("TerminalEntityID")]
        public virtual Terminal Terminal { get; set; }
    }
}
