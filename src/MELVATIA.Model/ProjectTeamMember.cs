/*
 * A user id with its own audit fields, separate from those of the owning project.
 */
namespace MELVATIA.Model
{
    public class ProjectTeamMember
    {
        public int UserId { get; set; }

        public AuditFields AuditFields { get; set; } = new AuditFields();
    }
}
