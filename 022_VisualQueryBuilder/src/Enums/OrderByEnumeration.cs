/*
 * Gives a field's sort order with display text per member; None, value 0, is the default.
 */
using System.ComponentModel;

namespace VisualQueryBuilder.Enums
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OrderByEnumeration
    {
        [EnumDisplayName("")]
        None = 0,
        [EnumDisplayName("Ascending")]
        ASC = 1,
        [EnumDisplayName("Descending")]
        DESC = 2,
    }
}
