using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.Base {
    /// <summary>
    /// Reads the column layout of one table through a stored procedure and keeps one entry per
    /// column in TableColumns, in the order the procedure returns them.
    /// </summary>
    public class TableMetaData {
        const string dalLabel = "tableExport";
        private IPhdAdo ado;

        string schemaName;
        string tableName;

        PhdSqlConnStrCl connStr;
        List<TableMetaDataStruct> tableColumns;

        public List<TableMetaDataStruct> TableColumns {
            get {
                return tableColumns;
            }
        }

        /// <summary>
        /// This constructor is called when the IPhdAdo is run externally.
        /// </summary>
        public TableMetaData(PhdSqlConnStrCl connStr) {
            this.connStr = connStr;
            tableColumns = new List<TableMetaDataStruct>();
        }

        /// <summary>
        /// This constructor is called when Integrated Security is to be used to connect
        /// to the database.
        /// </summary>
        /// <param name="srvName">The name of the server that has the database to be opened.</param>
        /// <param name="databaseName">The name of the database to be opened.</param>
        public TableMetaData(string srvName, string databaseName) {
            this.connStr = new PhdSqlConnStrCl(srvName, databaseName, true);
            this.connStr.IntegratedSecurity = true;
            tableColumns = new List<TableMetaDataStruct>();
        }

        /// <summary>
        /// This constructor is called to connect to the database using the connection string and SQL 
        /// Server security.
        /// </summary>
        /// <param name="srvName">The name of the server that has the daabase to be opened.</param>
        /// <param name="databaseName">The name of the database to be opened.</param>
        /// <param name="userId">The user name for the user to whom a role has been granted in the database.</param>
        /// <param name="pw">The clear-text password for the database.</param>
        public TableMetaData(string srvName, string databaseName, string userId, string pw) {
            this.connStr = new PhdSqlConnStrCl(srvName, databaseName, true);
            this.connStr.UserName = userId;
            this.connStr.PassW = pw;
            this.connStr.IntegratedSecurity = false;
            tableColumns = new List<TableMetaDataStruct>();
        }

        /// <summary>
        /// Using the IPhdAdo class, this creates the C# code for the columns of the 
        /// designated table. This is read by the schemaName and tableName arguments.
        /// </summary>
        /// <param name="schemaName">Schema for the table to be read</param>
        /// <param name="tableName">Table for which to generate the structure</param>
        /// <param name="dbName">The name of the database that holds the procedure
        /// reading the columns. It is placed in front of the procedure name.</param>
        public void ReadColumns(string schemaName, string tableName, string dbName = "") {
            this.schemaName = schemaName;
            this.tableName = tableName;

            // A DAL is created under the fixed label for each call and destroyed afterwards, so
            // the connection lives only for this read.
            this.ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(dalLabel, this.connStr);

            // Results are appended to TableColumns, so calling this twice on one instance adds the
            // columns a second time.
            ReadColumns(dbName);

            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(dalLabel);
        }

        /// <summary>
        /// The parameters and command must be set before the connection opens; only the first
        /// result set fills TableColumns.
        /// </summary>
        private void ReadColumns(string dbName) {
            SetupRead(dbName);

            try {
                ado.openConnection();
                ado.ExecuteReader();

                readTheColumns();

                if (ado.NextResultSet()) {
                    List<TableMetaDataStruct> pkColumns = new List<TableMetaDataStruct>();
                }

            } catch (Exception exc) {
                // Any failure is rethrown wrapped, and the finally block still closes the
                // connection if it is not already closed.
                throw new Exception("Unable to read the requested meta-data.", exc);
            } finally {
                if (ado.State != ConnectionState.Closed) {
                    ado.closeConnection();
                }
            }
        }

        private void readTheColumns() {
            while (ado.Read()) {
                TableMetaDataStruct tms = fillStructure();

                tableColumns.Add(tms);
            }
        }

        private TableMetaDataStruct fillStructure() {
            TableMetaDataStruct tms = new TableMetaDataStruct();

            // Expected column order: 0 name, 1 column id, 2 size read as a 16-bit integer, 3 type
            // name, 4 key flag. Text values are trimmed.
            tms.ColumnName = ado.GetString(0).Trim();
            tms.ColumnId = ado.GetInt32(1);
            tms.ColumnSize = ado.GetInt16(2);
            tms.DataType = ado.GetString(3).Trim();

            // Only the value 1 marks a primary key column; any other value means it is not one.
            if (ado.GetInt32(4) == 1) {
                tms.isPkColumn = true;
            } else {
                tms.isPkColumn = false;
            }

            return tms;
        }

        private void SetupRead(string dbName) {
            ado.clearParameters();
            ado.AddInputParameter("inTableName", this.tableName);
            ado.AddInputParameter("inSchemaName", this.schemaName);

            ado.CmdType = CommandType.StoredProcedure;
            // The trimmed dbName is placed in front of the procedure name as its database part.
            ado.CmdText = dbName.Trim() + ".PhdRpt.readCvsColumns";

        }
    }
}
