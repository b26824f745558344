/*
 * Marks a field's role in a crosstab query, with display text per member; None is 0 and so the
 * default.
 */
using System.ComponentModel;

namespace VisualQueryBuilder.Enums
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CrosstabEnumeration
    {
        [EnumDisplayName("")]
        None = 0,
        [EnumDisplayName("Value")]
        VALUE = 1,
        [EnumDisplayName("Row Heading")]
        ROWHEADING = 2,
        [EnumDisplayName("Column Heading")]
        COLHEADING = 3,
    }
}
