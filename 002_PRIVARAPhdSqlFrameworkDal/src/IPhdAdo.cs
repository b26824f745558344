using System;
using System.Collections.Generic;
using System.Data;

using PRIVARA.Constants;


namespace PRIVARA.PhdSql.Framework.Dal
{


	/// <summary>
	/// None is -1, so it cannot be mistaken for tables, which is 0.
	/// </summary>
	public enum SchemaEnum
	{
		None = -1,
		tables = 0,
		columns = 1,
		views = 2
	}
	public delegate void oraCursor();

	public static class SchemaLabels
	{
		public const string tabels = "Tables";
		public const string columns = "Columns";

	}

	/// <summary>
	/// This interface defines the methods that are supported by all ADO providers.  
	/// It allows a consistant interface to each supported data base.
	/// </summary>
	public interface IPhdAdo
	{

		/// <summary>
		/// Set by TableIdCl.addToList and used by removeFromList to find this instance in the
		/// registry.
		/// </summary>
		string adoId { get; set; }
		/// <summary>
		/// Work data Table for this ado instance.
		/// </summary>
		DataTable WorkTable { get; set; }

		/// <summary>
		/// Sets up the connection and command objects from the connection string before any other
		/// call.
		/// </summary>
		void setupSqlObjects(PhdSqlConnStrCl connStr);

		CommandType CmdType { get; set; }

		/// <summary>
		/// The sql code that will execute in the database when Execute is called.
		/// </summary>
		string CmdText { get; set; }

		/// <summary>
		/// A simple wrapper used to detect the state of the connection.
		/// </summary>
		ConnectionState State { get; }

		/// <summary>
		/// Get a reference to the result object after a BeginExecuteReader has been called.
		/// </summary>
		IAsyncResult AsyncResult { get; }


		string SchemaName { get; set; }

		bool UseTransaction { get; set; }

		bool TransactionError { get; set; }

		bool TransactionActive { get; }

		string ActiveDalLabel { get; set; }

		void AddInfoMessageHandler(Delegate d);

		void createDataTable(string tableName);

		void buildTableSchema(string colLabel, string colType);

		void buildTableSchema(string colLabel, string colType, bool autoInc);

		void buildTableSchema(string colLabel, string colType, ref DataTable tempDt);

		int ImportTable(string tName, string sqlText);

		/// <summary>
		/// 
		/// </summary>
		/// <param name="tName">The table that should recieve the data.</param>
		/// <param name="sqlText">The Stored procedure that will insert the data.</param>
		/// <param name="dt">The working data table that is set as the source of values to insert.</param>
		/// <returns>The number of rows that were inserted.</returns>
		int ImportTable(string tName, string sqlText, DataTable dt);

		int ImportTable(string tName, string sqlText, string tableTypeName, DataTable dataTbl);

		int IUD_Table(string spName, string tName);

		int IUD_TableText(string sqlCode, string typeName);

		int IUD_TableText(string sqlCode, string typeName, DataTable dt);

		DataTable LoadDataTable(string sqlCode, string tableName = "");

		DataTable LoadDataTable(string sqlCode, IPhdAdo ado, string tableName = "");

    /// <summary>
    /// The default command type is StoredProcedure, unlike ExecuterScalar, which defaults to Text.
    /// </summary>
    void LoadTable(DataTable dt, string sqlCode, IPhdAdo ado, List<dataTableParams> parameters, CommandType cmdT = CommandType.StoredProcedure);

		void AddTableParameter(string tName, DataTable dt);

		int IUD_Table(string spName, string tName, DataTable dt, bool AddOut = true);

		/// <summary>
		/// This function will call the stored procedure for adding rows to the database.
		/// </summary>
		/// <param name="spName">This string is the name of calling stored procedure.</param>
		/// <param name="tName">This string is the SQL name of the table that is to be inserted into.</param>
		/// <param name="dt">The data table that is to be inserted into the specified table.  DO NOT specify the id
		/// column as it will be aded by the program.</param>
		int IUD_Table(string spName, string tName, DataTable dt, string workTableName);

		int IUD_Table(string spName, string[] tName, DataTable[] dt);

		int IUD_TableWithId(string spName, string tName);

		int IUD_TableWithId(string spName, string tName, DataTable dt);

		int IUD_TableWithId(string spName, string[] tName, DataTable[] dt);

		int IUD_TableWithId(string spName, string[] tName, DataTable[] dt, ref int[] childIds);

		int InsertRows(string tName, string sqlText);

		int UpdateRows(string tName, string sqlText);

		int DeleteRows(string tName, string sqlText);

		void ClearRows();

		void CancelRead();

		IDbConnection getConnection();


		void openConnection();

		void closeConnection();


		void BeginTransaction();

		void BeginTransaction(IsolationLevel il);

		void EndTransaction();

		IDbCommand MarsCmd();

		IDataReader MarsReader(IDbCommand cmd);

		IDbCommand Command { get; }

		void disposeConnection();

		int NumberColumns();

		int GetOrdinal(string colLabel);

		/// <summary>
		/// This function returns true if the field is a DBNull object else false if it does contain 
		/// Data.
		/// </summary>
		/// <param name="ndx">The index of the field to test.</param>
		/// <returns>True is returned if the field specified does not contain data.</returns>
		bool IsDbNull(int ndx);

		/// <summary>
		/// Return true if there was data to read.
		/// </summary>
		bool Read();

		bool NextResultSet();

		string GetString(int ndx);

		bool GetBoolean(int ndx);

		int GetNumberFields();

		Int32 GetInt32(int ndx);

		Int64 GetInt64(int ndx);

		object GetValue(int ndx);

		int GetValues(object[] objs);

		Guid GetGuid(int ndx);

		int GetBytes(int ndx, int startPos, byte[] bArray, int arrNdx, int numberbytes);

		int GetBytes(int ndx);

		Int16 GetInt16(int ndx);

		byte GetByte(int ndx);

		decimal GetDecimal(int ndx);

		double GetDouble(int ndx);

		float GetFloat(int ndx);

		DateTime GetDateTime(int ndx);

		TimeSpan GetTimeSpan(int ndx);


		/// <summary>
		/// This function closes the reader that was used for executing the query since only one reader
		/// may be open at a time.
		/// </summary>
		void CloseReader();


		bool IsReaderOpen();



		bool HasRows();

		/// <summary>
		/// This method will use an existing connection and reader to issue a command.
		/// </summary>
		/// <param name="sqlStr">The sqlstring to issue to the data base.</param>
		void ExecuteReader(string sqlStr);

		void ExecuteReader();
		void BeginExecuteReader();

		void EndExecuteReader();

		int ExecuteNonQuery();

		void BeginNonQueryAsync(AsyncCallback callBack);
		IAsyncResult BeginNonQueryAsync();

		int EndNonQueryAsync(IAsyncResult result);
		IAsyncResult AsyncNonQuery();

		void EndQueryAsync(IAsyncResult result);

		int ExecuteNonQuery(string sqlStr);

		/// <summary>
		/// This method will use an existing connection to issue a command that returns an output
		/// parameter.
		/// </summary>
		/// <param name="sqlStr">String that contains the stored procedure to call.</param>
		/// <returns>pos of output parameter.</returns>
		int ExecuteNonQueryOut(string sqlStr);

		/// <summary>
		/// This method is used to obtain two output values, one appears in position 0, the second
		/// in position 1.
		/// </summary>
		/// <param name="sqlStr">String that contains the statement to execute.</param>
		/// <param name="outv1">The first out value.</param>
		/// <param name="outv2">The second out value.</param>
		void ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos, int outPos2, ref int outv1, ref int outv2);

		void ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos, int outPos2, ref DateTime outv1, ref int outv2);
		void PollTheDb(int caseId, int userId, int processId, out bool readWrite);

  		/// <summary>
  		/// DoesDatabaseExist passes outPos 0 and treats the returned int as the value of that
  		/// output parameter.
  		/// </summary>
  		int ExecuteNonQueryOut(string sqlStr, CommandType cmdType, int outPos);

		/// <summary>
		/// Returns the output parameter at outPos as a string.
		/// </summary>
		string ExecuteNonQueryOut(int outPos);

		void ExecuteNonQueryOut(int startPos, object[] outputs);

		t executeSqlStatement<t>(string sqlStr);

		void clearParameters();

		void addCursorParam(string paramName);

		void AddTableParameter(string spName, string tableName, DataTable dt);

		void AddTableParameterByType(string tName, string typeName, DataTable dt);

		void AddTableParameterByType<t>(string tName, string typeName, t dt);

		void AddInputParameter<t>(string paramname, t val);

		void AddInputParameter(string paramName, object val);

		void SetInputParameter<t>(string paramname, t val);

		void SetInputParameter<t>(int paramNdx, t val);

		void AddOutputParameter<t>(string paramname);

		void AddInOutputParameter<t>(string paramname, t val);

		void AddOutputParameter<t>(string paramName, int length);

		void AddReturnValue<t>(string paramname, t val);

		t ExecuterScalar<t>(string sqlStr, CommandType cmdType = CommandType.Text);

		t callScalar<t>(string spName);

		t callScalar<t>(string spName, object param);

		t callScalar<t>(string spName, object[] param);

		t callScalar<t>(string spName, int retSize, object param);

		t callScalar<t>(string spName, int retSize, object[] param);

		void callSp(string spName);

		void callSp(string spName, object param);

		t callSpOut<t>(string spName, object[] param, int outPos);

		void callSp(string spName, object[] param);

		void ExecuteSpCursor(string spName, oraCursor del);

		void ExecuteSpCursor(string spName);

		/// <summary>
		/// Setting truncate to true is meant to empty the target first; the default is false, which
		/// appends.
		/// </summary>
		void bulkInsert(string tableName, DataTable dt, bool truncate = false);

		void compileSpAndFunctions(string compileType);

		DataTable GetSchema(SchemaEnum typeToRead);

		string GetDataTypeName(int ndx);

		string GetName(int ndx);

		DataTable GetSchema(string tableToRead);
	}
}
