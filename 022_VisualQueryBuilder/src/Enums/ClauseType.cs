/*
 * Lists the filter or aggregate choices a query field can take, each with display text through
 * EnumDisplayName, and binds the type to EnumTypeConverter. Where has value 0, so it is the
 * default of any unset field; the other choices run from 1 to 12.
 */
using System.ComponentModel;

namespace VisualQueryBuilder.Enums
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ClauseType
    {
        [EnumDisplayName("Where (default)")]
        Where = 0,
        [EnumDisplayName("Avg")]
        Avg= 1,
        [EnumDisplayName("Count")]
        Count = 2,
        [EnumDisplayName("Distinct Avg")]
        DistinctAvg = 3,
        [EnumDisplayName("Distinct Count")]
        DistinctCount = 4,
        [EnumDisplayName("Distinct Max")]
        DistinctMax = 5,
        [EnumDisplayName("Distinct Min")]
        DistinctMin = 6,
        [EnumDisplayName("Distinct Sum")]
        DistinctSum = 7,
        [EnumDisplayName("Having")]
        Having = 8,
        [EnumDisplayName("Max")]
        Max = 9,
        [EnumDisplayName("Min")]
        Min = 10,
        [EnumDisplayName("Rank")]
        Rank = 11,
        [EnumDisplayName("Sum")]
        Sum = 12
    }
}
