/*
 * Wraps one user's claims, fixed at construction. UserPolicies reads through to those claims on
 * every access.
 */
using MELVATIA.Model.UserIdentity;

namespace MELVATIA.Infrastructure.UserIdentity
{
    public class UserPermissionService
    {
        public UserPermissionService(UserClaimModel userClaimModel)
        {
            UserClaimModel = userClaimModel;
        }

        public UserClaimModel UserClaimModel { get; }

        public UserPolicies UserPolicies => UserClaimModel.UserPolicies;
    }
}
