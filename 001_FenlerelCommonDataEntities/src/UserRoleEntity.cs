/*
 * Join row between a user and a role, keyed by its own Guid. Its nullable division, venue and
 * terminal IDs are left null when the role is not tied to one.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class UserRoleEntity
    {
        public Guid UserRoleEntityID { get; set; }
        public int UserId { get; set; }
        public int RoleId { get; set; }
        public Guid? DivisionEntityID { get; set; }
        public Guid? VenueEntityID { get; set; }
        public Guid? TerminalEntityID { get; set; }
        public virtual UserEntity User { get; set; }
        public virtual RoleEntity Role { get; set; }

    }
}
