/*
 * Company-scoped code of either the Cost or Labor type, with audit fields that start non-null.
 */
using MELVATIA.Model.Enums;

namespace MELVATIA.Model
{
    public class CostCodeLookup
    {
        public int CompanyId { get; set; }

        public CodeTypeEnum CodeType { get; set; }

        public AuditFields AuditFields { get; set; } = new AuditFields();
    }
}
