/*
 * Result of cancelling a terminal's scheduled orders: the terminal, an order count and a success
 * flag.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class CancelScheduledOrdersViewModel
    {
        public Guid TerminalEntityID { get; set; }
        public int OrderCount { get; set; }
        public bool Success { get; set; }
    }
}
