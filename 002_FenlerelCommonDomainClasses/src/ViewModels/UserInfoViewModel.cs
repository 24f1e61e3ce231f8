/*
 * User info: an enterprise id, a super-admin flag and a list of roles. Each role ties a role name
 * to division, venue and terminal ids held as strings.
 */
using System;
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses.ViewModels
{
    public class UserInfoViewModel 
    {
        public Guid enterpriseEntityID { get; set; }

        public List<UserInfoRolesViewModel> Roles { get; set; }
        public bool IsSuperAdmin { get; set; }
    }

    public class UserInfoRolesViewModel
    {
        public string DivisionEntityID { get; set; }
        public string VenueEntityID { get; set; }
        public string TerminalEntityID { get; set; }
        public string Role { get; set; }
    }
}
