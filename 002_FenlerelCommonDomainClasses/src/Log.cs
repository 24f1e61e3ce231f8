/*
 * Log message with optional links to an order, terminal, customer and payment card, any of which
 * may be null. Both constructors generate a new key.
 */
using System;

namespace Fenlerel.Common.DomainClasses
{
    public class Log : BaseClass
    {
        public Log() {
            LogEntityID = Guid.NewGuid();
        }

        /// <summary>
        /// The message comes last; pass null for any link that does not apply.
        /// </summary>
        public Log(Guid? orderEntityID,
            Guid? terminalEntityID,
            Guid? customerEntityID,
            Guid? paymentCardsEntityID,
            string message)
        {
            this.LogEntityID = Guid.NewGuid();
            this.OrderEntityID = orderEntityID;
            this.TerminalEntityID = terminalEntityID;
            this.CustomerEntityID = customerEntityID;
            this.PaymentCardsEntityID = paymentCardsEntityID;
            this.Message = message;
        }

        public Guid LogEntityID { get; set; }
        public Guid? OrderEntityID { get; set; }
        public Guid? TerminalEntityID { get; set; }
        public Guid? CustomerEntityID { get; set; }
        public Guid? PaymentCardsEntityID { get; set; }

        public string Message { get; set; }
    }
}
