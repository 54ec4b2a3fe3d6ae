/*
 * User whose CompanyId is nullable, so a user may have no company.
 */
namespace MELVATIA.Model
{
    public class User
    {
        public int UserId { get; set; }

        public int? CompanyId { get; set; }

        public AuditFields AuditFields { get; set; } = new AuditFields();
    }
}
