/*
 * Company-scoped record whose audit fields and team member list are both initialized, so neither
 * starts null.
 */
using System.Collections.Generic;

namespace MELVATIA.Model
{
    public class Project
    {
        public int CompanyId { get; set; }

        public AuditFields AuditFields { get; set; } = new AuditFields();

        public ICollection<ProjectTeamMember> ProjectTeamMembers { get; set; } = new List<ProjectTeamMember>();
    }
}
