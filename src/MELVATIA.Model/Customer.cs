/*
 * Holds only a CompanyId, with no audit fields or deletion time.
 */
namespace MELVATIA.Model
{
    public class Customer
    {
        public int CompanyId { get; set; }
    }
}
