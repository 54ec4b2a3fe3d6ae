/*
 * Two code kinds, where Cost is the default value, zero.
 */
namespace MELVATIA.Model.Enums
{
    public enum CodeTypeEnum
    {
        Cost,
        Labor
    }
}
