using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Entry point for callers. Checks the driver, other users and any running transfer, then starts
  /// databaseTransfer.exe and waits on a background thread for it to finish.
  /// </summary>
  public class TransferDb
  {
    const string odbc13MissingMsg = "The ODBC 13 Driver is not installed.  The transfer process cannot continue.";
    private List<string> users;
    private string cmdLine;
    private string processErrMessage;
    private PhdWaitHandle transferActive;
    /// <summary>
    /// returns a string list of the users curently logged into the database.
    /// </summary>
    public List<string> LoggedInUsers
    {
      get { return users; }
    }

    /// <summary>
    /// Returns a error message from processing if something was wrong.
    /// </summary>
    public string ErrorMessage
    {
      get { return processErrMessage; }
    }

    /// <summary>
    /// Constructor for the process class. 
    /// </summary>
    public TransferDb()
    {
    }

    /// <summary>
    /// Transfers the database out of the database.
    /// </summary>
    /// <param name="srvLabel">name of the instance which the database reside in.</param>
    /// <param name="dbLabel">database name</param>
    /// <param name="destination">destination file for a copy of the database.</param>
    /// <param name="fileName">file name of the copy out data file.  Will have full path information added at processing time</param>
    /// <param name="workDir">where the copied out database will be placed.</param>
    /// <param name="pw">password used to encrypt the out file.  PW_ does not need to be part of password.</param>
    /// <param name="forceSingle">force the database into single user access.</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferDatabaseOut(string srvLabel, string dbLabel, string destination, string fileName, string workDir, string pw, bool forceSingle = false)
    {
      return TransferDatabaseOut(srvLabel, dbLabel, string.Empty, string.Empty, destination, fileName, workDir, pw, forceSingle);
    }

    /// <summary>
    /// Transfers the database out of the database.
    /// </summary>
    /// <param name="srvLabel">name of the instance which the database reside in.</param>
    /// <param name="dbLabel">database name</param>
    /// <param name="userid">user id for a database acces.</param>
    /// <param name="password">login password for the user id</param>
    /// <param name="destination">destination file for a copy of the database.</param>
    /// <param name="fileName">file name of the copy out data file.  Will have full path information added at processing time</param>
    /// <param name="workDir">where the copied out database will be placed.</param>
    /// <param name="pw">password used to encrypt the out file.  PW_ does not need to be part of password.</param>
    /// <param name="forceSingle">force the database into single user access.</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferDatabaseOut(string srvLabel, string dbLabel, string userid, string password, string destination, string fileName, string workDir, string pw, bool forceSingle = false)
    {
      bool retCd = true;

      // The comparison ignores case. Any driver string other than "ODBC 13" stops the process
      // before any other work is done.
      if (string.Compare(TableIdCl.CheckSqlNcliVerion(), "ODBC 13", true) != 0)
      {
        processErrMessage = odbc13MissingMsg;
        return false;
      }

      if (IsTransferActive())
      {
        return false;
      }

      string database = DatabasePrefix.AddPhdToName(dbLabel);

      // Other logged-in users set the result to false, which stops the helper from being started.
      // forceSingle skips this check.
      if (!forceSingle)
      {
        // The list is kept for callers through LoggedInUsers. logginUsers throws if the query
        // fails.
        users = logginUsers(database);
        if (users.Count > 0)
        {
          //routine found users logged in.
          retCd = false;
        }
      }

      //Setup a command line to run the transfer in a different process.
      if (retCd == true && readCommandLine(srvLabel, database, userid, password, "Out", fileName, destination, workDir, pw) == true)
      {
        retCd = StartTransfer();
      }
      else
      {
        retCd = false;
      }

      if (retCd == true)
      {
        StartThread();
      }

      return retCd;
    }

    /// <summary>
    /// Transfers the schema/layout out of the database.
    /// </summary>
    /// <param name="srvLabel">name of the instance which the database reside in.</param>
    /// <param name="dbLabel">database name</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferSchemaOut(string srvLabel, string dbLabel)
    {
      return TransferSchemaOut(srvLabel, dbLabel, string.Empty, string.Empty, "");
    }

    /// <summary>
    /// Transfers the schema/layout out of the database.
    /// </summary>
    /// <param name="srvLabel">name of the instance which the database reside in.</param>
    /// <param name="dbLabel">database name.</param>
    /// <param name="userId">user id for a database acces.</param>
    /// <param name="password">password used for that login id for database access.</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferSchemaOut(string srvLabel, string dbLabel, string userId, string password, string phzPw = "")
    {
      bool retCd = true;

      if (string.Compare(TableIdCl.CheckSqlNcliVerion(), "ODBC 13", true) != 0)
      {
        processErrMessage = odbc13MissingMsg;
        return false;
      }

      if (IsTransferActive())
      {
        return false;
      }

      string database = DatabasePrefix.AddPhdToName(dbLabel);
      //Setup a command line to run the transfer in a different process.
      if (readCommandLine(srvLabel, database, userId, password, "Schema", string.Empty, string.Empty, string.Empty, phzPw) == true)
      {
        retCd = StartTransfer();
      }
      else
      {
        retCd = false;
      }

      if (retCd == true)
      {
        StartThread();
      }

      return retCd;
    }

    /// <summary>
    /// Transfer a phd database into the phd system.  This does not support replacing an existing database
    /// that functionaly is the job of the admin console
    /// </summary>
    /// <param name="srvLabel">Name of the instance the database will be placed in.</param>
    /// <param name="dbLabel">new database name.</param>
    /// <param name="sourceFile">full path and file name of a file which will be used as the transfer source of data.</param>
    /// <param name="workDir">work directory for a scratch pad area to manipulate files.</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferDatabaseIn(string srvLabel, string dbLabel, string sourceFile, string workDir, string phz3Pw)
    {
      return TransferDatabaseIn(srvLabel, dbLabel, string.Empty, string.Empty, sourceFile, workDir, phz3Pw);
    }

    /// <summary>
    /// Transfer a phd database into the phd system using the userid and password provided to access the SQL server. This does 
    /// not support replacing an existing database that functionaly is the job of the admin console
    /// </summary>
    /// <param name="srvLabel">Name of the instance the database will be placed in.</param>
    /// <param name="dbLabel">new database name.</param>
    /// <param name="userId">userId for the SQL login to be used to access the database.</param>
    /// <param name="password">password for the userid provided.</param>
    /// <param name="sourceFile">full path and file name of a file which will be used as the transfer source of data.</param>
    /// <param name="workDir">work directory for a scratch pad area to manipulate files.</param>
    /// <returns>success/failure of process.  See ErrorMessage for details.</returns>
    public bool TransferDatabaseIn(string srvLabel, string dbLabel, string userId, string password, string sourceFile, string workDir, string phz3Pw = "")
    {
      bool retCd = true;

      if (string.Compare(TableIdCl.CheckSqlNcliVerion(), "ODBC 13", true) != 0)
      {
        processErrMessage = odbc13MissingMsg;
        return false;
      }

      if (!validFilePath(sourceFile))
      {
        processErrMessage = "File name input is not valid, please check that a valid file was selected.";
        return false;
      }

      if (IsTransferActive())
      {
        return false;
      }

      //Setup a command line to run the transfer in a different process.
      if (readCommandLine(srvLabel, dbLabel, userId, password, "In", "", sourceFile, workDir, phz3Pw) == true)
      {
        retCd = StartTransfer();
      }
      else
      {
        retCd = false;
      }

      if (retCd == true)
      {
        StartThread();
      }

      return retCd;
    }

    private bool readCommandLine(string srvLabel, string dbLabel, string userid, string password, string direction, string fileName, string destination, string workDir, string pw)
    {
      bool retCd = true;

      IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal(false, "");

      // Setup for transfer in.
      cmdLine = TableIdCl.setupTransferCmdLine(ado, srvLabel, dbLabel, userid, password, direction, fileName, destination, workDir, pw);

      // A null or empty command line is treated as failure, and the helper is never started.
      if (cmdLine == null || cmdLine == string.Empty)
      {
        processErrMessage = "Unable to create the command line for use by the Transfer process.";
        retCd = false;
      }
      return retCd;
    }

    private bool StartTransfer()
    {
      bool retCd = true;

      Process xferProc = new Process();
      ProcessStartInfo procStart = new ProcessStartInfo();

      // A ShowTrans value of "0", which is also the default when the key is missing, runs the
      // helper without a window.
      string showTrans = (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\" + "PRIVARA" + " Consultants" + @"\" + "PHD", "ShowTrans", "0");

      // The helper is looked up in the current working directory, not the application folder.
      procStart.FileName = Directory.GetCurrentDirectory() + @"\databaseTransfer.exe";
      procStart.Arguments = cmdLine;
      if (showTrans == "0")
      {
        procStart.UseShellExecute = false;
        procStart.CreateNoWindow = true;
      }

      xferProc.StartInfo = procStart;
      try
      {
        xferProc.Start();
      }
      catch (Exception ex)
      {
        processErrMessage = ex.Message;
        retCd = false;
      }
      return retCd;
    }

    /// <summary>
    /// checks if a transfer process is currently executing.
    /// </summary>
    /// <returns>true if a transfer is active.</returns>
    public bool IsTransferActive()
    {
      bool retCd = false;
      bool isOwner;

      if (transferActive == null)
      {
        // The named handle is in the Global namespace, so transfers in other sessions on the
        // machine are seen too. It is opened lazily and reused until the wait thread closes it.
        transferActive = new PhdWaitHandle("Global\\TransferActive", false, out isOwner);
      }

      if (transferActive.IsSignaled())
      {
        processErrMessage = "There is a transfer process currently executing.";
        retCd = true;
      }

      return retCd;
    }

    private bool validFilePath(string fPath)
    {
      bool retCd = true;

      if (fPath == null || fPath == string.Empty)
      {
        retCd = false;
      }
      else if (!File.Exists(fPath))
      {
        retCd = false;
      }

      return retCd;
    }

    /// <summary>
    /// starts the thread which waits for the transfer process to complete.
    /// </summary>
    private void StartThread()
    {
      Thread t;
      t = new Thread(ThreadFunction);
      // As a background thread it does not keep the process alive on exit.
      t.IsBackground = true;   // This thread sometimes hangs around and the destructor never runs so this should take care of that problem.
      t.Start();
    }

    private void ThreadFunction()
    {
      PhdWaitHandle wh = new PhdWaitHandle("TransferComplete", false);
      // Blocks until the helper signals the "TransferComplete" handle. If the helper dies without
      // signaling, this thread never returns.
      wh.WaitFor(-1);   // wait forever.

      // Both handles are reset before being closed so the next transfer starts unsignaled. The
      // null lets IsTransferActive open a fresh handle.
      transferActive.Reset();
      wh.Reset();

      transferActive.closeWaitHandle();
      transferActive = null;

      wh.closeWaitHandle();

      TableIdCl.SchemaCacheRunning = false;

      // Listeners are told only after the handles and the schema cache flag have been cleared.
      PhdEventMgrCl.EventManager.Fire<PhdEventArgs<String>>("TransferComplete", this, new PhdEventArgs<String>("Transfer"));
      Trace.WriteLine("transfer wait thread after post event complete.");
    }

    /// <summary>
    /// reads the users other than the current user which are logged into the database.
    /// </summary>
    /// <param name="dbLabel">database name</param>
    /// <returns>list of the user labels.</returns>
    private List<string> logginUsers(string dbLabel)
    {
      List<string> ret = new List<string>();

      IPhdAdo loginAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");

      loginAdo.clearParameters();
      loginAdo.AddInputParameter("inDbLabel", dbLabel);
      loginAdo.CmdType = CommandType.Text;

      // The database name cannot be a parameter in a FROM clause, so it is put in as a bracketed
      // identifier with ] doubled.
      loginAdo.CmdText = @"select liu.UserId, u.Label
          from #dbName#.PhdUser.LoggedInUsers liu
          --inner join Corp.Scenario cs on 
            --cs.CorpScenarioId = liu.ScenarioId
          inner join phdUsers.PhdUser.Users u on 
            u.UserId = liu.UserId
          order by u.Label; ".Replace("#dbName#", "[" + dbLabel.Replace("]", "]]") + "]");
      try
      {
        loginAdo.openConnection();
        loginAdo.ExecuteReader();

        while (loginAdo.Read())
        {
          // The current user is skipped, so an empty list means no one else is logged in.
          if (loginAdo.GetInt32(0) != CurrentUserClass.Instance.CurrentUserId)
          {
              ret.Add(loginAdo.GetString(1).Trim());
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to load the list of logged in users.", ex);
      }
      finally
      {
        if (loginAdo.State != ConnectionState.Closed)
        {
          loginAdo.closeConnection();
        }
      }

      return ret;
    }
  }
}
