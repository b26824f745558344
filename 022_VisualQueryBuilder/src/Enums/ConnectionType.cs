/*
 * Names the database connection kinds; None, value 0, is the default.
 */
namespace VisualQueryBuilder.Enums
{
    public enum ConnectionType
    {
        None,
        SqlServer,
        SqlServerDBList,
        Oracle,
        MySQL,
        DSN
    }
}
