/*
 * Backs a database administration view. It holds one connection description whose server, database
 * and credentials are edited through properties, and uses it for backup, restore, server and
 * database browsing, and upgrading the rules database. The SMO wrapper is created lazily on first
 * use. Backup and restore take two steps: a setup or permission check first creates the backupDb
 * or restoreDb worker, and only then does BackItUP, ReadBackupHeader or RestoreDatabase run it.
 */
using System.Collections.Generic;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.Constants;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.ManageDatabase
{
  public class DbAdminVm
  {
    PhdSmoBase smo;
    PhdSqlConnStrCl connStr;
    backupDb bkUp;
    restoreDb restore;

    /// <summary>
    /// Asks the server on every read instead of caching, so it reflects the current recovery model.
    /// </summary>
    public bool SimpleRecoveryMode
    {
      get
      {
        if (smo == null)
        {
          smo = new PhdSmoBase(connStr);
        }

        return smo.inSimpleMode(connStr.DataBaseLabel);
      }
    }

    public string backupFileName
    {
      // For example, DbName Sales gives Sales.bak.
      get { return DbName + ".bak"; }
    }

    public string backupPath
    {
      get
      {
        if (smo == null)
        {
          smo = new PhdSmoBase(connStr);
        }
        string retv = smo.DefaultBackupPath;
        return retv;
      }
    }

    /// <summary>
    /// Never returns null: an unset path reads as empty, and assigning null is ignored, so the
    /// previous path stays.
    /// </summary>
    string restorePath;
    public string RestorePath
    {
      get
      {
        if (restorePath == null)
        {
          restorePath = string.Empty;
        }
        return restorePath;
      }
      set
      {
        if (value != null)
        {
          restorePath = value;
        }
      }
    }

    public string SrvName
    {
      get { return connStr.SrvLabel; }
      set { connStr.SrvLabel = value; }
    }
    public string DbName
    {
      get { return connStr.DataBaseLabel; }
      set { connStr.DataBaseLabel = value; }
    }
    public string userId
    {
      get { return connStr.UserName; }
      set { connStr.UserName = value; }
    }
    public string password
    {
      get { return connStr.PassW; }
      set { connStr.PassW = value; }
    }
    public bool AppendBackup { get; set; }
    public bool IncrementalBackup { get; set; }

    /// <summary>
    /// Defaults to Windows authentication; the four-argument constructor switches to a SQL login.
    /// </summary>
    public DbAdminVm()
    {
      connStr = new PhdSqlConnStrCl();
      connStr.IntegratedSecurity = true;
    }

    public DbAdminVm(string srvName, string dbName)
      : this()
    {
      connStr.SrvLabel = srvName;
      connStr.DataBaseLabel = dbName;
    }

    public DbAdminVm(string srvName, string dbName, string userId, string pw)
      : this(srvName, dbName)
    {
      connStr.UserName = userId;
      connStr.PassW = pw;
      connStr.IntegratedSecurity = false;
    }

    public bool SetupBackUp()
    {
      if (smo == null)
      {
        smo = new PhdSmoBase(connStr);
      }
      // The destination passed in is always the server's default backup path.
      BackupSetUpCl setup = new BackupSetUpCl(connStr, smo, backupPath);

      bool retv = setup.CheckPermissions();
      if (retv)
      {
        // bkUp is created only when all permission checks pass.
        bkUp = new backupDb(connStr, backupPath);
      }
      return retv;
    }

    public bool SetupRestore()
    {
      if (smo == null)
      {
        smo = new PhdSmoBase(connStr);
      }
      RestoreSetupCl setup = new RestoreSetupCl(connStr, smo);
      bool retv = setup.CheckPermissions();
      if (retv)
      {
        restore = new restoreDb(connStr, backupPath);
      }
      return retv;
    }

    /// <summary>
    /// get a list of server names
    /// </summary>
    /// <returns></returns>
    public List<string> BrwServers()
    {
      List<string> retv = new List<string>();
      retv = BrwServerCl.GetServers();

      if (retv.Count > 0)
      {
        SrvName = retv[0];
      }
      else
      {
        retv.Add("No Servers Found.");
      }
      return retv;
    }

    /// <summary>
    /// get a list of names for a given server
    /// </summary>
    /// <returns></returns>
    public List<string> ListDatabases()
    {
      List<string> retv = new List<string>();
      BrwServerCl srv = new BrwServerCl("", "");
      retv = srv.GetDatabases(SrvName);

      DbName = retv[0];
      return retv;
    }

    /// <summary>
    /// Needs a successful SetupBackUp first, because bkUp is only created there. The recovery mode
    /// is read fresh from the server before the backup is configured.
    /// </summary>
    public bool BackItUP()
    {
      bool retv = true;

      bkUp.CreateBackup(SimpleRecoveryMode);
      bkUp.doThebackup(false);

      return retv;
    }

    public List<RestoreMediaCl> ReadBackupHeader()
    {
      RestoreSetupCl setup = new RestoreSetupCl(connStr.SrvLabel);
      if (setup.CheckPermissions())
      {
        restore = new restoreDb(connStr, RestorePath);
      }
      // If the permission check fails, an earlier restore object is used, or an empty list is returned.
      if (restore == null)
      {
        return new List<RestoreMediaCl>();
      }
      restore.CreateRestore();
      return restore.ReadHeader();
    }

    public void RestoreDatabase()
    {
      // Permissions are checked again here, and a failed check returns without restoring or
      // reporting anything.
      RestoreSetupCl setup = new RestoreSetupCl(connStr.SrvLabel);
      if (setup.CheckPermissions())
      {
        restore = new restoreDb(connStr, RestorePath);
      }
      else
      {
        return;
      }
      restore.CreateRestore();
      restore.DotheRestore();
    }

    public void ConnectDatabase()
    {
      // Only the rules support database is upgraded, and only when the check reports it as older.
      UpdateDatabase upDb = new UpdateDatabase(connStr.SrvLabel, connStr.DataBaseLabel, false);
      DatabaseUpgradeResults upGradeCheck = upDb.CheckForUpgrade(false);
      if (upGradeCheck.RulesDatabase == DatabaseUpgradeEnum.DatabaseIsOlder)
      {
        upDb.upgradeSupportDb(DbIndex.rulesDb);
      }
    }

    public bool AddLogin(string loginLabel)
    {
      return true;
    }
  }
}
