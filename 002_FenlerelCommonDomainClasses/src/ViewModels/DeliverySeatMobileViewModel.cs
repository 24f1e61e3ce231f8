/*
 * Seating layout sent to the app: a delivery seat area with its rows, where each row lists its
 * seat numbers as strings and has a display order. Both constructors create empty lists, so a
 * model with no rows or seats serializes with empty arrays rather than null.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class DeliverySeatMobileViewModel
    {
        public DeliverySeatMobileViewModel()
        {
            DeliverySeatRow = new List<DeliverySeatRowMobileViewModel>();
        }

        public Guid DeliverySeatEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }

        public List<DeliverySeatRowMobileViewModel> DeliverySeatRow { get; set; }
    }

    public class DeliverySeatRowMobileViewModel
    {
        public DeliverySeatRowMobileViewModel()
        {
            SeatNumbers = new List<string>();
        }

        public Guid DeliverySeatRowEntityID { get; set; }
        public Guid DeliverySeatEntityID { get; set; }
        public string Name { get; set; }
        public List<string> SeatNumbers { get; set; }
        public int DisplayOrder { get; set; }
    }
}
