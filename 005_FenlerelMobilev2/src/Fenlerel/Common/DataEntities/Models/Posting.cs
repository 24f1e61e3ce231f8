/*
 * Defines a posting in two shapes: PostingDB is the row layout SQLite-net maps to the Posting
 * table, and Posting is the in-memory model built from it. The two CreatePosting factories build a
 * Posting from either a ZPosting or a PostingDB row, copying field by field and cutting some dates
 * down to midnight. Posting pairs lowercase backing properties with PascalCase aliases that read
 * and write the same value, and converts the stored table-assignment string to the eBusTable enum
 * and back. The enums start at separate numeric bases (150, 200, 975), so apart from their zero
 * members their values never overlap.
 */
using System;
using SQLiteNetExtensions.Attributes;
using SQLite;
using Fenlerel.Common.DataEntities.Models;

namespace Fenlerel.Common.DataEntities.Models
{
    /// <summary>
    /// Only the first member after eBusTypeAll has an explicit value, and the rest count up from
    /// it: eBusTypeOrigin is 201 and eBusTypeCancelled is 208. Inserting or reordering members
    /// shifts every later value.
    /// </summary>
    public enum EBusType
    {
        eBusTypeAll = 0,
        eBusTypeDestination = 200,
        eBusTypeOrigin,
        eBusTypeFreshPick,
        eBusTypeIndividualSeating,
        eBusTypeNormal,
        eBusTypeAllDayLabel,
        eBusTypeTablet,
        eBusTypeInStore,
        eBusTypeCancelled
    }

    /// <summary>
    /// Values after eBusStatusUnseen (150) are implicit: eBusStatusSeen is 151 and
    /// eBusStatusCheckPickupLocation is 161. Adding a member in the middle renumbers everything
    /// after it.
    /// </summary>
    public enum EBusStatus
    {
        eBusStatusAll = 0,
        eBusStatusUnseen = 150,
        eBusStatusSeen,
        eBusStatusSelected,
        eBusStatusOut,
        eBusStatusPartial,
        eBusStatusExchanged,
        eBusStatusConfirmed,
        eBusStatusRejected,
        eBusStatusInProgress,
        eBusStatusRetry,
        eBusStatusDelayed,
        eBusStatusCheckPickupLocation
    }

    /// <summary>
    /// Every member is numbered explicitly, so reordering them keeps their values.
    /// Posting.TableAssignment converts between these members and the strings kept in
    /// PostingDB.TableAssignment.
    /// </summary>
    public enum eBusTable
    {
        eBusTableNotSet = 0,
        eBusTableNormal = 975,
        eBusTableIndividualSeating = 976,
        eBusTableAllDayLabel = 977,
        eBusTableFreshPick = 978,
        eBusTableIndividualAndFresh = 979
    }

    /// <summary>
    /// Column set for the Posting table. Posting has ConfirmedBidTotal and TimeBidConfirmed, which
    /// have no column here, so they cannot survive a round trip through this row.
    /// </summary>
    [Table("Posting")]
    public class PostingDB : BaseDataModel
    {
        /// <summary>
        /// SQLite assigns this key when a row is inserted with AutoIncrement.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public Int64 PostingId { get; set; }

        public Int64 DriverLocationIndex { get; set; }
        public Int64 PickerId { get; set; }
        public Int64 ProductId { get; set; }
        public DateTime CreatedDate { get; set; }
        public EBusType BusType { get; set; }
        public EBusStatus BidStatus { get; set; }
        public DateTime DateTimeStatus { get; set; }
        public string DriverName { get; set; }
        public string SpecialNotes { get; set; }
        public string Price { get; set; }
        public string OrderNumber { get; set; }
        public string BidContentType { get; set; }
        public int Payment { get; set; }
        public string ExtraDocumentStatus { get; set; }
        public string SaveTokenName { get; set; }
        public string DocType { get; set; }
        public string OrderID { get; set; }
        public string SalesOrderId { get; set; }      
        public string OrderType { get; set; }
        public DateTime DeliverDate { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime BidStatusDate { get; set; }
        public Int64 InvoiceID { get; set; }
        public string InvoiceType { get; set; }
        /// <summary>
        /// Holds the text form ("Normal", "FreshPick", ...), not an eBusTable number;
        /// Posting.TableAssignment does the conversion.
        /// </summary>
        public string TableAssignment { get; set; }
        /// <summary>
        /// Marks the column as referring to LocationDB for SQLiteNetExtensions relationship
        /// loading.
        /// </summary>
        [ForeignKey(typeof(LocationDB))]
        public Int64 LocationId { get; set; }
    }

    public class Posting
    {
        /// <summary>
        /// Builds a Posting from a ZPosting by copying each property. Only createdDate is truncated
        /// to its date; DateCreated, DeliverDate and the other timestamps keep their time of day.
        /// </summary>
        public static Posting CreatePosting(ZPosting posting)
        {
            Posting newPosting = new Posting();
            newPosting.InvoiceID = posting.InvoiceID;
            newPosting.invoiceType = posting.invoiceType;
            newPosting.tableAssignment = posting.tableAssignment;
            newPosting.TimeBidConfirmed = posting.TimeBidConfirmed;
            newPosting.PostingId = posting.PostingId;
            newPosting.locationId = posting.locationId;
            newPosting.ConfirmedBidTotal = posting.ConfirmedBidTotal;
            // Rebuilding from year, month and day drops the time, so 14:35 becomes 00:00 of the
            // same day, and the result's DateTimeKind is Unspecified whatever the source Kind was.
            newPosting.createdDate = new DateTime(posting.createdDate.Year, posting.createdDate.Month, posting.createdDate.Day);
            newPosting.DriverLocationIndex = posting.DriverLocationIndex;
            newPosting.PickerId = posting.PickerId;
            newPosting.ProductId = posting.ProductId;
            newPosting.DateCreated = posting.DateCreated;
            newPosting.BusType = posting.BusType;
            newPosting.BidStatus = posting.BidStatus;
            newPosting.DateTimeStatus = posting.DateTimeStatus;
            newPosting.DriverName = posting.DriverName;
            newPosting.SpecialNotes = posting.SpecialNotes;
            newPosting.Price = posting.Price;
            newPosting.Payment = posting.Payment;
            newPosting.ExtraDocumentStatus = posting.ExtraDocumentStatus;
            newPosting.SaveTokenName = posting.SaveTokenName;
            newPosting.OrderID = posting.OrderID;
            newPosting.SalesOrderId = posting.SalesOrderId;
            newPosting.OrderNumber = posting.OrderNumber;
            newPosting.OrderType = posting.OrderType;
            newPosting.DeliverDate = posting.DeliverDate;
            newPosting.LastModified = posting.LastModified;
            newPosting.BidStatusDate = posting.BidStatusDate;
            newPosting.BidContentType = posting.BidContentType;
            newPosting.DocType = posting.DocType;
            return newPosting;
        }

        /// <summary>
        /// Builds a Posting from a stored row. One stored CreatedDate feeds two properties:
        /// createdDate gets the date only and DateCreated gets the full timestamp.
        /// </summary>
        public static Posting CreatePosting(PostingDB posting)
        {
            Posting newPosting = new Posting();
            newPosting.InvoiceID = posting.InvoiceID;
            newPosting.invoiceType = posting.InvoiceType;
            newPosting.tableAssignment = posting.TableAssignment;
            newPosting.locationId = posting.LocationId;
            newPosting.PostingId = posting.PostingId;
            // The row has no confirmed-total or confirmed-time columns, so these get fixed values:
            // zero, and the moment this factory runs.
            newPosting.ConfirmedBidTotal = 0.0M;
            newPosting.TimeBidConfirmed = DateTime.Now;
            newPosting.createdDate = new DateTime(posting.CreatedDate.Year, posting.CreatedDate.Month, posting.CreatedDate.Day);
            newPosting.DriverLocationIndex = posting.DriverLocationIndex;
            newPosting.PickerId = posting.PickerId;
            newPosting.ProductId = posting.ProductId;
            newPosting.DateCreated = posting.CreatedDate;
            newPosting.BusType = posting.BusType;
            newPosting.BidStatus = posting.BidStatus;
            newPosting.DateTimeStatus = posting.DateTimeStatus;
            newPosting.DriverName = posting.DriverName;
            newPosting.SpecialNotes = posting.SpecialNotes;
            newPosting.Price = posting.Price;
            newPosting.Payment = posting.Payment;
            newPosting.ExtraDocumentStatus = posting.ExtraDocumentStatus;
            newPosting.SaveTokenName = posting.SaveTokenName;
            newPosting.OrderID = posting.OrderID;
            newPosting.SalesOrderId = posting.SalesOrderId;
            newPosting.OrderNumber = posting.OrderNumber;
            newPosting.OrderType = posting.OrderType;
            // Unlike the ZPosting overload, DeliverDate is cut down to midnight here, so the two
            // factories can give different DeliverDate values for the same posting.
            newPosting.DeliverDate = new DateTime(posting.DeliverDate.Year, posting.DeliverDate.Month, posting.DeliverDate.Day);
            newPosting.LastModified = posting.LastModified;
            newPosting.BidStatusDate = posting.BidStatusDate;
            newPosting.BidContentType = posting.BidContentType;
            newPosting.DocType = posting.DocType;
            return newPosting;
        }
        public Int64 PostingId { get; set; }
        /// <summary>
        /// Alias of PostingId, so a change through either name shows through the other.
        /// </summary>
        public Int64 BidID
        {
            get
            {
                return PostingId;
            }
            set
            {
                PostingId = value;
            }
        }

        public Int64 InvoiceID { get; set; }
        public string invoiceType { get; set; }
        /// <summary>
        /// Same value as invoiceType. The factories assign the lowercase name.
        /// </summary>
        public string InvoiceType
        {
            get
            {
                return invoiceType;
            }
            set
            {
                invoiceType = value;
            }
        }
        public string tableAssignment { get; set; }
        /// <summary>
        /// Enum view of tableAssignment, computed on every read. The comparison is exact and
        /// case-sensitive, so "normal", null or any other unmatched text reads as eBusTableNotSet;
        /// for example "FreshPick" gives 978.
        /// </summary>
        public eBusTable TableAssignment
        {
            get
            {
                eBusTable table = eBusTable.eBusTableNotSet;
                if(tableAssignment == "Normal")
                {
                    table = eBusTable.eBusTableNormal;
                }
                else if (tableAssignment == "IndividualSeating")
                {
                    table = eBusTable.eBusTableIndividualSeating;
                }
                else if (tableAssignment == "AllDayLabel")
                {
                    table = eBusTable.eBusTableAllDayLabel;
                }
                else if (tableAssignment == "FreshPick")
                {
                    table = eBusTable.eBusTableFreshPick;
                }
                else if (tableAssignment == "IndividualAndFresh")
                {
                    table = eBusTable.eBusTableIndividualAndFresh;
                }
                return table;
            }
            // Only the five named tables are written back. Assigning eBusTableNotSet or an
            // unlisted number leaves the previous string in place, so a later read still returns
            // the old table.
            set
            {
                if(value == eBusTable.eBusTableNormal)
                {
                    tableAssignment = "Normal";
                }
                else if (value == eBusTable.eBusTableIndividualSeating)
                {
                    tableAssignment = "IndividualSeating";
                }
                else if (value == eBusTable.eBusTableAllDayLabel)
                {
                    tableAssignment = "AllDayLabel";
                }
                else if (value == eBusTable.eBusTableFreshPick)
                {
                    tableAssignment = "FreshPick";
                }
                else if (value == eBusTable.eBusTableIndividualAndFresh)
                {
                    tableAssignment = "IndividualAndFresh";
                }
            }
        }
        public DateTime TimeBidConfirmed { get; set; }
        public Int64 locationId { get; set; }
        /// <summary>
        /// Alias of locationId; both names share one stored value.
        /// </summary>
        public Int64 LocationId
        {
            get
            {
                return locationId;
            }
            set
            {
                locationId = value;
            }
        }
        public decimal ConfirmedBidTotal { get; set; }
        public DateTime createdDate { get; set; }
        /// <summary>
        /// Alias of createdDate. Setting it directly keeps whatever time of day is passed in,
        /// because only the factories truncate.
        /// </summary>
        public DateTime CreatedDate
        {
            get
            {
                return createdDate;
            }
            set
            {
                createdDate = value;
            }
        }      
        public Int64 DriverLocationIndex { get; set; }
        public Int64 PickerId { get; set; }
        public Int64 ProductId { get; set; }
        /// <summary>
        /// Full creation timestamp, kept next to the date-only createdDate.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public EBusType BusType { get; set; }
        public EBusStatus BidStatus { get; set; }
        public DateTime DateTimeStatus { get; set; }
        public string DriverName { get; set; }
        public string SpecialNotes { get; set; }
        /// <summary>
        /// Price is kept as text as given, while ConfirmedBidTotal is a decimal; nothing here
        /// converts between them.
        /// </summary>
        public string Price { get; set; }
        public string OrderNumber { get; set; }
        public string BidContentType { get; set; }
        public int Payment { get; set; }
        public string ExtraDocumentStatus { get; set; }
        public string SaveTokenName { get; set; }
        public string DocType { get; set; }

        public string OrderID { get; set; }
        public string SalesOrderId { get; set; }
        public string OrderType { get; set; }
        public DateTime DeliverDate { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime BidStatusDate { get; set; }
    }
}
