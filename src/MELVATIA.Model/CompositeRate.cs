/*
 * Pairs a Project reference with audit fields, which start non-null.
 */
namespace MELVATIA.Model
{
    public class CompositeRate
    {
        public AuditFields AuditFields { get; set; } = new AuditFields();

        public Project Project { get; set; }
    }
}
