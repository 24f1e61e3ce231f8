/*
 * Names a role by integer Id and links it to users through UserRole entries, which start as an
 * empty HashSet.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    public class Role
    {
        public Role()
        {
            UserRoles = new HashSet<UserRole>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<UserRole> UserRoles { get; set; }
    }
}
