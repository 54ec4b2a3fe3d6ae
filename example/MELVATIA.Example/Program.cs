/*
 * Builds the claims of user 7 in company 1 whose only policy is ProjectsAssignedView, then four
 * projects that differ in creator, team membership and company. It prints which of them
 * RoleRestrictProjects keeps, first for viewing and then for editing.
 */
using System;
using System.Linq;

using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Model;
using MELVATIA.Model.UserIdentity;

namespace MELVATIA.Example
{
    public static class Program
    {
        public static void Main()
        {
            var ups = new UserPermissionService(new UserClaimModel
            {
                UserId = 7,
                CompanyId = 1,
                UserPolicies = new UserPolicies { ProjectsAssignedView = true }
            });

            var createdByUser = new Project { CompanyId = 1 };
            createdByUser.AuditFields.CreatedById = 7;

            var userIsMember = new Project { CompanyId = 1 };
            userIsMember.ProjectTeamMembers.Add(new ProjectTeamMember { UserId = 7 });

            var membershipDeleted = new Project { CompanyId = 1 };
            // This membership carries a deletion time, so this project checks whether a deleted
            // membership still counts as assigned.
            membershipDeleted.ProjectTeamMembers.Add(new ProjectTeamMember { UserId = 7, AuditFields = new AuditFields { DeletedDateTime = DateTime.Now } });

            var otherCompany = new Project { CompanyId = 2 };
            otherCompany.AuditFields.CreatedById = 7;

            // The projects are numbered by their place in this list.
            var projects = new[] { createdByUser, userIsMember, membershipDeleted, otherCompany };

            foreach (var viewOnly in new[] { true, false })
            {
                // Array.IndexOf compares by reference here, so each kept project maps back to its
                // place in the list. For example, userIsMember sits at index 1 and prints as 2.
                var visible = ups.RoleRestrictProjects(projects.AsQueryable(), viewOnly).Select(p => Array.IndexOf(projects, p) + 1);
                Console.WriteLine((viewOnly ? "Viewing: " : "Editing: ") + "projects [" + string.Join(", ", visible) + "]");
            }
        }
    }
}
