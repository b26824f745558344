/*
 * Marks a database as in single-user mode by keeping a marker table in tempdb on a connection that
 * stays open. SetSingleUser checks for the marker on a short-lived connection, then creates it on
 * a new connection that it stores in holders. SetMultiUser drops the marker and closes that
 * connection. Every statement gets the table name as @tableName and quotes it inside the SQL, and
 * the lock on holders makes these calls run one at a time within the process.
 */
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Framework.Dal
{
    /// <summary>
    /// Single-user input mode of a database: the user who takes it holds the global temporary
    /// table SingleUserTest.MakeGlobalTableName(dbName) on a session of their own, so every other
    /// session sees it while that session lives. Leaving the mode drops the table and ends the session.
    /// </summary>
    public static class PSUMode
    {
        /// <summary>
        /// Yields 1 when tempdb has an object by that name, else 0.
        /// </summary>
        private const string markerExists =
            "select case when object_id(N'tempdb..' + quotename(@tableName)) is null then 0 else 1 end";
        /// <summary>
        /// DDL can't take the name as a parameter, so the statement is built from the quoted name
        /// and run with exec.
        /// </summary>
        private const string createMarker =
            "declare @cmd nvarchar(max) = N'create table ' + quotename(@tableName) + N' (UserName sysname default suser_sname())'; exec (@cmd);";
        private const string dropMarker =
            "if object_id(N'tempdb..' + quotename(@tableName)) is not null begin declare @cmd nvarchar(max) = N'drop table ' + quotename(@tableName); exec (@cmd); end";

        /// <summary>
        /// Open connections by database name; each keeps its marker alive until SetMultiUser closes
        /// it.
        /// </summary>
        private static readonly Dictionary<string, IPhdAdo> holders = new Dictionary<string, IPhdAdo>();

        public static bool InSingleUserMode(string dbName)
        {
            IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal(false);
            return run(dbName, ado, markerExists, true) == 1;
        }

        /// <summary>
        /// Returns false when another session already holds the database in single-user mode.
        /// </summary>
        public static bool SetSingleUser(string dbName)
        {
            lock (holders)
            {
                // This process already holds the database, so taking it again succeeds.
                if (holders.ContainsKey(dbName))
                    return true;
                if (InSingleUserMode(dbName))
                    return false;
                // A connection of its own, opened here so that run finds it open and leaves it
                // open after creating the marker.
                IPhdAdo ado = new sqlDbCl(phdSqlDalCl.GetDefaultConnStr());
                ado.openConnection();
                SetSingleUser(dbName, ado);
                holders.Add(dbName, ado);
                return true;
            }
        }

        public static void SetMultiUser(string dbName)
        {
            lock (holders)
            {
                IPhdAdo ado;
                // A database this process doesn't hold is left untouched.
                if (holders.TryGetValue(dbName, out ado))
                {
                    holders.Remove(dbName);
                    SetMultiUser(dbName, ado);
                    ado.closeConnection();
                }
            }
        }

        public static void SetSingleUser(string dbName, IPhdAdo ado)
        {
            run(dbName, ado, createMarker, false);
        }

        public static void SetMultiUser(string dbName, IPhdAdo ado)
        {
            run(dbName, ado, dropMarker, false);
        }

        private static int run(string dbName, IPhdAdo ado, string sqlStr, bool scalar)
        {
            // Only a connection that run opened itself is closed afterwards.
            bool opened = ado.State != ConnectionState.Open;
            ado.clearParameters();
            ado.AddInputParameter<string>("@tableName", SingleUserTest.MakeGlobalTableName(dbName));
            if (opened)
                ado.openConnection();
            try
            {
                return scalar ? ado.ExecuterScalar<int>(sqlStr) : ado.ExecuteNonQuery(sqlStr);
            }
            finally
            {
                if (opened)
                    ado.closeConnection();
            }
        }
    }
}
