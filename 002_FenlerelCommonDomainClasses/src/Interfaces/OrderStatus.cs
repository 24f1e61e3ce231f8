using System.ComponentModel;

namespace Fenlerel.Common.DomainClasses.Interfaces
{
    /// <summary>
    /// Indicates the state of the order.
    /// Orders order should be removed
    /// from the current order list once they are
    /// CANCELLED, COMPLETED, REMOVED or REJECTED
    /// </summary>
    public enum OrderStatus
	{
        /// <summary>
        /// This is set when the order is sent to the server to be processed
        /// </summary>
		[Description("Submitted")]
		SUBMITTED = 1,

        /// <summary>
        /// This is set when the order is accepted by the process managing the terminal
        /// </summary>
		[Description("Acknowledged")]
		ACKNOWLEDGED,

        /// <summary>
        /// This is set by the user stating they are ready to be served
        /// </summary>
		[Description("Ready")]
		READY,

        /// <summary>
        /// This is set when the order is rejected (usually by staff).
        /// This can only be done prior to acknowledge
        /// </summary>
		[Description("Rejected")]
		REJECTED,

        /// <summary>
        /// This is set when the user cancels an order
        /// </summary>
		[Description("Cancelled")]
		CANCELLED,

        /// <summary>
        /// This is set when a line has been served.
        /// </summary>
        [Description("Completed")]
		COMPLETED,

        /// <summary>
        /// This is set when an order is removed from the system.
        /// This can only be done prior to completing the order
        /// </summary>
		[Description("Removed")]
		REMOVED,

        /// <summary>
        /// This is set when the order is refunded by the Bank.
        /// This can only be done post COMPLETED
        /// </summary>
		[Description("Refunded")]
		REFUNDED,

        Placed = SUBMITTED, Accepted = ACKNOWLEDGED, Done = READY, Rejected = REJECTED, Completed = COMPLETED,
    }
}
