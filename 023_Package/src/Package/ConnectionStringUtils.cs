/*
 * Builds SqlClient connection strings from packager options, with an optional database-name
 * override that ConnectToServer uses for tempdb or master.
 */
namespace Package
{
    public static class ConnectionStringUtils
    {
        public static string GetConnectionString(PackageExecutorOptions packageExecutorOptions, string databaseNameOverride = null)
        {
            var serverName = packageExecutorOptions.ServerName;
            var dbName = databaseNameOverride ?? packageExecutorOptions.DatabaseName;
            var userName = packageExecutorOptions.UserName;
            var password = packageExecutorOptions.Password;

            return GetConnectionString(serverName, dbName, userName, password, packageExecutorOptions.IntegratedSecurity);
        }

        /// <summary>
        /// E.g. server "srv" and database "db1" with integrated security give "Data
        /// Source=srv;initial catalog=db1;integrated security=SSPI;pooling=false;…". Without
        /// integrated security, user id and password replace the SSPI part. pooling=false makes
        /// each open create a new physical connection.
        /// </summary>
        internal static string GetConnectionString(string serverName, string databaseName, string userName, string password, bool integratedSecurity)
        {
            var connStr = string.Empty;
            connStr = connStr + "Data Source=" + serverName;
            connStr = connStr + ";initial catalog=" + databaseName;
            if (integratedSecurity)
            {
                connStr += ";integrated security=SSPI";
            }
            else
            {
                connStr += ";user id=" + userName + ";password=" + password;
            }
            connStr += ";pooling=false;application name=Bluefield Tools - SQL Packager";
            return connStr;
        }
    }
}
