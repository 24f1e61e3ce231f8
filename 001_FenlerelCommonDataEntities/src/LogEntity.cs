/*
 * A log message that can be tied to an order, terminal, customer or payment card; each link is
 * nullable, so any of them may be absent.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public partial class LogEntity : BaseEntity
    {

        public LogEntity() { }

        public Guid LogEntityID { get; set; }
        public Guid? OrderEntityID { get; set; }
        public Guid? TerminalEntityID { get; set; }  
        public Guid? CustomerEntityID { get; set; }
        public Guid? PaymentCardsEntityID { get; set; }
        public string Message { get; set; }
    }
}
