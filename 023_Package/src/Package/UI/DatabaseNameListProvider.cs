/*
 * Lists the database names on a SQL Server from a background task, connecting to master with
 * either integrated security or the given user name and password. Each database name is read from
 * the first column of the sysdatabases query. Any exception, such as an unreachable server or a
 * rejected login, produces an empty list rather than a faulted task, so callers get a list in both
 * cases.
 */
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Package.UI
{
    public class DatabaseNameListProvider: IDatabaseNameListProvider
    {
        public Task<List<string>> GetNames(string serverName, AuthenticationType authType, string username, string password, CancellationToken token)
        {
            // Integrated security is requested only for AuthenticationType.Integrated; every other
            // value passes the user name and password into the connection string.
            var connectionString = ConnectionStringUtils.GetConnectionString(serverName, "master", username, password, 
                authType == AuthenticationType.Integrated);

            // The token only stops the task from starting if it is already cancelled; it is not
            // checked while the query runs.
            return Task.Factory.StartNew(() =>
                                             {
                                                 try
                                                 {
                                                     using (var conn = new SqlConnection(connectionString))
                                                     {
                                                         conn.Open();
                                                         using (var cmd = new SqlCommand("SELECT name from sysdatabases", conn))
                                                         using (var reader = cmd.ExecuteReader())
                                                         {
                                                             var result = new List<string>();
                                                             while (reader.Read())
                                                                 result.Add(reader.GetString(0));
                                                             return result;
                                                         }
                                                     }
                                                 }
                                                 catch
                                                 {
                                                     // Every exception ends here, so the task completes
                                                     // with an empty list whether the server has no
                                                     // databases or could not be reached.
                                                     return new List<string>();
                                                 }
                                             }, token);
        }
    }
}
