/*
 * Request body naming the terminal whose scheduled orders are to be cancelled.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class CancelScheduledOrdersModel
    {
        public Guid TerminalEntityID { get; set; }
    }
}
