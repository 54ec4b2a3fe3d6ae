/*
 * Holds only a CompanyId, with no audit fields or deletion time.
 */
namespace MELVATIA.Model
{
    public class MELVATIAFile
    {
        public int CompanyId { get; set; }
    }
}
