/*
 * Company-scoped record whose audit fields start as a fresh instance.
 */
namespace MELVATIA.Model
{
    public class Subsidiary
    {
        public int CompanyId { get; set; }

        public AuditFields AuditFields { get; set; } = new AuditFields();
    }
}
