using System;
using System.Linq;

using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Model;
using MELVATIA.Model.UserIdentity;
using Xunit;

namespace MELVATIA.Server.Tests
{
    public class RoleRestrictTests
    {
        private const int Me = 7;

        private static readonly DateTime Past = new DateTime(2026, 1, 1);

        private readonly Project created = new Project { CompanyId = 1, AuditFields = new AuditFields { CreatedById = Me } };

        private readonly Project member = new Project { CompanyId = 1, ProjectTeamMembers = { new ProjectTeamMember { UserId = Me } } };

        private readonly Project formerMember = new Project
        {
            CompanyId = 1,
            ProjectTeamMembers =
            {
                new ProjectTeamMember { UserId = Me, AuditFields = new AuditFields { DeletedDateTime = Past } },
                new ProjectTeamMember { UserId = Me, AuditFields = new AuditFields { InactivatedDateTime = Past } }
            }
        };

        private readonly Project otherCompany = new Project { CompanyId = 2, AuditFields = new AuditFields { CreatedById = Me } };

        private IQueryable<Project> Projects => new[] { created, member, formerMember, otherCompany }.AsQueryable();

        private static UserPermissionService Service(UserPolicies policies, bool isAdmin = false, RoleData roleData = null)
        {
            return new UserPermissionService(new UserClaimModel { UserId = Me, CompanyId = 1, IsAdmin = isAdmin, UserPolicies = policies, RoleData = roleData });
        }

        [Fact]
        public void Projects_AssignedViewSeesCreatedAndActiveMembershipsOfItsCompany()
        {
            var ups = Service(new UserPolicies { ProjectsAssignedView = true });

            Assert.Equal(new[] { created, member }, ups.RoleRestrictProjects(Projects, true));
            Assert.Empty(ups.RoleRestrictProjects(Projects, false));
        }
    }
}
