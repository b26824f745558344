/*
 * Contract for creating a database and returning an ISqlExecutor to run SQL.
 */
namespace Package
{
    public interface IDatabaseCreator
    {
        ISqlExecutor CreateDatabase();
    }
}
