/*
 * Request that sets the display order of one seat row, identified by its row id and its parent
 * seat id.
 */
using System;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class DeliverySeatsRowDisplayOrderViewModel
    {
        public Guid DeliverySeatRowEntityID { get; set; }
        public Guid DeliverySeatEntityID { get; set; }
        public int displayOrder { get; set; }
    }
}
