/*
 * Creates the support databases on a SQL Server instance by running an external executable for
 * each one. For each database, a template SQL script from the current directory is filled with the
 * database name and the server's data and log paths, written to a per-user folder, and its path is
 * passed on the executable's command line. The process runs hidden and is awaited. A zero exit
 * code is followed by a db_id query and, if the database is found, a version-table update. The
 * temporary script is deleted afterwards, and all connections point at master with the caller's
 * server and credentials.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.SmoAccess;

namespace PRIVARA.PhdSql.ManageDatabase
{
  public class CreateSupportDbs
  {
    /// <summary>
    /// Data access object created in MakeConnection against master and used for the existence
    /// query.
    /// </summary>
    IPhdAdo ado;
    PhdSqlConnStrCl connStr;

    /// <summary>
    /// Path of the most recently written create script. loadCreateScript sets it, and
    /// BuildCommandLine and the cleanup in CreateDatabase read it, so these must run in that order.
    /// </summary>
    string createSqlPath;

    StreamWriter sw;
    StreamReader sr;

    public bool DoesDbExist { get; internal set; }

    public CreateSupportDbs(PhdSqlConnStrCl connStr)
    {
      MakeConnection(connStr);
    }

    /// <summary>
    /// Copies only the server and the credentials from the caller's connection and points the copy
    /// at master. The first CreatePhdSqlDal call's result is discarded; the instance named manageDb
    /// is the one kept.
    /// </summary>
    void MakeConnection(PhdSqlConnStrCl connStr)
    {
      this.connStr = new PhdSqlConnStrCl();
      this.connStr.SrvLabel = connStr.SrvLabel;
      this.connStr.DataBaseLabel = "master";
      if (connStr.IntegratedSecurity)
      {
        this.connStr.IntegratedSecurity = true;
      }
      else
      {
        this.connStr.IntegratedSecurity = false;
        this.connStr.UserName = connStr.UserName;
        this.connStr.PassW = connStr.PassW;
      }

      phdSqlDalCl.CreatePhdSqlDal(this.connStr);
      ado = phdSqlDalCl.CreatePhdSqlDal("manageDb", this.connStr);
    }

    public bool CreateAllSupport()
    {
      bool retv = true;

      // Walks the enum from phdUsers through phdReports; each value cast to int indexes
      // SupportDbs.dbList.
      for (supportDbEnum db = supportDbEnum.phdUsers; db <= supportDbEnum.phdReports; db++)
      {
        retv = CreateDatabase(db);
      }
      return retv;
    }

    /// <summary>
    /// Looks the name up in SupportDbs.dbList, ignoring case, and uses its index as the enum value;
    /// for example, a match at index 2 gives (supportDbEnum)2. An unknown name creates nothing and
    /// returns true, because isCreated starts as true.
    /// </summary>
    public bool CreateDatabase(string dbName)
    {
      bool retv = false;
      bool isCreated = true;
      supportDbEnum dbName_enum = supportDbEnum.phdUsers;

      for (int i = 0; i < SupportDbs.dbList.Count; i++)
      {
        if (String.Compare(dbName, SupportDbs.dbList[i].dbName, true) == 0)
        {
          dbName_enum = (supportDbEnum)i;
          retv = true;
          break;
        }
      }
      if (retv)
      {
        isCreated = CreateDatabase(dbName_enum);
      }
      return isCreated;
    }

    public bool CreateDatabase(supportDbEnum db)
    {
      bool retv = true;
      Process createDb = new Process();
      ProcessStartInfo createStart = new ProcessStartInfo();

      string dbName;
      dbName = SupportDbs.dbList[(int)db].dbName;

      // loadCreateScript must run before createStartInfo, because the command line is built from
      // the createSqlPath it sets.
      retv = loadCreateScript(db);
      createStart = createStartInfo(db);
      createDb = new Process();
      createDb.StartInfo = createStart;
      try
      {
        // Blocks until the external executable finishes, with no timeout.
        createDb.Start();

        createDb.WaitForExit();

        // A non-zero exit code makes the result false; only a zero exit is followed by the
        // existence check.
        if (createDb.ExitCode != 0)
        {
          retv = false;
        }
        if (createDb.ExitCode == 0)
        {
          // check is the database was created
          if (!CheckForDatabase(db))
          {
            retv = false;
          }
          else
          {
            PhdVersionClass version = new PhdVersionClass(connStr);
            version.updateDbVersion(DbIndex.rulesDb, SupportDbs.dbList[(int)db].versionTable);
          }
        }
      }
      catch (Exception ex)
      {
        // A failure to start or wait on the process is rethrown with the database name, and the
        // finally block still removes the script.
        throw new Exception(dbName + " Database creation failed.", ex);
      }
      finally
      {
        // delete the create sql script
        if (File.Exists(createSqlPath))
        {
          File.Delete(createSqlPath);
        }
      }
      return retv;
    }

    /// <summary>
    /// Asks SQL Server for the db_id of the name through an output parameter and treats a positive
    /// count from ExecuteNonQueryOut as present. The connection is opened here and closed in
    /// finally whatever the outcome.
    /// </summary>
    public bool CheckForDatabase(supportDbEnum db)
    {
      bool retv;

      int recordcnt = 0;
      string callComand = "select @retv = db_id('" + SupportDbs.dbList[(int)db].dbName + "');";

      ado.clearParameters();
      ado.AddOutputParameter<int>("@retv");
      try
      {
        ts.TraceInformation("Check for Rules, before open connection");
        ado.openConnection();
        ts.TraceInformation("Check for Rules, query " + callComand);
        recordcnt = ado.ExecuteNonQueryOut(callComand);
        ts.TraceInformation("Check for Rules, after query " + recordcnt.ToString());
        if (recordcnt > 0)
        {
          /// the database already exits
          retv = true;
        }
        else
        {
          retv = false;
        }
      }
      catch (Exception ex)
      {
        ts.TraceInformation("Check for Rules exception " + ex.Message);
        throw new Exception("Unable to test for existing Rules database.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }
      return retv;
    }
    

    /// <summary>
    /// the first part of process, load create script
    /// </summary>
    bool loadCreateScript(supportDbEnum db)
    {
      // A missing template makes BuildCreationScript throw rather than this method return false.
      bool retv = true;

      string createScript;
      string dbName = SupportDbs.dbList[(int)db].dbName;

      ts.TraceInformation("Start Load Create Script for " + dbName);

      // Reads DbCreate.sql from the current directory and writes the filled script as
      // <name>_DbCreate.sql in the creation folder.
      createScript = BuildCreationScript(dbName, "DbCreate.sql");
      createSqlPath = CreateSqlFile(dbName + "_DbCreate.sql", createScript);

      ts.TraceInformation("End Load Create Script for " + dbName);
      /// success or failure is determined later
      return retv;
    }

    /// <summary>
    /// create the startup info for executing the ExecuteDatabaseCreateScripts.exe file
    /// </summary>
    /// <param name="db"></param>
    /// <returns></returns>
    ProcessStartInfo createStartInfo(supportDbEnum db)
    {
      string createExe = string.Empty;
      string exePath;
      ProcessStartInfo createStart = new ProcessStartInfo();

      // The executable name comes from the database's newDbPath entry and is resolved against the
      // current working directory, not the assembly's folder.
      createExe = SupportDbs.dbList[(int)db].newDbPath;
      exePath = Environment.CurrentDirectory + "\\" + createExe;
      /// exe path is in the local sourece directory
      /// check if executable exits
      if (File.Exists(exePath))
      {
        createStart.FileName = exePath;
      }
      else
      {
        throw new Exception("The file " + exePath + "\\" + createExe +
           " was not found.");
      }
      createStart.Arguments = BuildCommandLine(SupportDbs.dbList[(int)db].dbName);
      // Shell execution with a hidden window starts the tool without a visible console and without
      // capturing its output, so success is read only from the exit code.
      createStart.UseShellExecute = true;
      createStart.RedirectStandardOutput = false;
      createStart.WindowStyle = ProcessWindowStyle.Hidden;
      return createStart;
    }

    /// <summary>
    /// build the sql string with database and data/transaction log paths
    /// </summary>
    /// <param name="dbName"></param>
    /// <returns></returns>
    string BuildCreationScript(string dbName, string fName)
    {
      string retv;
      string filePath = string.Empty, logPath = string.Empty;


      ts.TraceInformation("Start BuildCreationScript");

      ReadServerPaths(dbName, ref filePath, ref logPath);
      ts.TraceInformation("BuildCreationScript Paths for db files " + filePath + " " + logPath);

      retv = Environment.CurrentDirectory + "\\" + fName;
      ts.TraceInformation("Environment path ->" + retv);
      if (File.Exists(retv))
      {
        ts.TraceInformation("Path was Found");
        // The reader is kept in a field and closed right after ReadToEnd.
        sr = new StreamReader(retv);
      }
      else
      {
        ts.TraceInformation("Path was NOT Found");
        throw new Exception("The file was not found " + fName);
      }
      string sqlCmd = sr.ReadToEnd();
      sr.Close();

      // Plain text substitution: every #dbName#, #filePath# and #logPath# in the template is
      // replaced, so a template line naming #dbName# twice gets the name twice.
      string retv1 = sqlCmd.Replace("#dbName#", dbName).Replace("#filePath#", filePath).Replace("#logPath#", logPath);

      ts.TraceInformation("End BuildCreationScript");

      return retv1;
    }

    /// <summary>
    /// read the server paths: data and transaction logs
    /// </summary>
    /// <param name="dbName"></param>
    /// <param name="dbPath"></param>
    /// <param name="logPath"></param>
    /// <returns></returns>
    public bool ReadServerPaths(string dbName, ref string dbPath, ref string logPath)
    {
      // Reads the default data path first and asks for the log path only when that is non-empty.
      // Returns false if either is null or empty, and leaves logPath untouched in the first case.
      bool retv = true;
      PhdSmoBase manUtil = new PhdSmoBase(MasterConnStr());

      dbPath = manUtil.GetDatabasePath();
      ts.TraceInformation("BuildCreationScript db path ->" + dbPath);
      if (dbPath == null || dbPath == string.Empty)
      {
        retv = false;
      }

      if (retv)
      {
        logPath = manUtil.GetLogfilePath();
        if (logPath == null || logPath == string.Empty)
        {
          retv = false;
        }
      }
      ts.TraceInformation("BuildCreationScript log path ->" + logPath);
      return retv;
    }

    /// <summary>
    /// Builds a fresh master connection with the same server and credentials, separate from the one
    /// the ado object uses.
    /// </summary>
    PhdSqlConnStrCl MasterConnStr()
    {
      PhdSqlConnStrCl retv = new PhdSqlConnStrCl();
      retv.SrvLabel = connStr.SrvLabel;
      retv.DataBaseLabel = "master";
      if (!connStr.IntegratedSecurity)
      {
        retv.UserName = connStr.UserName;
        retv.PassW = connStr.PassW;
        retv.IntegratedSecurity = false;
      }
      else
      {
        retv.IntegratedSecurity = true;
      }
      return retv;
    }

    /// <summary>
    /// Produces arguments like /server:&lt;srv&gt; /database:&lt;db&gt;
    /// /createdatabasesql:"&lt;path&gt;". With SQL authentication, /username and /password come
    /// before the script path. The script path gets literal quotes instead of going through
    /// QuoteArg.
    /// </summary>
    string BuildCommandLine(string dbName)
    {
      string peCommands;
      StringBuilder peArgs = new StringBuilder();

      if (connStr.IntegratedSecurity)
      {
        peArgs.Append("/server:" + QuoteArg(connStr.SrvLabel) + " /database:" + QuoteArg(dbName) + " /createdatabasesql:\"" + createSqlPath + "\"");
      }
      else
      {
        peArgs.Append("/server:" + QuoteArg(connStr.SrvLabel) + " /database:" + QuoteArg(dbName) + " /username:" + QuoteArg(connStr.UserName) + " /password:" + QuoteArg(connStr.PassW) + " /createdatabasesql:\"" + createSqlPath + "\"");
      }

      peCommands = peArgs.ToString();

      return peCommands;
    }

    internal static string QuoteArg(string value)
    {
      // Wraps a value in quotes by the Windows command-line rules; null becomes "".
      return PRIVARA.PhdSql.Tables.Base.SqlDependCtrl.QuoteArg(value);
    }

    string getCreationDir()
    {
      ts.TraceInformation("Start get Creation Directory");

      string exePath;

      // Resolves to the Phd\dbCreation folder under the user's local application data and creates
      // it when it is absent, so the later write has a target.
      exePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Phd\dbCreation";
      if (!Directory.Exists(exePath))
      {
        Directory.CreateDirectory(exePath);
      }
      ts.TraceInformation("End get Creation Directory");
      return exePath;
    }
    /// <summary>
    /// build the Sql create script use by the db executeable
    /// </summary>
    /// <param name="fName"></param>
    /// <param name="script"></param>
    /// <returns></returns>
    string CreateSqlFile(string fName, string script)
    {
      ts.TraceInformation("Start Create Sql File " + fName);
      string retv = getCreationDir() + "\\" + fName;

      CopyCreateSqlFile(script, retv);

      ts.TraceInformation("End Create Sql File " + fName);
      return retv;
    }

    void CopyCreateSqlFile(string script, string fullPath)
    {
      ts.TraceInformation("Start CopyCreateSqlFile");

      // Opens with append set to false, so an existing script of the same name is overwritten.
      sw = new StreamWriter(fullPath, false);
      sw.Write(script);
      sw.Close();

      ts.TraceInformation("End CopyCreateSqlFile");
    }

    /// <summary>
    /// Shared trace source named CreateDbTrace, used by every trace call in this class.
    /// </summary>
    static readonly TraceSource ts = TraceSourcesCl.MakeTraceSource("CreateDbTrace");
  }
}
