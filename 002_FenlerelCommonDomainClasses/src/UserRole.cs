/*
 * Assigns one role to one user, optionally narrowed by division, venue and terminal ids, and
 * carries the role name as text beside the Role navigation.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fenlerel.Common.DomainClasses
{
    public class UserRole
    {
        public Guid UserRoleEntityID { get; set; }
        public int UserId { get; set; }
        public int RoleId { get; set; }
        public Guid? DivisionEntityID { get; set; }
        public Guid? VenueEntityID { get; set; }
        public Guid? TerminalEntityID { get; set; }

        public virtual User User { get; set; }
        public virtual Role Role { get; set; }
        public string RoleName { get; set; }
    }
}
