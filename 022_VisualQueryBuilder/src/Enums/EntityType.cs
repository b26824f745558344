/*
 * Classifies entity models as column, table, schema, database or constraint.
 */
namespace VisualQueryBuilder.Enums
{
    public enum EntityType
    {
        Column,
        Table,
        Schema,
        Database,
        Constraint,
    }
}
