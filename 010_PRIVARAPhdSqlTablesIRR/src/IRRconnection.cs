/*
 * Wraps one SQL Server connection and command built from the settings returned by
 * phdSqlDalCl.GetDefaultConnStr. Callers run setupSqlConnection, then openConn (optionally
 * starting a transaction on the command), set up Cmd, call ExecuteReader and read Reader, and
 * finish with closeConn, which commits or rolls back before closing.
 */
using System.Data.SqlClient;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.IRR
{
    public class IRRConnection
    {
        private PhdSqlConnStrCl phdConnStr;
        protected SqlConnectionStringBuilder connStr;
        protected SqlConnection conn;
        protected SqlCommand cmd;
        protected SqlDataReader reader;

        public SqlDataReader Reader => reader;
        public SqlCommand Cmd => cmd;
        public ConnectionState State => conn.State;
        public IRRConnection()
        {
            // Only the settings are fetched here: conn and cmd stay null until setupSqlConnection
            // runs, so State and every other method need that call first.
            phdConnStr = phdSqlDalCl.GetDefaultConnStr();
        }

        public void ExecuteReader()
        {
            reader = cmd.ExecuteReader();
        }

        public void openConn(bool withTrans = false, IsolationLevel iso = IsolationLevel.ReadCommitted)
        {
            // An already open connection is left alone and gets no new transaction, so a repeated
            // call never replaces cmd.Transaction.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                if (withTrans)
                {
                    cmd.Transaction = conn.BeginTransaction(iso);
                }
            }
        }

        public void closeConn(bool withTrans, bool transError = false)
        {
            if (conn.State != ConnectionState.Closed)
            {
                if (withTrans)
                {
					if (!transError)
					{
						// With no transaction attached, the ?. skips the commit or rollback and
						// the connection is simply closed.
						cmd.Transaction?.Commit();
					}
					else
					{
						cmd.Transaction?.Rollback();
					}
                }

                conn.Close();
            }
        }
        public void setupSqlConnection()
        {
            connStr = new SqlConnectionStringBuilder();
            connStr.DataSource = phdConnStr.SrvLabel;
            connStr.InitialCatalog = phdConnStr.DataBaseLabel;
            connStr.IntegratedSecurity = phdConnStr.IntegratedSecurity;
            // User name and password are set only when integrated authentication is off.
            if (!phdConnStr.IntegratedSecurity)
            {
                connStr.UserID = phdConnStr.UserName;
                connStr.Password = phdConnStr.PassW;
            }

            conn = new SqlConnection();
            conn.ConnectionString = connStr.ConnectionString;
            cmd = new SqlCommand();
            cmd.Connection = conn;
        }

    }
}
