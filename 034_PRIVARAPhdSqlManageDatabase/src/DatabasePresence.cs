using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.SmoAccess;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Checks whether database files exist in the server's default data and log folders, and whether
  /// the support databases exist.
  /// </summary>
  public class DatabasePresence
  {
    IPhdAdo ado;

    string srvName;
    string databaseName;

    string mdfPath;
    public string MdfPath { get { return mdfPath; } }

    string ldfPath;
    public string LdfPath { get { return ldfPath; } }

    PhdSqlConnStrCl connStr;

    List<string> supportDatabaseNames;

    public DatabasePresence(string srvLabel, string databaseName)
    {
      srvName = srvLabel;
      this.databaseName = databaseName;
      connStr = new PhdSqlConnStrCl();
      connStr.SrvLabel = srvLabel;
      connStr.DataBaseLabel = databaseName;
      connStr.IntegratedSecurity = true;

      fillDbList();
    }

    /// <summary>
    /// Runs the integrated-security constructor first, then switches to SQL authentication.
    /// </summary>
    public DatabasePresence(string srvLabel, string databaseName, string userId, string pw)
      : this(srvLabel, databaseName)
    {
      connStr.IntegratedSecurity = false;
      connStr.UserName = userId;
      connStr.PassW = pw;
    }

    public DatabasePresence(PhdSqlConnStrCl connStr)
    {
      // Copies the fields so later changes to the caller's object do not affect this instance.
      this.connStr = new PhdSqlConnStrCl();
      this.connStr.SrvLabel = connStr.SrvLabel;
      this.connStr.DataBaseLabel = connStr.DataBaseLabel;
      this.connStr.IntegratedSecurity = connStr.IntegratedSecurity;
      this.connStr.UserName = connStr.UserName;
      this.connStr.PassW = connStr.PassW;

      fillDbList();
    }

    /// <summary>
    /// first called externally, to determine if mdf file is present
    /// </summary>
    /// <param name="dbName"></param>
    /// <returns></returns>
    public bool CheckForMdf(string dbName)
    {
      bool retv;
      // Server paths are read lazily once; both paths are filled by the same call.
      if (mdfPath == null || mdfPath == string.Empty)
      {
        readServerPaths();
      }
      retv = CheckForDbFile(dbName, mdfPath, ".mdf");
      return retv;
    }

    /// <summary>
    /// first called externally, to determine if ldf (log file) file is present
    /// </summary>
    /// <param name="dbName"></param>
    /// <returns></returns>
    public bool CheckForLog(string dbName)
    {
      bool retv;
      if (ldfPath == null || ldfPath == string.Empty)
      {
        readServerPaths();
      }
      // The log file is expected to be named dbName_log.ldf; for example PhdRules gives
      // PhdRules_log.ldf.
      retv = CheckForDbFile(dbName, ldfPath, "_log.ldf");
      return retv;
    }

    /// <summary>
    /// check if the database file is present; file datbases.mdf or datbases_log.ldf
    /// </summary>
    /// <param name="dbName"></param>
    /// <param name="dbPath"></param>
    /// <param name="ext"></param>
    /// <returns></returns>
    bool CheckForDbFile(string dbName, string dbPath, string ext)
    {
      bool retv = false;
      // Looks only in the server's default folder, so a database stored elsewhere reports as
      // missing.
      if (File.Exists(Path.Combine(dbPath, dbName + ext)))
      {
        retv = true;
      }
      return retv;
    }

    public bool CheckForDatabase(string dbName)
    {
      bool retv;
      bool isOpen = false;// used to indicate whether the ado connection was set here versus outside of this method

      int recordcnt = 0;
      // shortest command thought of, you get the database id if it exists and NULL if not
      string callComand = "select @retv = db_id('" + (dbName ?? string.Empty).Replace("'", "''") + "');";

      if (ado == null)
      {
        ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
      }
      ado.clearParameters();
      ado.AddOutputParameter<int>("@retv");
      try
      {
        // if the connection is not open try to open it, if attempt is successful set isOpen flag
        if (ado.State != ConnectionState.Open)
        {
          ado.openConnection();
          isOpen = true;
        }

        recordcnt = ado.ExecuteNonQueryOut(callComand);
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
        throw new Exception("Unable to test for existing " + dbName + " database.", ex);
      }
      finally
      {
        // if the ado connection was set here, close the connection.  leave it open if it was opened in outside of this method
        if (isOpen && ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }
      return retv;
    }

    /// <summary>
    /// check if all four dbs are present
    /// </summary>
    /// <returns></returns>
    public List<string> checkForSupportDatabases()
    {
      List<string> retv = new List<string>();
      if (ado == null)
      {
        ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
      }
      try
      {
        // Opens once so each CheckForDatabase call finds it open and does not close it; the
        // connection is closed below.
        ado.openConnection();
        foreach (string dbName in supportDatabaseNames)
        {
          if (!CheckForDatabase(dbName))
          {
            // Returns the names that are missing; an empty list means all four exist.
            retv.Add(dbName);
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Check for the support databases failed.", ex);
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
    /// list of expected database names
    /// </summary>
    void fillDbList()
    {
      supportDatabaseNames = new List<string>();
      supportDatabaseNames.Add("PhdUsers");
      supportDatabaseNames.Add("PhdRules");
      supportDatabaseNames.Add("PhdDefaults");
      supportDatabaseNames.Add("PhdReports");
    }

    ///// <summary>
    ///// read the server paths for data files (.mdf) and log files (.ldf)
    ///// </summary>
    void readServerPaths()
    {
      PhdSmoBase man = new PhdSmoBase(connStr);

      mdfPath = man.GetDatabasePath();
      ldfPath = man.GetLogfilePath();
    }
  }
}
