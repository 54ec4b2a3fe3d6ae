/*
 * Holds only an integer Id, with no audit fields or deletion time.
 */
namespace MELVATIA.Model
{
    public class Company
    {
        public int Id { get; set; }
    }
}
