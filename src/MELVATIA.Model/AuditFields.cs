/*
 * Holds a creator id and optional deletion and inactivation times, shared by audited records.
 */
using System;

namespace MELVATIA.Model
{
    public class AuditFields
    {
        public int CreatedById { get; set; }

        public DateTime? DeletedDateTime { get; set; }

        public DateTime? InactivatedDateTime { get; set; }
    }
}
