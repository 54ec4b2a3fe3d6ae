/*
 * Ids of grantable roles; the list has no initializer and starts null.
 */
using System.Collections.Generic;

namespace MELVATIA.Model.UserIdentity
{
    public class RoleData
    {
        public List<int> GrantableRoleIds { get; set; }
    }
}
