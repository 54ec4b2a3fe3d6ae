/*
 * Claims of the acting user; CompanyId is nullable, and UserPolicies and RoleData stay null unless
 * set.
 */
namespace MELVATIA.Model.UserIdentity
{
    public class UserClaimModel
    {
        public int UserId { get; set; }

        public int? CompanyId { get; set; }

        public bool IsAdmin { get; set; }

        public UserPolicies UserPolicies { get; set; }

        public RoleData RoleData { get; set; }
    }
}
