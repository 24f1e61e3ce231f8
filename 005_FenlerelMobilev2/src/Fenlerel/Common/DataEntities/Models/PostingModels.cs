/*
 * Declares plain data holders with no logic: an empty base type, an empty location type derived
 * from it, and ZPosting, a flat bag of ids, texts, dates, a decimal total and two enum states.
 */
using System;

namespace Fenlerel.Common.DataEntities.Models
{
    /// <summary>
    /// Has no members, so LocationDB gains nothing from it beyond the type relationship.
    /// </summary>
    public class BaseDataModel
    {
    }

    public class LocationDB : BaseDataModel
    {
    }

    /// <summary>
    /// A posting as received, before it is turned into a Posting.
    /// </summary>
    public class ZPosting
    {
        public long InvoiceID { get; set; }
        public long PostingId { get; set; }
        /// <summary>
        /// locationId, invoiceType, tableAssignment and createdDate keep lower-case names. Anything
        /// that maps these properties by name depends on that exact spelling.
        /// </summary>
        public long locationId { get; set; }
        public long DriverLocationIndex { get; set; }
        public long PickerId { get; set; }
        public long ProductId { get; set; }
        public string invoiceType { get; set; }
        public string tableAssignment { get; set; }
        public string DriverName { get; set; }
        public string SpecialNotes { get; set; }
        /// <summary>
        /// Price is text, while ConfirmedBidTotal is a decimal; nothing here converts one into the
        /// other.
        /// </summary>
        public string Price { get; set; }
        public string ExtraDocumentStatus { get; set; }
        public string SaveTokenName { get; set; }
        public string OrderID { get; set; }
        public string SalesOrderId { get; set; }
        public string OrderNumber { get; set; }
        public string OrderType { get; set; }
        public string BidContentType { get; set; }
        public string DocType { get; set; }
        /// <summary>
        /// These DateTime members are non-nullable. One that is never set holds DateTime.MinValue
        /// with Kind Unspecified, not null.
        /// </summary>
        public DateTime TimeBidConfirmed { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateTimeStatus { get; set; }
        public DateTime DeliverDate { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime BidStatusDate { get; set; }
        public decimal ConfirmedBidTotal { get; set; }
        public EBusType BusType { get; set; }
        public EBusStatus BidStatus { get; set; }
        public int Payment { get; set; }
    }
}
