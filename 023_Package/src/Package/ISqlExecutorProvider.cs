/*
 * Opens an ISqlExecutor for a connection string; the returned executor is IDisposable.
 */
namespace Package
{
    public interface ISqlExecutorProvider
    {
        ISqlExecutor OpenConnection(string connectionString);
    }
}
