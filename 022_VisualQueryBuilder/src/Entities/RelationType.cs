/*
 * Names the cardinality of a relation between entities, values 0 to 6, each carrying display text
 * through EnumDisplayName. The type is bound to EnumTypeConverter, so conversion to text goes
 * through that converter.
 */
using System.ComponentModel;

namespace VisualQueryBuilder.Entities
{
    [TypeConverter(typeof(Enums.EnumTypeConverter))]
    public enum RelationType
    {
        [Enums.EnumDisplayName("1...1")]
        OneToOne = 0,
        [Enums.EnumDisplayName("1...n")]
        OneToMany = 1,
        [Enums.EnumDisplayName("n...1")]
        ManyToOne = 2,
        [Enums.EnumDisplayName("n...n")]
        ManyToMany = 3,
        [Enums.EnumDisplayName("0...n")]
        ZeroToMany = 4,
        [Enums.EnumDisplayName("n...0")]
        ManyToZero = 5,
        [Enums.EnumDisplayName("")]
        Null = 6,
    }
}
