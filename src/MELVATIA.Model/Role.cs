/*
 * A role id with an integer Level, and no company or audit fields.
 */
namespace MELVATIA.Model
{
    public class Role
    {
        public int RoleId { get; set; }

        public int Level { get; set; }
    }
}
