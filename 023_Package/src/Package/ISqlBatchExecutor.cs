/*
 * Contract for running one SQL text through a given executor, with a script name and display
 * message.
 */
namespace Package
{
    public interface ISqlBatchExecutor
    {
        void RunSqlText(string sql, string sqlScriptName, string displayMessage, ISqlExecutor executor);
    }
}
