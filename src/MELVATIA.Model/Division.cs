/*
 * Reaches its company only through Subsidiary, and its audit fields start non-null.
 */
namespace MELVATIA.Model
{
    public class Division
    {
        public AuditFields AuditFields { get; set; } = new AuditFields();

        public Subsidiary Subsidiary { get; set; }
    }
}
