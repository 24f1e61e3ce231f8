/*
 * Binds a user's integer id to a terminal with a token string and its expiry time; nothing here
 * sets UserTerminalEntityID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DomainClasses
{
    /// <summary>
    /// The UserTerminal entity
    /// </summary>
    public class UserTerminal
    {
        public Guid UserTerminalEntityID { get; set; }
        public int UserId { get; set; }
        public Guid TerminalEntityId { get; set; }
        public string Token { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
