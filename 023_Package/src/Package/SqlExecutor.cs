/*
 * Wraps a SqlConnection that is opened in the constructor, so connection errors surface straight
 * from OpenConnection, where DatabaseCreator catches them. Server info messages are written to the
 * debug log. Each call uses a new command, and only non-queries get the long timeout.
 */
using System;
using System.Data.SqlClient;

namespace Package
{
    public class SqlExecutorProvider : ISqlExecutorProvider
    {
        public ISqlExecutor OpenConnection(string connectionString)
        {
            return new SqlExecutor(connectionString);
        }
    }

    class SqlExecutor : ISqlExecutor, IDisposable
    {
        readonly SqlConnection m_Connection;

        public SqlExecutor(string connectionString)
        {
            m_Connection = new SqlConnection(connectionString);
            m_Connection.Open();

            m_Connection.InfoMessage += (sender, args) => DatabasePackage.Package.DebugLogger.Log(args.Message);
        }

        public object ExecuteScalar(string sql)
        {
            using (var command = new SqlCommand(sql, m_Connection))
            {
                return command.ExecuteScalar();
            }
        }

        public void ExecuteNonQuery(string sql)
        {
            using (var command = new SqlCommand(sql, m_Connection))
            {
                // CommandTimeout is measured in seconds.
                command.CommandTimeout = 25000;
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            m_Connection.Dispose();
        }
    }
}
