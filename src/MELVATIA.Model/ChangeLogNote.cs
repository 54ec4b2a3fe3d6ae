/*
 * Pairs a ChangeLog reference with audit fields, which start non-null.
 */
namespace MELVATIA.Model
{
    public class ChangeLogNote
    {
        public AuditFields AuditFields { get; set; } = new AuditFields();

        public ChangeLog ChangeLog { get; set; }
    }
}
