/*
 * Pairs a user with a terminal, together with a token string and a plain DateTime expiry.
 */
using System;
namespace Fenlerel.Common.DataEntities
{
    public class UserTerminalEntity
    {
        public Guid UserTerminalEntityID { get; set; }
        public int UserId { get; set; }
        public Guid TerminalEntityId { get; set; }
        public string Token { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
