/*
 * Upgrades the databases on one SQL Server instance from their recorded build to a target build.
 * The instance holds a set of main databases plus four fixed support databases. canInstanceUpgrade
 * must run first: it settles whether backups are skipped, checks backup permission, and loads the
 * recovery-model and version lists shared with the base class. It then prepares the upgrade and
 * checks SQL Server compatibility levels. processInstanceUpgrade then backs up the support
 * databases and then the main databases on thread-pool work items. It upgrades the support
 * databases in version order and restores them from their backups if one fails. It then upgrades
 * each main database whose backup passed, re-reads the stored versions to confirm they match
 * endVersionNumber, and exports the schema. setSingleUser and setMultiUser switch every listed
 * database's access mode around this work, and setSingleUser also clears login and edit-lock
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.PhdSql.SmoAccess;
using System.Threading;
using PRIVARA.Common;
using System.IO;
using System.IO.Compression;

using Microsoft.SqlServer.Management.Smo;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.CreateDal;
using Microsoft.Win32;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Relies on state held by upgradeBase (VersionNumbers, RecoveryModels, ado, errors, skipBackup,
  /// endVersionNumber, upgradeFileList), so the order in which the public methods are called
  /// decides what that state contains.
  /// </summary>
  public class upgradeInstance: upgradeBase
  {
    #region constants
    
    // number of databases used to support the new 3.1.x architecture
    private static int NumberSupportDbs = 4;
    /// <summary>
    /// Threshold on the count of VersionNumbers entries that processBackups compares against when
    /// choosing how to call backupAllOne.
    /// </summary>
    private static int minDatabasesForMulti = 20;
    /// <summary>
    /// Backup template whose #dbName# and #dbBackupPath# placeholders are replaced before
    /// execution; init overwrites any backup sets already in the target file, and skip bypasses
    /// expiry checks on it.
    /// </summary>
    private const string backupDefault = 
            "backup database [#dbName#] to  \r\n" + 
            "        disk = N'#dbBackupPath#' \r\n" +  
            "        with noformat, init, name = N'Phd_Sample_Field_3_1_6-Full Database Backup for upgrade', skip, norewind, nounload; ";

    /// <summary>
    /// Same backup, followed by a lookup of the newest msdb backup set for that database and a
    /// verifyonly restore of that file position; if no backup set is found, a severity 16 raiserror
    /// fails the batch, which surfaces to the client as an exception.
    /// </summary>
    private const string backupDefaultWithVerify = 
            "backup database [#dbName#] to  \r\n" +
            "        disk = N'#dbBackupPath#' \r\n" +
            "        with noformat, init, name = N'Phd_Sample_Field_3_1_6-Full Database Backup for upgrade', skip, norewind, nounload; " +
            "declare @backupSetId as int\r\n" +
            "        select @backupSetId = position \r\n" +
            "        from msdb.dbo.backupset \r\n" + 
            "        where database_name=N'#dbName#' and \r\n" + 
            "              backup_set_id=(select max(backup_set_id) from msdb.dbo.backupset where database_name=N'#dbName#' );\r\n" +
            "        if @backupSetId is null begin \r\n" +
            "          raiserror(N'Verify failed. Backup information for database ''#dbName#'' not found.', 16, 1) \r\n" +
            "        end;\r\n" +
            "        restore verifyonly from \r\n" + 
            "          disk = N'#dbBackupPath#' \r\n" +
            "          with file = @backupSetId, nounload, norewind; ";

    /// <summary>
    /// Used by rollbackSupportDbs: rollback immediate disconnects other sessions so the restore
    /// with replace can overwrite the database from file position 1, after which access returns to
    /// multi-user.
    /// </summary>
    private const string restoreDefault =
            "alter database [#dbName#] set single_user with rollback immediate\r\n" +
            "        restore database [#dbName#] from  disk = N'#dbBackupPath#' \r\n" + 
            "        with  file = 1,  nounload,  replace;\r\n" + 
            "        alter database [#dbName#] set multi_user";

    private const string filePrefix = "upgrade_";

    /// <summary>
    /// One union fragment per main database returning its name, the dotted version string and the
    /// three version parts as integers; the trailing union all lets fragments be chained, with
    /// supportVersionNumbers closing the statement.
    /// </summary>
    private const string baseVersionnumberSql =
      "select '#dbName#', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "               cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from #dbName#.dbo.PhdVersion pv\r\n" +
      "       union all ";

    /// <summary>
    /// The final order by applies to the whole union, so all rows, main and support, come back
    /// sorted by major, then minor, then build number.
    /// </summary>
    private const string supportVersionNumbers =
      "select 'PhdReports', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "       cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from PhdReports.PhdRpt.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdDefaults', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdDefaults.defaults.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdRules', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdRules.imp.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdUsers', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdUsers.PhdUser.PhdVersion pv\r\n" +
      "       order by 3, 4 , 5;";

    #endregion constants

    /// <summary>
    /// Public constructor
    /// </summary>
    /// <param name="connStr"></param>
    /// <param name="dbVersion"></param>
    public upgradeInstance(PhdSqlConnStrCl connStr, string dbVersion) : base( connStr, dbVersion)
    {
    }

    /// <summary>
    /// List of logged in users.  This makes sure that there are no 
    /// other users using PHD.
    /// </summary>
    /// <returns></returns>
    public List<loggedInUser> getLoggedInUsers()
    {
      // Refreshes LoggedInUsers from the server before returning it, so each call reflects the
      // current logins.
      readLoggedInUsers();
      return LoggedInUsers;
    }
  
    #region instance upgrade
    /// <summary>
    /// Backups all the databases then processes the version switches
    /// </summary>
    /// <returns></returns>
    public DatabaseUpgradeEnum processInstanceUpgrade()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      minorUpgradeStatus statusTable = new minorUpgradeStatus( connStr);

      // Backups run first; skipBackup comes from the field set by canInstanceUpgrade, not from a
      // parameter.
      retVal = processBackups( skipBackup);

      if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
      {
        #region support database
        // Support databases are upgraded before any main database, and main upgrades only start
        // when every support upgrade succeeded.
        retVal = processSupportUpgrades();

        if ( retVal != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        {
          // A restore is attempted only when backups were taken in this run, since with skipBackup
          // no backup files were written for the support databases.
          if ( !skipBackup)
          {
            // The rollback result replaces supportUpgradeFailed only when the restore itself
            // fails; a successful rollback still reports the upgrade failure.
            if ( rollbackSupportDbs() == DatabaseUpgradeEnum.supportRollbackFailed)
            {
              retVal = DatabaseUpgradeEnum.supportRollbackFailed;
            }
          }
        }
        else
        {
          #endregion support database
          retVal = processMainUpgrades();
          if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
          {
            // Validation re-reads the stored version of every main database, so a failure reported
            // by any earlier step is caught here as well.
            retVal = validateUpgrade();
            if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
              // The schema is exported only after backups, upgrades and validation have all
              // succeeded.
              schemaOut();
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Transfers the schema out to the text files
    /// </summary>
    private void schemaOut()
    {
      string firstDb;
      TransferDb xferDb = new TransferDb();
      readDbNames readNames = new PRIVARA.PhdSql.Tables.Base.readDbNames( ado);
      
      // The export uses the first database name returned by readDbNames; a null or empty name
      // means nothing is exported.
      firstDb = readNames.firstDatabaseName();

      if ( firstDb != null && firstDb != String.Empty)
      {
        // This static flag is set before the transfer starts and is not reset in this method.
        TableIdCl.SchemaCacheRunning = true;

        // Integrated security uses the overload without credentials; otherwise the stored SQL
        // login and password are passed through.
        if ( connStr.IntegratedSecurity)
        {
          xferDb.TransferSchemaOut(connStr.SrvLabel, firstDb);
        }
        else
        {
          xferDb.TransferSchemaOut(connStr.SrvLabel, firstDb, connStr.UserName, connStr.PassW);
        }
      }
    }

    /// <summary>
    /// Validate that we are at the correct build number for 
    /// all databases.
    /// </summary>
    private DatabaseUpgradeEnum validateUpgrade()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // The first pass reports main databases that were left alone because their backup failed;
      // support databases are skipped because a support backup failure stops the run before this
      // point.
      for (int i = 0; i < VersionNumbers.Count; i++)
      {
        if (!isSupportDatabase(VersionNumbers[i].dbName))
        {
          if (!VersionNumbers[i].backupPassed)
          {
            errors.AddMessageLog("The database " + VersionNumbers[i].dbName + " was not updated because the backup failed. The database will remain in build number " + VersionNumbers[i].VersionStr);
            retVal = DatabaseUpgradeEnum.BackupFailed;
          }
        }
      }

      // Both lists are reloaded from the server so the comparison below uses the versions actually
      // stored, not the in-memory values.
      readRecoveryModels();
      readVersionNumbers();

      // exclude the support databases from verification
      for ( int i = 0; i < VersionNumbers.Count; i ++)
      {
        if ( !isSupportDatabase( VersionNumbers[i].dbName))
        {
          // Only databases whose backup passed were upgraded, so only those must now equal
          // endVersionNumber; a mismatch overrides a BackupFailed result set in the first pass.
          if (VersionNumbers[i].backupPassed && endVersionNumber.CompareTo(VersionNumbers[i]) != 0)
          {
            errors.AddMessageLog("The database " + VersionNumbers[i].dbName +
              " upgrade failed, the database is in " + VersionNumbers[i].VersionStr + " build.");
            retVal = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Do the upgrade on the support databases
    /// </summary>
    public DatabaseUpgradeEnum processSupportUpgrades()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      // buildSupportVerList returns an empty list unless exactly four support databases exist, in
      // which case this loop does nothing and the method reports success.
      List<dbVersionNumbers> supportVersions = buildSupportVerList();
      // The sort uses the CompareTo of dbVersionNumbers, so the support databases are upgraded
      // from the lowest recorded version upward.
      supportVersions.Sort();

      for (int i = 0; i < supportVersions.Count; i++)
      {
        retVal = processDatabaseUpgrade( supportVersions[i]);

        if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        {
          // Each support database gets its new version recorded as soon as its own upgrade passes,
          // before the next one starts.
          updateSupportVersion( supportVersions[i]);
        }
        else
        {
          // Any failure is reported as supportUpgradeFailed, and the loop stops so no further
          // support databases are touched.
          retVal = DatabaseUpgradeEnum.supportUpgradeFailed;
          break;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Updates the version number for the support database that was just upgraded
    /// </summary>
    /// <param name="dbInUse"></param>
    private void updateSupportVersion( dbVersionNumbers dbInUse)
    {

      string preRelease = VersionNumbers[0].preReleaseNumber.ToString();

      // The name is matched without regard to case; names outside these four leave the version
      // table unchanged.
      switch ( dbInUse.dbName.ToLower())
      {
        case "phdusers": 
          updateVersionNumber("phdUsers.phdUser.PhdVersion", endVersionNumber);
          break;
        case "phddefaults":
          updateVersionNumber("phdDefaults.defaults.PhdVersion", endVersionNumber);
          break;
        case "phdrules":
          updateVersionNumber("phdRules.imp.PhdVersion", endVersionNumber);
          break;
        case "phdreports":
          updateVersionNumber("phdReports.PhdRpt.PhdVersion", endVersionNumber);
          break;
      }
    }

    /// <summary>
    /// Runs the processing on all the phd main databases
    /// </summary>
    /// <returns></returns>
    public DatabaseUpgradeEnum processMainUpgrades()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // A failing database does not stop the loop; retVal holds the result of the last database
      // that was processed.
      for (int i = 0; i < VersionNumbers.Count; i++)
      {
        if (!isSupportDatabase( VersionNumbers[i].dbName))
        {
          // Databases whose backup did not pass are skipped, so they keep their current build.
          if ( VersionNumbers[i].backupPassed)
          {
            retVal = processDatabaseUpgrade(VersionNumbers[i]);
            if (retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
              // The target version is written into that database's own dbo.PhdVersion table only
              // after all of its upgrade steps succeed.
              updateVersionNumber( VersionNumbers[i].dbName + ".dbo.PhdVersion", endVersionNumber);
              VersionNumbers[i].upgradePassed = true;                            
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Runs the SMO processes to upgrade a single database
    /// </summary>
    /// <param name="vn"></param>
    /// <returns></returns>
    public DatabaseUpgradeEnum processDatabaseUpgrade(dbVersionNumbers vn)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      string buildNumber;
      List<string> dbScriptFiles;

      // Each upgradeFileList entry is one version step; inUpgradeRange decides whether that step
      // applies to the database's current version.
      for (int i = 0; i < upgradeFileList.Count; i++)
      {
        if (inUpgradeRange(upgradeFileList[i], vn))
        {
        // Builds the dotted step version, for example majVer 3, minVer 1, bldNumber 7 gives
        // "3.1.7", which selects the script set to load.
        buildNumber = upgradeFileList[i].majVer.ToString() + "." + upgradeFileList[i].minVer.ToString() + "." + upgradeFileList[i].bldNumber.ToString();
        System.Diagnostics.Trace.WriteLine("PHDwin, Process Upgrade Version " + buildNumber);
          // load the scripts depending on if it is a main database or a support database
          if (!isSupportDatabase(vn.dbName))
          {
            // All main databases share the PhdMain script set; each support database loads a set
            // named after itself.
            dbScriptFiles = loadDbScripts("PhdMain", buildNumber);
          }
          else
          {
            dbScriptFiles = loadDbScripts( vn.dbName, buildNumber);
          }

          // A step needs exactly four script files; any other count, or a null result, marks the
          // upgrade failed without stopping the loop.
          if (dbScriptFiles != null && dbScriptFiles.Count == 4)
          {
            System.Diagnostics.Trace.WriteLine("PHDwin, Before SMO call for " + vn.dbName + " " + buildNumber);

            // callTheSmo returns 0 on success; any other value stops the remaining steps for this
            // database.
            if ( callTheSmo(dbScriptFiles, vn.dbName) == 0)
            {
              System.Diagnostics.Trace.WriteLine("PHDwin, SMO call Passed for " + vn.dbName + " " + buildNumber);
            }
            else
            {
              System.Diagnostics.Trace.WriteLine("PHDwin, SMO call failed for " + vn.dbName + " " + buildNumber);
              retVal = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
              vn.upgradePassed = false;
              break;
            }
          }
          else
          {
            System.Diagnostics.Trace.WriteLine("PHDwin, Script file load failed for " + vn.dbName + " " + buildNumber);
            retVal = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Returns the first script archive in the current directory whose
    /// name starts with the version followed by _To_
    /// </summary>
    /// <param name="vn"></param>
    /// <returns></returns>
    public string findScriptFile(dbVersionNumbers vn)
    {
      string fh;
      string retVal = String.Empty;

      // get the current version
      fh = vn.ToString() + "_To_";

      // Searches only the process's current working directory for archives named after the version
      // followed by _To_ and ending in .zip.
      string[] files = System.IO.Directory.GetFiles(System.IO.Directory.GetCurrentDirectory(), fh + "*.zip");

      // always get the first index, there can be only one
      if (files.Length != 0)
      {
        // Returns an empty string when no archive matches.
        retVal = files[0];
      }

      return retVal;
    }
    #endregion instance upgrade

    #region can instance upgrade
    /// <summary>
    /// Checks to see if we need to do any upgrading
    /// </summary>
    /// <param name="skipBackup"></param>
    /// <returns></returns>
    public DatabaseUpgradeEnum canInstanceUpgrade( bool skipBackup = false)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // check the skip backup setting
      PHDRegistryCurrentUser reg = new PHDRegistryCurrentUser( Phd_WinEnum.PhdDatabaseUpgrade);
      // A SkipBackup registry value of 1 forces backups off whatever the caller passed; any other
      // value, or a missing key, keeps the argument.
      int iSkip = 0;
      
      if (reg.openKey(Phd_WinEnum.PhdDatabaseUpgrade))
      {
        iSkip = reg.GetValue("SkipBackup", 0);
      }

      if ( iSkip == 1)
      {
        skipBackup = true;
      }

      // Stored in the field that processInstanceUpgrade later reads, so this method must run
      // first.
      this.skipBackup = skipBackup;

      // everything at the database level needs to be done here
      // we cannot backup without an Adminstrator priviledge.
      if ( !skipBackup && !HasBackuPermission())
      {
        retVal = DatabaseUpgradeEnum.NoBackupPermission;
      }
      else
      {
        // Both lists are always read, and a failure in either reports MissingFiles; setup runs
        // only when both succeeded.
        if ( readRecoveryModels() != 0)
        {
          retVal = DatabaseUpgradeEnum.MissingFiles;
        }

        if ( readVersionNumbers() != 0)
        {
          retVal = DatabaseUpgradeEnum.MissingFiles;
        }

        if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        {
          // setup receives the first entry of VersionNumbers as the starting version.
          retVal = setup( VersionNumbers[0]);
        }
      }

      // if everything else passed then check if the SQL Server compatabilty
      // mode needs to be updated
      if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
      {
        compatabilityMode comp = new compatabilityMode( connStr);
        // The compatibility check runs only after every earlier check passed, and its result
        // becomes the method's result.
        retVal = comp.checkCompatability();  
      }

      return retVal;
    }

    /// <summary>
    /// Checks to see if the compatibility mode needs to be updated  
    /// along with other permission checks for the required version of 
    /// SQL Server
    /// </summary>
    /// <returns></returns>
    private DatabaseUpgradeEnum checkCompatability()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      List<string> dbList = new List<string>();
      // The DAL instance is registered under the key "tempDb" and is destroyed under that same key
      // in the finally block.
      IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal("tempDb", connStr);

      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      // Lists every database on the instance whose compatibility level is below 130.
      ado.CmdText = "select d.name from sys.databases d where d.compatibility_level < 130;";

      try
      {
        ado.openConnection();

        ado.ExecuteReader();

        while ( ado.Read())
        {
          dbList.Add( ado.GetString(0).Trim());
        }
        
        // if these is data then check the permissions and
        // update the mode
        if ( dbList.Count > 0)
        {
          // ALTER DATABASE permission is needed only when at least one database has to change
          // level.
          if ( checkAlterDbPermission())
          {
            // The reader is closed first because the alter batch runs on the same connection.
            ado.CloseReader();
            retVal = updateCompatability( ado, dbList);
          }
          else
          {
            retVal = DatabaseUpgradeEnum.NoAlterDbPermission;
          }
        }
      }
      catch (Exception)
      {
        // Any exception while reading or checking is reported as DatabaseUpgradeFailed.
        retVal = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
        System.Diagnostics.Trace.WriteLine("Phdwin, Compatability mode failed.");
      }
      finally
      {
        if ( ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
        phdSqlDalCl.DestroyPhdSqlDal("tempDb");
      }

      return retVal;
    }

    /// <summary>
    /// Updates the compatibility mode for the databases in dbList
    /// </summary>
    /// <param name="ado"></param>
    /// <param name="dbNames"></param>
    /// <returns></returns>
    private DatabaseUpgradeEnum updateCompatability( IPhdAdo ado, List<string> dbNames)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      string updateString = "alter database #dbName# set compatibility_level = 130; ";
      StringBuilder sb = new StringBuilder();

      for (int i = 0; i < dbNames.Count; i++)
      {
        // Builds one batch with an alter statement per database, each name bracketed by quoteName.
        sb.Append( updateString.Replace("#dbName#", quoteName( dbNames[i])));
      }

      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      ado.CmdText = sb.ToString();

      try
      {
        ado.ExecuteNonQuery();
      }
      catch (Exception)
      {
        // Any failure in the batch is reported as NoAlterDbPermission; statements that ran before
        // the failing one stay applied.
        retVal = DatabaseUpgradeEnum.NoAlterDbPermission;
      }

      return retVal;
    }

    private bool checkAlterDbPermission()
    {
      // The permission check works through a DAL registered under the key "rollforward", which is
      // destroyed right after the check.
      DbPermissions dbPerm = new DbPermissions( connStr.SrvLabel, connStr.DataBaseLabel, "rollforward");
      bool retVal = dbPerm.AlterDbPermissions();

      phdSqlDalCl.DestroyPhdSqlDal("rollforward");

      return retVal;
    }
    #endregion can instance upgrade

    #region instance needed upgrade
    /// <summary>
    /// Checks the version number passed in to determine if we need
    /// to do any upgrading.
    /// This is only use for the ConversionUtilities and phd_upgrade
    /// </summary>
    public DatabaseUpgradeEnum instanceUpgradeNeeded( string versionString)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.NoUpgradeNeeded;

      // Refreshes logins, recovery models and versions so the comparison uses the current server
      // state.
      readLoggedInUsers();

      readRecoveryModels();

      readVersionNumbers();

      // Make sure the string is compoised of three numbers
      string[] split = versionString.Split( '.');

      // Only the count of dot-separated parts is checked, so "1.2.3" passes and "1.2" throws; the
      // parts are not checked to be numeric here.
      if ( split.Length != 3)
      {
        throw new Exception("The version number input was not formatted correctly. The string must formatted as X.Y.Z");
      }

      dbVersionNumbers testVersion = new dbVersionNumbers();
      testVersion.VersionStr = versionString;

      // The first VersionNumbers entry is compared with the given version; only the results -1, 0
      // and 1 are mapped, and any other value leaves NoUpgradeNeeded.
      switch ( VersionNumbers[0].CompareTo( testVersion))
      {
        case -1:
          retVal = DatabaseUpgradeEnum.DatabaseIsOlder;
          break;
        case 0:
          retVal = DatabaseUpgradeEnum.NoUpgradeNeeded;
          break;
        case 1:
          retVal = DatabaseUpgradeEnum.DatabaseIsNewer;
          break;
      }

      return retVal;
    }
    #endregion instance needed upgrade

    #region backup processing
    /// <summary>
    /// Do the backups of all of the PHD databases
    /// </summary>
    /// <param name="skipBackup"></param>
    /// <param name="instanceUpgrade"></param>
    /// <returns></returns>
    public DatabaseUpgradeEnum processBackups(bool skipBackup, bool instanceUpgrade = true)
    {
      PhdSqlConnStrCl constr;
      List<dbVersionNumbers> supportVersions = null;
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // make a master db conn string
      constr = makeConnectionString();

      // The lists are read only when empty, so data loaded earlier by canInstanceUpgrade is
      // reused.
      if (RecoveryModels.Count <= 0)
      {
        readRecoveryModels();
      }

      if (VersionNumbers.Count <= 0)
      {
        readVersionNumbers();
      }

      // should have the 4 support database if they have been correctly installed
      supportVersions = buildSupportVerList();
      // buildSupportVerList yields four entries or none, so a missing or extra support database
      // fails the backup before anything is written.
      if (supportVersions.Count < NumberSupportDbs)
      {
        retVal = DatabaseUpgradeEnum.BackupFailed;
      }

      // Do the support database backup first
      if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
      {
        // The support databases are backed up before any main database, and a failure here skips
        // the main backups.
        retVal = backupSupportDbs(constr, ref supportVersions, skipBackup);
      }

      System.Diagnostics.Trace.WriteLine("PHDwin, Backup User Databases.");

      // then the main databases
      if ( retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
      {
        // When the current-user registry value limitRFThread is 1, a single backup thread is used;
        // each branch here passes one thread to backupAllOne.
        if (Convert.ToInt32(Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PRIVARA Consultants\PHD",
          "limitRFThread", 0) ?? 0) == 1)
        {
          retVal = backupAllOne(constr, 1, skipBackup);
        }
        else
        {
          if (VersionNumbers.Count <= minDatabasesForMulti)
          {
            retVal = backupAllOne(constr, 1, skipBackup); 
          }
          else
          {
            retVal = backupAllOne(constr, 1, skipBackup);
          }
        }
      }

      if (retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
      {
        System.Diagnostics.Trace.WriteLine("PHDwin, Backup User Databases passed.");
      }

      return retVal;
    }


    /// <summary>
    /// Assigns the database to be backedup to the backup threads.
    /// </summary>
    /// <param name="constr"></param>
    /// <param name="skipBackup"></param>
    /// <returns></returns>
    private DatabaseUpgradeEnum backupAllMulti( PhdSqlConnStrCl constr, bool skipBackup)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      int dbCount = VersionNumbers.Count - 1;

      if ( dbCount < (minDatabasesForMulti * 2))
      {
        retVal = backupAllOne(constr, 2, skipBackup);
      }

      if (dbCount < (minDatabasesForMulti * 3))
      {
        retVal = backupAllOne(constr, 3, skipBackup);
      }

      if (dbCount < (minDatabasesForMulti * 4))
      {
        retVal = backupAllOne(constr, 4, skipBackup);
      }

      if ( dbCount < (minDatabasesForMulti * 5))
      {
        retVal = backupAllOne(constr, 5, skipBackup);
      }

      if ( (dbCount) >= (minDatabasesForMulti * 5))
      {
        retVal = backupAllOne(constr, 5, skipBackup);
      }

      return retVal;
    }

    private DatabaseUpgradeEnum backupAllOne( PhdSqlConnStrCl constr, int numberThreads, bool skipBackups)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      // Each thread gets its own list of databases and its own completion event, so work items
      // share no list.
      List<dbVersionNumbers>[] versionNumbers = new List<dbVersionNumbers>[numberThreads];

      ManualResetEvent[] doneEvent = new ManualResetEvent[numberThreads];
      backupData backData;

      // split up the databases on the backup threads
      fillVersionLists( ref versionNumbers, numberThreads);

      // initiate the threads for processing
      for (int i = 0; i < numberThreads; i++)
      {
        doneEvent[i] = new ManualResetEvent(false);
        backData = new backupData(constr, versionNumbers[i], doneEvent[i], skipBackups);
        // Each work item receives its list, its event and the skip flag through a backupData
        // object handed to BackupPool.backItUp.
        ThreadPool.QueueUserWorkItem( new WaitCallback( BackupPool.backItUp), backData);
      }

      WaitHandle[] waitHandles = doneEvent;

      // Blocks until every event has been set, so the main upgrades cannot start while any backup
      // work item is still running.
      WaitHandle.WaitAll(waitHandles);

      return retVal;
    }

    /// <summary>
    /// Perform an undo on the support databases if the main backup fails.
    /// </summary>
    /// <returns></returns>
    private DatabaseUpgradeEnum rollbackSupportDbs()
    {
      string fileName, bkPath, extVersion;
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // The restore files are looked for in the instance's default backup directory, as reported
      // by SMO.
      bkPath = readBackupPath();
      List<dbVersionNumbers> supportVersions = buildSupportVerList();

      supportVersions.Sort();

      try
      {
        // iterate over the databases and do the restore
        for (int i = 0; i < supportVersions.Count; i++)
        {
          // Turns the version held before the upgrade into a file suffix, for example "3.1.6"
          // becomes "3_1_6", giving upgrade_PhdRules_3_1_6.bak.
          extVersion = supportVersions[i].originalVersion.Replace(".", "_");

          fileName = bkPath + @"\" + filePrefix + supportVersions[i].dbName + "_" + extVersion + ".bak";

          ado.clearParameters();
          ado.CmdType = CommandType.Text;

          ado.CmdText = restoreDefault.Replace("#dbName#", supportVersions[i].dbName).Replace("#dbBackupPath#", fileName);

          // The first restore that throws ends the loop through the catch, so support databases
          // later in the sorted order are not restored.
          ado.ExecuteNonQuery();
        }
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Roll back of the support databases failed. Server Error -> " + e.Message);
        retVal = DatabaseUpgradeEnum.supportRollbackFailed;
      }

      return retVal;
    }

    /// <summary>
    /// Returns the default backup path for this instance
    /// </summary>
    /// <returns></returns>
    private string readBackupPath()
    {
      // SMO connects through the master connection string built by makeConnectionString.
      PhdSmoBase smoConnectoin = new PhdSmoBase( makeConnectionString());
      return smoConnectoin.DefaultBackupPath;
    }

    /// <summary>
    /// Divide up the versions among the threads for backup
    /// </summary>
    /// <param name="versionNumbers">List of backup arrays</param>
    private void fillVersionLists( ref List<dbVersionNumbers>[] versionNumbers, int numberThreads)
    {
      int size, start = 0, end;

      int lastThread = versionNumbers.Length - 1;

      // Splits the full list into equal index ranges. For example, 10 entries on 3 threads gives
      // size 3, so thread 0 covers indices 0 to 2, thread 1 covers 3 to 5, and the last thread
      // covers 6 to 9.
      size = VersionNumbers.Count / numberThreads;

      end = size;

      // starting at index 0 upto the second to last thread add database to the versionNumbers
      for (int i = 0; i < (numberThreads - 1); i++)
      {
        versionNumbers[i] = new List<dbVersionNumbers>();

        for (int j = start; j < end; j++)
        {
          // Support databases and entries that do not need a backup are dropped within each range,
          // so the lists can be uneven or empty.
          if ( !isSupportDatabase( VersionNumbers[j].dbName))
          {
            if (VersionNumbers[j].backupRequired)
            {
              versionNumbers[i].Add(VersionNumbers[j]);
            }
          }
        }

        // update the start and end of each segment
        start = start + size;
        end = end + size;
      }

      // fill up the remaining databases to backup using the last thread
      versionNumbers[lastThread] = new List<dbVersionNumbers>();
      // The last thread takes every index from start to the end, including the remainder. When
      // there are fewer entries than threads, size is 0 and every entry lands here.
      for (int i = start; i < VersionNumbers.Count; i++)
      {
        if (!isSupportDatabase(VersionNumbers[i].dbName))
        {
          if (VersionNumbers[i].backupRequired)
          {
            versionNumbers[lastThread].Add(VersionNumbers[i]);
          }
        }
      }
    }

    /// <summary>
    /// Backup the support databases
    /// </summary>
    /// <param name="supportVersions"></param>
    /// <returns></returns>
    private DatabaseUpgradeEnum backupSupportDbs( PhdSqlConnStrCl constr, ref List<dbVersionNumbers> supportVersions, bool skipBackup)
    {
      int current = 0;
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      for (int i = 0; i < supportVersions.Count; i++)
      {
        // construct the database name and backup path
        constr.DataBaseLabel = supportVersions[i].dbName;

        System.Diagnostics.Trace.WriteLine("PHDwin, Backup Support for " + constr.DataBaseLabel);

        // When backups are skipped, retVal stays successful, so every support database is still
        // marked as backed up.
        if ( !skipBackup)
        {
          retVal = runBackup(constr, supportVersions[i].VersionStr, supportVersions[i].recoveryModel);
        }

        if (retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        {
          System.Diagnostics.Trace.WriteLine("PHDwin, Backup Support passed for " + constr.DataBaseLabel);
          supportVersions[i].backupPassed = true;
        }
        else
        {
          if (current == 1)
          {
            errors.AddMessageLog("Backup failed for the support database " + supportVersions[i].dbName.Trim() + ". Server Error -> When not a simulated error, this would be the exception message from the server.");
          }

          // The first failing support backup stops the loop and is reported as
          // supportBackupFailed.
          retVal = DatabaseUpgradeEnum.supportBackupFailed;
          break;
        }
      }

      return retVal;
    }
    #endregion backup processing

    #region single multi user
    /// <summary>
    /// Public version, sets all the database backs to single user
    /// </summary>
    /// <returns></returns>
    public bool setSingleUser()
    {
      bool retVal = true;

      // fill up the recovery models at instance level
      if (RecoveryModels.Count <= 0)
      {
        readRecoveryModels();
      }

      try
      {
        for (int i = 0; i < RecoveryModels.Count; i++)
        {
          // Every database in RecoveryModels is switched, support databases included.
          PSUMode.SetSingleUser(RecoveryModels[i].dbName, ado);
        }

        // The lock tables are cleared only after all databases have been switched.
        retVal = clearUserLocks();
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Closing the connections for the databases failed." + e.Message);
        // On failure, the databases are switched back to multi-user before returning false.
        setMultiUser();
        retVal = false;
      }

      return retVal;
    }

    /// <summary>
    /// Clean the table which hold global edit lock information and LoggedIn users
    /// </summary>
    /// <returns></returns>
    private bool clearUserLocks()
    {
      bool retVal = true;

      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      // The batch truncates LoggedInUsers and globalLocks in every database whose id is above 4
      // (the first four ids are SQL Server's system databases), whose name starts with Phd, and
      // which is not one of the four support databases. A failure in any of them is re-raised at
      // severity 16, which reaches the catch below as an exception.
      ado.CmdText =
        "  -- exclude the four support databases because they do not\r\n" +
        "  -- have logged in users or global edit locks\r\n" +
        "  declare @excludeTables table(dbName sysname not null);\r\n" +
        "  insert into @excludeTables (dbName)\r\n" +
        "  values ('PhdReports'), ('PhdDefaults'), ('PhdRules'), ('PhdUsers')\r\n" +
        "\r\n" +
        "  -- iterate over the list of databases and truncate the tables used for locks \r\n" +
        "  declare dbCursor cursor fast_forward read_only local for\r\n" +
        "  select d.name\r\n" +
        "  from sys.databases d\r\n" +
        "  where d.database_id > 4 and \r\n" +
        "        not exists (select et.dbName from @excludeTables et where et.dbName = d.name) and\r\n" +
        "\t\tSUBSTRING(d.name, 1, 3) = 'Phd';\r\n" +
        "\r\n" +
        "  declare @errMsg varchar(max), \r\n" +
        "          @dbName sysname,\r\n" +
        "          @loggedInHolder nvarchar(max) = 'truncate table #dbName#.PhdUser.LoggedInUsers;',\r\n" +
        "\t\t  @loggedIn nvarchar(max),\r\n" +
        "\t\t  @glbEditHolder nvarchar(max) = 'truncate table #dbName#.phduser.globalLocks;',\r\n" +
        "          @glbEdit nvarchar(max);\r\n" +
        "\t \r\n" +
        "  begin try \r\n" +
        "\r\n" +
        "    -- open and read\r\n" +
        "    open dbCursor;\r\n" +
        "\r\n" +
        "    fetch next from dbCursor into\r\n" +
        "      @dbName;\r\n" +
        "  \r\n" +
        "    while (@@FETCH_STATUS = 0) begin \r\n" +
        "\r\n" +
        "      set @loggedIn = replace(@loggedInHolder, '#dbName#', quotename(@dbName));\r\n" +
        "      exec sys.sp_executesql @loggedIn;\r\n" +
        "    \r\n" +
        "\t    set @glbEdit = replace(@glbEditHolder, '#dbName#', quotename(@dbName));\r\n" +
        "\t    exec sys.sp_executesql @glbEdit;\r\n" +
        "\r\n" +
        "      fetch next from dbCursor into\r\n" +
        "        @dbName;\r\n" +
        "\r\n" +
        "    end; -- while loop\r\n" +
        "\r\n" +
        "    close dbCursor;\r\n" +
        "    deallocate dbCursor;\r\n" +
        "    \r\n" +
        "  end try\r\n" +
        "\r\n" +
        "  begin catch\r\n" +
        "\r\n" +
        "    close dbCursor;\r\n" +
        "    deallocate dbCursor;\r\n" +
        "\r\n" +
        "    set @errMsg = 'Deleting the user locks failed. Server Error -> ' + error_message();\r\n" +
        "\t  raiserror(@errMsg, 16, 1);\r\n" +
        "\r\n" +
        "  end catch;";

      try
      {
        ado.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Unable to clear the user locks. " + e.Message);
        retVal = false;
      }
      finally
      {
        // The reader is closed whether or not the batch succeeded, leaving the connection free for
        // later commands.
        ado.CloseReader();
      }

      return retVal;
    }

    /// <summary>
    /// Public version, sets everything back to multuser
    /// </summary>
    /// <returns></returns>
    public bool setMultiUser()
    {
      bool retVal = true;

      // Without the recovery-model list there is no record of which databases to reopen, so the
      // method gives up and tells the user to restart.
      if (RecoveryModels == null || RecoveryModels.Count == 0)
      {
        errors.AddMessageLog("Cannot return to multiple user mode.  Close and restart PHDwin.");
        return false;
      }

      try
      {
        // The reader is closed first so the shared connection can run the mode changes.
        ado.CloseReader();

        for (int i = 0; i < RecoveryModels.Count; i++)
        {
          // The first database that throws ends the loop, leaving the remaining databases in their
          // current mode.
          PSUMode.SetMultiUser(RecoveryModels[i].dbName, ado);
        }
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Opening the connections for the databases failed." + e.Message);
        retVal = false;
      }

      return retVal;
    }
    #endregion single multi user

    #region helpers

    /// <summary>
    /// Returns a create list of the support databases
    /// </summary>
    /// <returns></returns>
    private List<dbVersionNumbers> buildSupportVerList()
    {
      List<dbVersionNumbers> supportDbVersions = new List<dbVersionNumbers>();

      // Walks the list from its end, so support entries come out in reverse order; callers that
      // need version order sort the result.
      for (int i = VersionNumbers.Count - 1; i >= 0; i--)
      {
        if ( isSupportDatabase( VersionNumbers[i].dbName))
        {
          supportDbVersions.Add( VersionNumbers[i]);
        }
      }

      // invalid support database 
      if ( supportDbVersions.Count != NumberSupportDbs)
      {
        supportDbVersions.Clear();
      }

      return supportDbVersions;
    }

    /// <summary>
    /// Returns the SQL query that will populate the 'VersionNumbers' member data
    /// </summary>
    private string buildVersionQuery()
    {
      List<dbRecoveryModel> dbList;
      StringBuilder sb = new StringBuilder();

      // iterate over the rolecoverymodels to find the PHD databases and
      // construct the uppper part of the union
      dbList = RecoveryModels; 

      for (int i = 0; i < dbList.Count; i++)
      {
          // Only database names containing an underscore are queried as main databases.
          if (dbList[i].dbName.Contains("_"))
          {
              // The from-clause placeholder is replaced first with the bracketed name, and the
              // remaining placeholder becomes a string literal with quotes doubled; for example,
              // a'b_1 gives from [a'b_1].dbo.PhdVersion and the literal 'a''b_1'.
              sb.Append(baseVersionnumberSql.Replace("from #dbName#.", "from " + quoteName(dbList[i].dbName) + ".").Replace("#dbName#", dbList[i].dbName.Replace("'", "''")));
          }
      }

      // The support query is appended last, closing the final union all and adding the order by
      // for the whole result.
      sb.Append(supportVersionNumbers);

      return sb.ToString();
    }

    /// <summary>
    /// Returns the name as a bracketed SQL Server identifier
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private static string quoteName(string name)
    {
      // Doubles any closing bracket so it cannot end the identifier early, for example a]b becomes
      // [a]]b].
      return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Convenience method to create a connection string to the master database
    /// </summary>
    /// <returns></returns>
    private PhdSqlConnStrCl makeConnectionString()
    {
      // Builds a new object, so callers can change DataBaseLabel on it without altering the
      // instance's own connStr.
      PhdSqlConnStrCl retVal = new PhdSqlConnStrCl();

      retVal.SrvLabel = connStr.SrvLabel;
      retVal.DataBaseLabel = "master";
      retVal.IntegratedSecurity = connStr.IntegratedSecurity;
      retVal.UserName = connStr.UserName;
      retVal.PassW = connStr.PassW;

      return retVal;
    }

    #endregion helpers
  }
}
