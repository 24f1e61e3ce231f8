/*
 * A payment transaction against an order and customer card, holding the processor reference, cross
 * reference and log together with an order status and a delivery type.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class PaymentTransactionEntity : BaseEntity
    {
        /// <summary>
        /// Assigns a fresh Guid.NewGuid() key in the constructor, so each new instance is distinct
        /// before it is saved.
        /// </summary>
        public PaymentTransactionEntity() { PaymentTransactionEntityID = Guid.NewGuid(); }

        public Guid PaymentTransactionEntityID { get; set; }
        public Guid OrderEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }
        public Guid PaymentCardsEntityID { get; set; }
        public string PaymentProcessorReference { get; set; }
        public string PaymentCrossReference { get; set; }
        public string PaymentProcessorLog { get; set; }
        public string OrderStatus { get; set; }
        public string DeliveryType { get; set; }
    }
}
