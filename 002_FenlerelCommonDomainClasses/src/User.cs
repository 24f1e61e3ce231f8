/*
 * Holds a login user: integer Id, username, phone, password fields, active flag, last login time,
 * enterprise id and serial number. The user links to roles through UserRole entries and to one
 * UserToken.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    public class User
    {
        public User()
        {
            // Starts as an empty HashSet, so roles can be added to a new user without a null
            // check.
            UserRoles = new HashSet<UserRole>();
        }

        public int Id { get; set; }
        public string Username { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset? LastLoggedIn { get; set; }
        public Guid EnterpriseEntityID { get; set; }
        public string SerialNumber { get; set; }

        public virtual ICollection<UserRole> UserRoles { get; set; }
        public virtual UserToken UserToken { get; set; }
    }
}
