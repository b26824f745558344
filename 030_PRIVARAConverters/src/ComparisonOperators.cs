/*
 * Names five comparison operators with fixed integer codes from zero to four.
 */
namespace PRIVARA.Converters
{
    public enum ComparisonOperators
    {
        EQ = 0,
        GT = 1,
        GTE = 2,
        LT = 3,
        LTE = 4
    }
}
