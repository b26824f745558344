/*
 * Prepares the target database before deployment and hands back an open connection to it.
 * CreateDatabase first reads the pre-deploy script. It then opens a server-level connection, to
 * tempdb or to master if tempdb is refused, uses it only for the optional creation step and
 * disposes it. Creation either runs a custom script and checks that the database appeared, or
 * issues a plain CREATE DATABASE; both refuse if the database already exists. Finally it connects
 * to the target database, retrying briefly while that is unavailable, and runs the pre-deploy
 * script on the connection.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace Package
{
    public class DatabaseCreator : IDatabaseCreator
    {
        private readonly PackageExecutorOptions m_Options;
        private readonly ISqlExecutorProvider m_SqlExecutorProvider;
        private readonly ISqlBatchExecutor m_BatchExecutor;
        private readonly IPackageProgress<ProgressStatus> m_Progress;
        private readonly ISqlBatchProvider m_SqlBatchProvider;
        private readonly Packager.ITime m_Time;

        public DatabaseCreator(PackageExecutorOptions options, ISqlExecutorProvider sqlExecutorProvider, ISqlBatchExecutor batchExecutor, IPackageProgress<ProgressStatus> progress, ISqlBatchProvider sqlBatchProvider, Packager.ITime time)
        {
            m_Options = options;
            m_SqlExecutorProvider = sqlExecutorProvider;
            m_BatchExecutor = batchExecutor;
            m_Progress = progress;
            m_SqlBatchProvider = sqlBatchProvider;
            m_Time = time;
        }

        /// <summary>
        /// The returned executor stays open and is not disposed here, so the caller owns it.
        /// </summary>
        public ISqlExecutor CreateDatabase()
        {
            var preSql = m_SqlBatchProvider.ReadFile(m_Options.PreSqlFile);

            using (var executor = ConnectToServer())
            {
                if (m_Options.MakeDatabase)
                {
                    DoMakeDatabase(executor);
                }
            }

            var connection = ConnectToDatabase();

            m_BatchExecutor.RunSqlText(preSql, Path.GetFileName(m_Options.PreSqlFile), "Running pre-deploy script...", connection);

            return connection;
        }

        private ISqlExecutor ConnectToServer()
        {
            m_Progress.Report("Connecting to server [{0}]...", m_Options.ServerName);

            // Connects to tempdb rather than the target database, because the target may not exist
            // until DoMakeDatabase creates it.
            var connectionString = ConnectionStringUtils.GetConnectionString(m_Options, "tempdb");
            try
            {
                return m_SqlExecutorProvider.OpenConnection(connectionString);
            }
            catch (SqlException ex)
            {
                if (ex.Number == 4060) // Could not open database requested by the login
                {
                    // Fall back to master database if the tempdb permissions haven't been granted to the user
                    DatabasePackage.Package.DebugLogger.Log("Could not open tempdb, falling back to master", ex);
                    return m_SqlExecutorProvider.OpenConnection(ConnectionStringUtils.GetConnectionString(m_Options, "master"));
                }

                throw;
            }
        }

        /// <summary>
        /// With the default of 10, error 40613 allows up to 11 attempts one second apart, timed
        /// through the injected time source. Any other error, or running out of retries, rethrows
        /// the original exception.
        /// </summary>
        private ISqlExecutor ConnectToDatabase(int retries = 10)
        {
            m_Progress.Report("Connecting to database {0}...", m_Options.DatabaseName);
            var connectionString = ConnectionStringUtils.GetConnectionString(m_Options);
            try
            {
                return m_SqlExecutorProvider.OpenConnection(connectionString);
            }
            catch (SqlException ex)
            {
                if (ex.Number == 40613 && retries > 0)
                {   // Not awake yet
                    m_Time.Sleep(TimeSpan.FromSeconds(1.0));
                    return ConnectToDatabase(retries - 1);
                }

                throw;
            }
        }

        private bool DatabaseExists(ISqlExecutor connection)
        {
            // Quotes are doubled so the name fits inside the literal, e.g. a'b becomes 'a''b', and
            // a null name is compared as empty. ExecuteScalar returns null when no row matches.
            var sql = String.Format("SELECT name FROM master..sysdatabases WHERE name = '{0}'", (m_Options.DatabaseName ?? string.Empty).Replace("'", "''"));

            return connection.ExecuteScalar(sql) != null;
        }

        private void DoMakeDatabase(ISqlExecutor executor)
        {
            // Existence is checked before creating, so an existing database is never reused. A
            // custom script is checked afterwards because the script, not the /database option,
            // decides the name.
            ThrowIfDatabaseAlreadyExists(executor);
            if (m_Options.CustomCreateFile != null)
            {
                DoMakeCustomDatabase(executor, m_Options.CustomCreateFile);
                ThrowIfDatabaseNotCreated(executor, m_Options.CustomCreateFile);
            }
            else
            {
                DoMakeStandardDatabase(executor);
            }
        }

        private void ThrowIfDatabaseNotCreated(ISqlExecutor executor, string customCreateFile)
        {
            if (!DatabaseExists(executor))
            {
                throw new PackageException(string.Format("{0} didn’t create database {1}. The name you specify with /database must match the name of the database that {0} will create.",
                    customCreateFile, m_Options.DatabaseName));
            }
        }

        private void ThrowIfDatabaseAlreadyExists(ISqlExecutor executor)
        {
            if (DatabaseExists(executor))
            {
                throw new PackageException(String.Format("Database {0} already exists", m_Options.DatabaseName));
            }
        }

        private void DoMakeCustomDatabase(ISqlExecutor executor, string customCreateFile)
        {
            var sql = m_SqlBatchProvider.ReadFile(customCreateFile);
            var message = string.Format("Creating database {0}:{1}...", m_Options.ServerName, m_Options.DatabaseName);

            m_BatchExecutor.RunSqlText(sql, customCreateFile, message, executor);
        }

        private void DoMakeStandardDatabase(ISqlExecutor executor)
        {
            // ']' is doubled for bracket quoting, e.g. the name a]b yields CREATE DATABASE [a]]b].
            var sql = "CREATE DATABASE [" + (m_Options.DatabaseName ?? string.Empty).Replace("]", "]]") + "]";
            var message = string.Format("Creating database {0}:{1}...", m_Options.ServerName, m_Options.DatabaseName);

            m_BatchExecutor.RunSqlText(sql, "Database creation script", message, executor);
        }
    }
}
