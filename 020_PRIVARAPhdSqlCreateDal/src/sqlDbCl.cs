using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CreateDal
{
    /// <summary>
    /// The IPhdAdo for Microsoft SQL Server: one connection, one command (its parameters, type and
    /// text), at most one open reader and one transaction per instance.
    /// </summary>
    public class sqlDbCl : IPhdAdo
    {
        /// <summary>
        /// Name under which the IUD_, Import and row calls send their table, e.g. @inTable.
        /// </summary>
        private const string tableParam = "inTable";

        /// <summary>
        /// Output through which the IUD_ procedures hand back the new identity.
        /// </summary>
        private const string autoIdParam = "outAutoId";

        private SqlConnection conn;
        private SqlCommand cmd;
        private SqlDataReader reader;
        private SqlTransaction trans;

        public sqlDbCl(PhdSqlConnStrCl connStr) => setupSqlObjects(connStr);

        public string adoId { get; set; }
        public DataTable WorkTable { get; set; }
        public string SchemaName { get; set; }
        public bool UseTransaction { get; set; }
        public bool TransactionError { get; set; }
        public bool TransactionActive => trans != null;
        public string ActiveDalLabel { get; set; }
        public IAsyncResult AsyncResult { get; private set; }

        public CommandType CmdType { get { return cmd.CommandType; } set { cmd.CommandType = value; } }
        public string CmdText { get { return cmd.CommandText; } set { cmd.CommandText = value; } }
        public ConnectionState State => conn.State;
        public IDbCommand Command => cmd;

        /// <summary>
        /// Builds a new connection and command from the connection string; nothing is opened.
        /// </summary>
        public void setupSqlObjects(PhdSqlConnStrCl connStr)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.DataSource = connStr.SrvLabel;
            // The server-only constructor leaves the database unset.
            if (connStr.DataBaseLabel != null)
                csb.InitialCatalog = connStr.DataBaseLabel;
            csb.IntegratedSecurity = connStr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                csb.UserID = connStr.UserName;
                csb.Password = connStr.PassW;
            }
            csb.MultipleActiveResultSets = connStr.MarsEnabled;
            csb.AsynchronousProcessing = connStr.AsyncConnection;

            conn = new SqlConnection(csb.ConnectionString);
            cmd = conn.CreateCommand();
            reader = null;
            trans = null;
        }

        public void AddInfoMessageHandler(Delegate d) => conn.InfoMessage += (SqlInfoMessageEventHandler)d;

        #region Work table

        public void createDataTable(string tableName) => WorkTable = new DataTable(tableName);

        public void buildTableSchema(string colLabel, string colType)
        {
            DataTable dt = WorkTable;
            buildTableSchema(colLabel, colType, ref dt);
        }

        /// <summary>
        /// The key column counts down from -1, the temporary ids new rows carry until the database
        /// gives them real ones.
        /// </summary>
        public void buildTableSchema(string colLabel, string colType, bool autoInc)
        {
            buildTableSchema(colLabel, colType);
            if (autoInc)
            {
                DataColumn col = WorkTable.Columns[colLabel];
                col.AutoIncrement = true;
                col.AutoIncrementSeed = -1;
                col.AutoIncrementStep = -1;
            }
        }

        /// <summary>
        /// colType is a full type name ("System.Int32") or a short label ("int", "string", "DateTime").
        /// </summary>
        public void buildTableSchema(string colLabel, string colType, ref DataTable tempDt)
        {
            Type colT = Type.GetType(colType) ?? Type.GetType(SqlTypeLabelCl.SqlTypeLabel.getSysShortToLong(colType));
            tempDt.Columns.Add(colLabel, colT);
        }

        public void ClearRows() => WorkTable.Rows.Clear();

        #endregion Work table

        #region Parameters

        public void clearParameters() => cmd.Parameters.Clear();
        public void AddInputParameter<t>(string paramname, t val) => AddInputParameter(paramname, (object)val);
        public void AddInputParameter(string paramName, object val) => cmd.Parameters.AddWithValue(paramName, val ?? DBNull.Value);
        public void SetInputParameter<t>(string paramname, t val) => cmd.Parameters[paramname].Value = (object)val ?? DBNull.Value;
        public void SetInputParameter<t>(int paramNdx, t val) => cmd.Parameters[paramNdx].Value = (object)val ?? DBNull.Value;
        public void AddOutputParameter<t>(string paramname) => addTyped<t>(paramname, ParameterDirection.Output, 0, null);
        public void AddOutputParameter<t>(string paramName, int length) => addTyped<t>(paramName, ParameterDirection.Output, length, null);
        public void AddInOutputParameter<t>(string paramname, t val) => addTyped<t>(paramname, ParameterDirection.InputOutput, 0, val);
        public void AddReturnValue<t>(string paramname, t val) => addTyped<t>(paramname, ParameterDirection.ReturnValue, 0, val);

        /// <summary>
        /// The SQL type comes from SqlTypeLabelCl; a string without a length is nvarchar(max).
        /// </summary>
        private void addTyped<t>(string name, ParameterDirection dir, int size, object val)
        {
            SqlParameter p = cmd.Parameters.Add(name, SqlTypeLabelCl.SqlTypeLabel.getDbFromTypeOf(typeof(t)));
            p.Direction = dir;
            if (size > 0)
                p.Size = size;
            else if (typeof(t) == typeof(string))
            {
                p.SqlDbType = SqlDbType.NVarChar;
                p.Size = -1;
            }
            p.Value = val ?? DBNull.Value;
        }

        public void AddTableParameter(string tName, DataTable dt) => addTable(tName, null, dt);

        public void AddTableParameter(string spName, string tableName, DataTable dt)
        {
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
            addTable(tableName, null, dt);
        }

        public void AddTableParameterByType(string tName, string typeName, DataTable dt) => addTable(tName, typeName, dt);
        public void AddTableParameterByType<t>(string tName, string typeName, t dt) => addTable(tName, typeName, dt);

        /// <summary>
        /// A stored procedure knows its table types, so typeName may be null there; SQL text needs it.
        /// </summary>
        private void addTable(string name, string typeName, object dt)
        {
            SqlParameter p = cmd.Parameters.Add(name, SqlDbType.Structured);
            p.TypeName = typeName;
            p.Value = dt;
        }

        /// <summary>
        /// SQL Server hands a procedure's result sets back directly, so no cursor parameter is needed.
        /// </summary>
        public void addCursorParam(string paramName)
        {
        }

        #endregion Parameters

        #region Connection and transaction

        public IDbConnection getConnection() => conn;

        /// <summary>
        /// Callers open whatever the state, so an open connection is left as it is.
        /// </summary>
        public void openConnection()
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
        }

        /// <summary>
        /// A transaction not yet ended is rolled back by the server when the connection closes.
        /// </summary>
        public void closeConnection()
        {
            CloseReader();
            trans = null;
            cmd.Transaction = null;
            conn.Close();
        }

        public void disposeConnection()
        {
            closeConnection();
            conn.Dispose();
        }

        public void BeginTransaction() => BeginTransaction(IsolationLevel.Unspecified);

        public void BeginTransaction(IsolationLevel il)
        {
            trans = conn.BeginTransaction(il);
            cmd.Transaction = trans;
            TransactionError = false;
        }

        /// <summary>
        /// Commits, or rolls back when TransactionError was set. Without a transaction this does
        /// nothing; one the server already ended (its Connection is null) is only dropped.
        /// </summary>
        public void EndTransaction()
        {
            if (trans == null)
                return;
            CloseReader();
            if (trans.Connection != null)
            {
                if (TransactionError)
                    trans.Rollback();
                else
                    trans.Commit();
            }
            trans = null;
            cmd.Transaction = null;
            TransactionError = false;
        }

        /// <summary>
        /// A second command on the same connection, for reading while the main reader is open (MARS).
        /// </summary>
        public IDbCommand MarsCmd()
        {
            SqlCommand marsCmd = conn.CreateCommand();
            marsCmd.Transaction = trans;
            return marsCmd;
        }

        public IDataReader MarsReader(IDbCommand cmd) => cmd.ExecuteReader();

        #endregion Connection and transaction

        #region Execution

        /// <summary>
        /// The reader of an earlier statement is closed first, since the command can't run while it is open.
        /// </summary>
        public void ExecuteReader()
        {
            CloseReader();
            reader = cmd.ExecuteReader();
        }

        public void ExecuteReader(string sqlStr)
        {
            CmdType = CommandType.Text;
            CmdText = sqlStr;
            ExecuteReader();
        }

        public void BeginExecuteReader()
        {
            CloseReader();
            AsyncResult = cmd.BeginExecuteReader();
        }

        public void EndExecuteReader() => reader = cmd.EndExecuteReader(AsyncResult);

        public int ExecuteNonQuery()
        {
            CloseReader();
            return cmd.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(string sqlStr)
        {
            CmdType = CommandType.Text;
            CmdText = sqlStr;
            return ExecuteNonQuery();
        }

        public void BeginNonQueryAsync(AsyncCallback callBack)
        {
            CloseReader();
            AsyncResult = cmd.BeginExecuteNonQuery(callBack, this);
        }

        public IAsyncResult BeginNonQueryAsync()
        {
            CloseReader();
            AsyncResult = cmd.BeginExecuteNonQuery();
            return AsyncResult;
        }

        public int EndNonQueryAsync(IAsyncResult result) => cmd.EndExecuteNonQuery(result);
        public void EndQueryAsync(IAsyncResult result) => cmd.EndExecuteNonQuery(result);

        /// <summary>
        /// Returns once the statement has finished, so the caller's EndTransaction sees its work.
        /// </summary>
        public IAsyncResult AsyncNonQuery()
        {
            IAsyncResult result = BeginNonQueryAsync();
            cmd.EndExecuteNonQuery(result);
            return result;
        }

        public int ExecuteNonQueryOut(string sqlStr) => ExecuteNonQueryOut(sqlStr, CommandType.Text, 0);

        /// <summary>
        /// Returns the int output parameter at outPos; a null output gives 0.
        /// </summary>
        public int ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos)
        {
            CmdType = cmdType;
            CmdText = sqlStr;
            ExecuteNonQuery();
            return toT<int>(cmd.Parameters[outPos].Value);
        }

        public void ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos, int outPos2, ref int outv1, ref int outv2)
        {
            outv1 = ExecuteNonQueryOut(sqlStr, cmdType, outPos);
            outv2 = toT<int>(cmd.Parameters[outPos2].Value);
        }

        public void ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos, int outPos2, ref DateTime outv1, ref int outv2)
        {
            CmdType = cmdType;
            CmdText = sqlStr;
            ExecuteNonQuery();
            outv1 = toT<DateTime>(cmd.Parameters[outPos].Value);
            outv2 = toT<int>(cmd.Parameters[outPos2].Value);
        }

        /// <summary>
        /// Runs the prepared command; a null output gives an empty string.
        /// </summary>
        public string ExecuteNonQueryOut(int outPos)
        {
            ExecuteNonQuery();
            return Convert.ToString(cmd.Parameters[outPos].Value);
        }

        /// <summary>
        /// Runs the prepared command and copies the parameters from startPos on into outputs, in order.
        /// </summary>
        public void ExecuteNonQueryOut(int startPos, object[] outputs)
        {
            ExecuteNonQuery();
            for (int i = 0; i < outputs.Length; i++)
                outputs[i] = cmd.Parameters[startPos + i].Value;
        }

        public t ExecuterScalar<t>(string sqlStr, CommandType cmdType = CommandType.Text)
        {
            CloseReader();
            CmdType = cmdType;
            CmdText = sqlStr;
            return toT<t>(cmd.ExecuteScalar());
        }

        public t executeSqlStatement<t>(string sqlStr) => ExecuterScalar<t>(sqlStr);

        /// <summary>
        /// Calls a scalar function or procedure with the parameters already added; the result is the
        /// value of the return-value parameter.
        /// </summary>
        public t callScalar<t>(string spName)
        {
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
            ExecuteNonQuery();
            foreach (SqlParameter p in cmd.Parameters)
                if (p.Direction == ParameterDirection.ReturnValue)
                    return toT<t>(p.Value);
            return default(t);
        }

        public t callScalar<t>(string spName, object param) => callScalar<t>(spName, 0, new object[] { param });
        public t callScalar<t>(string spName, object[] param) => callScalar<t>(spName, 0, param);

        public t callScalar<t>(string spName, int retSize, object param) => callScalar<t>(spName, retSize, new object[] { param });

        /// <summary>
        /// retSize, when above 0, is the size of a string result.
        /// </summary>
        public t callScalar<t>(string spName, int retSize, object[] param)
        {
            setSpParams(spName, param);
            if (retSize > 0)
                cmd.Parameters[0].Size = retSize;
            return callScalar<t>(spName);
        }

        public void callSp(string spName)
        {
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
            ExecuteNonQuery();
        }

        public void callSp(string spName, object param) => callSp(spName, new object[] { param });

        public void callSp(string spName, object[] param)
        {
            setSpParams(spName, param);
            ExecuteNonQuery();
        }

        /// <summary>
        /// outPos counts in param, so 5 is the procedure's sixth parameter.
        /// </summary>
        public t callSpOut<t>(string spName, object[] param, int outPos)
        {
            callSp(spName, param);
            return toT<t>(cmd.Parameters[outPos + 1].Value);
        }

        /// <summary>
        /// Asks the server (over the open connection) for the procedure's parameters and gives
        /// them the values in order. Index 0 is then the return value, so param[i] is parameter i + 1.
        /// </summary>
        private void setSpParams(string spName, object[] param)
        {
            CloseReader();
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
            cmd.Parameters.Clear();
            SqlCommandBuilder.DeriveParameters(cmd);
            for (int i = 0; i < param.Length; i++)
                cmd.Parameters[i + 1].Value = param[i] ?? DBNull.Value;
        }

        public void ExecuteSpCursor(string spName)
        {
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
            ExecuteReader();
        }

        /// <summary>
        /// del reads the rows through Read and the Get methods; the reader is closed afterwards.
        /// </summary>
        public void ExecuteSpCursor(string spName, oraCursor del)
        {
            ExecuteSpCursor(spName);
            try
            {
                del();
            }
            finally
            {
                CloseReader();
            }
        }

        /// <summary>
        /// readWrite is true when the case's first logged-in row (as CaseLockCl orders them) is
        /// userId's, or there is none.
        /// </summary>
        public void PollTheDb(int caseId, int userId, int processId, out bool readWrite)
        {
            clearParameters();
            AddInputParameter<int>("inCaseId", caseId);
            int holder = ExecuterScalar<int>(@"select top 1 liu.UserId
          from PhdUser.LoggedInUsers liu
          where liu.CaseId = @inCaseId
          order by liu.UserId, liu.caseId, liu.Sequence; ");
            readWrite = holder == 0 || holder == userId;
        }

        /// <summary>
        /// Marks every module of the sys.objects type given (P, FN, IF, TF, ...) for recompilation.
        /// </summary>
        public void compileSpAndFunctions(string compileType)
        {
            clearParameters();
            AddInputParameter<string>("inType", compileType);
            ExecuteNonQuery(@"declare @name nvarchar(600);
          declare mods cursor local fast_forward for
            select quotename(schema_name(o.schema_id)) + '.' + quotename(o.name)
            from sys.objects o where o.type = @inType;
          open mods;
          fetch next from mods into @name;
          while @@fetch_status = 0 begin
            exec sp_recompile @name;
            fetch next from mods into @name;
          end;
          close mods;
          deallocate mods; ");
        }

        #endregion Execution

        #region Tables

        public DataTable LoadDataTable(string sqlCode, string tableName = "")
        {
            CloseReader();
            CmdType = CommandType.Text;
            CmdText = sqlCode;
            DataTable dt = new DataTable(tableName);
            new SqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        /// <summary>
        /// Reads through ado, e.g. from another database.
        /// </summary>
        public DataTable LoadDataTable(string sqlCode, IPhdAdo ado, string tableName = "")
        {
            return ado.LoadDataTable(sqlCode, tableName);
        }

        /// <summary>
        /// Fills dt through ado's command. A parameter with a TypeName is a table-valued one.
        /// </summary>
        public void LoadTable(DataTable dt, string sqlCode, IPhdAdo ado, List<dataTableParams> parameters, CommandType cmdT = CommandType.StoredProcedure)
        {
            ado.CloseReader();
            SqlCommand adoCmd = (SqlCommand)ado.Command;
            adoCmd.Parameters.Clear();
            foreach (dataTableParams dtp in parameters)
            {
                SqlParameter p = adoCmd.Parameters.AddWithValue(dtp.ParamName, dtp.ParamValue ?? DBNull.Value);
                if (dtp.TypeName != null)
                {
                    p.SqlDbType = dtp.dbType;
                    p.TypeName = dtp.TypeName;
                }
            }
            adoCmd.CommandType = cmdT;
            adoCmd.CommandText = sqlCode;
            new SqlDataAdapter(adoCmd).Fill(dt);
        }

        /// <summary>
        /// Prepares spName with each table as a table-valued parameter and, with addOut, the
        /// @outAutoId output for the new identity.
        /// </summary>
        private void setupIud(string spName, string[] tName, DataTable[] dt, bool addOut)
        {
            clearParameters();
            for (int i = 0; i < tName.Length; i++)
                addTable(tName[i], null, dt[i]);
            if (addOut)
                AddOutputParameter<int>(autoIdParam);
            CmdType = CommandType.StoredProcedure;
            CmdText = spName;
        }

        private int autoId() => toT<int>(cmd.Parameters[autoIdParam].Value);

        /// <summary>
        /// Sends the work table as @inTable, the name the IUD_ procedures take it under; tName is
        /// not sent.
        /// </summary>
        public int IUD_Table(string spName, string tName) => IUD_Table(spName, tableParam, WorkTable, true);

        /// <summary>
        /// tName is the table-valued parameter's name, e.g. "inTable". Returns the rows affected.
        /// </summary>
        public int IUD_Table(string spName, string tName, DataTable dt, bool AddOut = true)
        {
            setupIud(spName, new[] { tName }, new[] { dt }, AddOut);
            return ExecuteNonQuery();
        }

        public int IUD_Table(string spName, string tName, DataTable dt, string workTableName)
        {
            return IUD_Table(spName, tName, dt, true);
        }

        public int IUD_Table(string spName, string[] tName, DataTable[] dt)
        {
            setupIud(spName, tName, dt, true);
            return ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the procedure's new identity (@outAutoId); tName is not sent, as in IUD_Table.
        /// </summary>
        public int IUD_TableWithId(string spName, string tName) => IUD_TableWithId(spName, tableParam, WorkTable);

        public int IUD_TableWithId(string spName, string tName, DataTable dt)
        {
            return IUD_TableWithId(spName, new[] { tName }, new[] { dt });
        }

        public int IUD_TableWithId(string spName, string[] tName, DataTable[] dt)
        {
            IUD_Table(spName, tName, dt);
            return autoId();
        }

        /// <summary>
        /// childIds gets the first column of the rows the procedure selects.
        /// </summary>
        public int IUD_TableWithId(string spName, string[] tName, DataTable[] dt, ref int[] childIds)
        {
            List<int> ids = new List<int>();
            setupIud(spName, tName, dt, true);
            ExecuteReader();
            while (reader.Read())
                ids.Add(reader.GetInt32(0));
            // Output parameters are filled in once the reader is closed.
            CloseReader();
            childIds = ids.ToArray();
            return autoId();
        }

        /// <summary>
        /// Runs sqlCode with the parameters already added plus dt as @inTable of the type typeName.
        /// </summary>
        public int IUD_TableText(string sqlCode, string typeName, DataTable dt)
        {
            addTable(tableParam, typeName, dt);
            return ExecuteNonQuery(sqlCode);
        }

        public int IUD_TableText(string sqlCode, string typeName) => IUD_TableText(sqlCode, typeName, WorkTable);

        /// <summary>
        /// Runs sqlText with the work table as @inTable of the type tName.
        /// </summary>
        public int InsertRows(string tName, string sqlText)
        {
            clearParameters();
            return IUD_TableText(sqlText, tName);
        }

        public int UpdateRows(string tName, string sqlText) => InsertRows(tName, sqlText);
        public int DeleteRows(string tName, string sqlText) => InsertRows(tName, sqlText);

        /// <summary>
        /// Hands the work table's rows, as @inTable, to the import procedure sqlText, which writes
        /// them into tName.
        /// </summary>
        public int ImportTable(string tName, string sqlText) => ImportTable(tName, sqlText, null, WorkTable);
        public int ImportTable(string tName, string sqlText, DataTable dt) => ImportTable(tName, sqlText, null, dt);

        public int ImportTable(string tName, string sqlText, string tableTypeName, DataTable dataTbl)
        {
            clearParameters();
            addTable(tableParam, tableTypeName, dataTbl);
            CmdType = CommandType.StoredProcedure;
            CmdText = sqlText;
            return ExecuteNonQuery();
        }

        /// <summary>
        /// Copies dt's columns, by position, into tableName over the open connection and within the
        /// transaction, so a #temp table of this session can be the target.
        /// </summary>
        public void bulkInsert(string tableName, DataTable dt, bool truncate = false)
        {
            CloseReader();
            if (truncate)
            {
                IDbCommand truncCmd = MarsCmd();
                truncCmd.CommandText = "truncate table " + tableName;
                truncCmd.ExecuteNonQuery();
            }
            using (SqlBulkCopy bulk = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, trans))
            {
                bulk.DestinationTableName = tableName;
                bulk.WriteToServer(dt);
            }
        }

        public DataTable GetSchema(SchemaEnum typeToRead)
        {
            if (typeToRead == SchemaEnum.None)
                return conn.GetSchema();
            string[] labels = { SchemaLabels.tabels, SchemaLabels.columns, "Views" };
            return conn.GetSchema(labels[(int)typeToRead]);
        }

        /// <summary>
        /// The columns of one table.
        /// </summary>
        public DataTable GetSchema(string tableToRead)
        {
            return conn.GetSchema(SchemaLabels.columns, new string[] { null, null, tableToRead });
        }

        #endregion Tables

        #region Reader

        public void CloseReader()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
        }

        public void CancelRead() => cmd.Cancel();
        public bool IsReaderOpen() => reader != null && !reader.IsClosed;
        public bool HasRows() => reader.HasRows;
        public bool Read() => reader.Read();
        public bool NextResultSet() => reader.NextResult();
        public int NumberColumns() => reader.FieldCount;
        public int GetNumberFields() => reader.FieldCount;
        public int GetOrdinal(string colLabel) => reader.GetOrdinal(colLabel);
        public bool IsDbNull(int ndx) => reader.IsDBNull(ndx);
        public string GetString(int ndx) => reader.GetString(ndx);
        public bool GetBoolean(int ndx) => reader.GetBoolean(ndx);
        public Int32 GetInt32(int ndx) => reader.GetInt32(ndx);
        public Int64 GetInt64(int ndx) => reader.GetInt64(ndx);
        public Int16 GetInt16(int ndx) => reader.GetInt16(ndx);
        public byte GetByte(int ndx) => reader.GetByte(ndx);
        public decimal GetDecimal(int ndx) => reader.GetDecimal(ndx);
        public double GetDouble(int ndx) => reader.GetDouble(ndx);
        public float GetFloat(int ndx) => reader.GetFloat(ndx);
        public DateTime GetDateTime(int ndx) => reader.GetDateTime(ndx);
        public TimeSpan GetTimeSpan(int ndx) => reader.GetTimeSpan(ndx);
        public Guid GetGuid(int ndx) => reader.GetGuid(ndx);
        public object GetValue(int ndx) => reader.GetValue(ndx);
        public int GetValues(object[] objs) => reader.GetValues(objs);

        public int GetBytes(int ndx, int startPos, byte[] bArray, int arrNdx, int numberbytes)
        {
            return (int)reader.GetBytes(ndx, startPos, bArray, arrNdx, numberbytes);
        }

        /// <summary>
        /// The length of the field in bytes.
        /// </summary>
        public int GetBytes(int ndx) => (int)reader.GetBytes(ndx, 0, null, 0, 0);
        public string GetDataTypeName(int ndx) => reader.GetDataTypeName(ndx);
        public string GetName(int ndx) => reader.GetName(ndx);

        #endregion Reader

        /// <summary>
        /// A null or DBNull value gives default(t), except that an object result keeps DBNull.
        /// </summary>
        private static t toT<t>(object val)
        {
            if (val is t)
                return (t)val;
            if (val == null || val is DBNull)
                return default(t);
            return (t)Convert.ChangeType(val, typeof(t));
        }
    }
}
