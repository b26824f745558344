/*
 * Static helpers shared by every caller in the process. Tables are registered in
 * working.userTables under AppId and later dropped by DeleteWorkTables or RemoveWorkingTable, so
 * registration must come before cleanup. The class also caches user table names and routine names,
 * reads the server version and the installed SQL client driver from the registry, fills a transfer
 * command-line template, and keeps a lock-guarded list of registered ado instances. The IPhdAdo
 * overloads manage their own connection; the SqlCommand overloads run on whatever connection the
 * caller's command already has open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;

using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Framework.Dal {


	/// <summary>
	/// This class maps the Table names to their SQL Server object
	/// id.  This removes the necessity to look in databases other
	/// than the default Phd using a three part where clause.
	/// </summary>
public static class TableIdCl {
    /// <summary>
    /// Returned by CheckSqlNcliVerion when the MSODBCSQL13 registry key is present.
    /// </summary>
    public const string Odbc13 = "ODBC 13";


    /// <summary>
    /// Returned by CheckSqlNcliVerion when none of the registry keys it probes exists.
    /// </summary>
    public const string notFound = "Not Found";
        /// <summary>
        /// Registered ado instances; addToList and removeFromList change it only while holding
        /// lockObj.
        /// </summary>
        public static List<AdoInstances> adoList = new List<AdoInstances>();

        private static object lockObj = new object();

        /// <summary>
        /// Created once when the class is first used; every working.userTables row written here
        /// carries it, so cleanup only touches tables registered by this run.
        /// </summary>
        public static Guid AppId = Guid.NewGuid();
        /// <summary>
        /// Trimmed user table name to its object_id, filled by LoadTableId; when a name repeats,
        /// the first row read is kept.
        /// </summary>
        private static Dictionary<string, int> tableIdList = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased routine names mapped to themselves, so it works as a set; filled by
        /// loadSpId.
        /// </summary>
        private static Dictionary<string, string> spIdList = new Dictionary<string, string>();

        /// <summary>
        /// SaveCases does nothing while this is Guid.Empty; otherwise its text forms the
        /// working.GroupList_ table name.
        /// </summary>
        public static Guid GroupGuid { get; set; }


        public static bool ProjectionsUpdated { get; set; }

        public static bool SchemaCacheRunning { get; set; }

        /// <summary>
        /// Reads every table name registered under AppId and builds one batch of guarded drops. It
        /// runs the batch, then deletes the registration rows. A null ado returns at once, and the
        /// userId argument is not read. For rows working.A and working.B the batch is "if
        /// (object_id('working.A', 'U') is not null) begin drop table working.A; end;" followed by
        /// the same text for working.B.
        /// </summary>
        public static void DeleteWorkTables(IPhdAdo phdAdoCl, int userId)
        {
            var createConn = false;
            if (phdAdoCl == null) return;
            // Clearing first keeps parameters left from an earlier command out of this query.
            phdAdoCl.clearParameters();
            phdAdoCl.AddInputParameter("inAppId", AppId);

            phdAdoCl.CmdType = CommandType.Text;
            phdAdoCl.CmdText = @"select ut.TableName
          from working.userTables ut
          where ut.AppId = @inAppId;";


            try
          {

            // The connection is opened only when it is not already Open, and createConn records
            // that, so the finally block closes only a connection this method opened.
            if (phdAdoCl.State != ConnectionState.Open)
            {
              phdAdoCl.openConnection();
              createConn = true;
            }

            phdAdoCl.ExecuteReader();
            var cmdTxt = new StringBuilder();
            while (phdAdoCl.Read())
            {
              cmdTxt.Append("if (object_id('" + phdAdoCl.GetString(0).Trim() +
                            "', 'U') is not null) begin drop table " + phdAdoCl.GetString(0).Trim() + "; end;");
            }

            // The reader has to be closed before ExecuteNonQuery can run a command on the same
            // connection.
            phdAdoCl.CloseReader();
            // When nothing is registered, no drop runs and working.userTables is left unchanged.
            if (cmdTxt.Length > 0)
            {
              phdAdoCl.CloseReader();
              phdAdoCl.CmdText = cmdTxt.ToString();
              phdAdoCl.ExecuteNonQuery();
                        phdAdoCl.CloseReader();
                        // The parameter list is reset to just inAppId before the delete statement
                        // runs.
                        phdAdoCl.clearParameters();
                        phdAdoCl.AddInputParameter("inAppId", AppId);
                        // Registration rows are deleted only after the drop batch succeeds; if the
                        // drop throws, the rows stay and a later call can drop the tables again.
                        phdAdoCl.CmdText = "delete from working.UserTables where appId = @inAppId;";
              phdAdoCl.ExecuteNonQuery();
            }
          }
          finally
          {

            if (createConn && phdAdoCl.State != ConnectionState.Closed)
               phdAdoCl.closeConnection();

          }
        }



        /// <summary>
        /// Records tName under AppId so that DeleteWorkTables drops it later. CmdType is not set
        /// here, so the command runs with whatever CmdType the ado currently has. The connection is
        /// opened only if needed and closed only if it was opened here; any failure is rethrown
        /// with the original exception as the inner exception.
        /// </summary>
        public static void AddWorkingTable(IPhdAdo ado, string tName)
        {
            var createConn = false;
            ado.clearParameters();
            ado.AddInputParameter("inAppId", AppId);
            ado.AddInputParameter("inTablename", tName);

            ado.CmdText = @"insert into working.userTables(AppId, TableName)
          values(@inAppId, @inTableName);";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    createConn = true;
                }

                ado.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                throw new Exception("Unable to add the temporary table to the deletion list.", exp);
            }
            finally
            {

              if (createConn && ado.State != ConnectionState.Closed)
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Runs the same plain insert on the caller's command, which must already have an open
        /// connection. It replaces the command's parameters, type and text. Calling it twice for
        /// one table adds two rows.
        /// </summary>
        public static void AddWorkingTable(SqlCommand cmd, string tName)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("inAppId", AppId);
            cmd.Parameters.AddWithValue("inTablename", tName);
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"insert into working.userTables(AppId, TableName)
          values(@inAppId, @inTableName);";
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                throw new Exception("Unable to add the temporary table to the deletion list.", exp);
            }

        }
        /// <summary>
        /// Inserts the (AppId, tName) pair only when it is not already present. Calling it twice
        /// with "working.T" leaves one row, where AddWorkingTable would leave two. The command's
        /// connection must already be open.
        /// </summary>
        public static void mergeWorkingTable(SqlCommand cmd, string tName)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("inAppId", AppId);
            cmd.Parameters.AddWithValue("inTablename", tName);
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"merge working.UserTables as target using
          (select @inAppId, @inTableName) as 
          source(id, tName) on 
            target.AppId = source.id and 
            target.TableName = source.tName
          when not matched then 
            insert(AppId, TableName)
            values(source.id, source.tName);";
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                throw new Exception("Unable to add the temporary table to the deletion list.", exp);
            }

        }

        /// <summary>
        /// Drops one table only when it is registered under AppId, then deletes that registration
        /// row. When tName is not registered, nothing is dropped even if the table exists. Only the
        /// first matching row is read.
        /// </summary>
        public static void RemoveWorkingTable(SqlCommand cmd, string tName)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inAppId", AppId);
            cmd.Parameters.AddWithValue("@inTablename", tName);

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"select ut.TableName
          from working.userTables ut
          where ut.AppId = @inAppId and 
                ut.TableName = @intableName;";

            var dr = cmd.ExecuteReader();
            var cmdTxt = new StringBuilder();
            if (dr.Read())
            {
                cmdTxt.Append("if (object_id('" + dr.GetString(0).Trim() + "', 'U') is not null) begin drop table " +
                              dr.GetString(0).Trim() + "; end;");
            }

            // The reader is closed before the same command runs ExecuteNonQuery.
            dr.Close();

            if (cmdTxt.Length > 0)
            {
                dr.Close();
                // The drop batch takes no parameters; AppId and tName are added again only for the
                // delete that follows.
                cmd.Parameters.Clear();
                cmd.CommandText = cmdTxt.ToString();
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@inAppId", AppId);
                cmd.Parameters.AddWithValue("@inTablename", tName);
                cmd.CommandText = "delete from working.UserTables where appId = @inAppId and tableName = @inTableName;";
                cmd.ExecuteNonQuery();
            }

        }

        public static string DbVersion(IPhdAdo phdAdoCl)
        {
            var version = "2012";
            var verNdx = 21;
            var createConn = false;
            phdAdoCl.clearParameters();
            phdAdoCl.CmdType = CommandType.Text;
            phdAdoCl.CmdText = "select @@version";

            try
            {
                if (phdAdoCl.State != ConnectionState.Open)
                {
                    phdAdoCl.openConnection();
                    createConn = true;
                }

                phdAdoCl.ExecuteReader();
                if (phdAdoCl.Read())
                {
                    // If the text is shorter than 25 characters, Substring throws and the catch
                    // block returns "2012". "2012" is also returned when the query yields no row.
                    version = phdAdoCl.GetString(0).Trim().Substring(verNdx, 4);
                }
            }
            catch (Exception)
            {
                version = "2012";
            }
            finally
            {

              if (createConn && phdAdoCl.State != ConnectionState.Closed)
              phdAdoCl.closeConnection();
            }

            return version;
        }

        /// <summary>
        /// Load the cache from a connection
        /// </summary>
        /// <param name="phdAdoCl">Ado Instance to use for load.</param>
        public static void LoadTableId(IPhdAdo phdAdoCl)
        {

            // Rebuilds both caches: it clears them, loads user tables from sys.all_objects, then
            // calls loadSpId on the same open connection. The finally block closes the connection
            // even when the caller opened it. How much of the trace output appears depends on the
            // configured level of the ConnSwitch switch.
            var connSw = new TraceSwitch("ConnSwitch", "");
            string curLabel;
            int curVal;

            // freeTableList also clears spIdList, but only when tableIdList has entries. The
            // TryGetValue checks keep Add from throwing on names already cached.
            if (tableIdList.Count > 0)
                freeTableList();
            Trace.WriteLineIf(connSw.TraceError, "Begin Connection Test");
            phdAdoCl.CmdText = "select obj.Name, obj.Object_id from sys.all_objects obj where (obj.type = 'U')";
            Trace.WriteLineIf(connSw.TraceError, "Before Open Connection, Db Name ->" + phdAdoCl.getConnection().Database);
            try
            {
                phdAdoCl.openConnection();
                phdAdoCl.ExecuteReader();
                while (phdAdoCl.Read())
                {
                    curLabel = phdAdoCl.GetString(0).Trim();
                    // The same table name in two schemas yields two rows; only the first is kept,
                    // because a second Add with that key would throw.
                    if (!tableIdList.TryGetValue(curLabel, out curVal))
                        tableIdList.Add(curLabel, phdAdoCl.GetInt32(1));
                }

                phdAdoCl.CloseReader();
                // loadSpId reuses the open connection, which is why the reader is closed first.
                loadSpId(phdAdoCl);
            }
            catch (Exception ex)
            {
              Trace.WriteLineIf(connSw.TraceError, "Connection Exception->" + ex.Message);
                throw new Exception(ex.Message);
            }
            finally
            {
                if (phdAdoCl.State != ConnectionState.Closed)
                    phdAdoCl.closeConnection();
            }
        }

        /// <summary>
        /// Caches distinct routine names that appear in information_schema.parameters, so a routine
        /// is cached only if it has a row there. Names are upper-cased, so names differing only in
        /// case share one entry. The connection must already be open.
        /// </summary>
        private static void loadSpId(IPhdAdo phdAdoCl)
        {
            phdAdoCl.CmdText = @"select distinct specific_name
                           from information_schema.parameters ";

            phdAdoCl.CmdType = CommandType.Text;
            string curVal;
            string curLabel;
            phdAdoCl.ExecuteReader();
            while (phdAdoCl.Read())
            {
                curLabel = phdAdoCl.GetString(0).Trim().ToUpper();
                if (!spIdList.TryGetValue(curLabel, out curVal))
                    spIdList.Add(curLabel, curLabel);
            }

            phdAdoCl.CloseReader();
        }

        public static int TableId(string tableName)
        {

            return 0;
        }

        private static void freeTableList()
        {
            tableIdList.Clear();
            spIdList.Clear();
        }

        /// <summary>
        /// Returns silently unless the connection is open and GroupGuid is set. Otherwise it passes
        /// "working.GroupList_" plus the GUID text, with each '-' changed to '_' (8_4_4_4_12 hex
        /// groups), to groups.saveCurrentGroup.
        /// </summary>
        public static void SaveCases(IPhdAdo ado)
        {
            if (ado.State != ConnectionState.Open)
                return;

            if (GroupGuid == Guid.Empty)
            {
                return;
            }

            ado.clearParameters();
            ado.AddInputParameter("inTableName", "working.GroupList_" + GroupGuid.ToString().Replace('-', '_'));
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "groups.saveCurrentGroup";

            try
            {
                ado.ExecuteNonQuery();
                ado.CloseReader();
            }
            catch (SqlException exp)
            {
                throw new Exception("Unable to save Group Case Information.", exp);
            }
            catch (Exception exp)
            {
                if (exp.Message.Substring(0, 4) == PhdDuplicateException.DuplicateIndexId.ToString())
                    throw new PhdDuplicateException(PhdDuplicateException.DuplicateIndexId, "Attempt to add one or more cases that already exist in a different economic group.  A case may only appear in a single economic group.", exp);

                throw new Exception("Unable to save Group Case Information.", exp);
            }
        }

        /// <summary>
        /// check to see if the passed in db exists.
        /// </summary>
        /// <param name="ado">the da instance to use</param>
        /// <param name="dbLabel">The database to look for</param>
        /// <returns>true if the database is found, else false.</returns>
        public static bool DoesDatabaseExist(IPhdAdo ado, string dbLabel)
        {
            // Returns true only when db_id gives a positive id. Any exception, including a failure
            // to read the output, leaves spId at -1, so the result is false. The finally block
            // closes the connection whether or not the caller opened it.
            var found = false;
            var spId = -1;
            ado.clearParameters();
            // The output parameter is added before the input, so it sits at position 0, the outPos
            // later passed to ExecuteNonQueryOut.
            ado.AddOutputParameter<int>("retv");
            try
            {
                ado.AddInputParameter<string>("inDbLabel", dbLabel.Trim());
                ado.openConnection();
                spId = ado.ExecuteNonQueryOut("select @retv = db_id(@inDbLabel); ", CommandType.Text, 0);
            }
            catch (Exception exp)
            {
                var temp = exp.Message;
                spId = -1;
            }

            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
                if (spId > 0)
                    found = true;
            }

            return found;
        }

        /// <summary>
        /// Use the ado to get the generic command line options for the LoadPhis program.
        /// </summary>
        /// <param name="ado">Ado instance to use.</param>
        /// <param name="srvLabel">The server ip address</param>
        /// <param name="dbLabel">The database name</param>
        /// <param name="userId">The SQL Server User Login</param>
        /// <param name="pw">The SQL Server Password</param>
        /// <param name="direction">Import or export.</param>
        /// <param name="fileName">The file name to use in the import or export</param>
        /// <param name="fPath">The file path to use in the import or export.</param>
        /// <returns>The Command line string that can be used either directly or through the Process.Start method.</returns>
        public static string setupTransferCmdLine(IPhdAdo ado, string srvLabel, string dbLabel, string userId,
          string pw, string direction, string fileName, string fPath, string workDir, string phzPw)
        {
            // Loads the template row whose SysId is 2 and replaces its placeholders, matching them
            // case-sensitively. If no row exists, it returns an empty string. For example, "-S
            // #server name# -D #database name#" with "srv1" and "db1" becomes "-S srv1 -D db1".
            var result = string.Empty;
            ado.clearParameters();
            ado.AddInputParameter<int>("inSysId", 2);
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select rb.RosettaBase from PhdDefaults.defaults.RosettaBase rb where rb.SysId = @inSysId; ";

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                if (ado.Read())
                {
                    result = ado.GetString(0).Trim();
                    result = result.Replace("#server name#", srvLabel).Replace("#database name#", dbLabel);
                    // With an empty userId, both the user and password placeholders are removed
                    // and pw is ignored.
                    if (userId == string.Empty)
                    {
                        result = result.Replace("#user name#", "").Replace("#password#", "");
                    }
                    else
                    {
                        result = result.Replace("#user name#", userId).Replace("#password#", pw);
                    }

                    result = result.Replace("#Direction#", direction).Replace("#Path#", fPath);
                    result = result.Replace("#fName#", fileName);
                    result = result.Replace("#workDir#", workDir);
                    result = result.Replace("#Phz3Password#", phzPw);
                }
            }
            catch (Exception exp)
            {
                throw new Exception("Unable to load the command line parameters.", exp);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

            return result;
        }

        /// <summary>
        /// This method checks the Microsoft Registry for the SQL Native Client Version.
        /// It ultimatly needs to be able to distinguish between 2008/2010 
        /// <returns>the version string trmPhDAdo is used to determine which class
        /// to create on a type by name basis.</returns>
        public static string CheckSqlNcliVerion()
        {
        // Probes the registry keys in the order listed, and the first key found decides the
        // result. Registry.GetValue returns null only when the key is missing; a key without a
        // CurrentVersion value returns the "" default and still counts as found.
        var reVal1 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\";

            if (Registry.GetValue(reVal1 + "MSODBCSQL13", "CurrentVersion", "") != null)
                return Odbc13;
            if (Registry.GetValue(reVal1 + "Microsoft ODBC Driver 11 for SQL Server", "CurrentVersion", "") != null)
                return "ODBC 11";
            if (Registry.GetValue(reVal1 + "SQLNCI13", "CurrentVersion", "") != null)
                return "2016";
            if (Registry.GetValue(reVal1 + "SQLNCI12", "CurrentVersion", "") != null)
                return "2014";
            if (Registry.GetValue(reVal1 + "SQLNCLI11", "CurrentVersion", "") != null)
                return "2012";
            return notFound;

        }

        /// <summary>
        /// Gives pcl a new GUID as adoId, replacing any earlier one, and stores it with the caller
        /// label under lockObj. An empty label is stored as "base table".
        /// </summary>
        public static void addToList(IPhdAdo pcl, string lbl)
        {
            var structObj = new AdoInstances();


            structObj = new AdoInstances();

            lock (lockObj)
            {
                pcl.adoId = Guid.NewGuid().ToString();
                structObj.ado = pcl;
                structObj.id = pcl.adoId;
                if (lbl == "")
                    lbl = "base table";
                if (structObj.ado == null)
                    Trace.WriteLine("dal test was null");
                structObj.callerName = lbl;
                adoList.Add(structObj);
            }
        }

        /// <summary>
        /// Under lockObj, builds a probe entry carrying pcl's adoId and removes the first list
        /// entry whose id matches it, ignoring case. Nothing happens if no entry matches.
        /// </summary>
        public static void removeFromList(IPhdAdo pcl)
        {
            int houseKeepingPos;
            var inputStruct = new AdoInstances();

            lock (lockObj)
            {
                inputStruct = new AdoInstances();
                inputStruct.id = pcl.adoId;
                houseKeepingPos = adoList.FindIndex(item => item.CompareTo(inputStruct) == 0);
                if (houseKeepingPos >= 0)
                    adoList.RemoveAt(houseKeepingPos);
            }
        }
  }
}
