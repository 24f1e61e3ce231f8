/*
 * Pre-order slots for one terminal, held in public fields. The constructor creates Slots empty,
 * and each slot pairs a time with an active flag.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.Mobile
{
    public class TerminalPreOrderSlotsViewModel
    {
        public TerminalPreOrderSlotsViewModel()
        {
            Slots = new List<TerminalSlots>();
        }
        public Guid Id;
        public List<TerminalSlots> Slots;
    }

    public class TerminalSlots
    {
        public DateTime Time;
        public bool IsActive;
    }
}
