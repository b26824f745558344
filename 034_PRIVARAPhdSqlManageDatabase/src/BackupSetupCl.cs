/*
 * Before a backup, checks that the current login can use the backup destination and has the backup
 * permissions that the database's recovery model needs. Either constructor sets the connection,
 * the SMO wrapper, the destination and the differential and append flags. CheckPermissions then
 * fills an empty destination with the server default, tests file access, reads the recovery mode
 * and records a message for each failed check.
 */
using System.Collections.Generic;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.ManageDatabase
{
  public class BackupSetUpCl
  {
    private PhdSmoBase smo;
    List<string> errors;
    bool simpleMode;
    string dbDestination;
    PhdSqlConnStrCl connStr;

    bool IncrementalBackup;
    bool AppendBackup;

    /// <summary>
    /// Builds its own connection and SMO wrapper from the names, while the other constructor reuses
    /// objects the caller already holds.
    /// </summary>
    public BackupSetUpCl(string srvName, string dbName, string destination, bool diff = false, bool append = false)
    {
      connStr = new PhdSqlConnStrCl(srvName, dbName, true);
      smo = new PhdSmoBase(connStr);
      dbDestination = destination;
      IncrementalBackup = diff;
      AppendBackup = append;
    }

    public BackupSetUpCl(PhdSqlConnStrCl connStr, PhdSmoBase smo, string destination, bool diff = false, bool append = false)
    {
      this.connStr = connStr;
      this.smo = smo;
      dbDestination = destination;
      IncrementalBackup = diff;
      AppendBackup = append;
    }

    public PhdSqlConnStrCl ConnectionString { get { return connStr; } }
    public string DefaultBackupPath { get { return smo.DefaultBackupPath; } }

    /// <summary>
    /// Runs every check instead of stopping at the first failure, so several messages can be
    /// collected. Returns true only if all checks pass.
    /// </summary>
    public bool CheckPermissions()
    {
      bool retv = true;
      DbPermissions permission = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel);

      if (dbDestination == null || dbDestination == string.Empty)
      {
        dbDestination = smo.DefaultBackupPath;

      }
      // do not have permission for server location
      if (!smo.hasFileIOPermission(dbDestination, false))
      {
        AddError("You do not have the required read and write permissions for the servers default location. Please, select a different destination path.");
        retv = false;
      }

      // determine if datebase is simple mode
      simpleMode = smo.inSimpleMode(connStr.DataBaseLabel);
      // Full recovery needs rights for both database and log backups; simple mode needs only
      // database backup rights.
      if (!simpleMode)
      {  // full recovery mode
        if (!permission.HasFullBackupPermission())
        {
          AddError("You do not have permission to perform a backup operation. You must have backup database and backup log file permission. Contact your System Administrator.");
          retv = false;
        }
      }
      else // simple mode
        if (!permission.HasBackupDbPermission())
      {
        AddError("You do not have permission to perform a backup operation. You must have backup database permission. Contact your System Administrator.");
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// The list is created on first use, so it stays null until some check fails.
    /// </summary>
    void AddError(string textMsg)
    {
      if (errors == null)
        errors = new List<string>();

      errors.Add(textMsg);
    }
  }
}
