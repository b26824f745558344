/*
 * Picks the total function for a crosstab, with display text per member; None, value 0, is the
 * default and means no total.
 */
using System.ComponentModel;

namespace VisualQueryBuilder.Enums
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum TotalCrosstabEnumeration
    {
        [EnumDisplayName("")]
        None = 0,
        [EnumDisplayName("SUM")]
        SUM= 1,
        [EnumDisplayName("AVG")]
        AVG = 2,
        [EnumDisplayName("MIN")]
        MIN = 3,
        [EnumDisplayName("MAX")]
        MAX = 4
    }
}
