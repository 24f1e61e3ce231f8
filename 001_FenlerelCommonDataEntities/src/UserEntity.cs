/*
 * Login account with a numeric key. It holds credentials, activity state and its owning
 * enterprise. The account reaches its roles through UserRoleEntity rows and its tokens through a
 * single UserTokenEntity.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DataEntities
{
    public class UserEntity
    {
        public UserEntity()
        {
            // Starting with an empty set lets callers add roles to a new user without checking for
            // null. The HashSet skips adding the same role object twice.
            UserRoles = new HashSet<UserRoleEntity>();
        }

        public int Id { get; set; }
        public string Username { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Null until the account has logged in at least once.
        /// </summary>
        public DateTimeOffset? LastLoggedIn { get; set; }
        public Guid EnterpriseEntityID { get; set; }
        public string SerialNumber { get; set; }
        public virtual ICollection<UserRoleEntity> UserRoles { get; set; }
        public virtual UserTokenEntity UserToken { get; set; }
        
    }
}
