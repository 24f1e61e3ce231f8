using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;

namespace Fenlerel.Mobile.v2.Models
{
    /// <summary>
    /// The venue, its terminals and, for an event, the event and chosen pre-order slot, handed
    /// from page to page on the way to the menu and the order.
    /// </summary>
    public class VenueTerminalSelectionModel
    {
        public VenueResponse Venue { get; set; }
        public IList<Terminal> Terminals { get; set; }
        public Guid? EventGuid { get; set; }
        public EventResponse EventResponse { get; set; }
        public TerminalSlots PreOrderSlot { get; set; }
    }
}
