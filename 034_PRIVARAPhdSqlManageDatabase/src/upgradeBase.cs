/*
 * Prepares and runs database upgrades across a SQL Server instance. It keeps a copy of the
 * caller's connection pointed at master and reads version numbers, recovery models and logged-in
 * users from the phd databases. It picks upgrade zip archives from the current directory by
 * version range, then copies and extracts them into a folder under local application data. It then
 * orders each database's extracted SQL scripts and runs them through PhdSmoServer inside a
 * transaction. The members share ado, connStr, errors, upgradeFileList and workPath, so order
 * matters: makeWorkPath must set workPath and a fill method must build upgradeFileList before
 * unzipScriptFiles, and readRecoveryModels must fill recoveryModels before readVersionNumbers
 * copies models from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using PRIVARA.Common;
using PRIVARA.Common.Zip;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Resources.Properties;

namespace PRIVARA.PhdSql.ManageDatabase
{
  /// <summary>
  /// Holds the state the upgrade steps pass between them: ado and connStr both target master on the
  /// caller's server, errors gathers messages, and upgradeFileList and workPath carry the chosen
  /// archives from selection to extraction to script loading.
  /// </summary>
  public class upgradeBase
  {
    /// <summary>
    /// Exposes the messages added through errors.AddMessage and errors.AddMessageLog by the steps
    /// below; readLoggedInUsers throws instead of adding here, and updateVersionNumber adds
    /// nothing.
    /// </summary>
    public List<MessagesStruc> ErrorList
    {
      get { return errors.messages; }
    }

    /// <summary>
    /// Filled by readRecoveryModels in database-name order, which updateRecoveryModel's binary
    /// search depends on.
    /// </summary>
    private List<dbRecoveryModel> recoveryModels;
    /// <summary>
    /// Cleared and refilled by readLoggedInUsers on each call.
    /// </summary>
    private List<loggedInUser> loggedInUsers;
    /// <summary>
    /// Cleared and refilled by readVersionNumbers, one entry per database row the version query
    /// returns.
    /// </summary>
    private List<dbVersionNumbers> versionNumbers;
    /// <summary>
    /// Keeps the database label the caller passed, because makeConnStr replaces it with master in
    /// connStr.
    /// </summary>
    protected string origDatabaseName;
    protected IPhdAdo ado;
    protected PhdSqlConnStrCl connStr;
    /// <summary>
    /// Target version of the upgrade. The constructor assigns only VersionStr and preReleaseNumber;
    /// setupControlVersions and readVersionNumbers read its majorVersion, minorVersion and
    /// buildNumber.
    /// </summary>
    protected dbVersionNumbers endVersionNumber;
    protected MessagesCl errors;
    protected int upgradeIndex;
    /// <summary>
    /// Paths found by loadZipFiles, read by the parameterless fillUpgradeList.
    /// </summary>
    protected string[] upgradeFiles;
    /// <summary>
    /// Created on first use by either fill method and sorted after each fill; unzipScriptFiles
    /// copies and extracts each entry's filePath.
    /// </summary>
    protected List<upgradeVerNumber> upgradeFileList;
    /// <summary>
    /// Set by setWorkPath; every script search and the extraction target use this folder.
    /// </summary>
    protected string workPath;
    /// <summary>
    /// Starts with a backslash because setWorkPath appends it to the LocalApplicationData path with
    /// no separator.
    /// </summary>
    private const string workLocation = "\\Phd\\upgradeScripts";
    /// <summary>
    /// Positions inside the four-element array in loadDbScripts(string) that give run order:
    /// element 2 first, then 3, then 0, then 1.
    /// </summary>
    private static int preIndex = 2;
    private static int schemaIndex = 3;
    private static int dataIndex = 0;
    private static int postIndex = 1;
    /// <summary>
    /// Searched with BinarySearch in isSupportDatabase, so the constructor adds the names already
    /// in sorted order; a lookup matches only with the same letter case.
    /// </summary>
    private List<String> supportDbNames;
    protected bool skipBackup;

    public List<loggedInUser> LoggedInUsers
    {
      get { return loggedInUsers; }
    }

    public List<dbVersionNumbers> VersionNumbers
    {
      get { return versionNumbers; }
    }

    public List<dbRecoveryModel> RecoveryModels
    {
      get { return recoveryModels; }
    }

    /// <summary>
    /// The #tableName# and @ tokens are replaced as plain text in updateVersionNumber, so they are
    /// not bound SQL parameters. The merge matches any existing row whose MajorVer is not null and
    /// overwrites its four numbers. With no such row it inserts one row, so the table ends with the
    /// new version either way.
    /// </summary>
    public string versionUpdates =
"merge #tableName# as target using\r\n" +
 "     (select @majVer, @minVer, @buildNumber, @PreReleaseNumber) as \r\n" +
 "     source(majVer, minVer, buildNumber, PreReleaseNumber) on \r\n" +
 "       target.MajorVer is not null \r\n" +
 "     when matched then \r\n" +
 "       update set \r\n" +
 "         target.MajorVer = source.majVer,\r\n" +
 "         target.MinorVer = source.minVer,\r\n" +
 "     \t   target.BuildNumber = source.buildNumber,\r\n" +
 "         target.PreReleaseNumber = source.PreReleaseNumber\r\n" +
 "     when not matched then \r\n" +
 "       insert(majorVer, minorVer, buildNumber, PreReleaseNumber)  \r\n" +
 "       values(source.majVer, source.minVer, source.buildNumber, source.PreReleaseNumber); ";

    /// <summary>
    /// Builds the master connection, the data layer, the message holder and the empty lists, then
    /// records the target version string and its last dotted part.
    /// </summary>
    public upgradeBase(PhdSqlConnStrCl connStr, string dbVersion)
    {
      makeConnStr(connStr);
      // Must follow makeConnStr, which sets this.connStr, the string handed to the data layer
      // here.
      ado = phdSqlDalCl.CreatePhdSqlDal("instanceRollforward", this.connStr);
      errors = new MessagesCl();
      loggedInUsers = new List<loggedInUser>();
      recoveryModels = new List<dbRecoveryModel>();
      versionNumbers = new List<dbVersionNumbers>();

      // setup the support database names. these are the databases in the cluster 
      // that are not PHD_%.  When the search for PHD files is made these files
      // are not apart of that search unless in this list.
      supportDbNames = new List<string>();
      // Kept in ascending order (Defaults, Reports, Rules, Users) so BinarySearch in
      // isSupportDatabase finds them.
      supportDbNames.Add("PhdDefaults");
      supportDbNames.Add("PhdReports");
      supportDbNames.Add("PhdRules");
      supportDbNames.Add("PhdUsers");

      endVersionNumber = new dbVersionNumbers();
      endVersionNumber.VersionStr = dbVersion;
      // split the version number apart to load the minor, major, build and revision numbers
      int dotPos = dbVersion.LastIndexOf(".");
      string lastNumber = dbVersion.Substring(dotPos + 1);
      endVersionNumber.preReleaseNumber = Convert.ToInt32(lastNumber);
    }

    /// <summary>
    /// Runs the preparation steps in order and returns the first failure code without running the
    /// later steps. The order holds because makeWorkPath sets workPath and findScriptFiles fills
    /// upgradeFileList, and unzipScriptFiles needs both.
    /// </summary>
    protected DatabaseUpgradeEnum setup(dbVersionNumbers vn)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // check to see if other databases are in this instance
      retVal = checkForOtherDbs();
      if (retVal != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        return retVal;

      // create working folder if it does not exist
      retVal = makeWorkPath();
      if (retVal != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        return retVal;

      // Open the folder and get zip files for processing
      retVal = findScriptFiles(vn);
      if (retVal != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
        return retVal;

      // unzip the script files from the collected file list
      if (unzipScriptFiles() != 0)
      {
        errors.AddMessage(
          "The directory used to store the upgrade files does not " +
          "contain the correct number of files.  The upgrade of databases " +
          "in the instance cannot be completed.");
        retVal = DatabaseUpgradeEnum.UnzipScriptFilesFailed;
      }

      return retVal;
    }

    /// <summary>
    /// Builds a DatabaseManager for the server and connStr's database label (master), with Windows
    /// authentication or with user name and password, and maps a false CheckForOthers result to
    /// CheckForOthersFailed.
    /// </summary>
    public DatabaseUpgradeEnum checkForOtherDbs()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      DatabaseManager dbMgrForOthers;

      if (connStr.IntegratedSecurity == true)
        dbMgrForOthers = new DatabaseManager(
          connStr.SrvLabel,
          connStr.DataBaseLabel,
          false);
      else
        dbMgrForOthers = new DatabaseManager(
          connStr.SrvLabel,
          connStr.DataBaseLabel,
          connStr.UserName,
          connStr.PassW, false, false);

      if (dbMgrForOthers.CheckForOthers() == false)
        retVal = DatabaseUpgradeEnum.CheckForOthersFailed;

      return retVal;
    }

    /// <summary>
    /// Connects to dbName, opens a transaction, and runs the files in list order through
    /// ExecuteFiles, whose return value becomes the result. A thrown exception logs its message and
    /// every inner exception's message, then sets the result to 1. The transaction end and
    /// disconnect run in finally whether the run succeeds or fails. Connect sits before the try, so
    /// an exception there reaches the caller without being logged.
    /// </summary>
    protected int callTheSmo(List<string> filesInOrder, string dbName)
    {
      Trace.WriteLine("PHDwin, Begin Process Script files for upgrade of " + dbName);
      int retVal;
      PhdSmoServer smoServerAccess = createSmo(dbName);
      smoServerAccess.Connect();
      try
      {
        smoServerAccess.beginTransaction();
        retVal = smoServerAccess.ExecuteFiles(filesInOrder);
      }
      catch (Exception ex)
      {
        errors.AddMessageLog("Executing script failed. Exception message -> " + ex.Message);
        Exception innerEx = ex.InnerException;
        while (innerEx != null)
        {
          errors.AddMessageLog("Additional Messages -> " + innerEx.Message);
          innerEx = innerEx.InnerException;
        }
        retVal = 1;
        Trace.WriteLine("PHDwin, Script files for upgrade failed with " + dbName);
      }
      finally
      {
        smoServerAccess.endTransaction();
        smoServerAccess.Disconnect();
      }

      // Only a zero result traces the list of files that ran.
      if (retVal == 0)
      {
        Trace.WriteLine("PHDwin, Script files for upgrade passed for " + dbName);
        Trace.WriteLine("");
        Trace.WriteLine("PHDwin, Script files used for the upgrade.");
        for (int i = 0; i < filesInOrder.Count; i++)
        {
          Trace.WriteLine(filesInOrder[i]);
        }
        Trace.WriteLine("");
      }
      smoServerAccess = null;
      return retVal;
    }

    /// <summary>
    /// Reads the end version from an archive name by splitting on the characters '_', 'T' and 'o'
    /// and dropping empty pieces. Example: "2_18_1200_To_2_19_1300_upgradescripts" splits into 2,
    /// 18, 1200, 2, 19, 1300, upgradescripts, so pieces 3 to 5 give 2.19.1300. Any other 'T' or
    /// lowercase 'o' in the name shifts the pieces. The pre-release number is left unset.
    /// </summary>
    protected dbVersionNumbers nextVerFromFile(string currentZipFile)
    {
      dbVersionNumbers vn = new dbVersionNumbers();
      String rawFileName = Path.GetFileNameWithoutExtension(currentZipFile);
      char[] splitChars = new char[] { '_', 'T', 'o', '_' };
      string[] splitV = rawFileName.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
      vn.majorVersion = Convert.ToInt32(splitV[3]);
      vn.minorVersion = Convert.ToInt32(splitV[4]);
      vn.buildNumber = Convert.ToInt32(splitV[5]);
      return vn;
    }

    /// <summary>
    /// The match on "PhdMain" is exact and case-sensitive. That name gets the shared connStr, whose
    /// database is master; any other name gets a fresh copy from makeSmoConnStr with its database
    /// set to dbName.
    /// </summary>
    protected PhdSmoServer createSmo(string dbName)
    {
      PhdSmoServer smoServerAccess;

      // when the database name is phdMain, use the
      // same connection string as the current login
      // connection uses
      if (dbName == "PhdMain")
        smoServerAccess = new PhdSmoServer(connStr);
      else
      {
        // for all other connections, use this connection
        // string where master was replaced with the dbname
        smoServerAccess = new PhdSmoServer(
          makeSmoConnStr(dbName));
      }
      return smoServerAccess;
    }

    /// <summary>
    /// Maps backupBefore's nonzero result to BackupFailed.
    /// </summary>
    protected DatabaseUpgradeEnum runBackup(
      PhdSqlConnStrCl connstr,
      string startVerNumber,
      recoveryModelEnum rModel)
    {
      DatabaseUpgradeEnum resultStatus = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      if (backupBefore(connstr, startVerNumber, rModel) != 0)
        resultStatus = DatabaseUpgradeEnum.BackupFailed;
      return resultStatus;
    }

    /// <summary>
    /// Writes a full, non-appended backup of the database named in this connStr parameter, which
    /// hides the field of the same name. Example: label "Phd_Test" and startVer "2.18.1200.5" give
    /// the file name "upgrade_Phd_Test_2_18_1200_5.bak". An exception from either backup call is
    /// logged and returns 1.
    /// </summary>
    public int backupBefore(
      PhdSqlConnStrCl connStr,
      string startVer,
      recoveryModelEnum rModel)
    {
      int retVal = 0;
      backupDb bDb = new backupDb(connStr);

      // set the backup to a full db backup
      bDb.AppendBackup = false;
      bDb.IncrementalBackup = false;

      // set the logical backup label
      string startVerClean = startVer.Replace(".", "_");

      //	createBackup -- allows creating the logical backup structure and handles file format creation
      bDb.BackupFileName = "upgrade_" + connStr.DataBaseLabel.Trim() + "_" + startVerClean + ".bak";

      try
      {
        // CreateBackup receives true only for the simple recovery model and false for every other
        // model.
        if (rModel == recoveryModelEnum.simple)
        {
          bDb.CreateBackup(true);
        }
        else
          bDb.CreateBackup(false);

        bDb.doThebackup(false);
      }
      catch (Exception e)
      {
        errors.AddMessageLog(
          "Backup failed for " +
          connStr.DataBaseLabel.Trim() +
          " Server Error -> " + e.Message);
        retVal = 1;
      }
      return retVal;
    }

    /// load the upgrade zip files from the upgrade_scripts folder
    /// If no zip files the exit. 
    public DatabaseUpgradeEnum loadZipFiles()
    {
      DatabaseUpgradeEnum resultStatus = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

      // get directory of exe, list the zip files there
      upgradeFiles = Directory.GetFiles(Environment.CurrentDirectory, "*upgradescripts.zip");
      if (upgradeFiles.Length == 0)
      {
        errors.AddMessageLog("Zip files were not found in the current directory.");
        resultStatus = DatabaseUpgradeEnum.NoZipFilesFound;
      }
      else
        resultStatus = fillUpgradeList();
      return resultStatus;
    }

    /// list all zip files that match the upgrade scripts name
    /// find where the current version number matches the start number
    /// and add all of the rest of the files for the upgrade
    public DatabaseUpgradeEnum findScriptFiles(dbVersionNumbers vn)
    {
      DatabaseUpgradeEnum resultStatus = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      if (upgradeFileList == null)
        upgradeFileList = new List<upgradeVerNumber>();
      string searchfileStart = vn.ToString() + "_To_";
      string[] zipFileList = Directory.GetFiles(Directory.GetCurrentDirectory(), "*_upgradescripts.zip");
      if (zipFileList.Length == 0)
      {
        resultStatus = DatabaseUpgradeEnum.NoZipFilesFound;
      }
      else
      {
        fillUpgradeList(vn, zipFileList);
      }
      return resultStatus;
    }

    /// <summary>
    /// For each archive path, takes the start version text before "_To_". It keeps the archive only
    /// when that version's build number is below the application's LoginBuildLabel and the version
    /// lies in the range starting at vn and ending before endVersionNumber. Kept entries get their
    /// path and are sorted. A name without "_To_" makes IndexOf return -1, and Substring then
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public DatabaseUpgradeEnum fillUpgradeList(dbVersionNumbers vn, string[] files)
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      //we are testing the build numbers for certain cases
      //we can skip because our build is already above the range of upgrades
      //or we can upgrade because our build is in the range of our upgrades.

      string nextWord = string.Empty;

      string currentBuildNumber = UIResources.LoginBuildLabel;
      int iCurrentBuildNum = buildNumToInt(currentBuildNumber);

      if (upgradeFileList == null)
        upgradeFileList = new List<upgradeVerNumber>();

      upgradeVerNumber startVer;
      upgradeVerNumber endVersion;
      setupControlVersions(out startVer, out endVersion, vn);
      for (int i = 0; i < files.Length; i++)
      {
        // get the file name from the returned path
        string fileNameOnly = Path.GetFileName(files[i]);
        // index to the end of 2.xx.xxxx in 2.xx.xxxx_To_2.xx.xxx_upgreadescripts.zip
        int index = fileNameOnly.IndexOf("_To_");
        nextWord = fileNameOnly.Substring(0, index);
        // Example: "2_18_1200_To_2_19_1300_upgradescripts.zip" gives nextWord "2_18_1200" and
        // build 2181200. With a label of "2.19.1300.5" the application build is 2191300, so this
        // file passes to the range check.
        if (processFile(nextWord, iCurrentBuildNum))
        {
          upgradeVerNumber userUpgTypeOf = fillDbVersionStruc(nextWord);

          if (InRange(startVer, endVersion, userUpgTypeOf))
          {
            userUpgTypeOf.filePath = files[i];
            upgradeFileList.Add(userUpgTypeOf);
          }
        }
      }
      upgradeFileList.Sort();
      return retVal;
    }

    /// <summary>
    /// Copies major, minor and build from vn into the range start and from endVersionNumber into
    /// the range end; the pre-release number plays no part.
    /// </summary>
    private void setupControlVersions(out upgradeVerNumber startVer, out upgradeVerNumber endVersion, dbVersionNumbers vn)
    {
      startVer = new upgradeVerNumber();

      // start version of the application
      startVer.majVer = vn.majorVersion;
      startVer.minVer = vn.minorVersion;
      startVer.bldNumber = vn.buildNumber;

      // version of the current script to run
      endVersion = new upgradeVerNumber();
      endVersion.majVer = endVersionNumber.majorVersion;
      endVersion.minVer = endVersionNumber.minorVersion;
      endVersion.bldNumber = endVersionNumber.buildNumber;
    }

    /// <summary>
    /// Half-open range under upgradeVerNumber.CompareTo: the start version counts as inside, the
    /// end version does not.
    /// </summary>
    private bool InRange(upgradeVerNumber sver, upgradeVerNumber ever, upgradeVerNumber currVer)
    {
      bool retVal = false;
      if (currVer.CompareTo(sver) >= 0 &&
          currVer.CompareTo(ever) < 0)
        retVal = true;
      return retVal;
    }

    /// <summary>
    /// Same selection as the two-argument overload over the upgradeFiles array, but with no start
    /// or end version check, so every archive whose start build is below the application build is
    /// kept.
    /// </summary>
    public DatabaseUpgradeEnum fillUpgradeList()
    {
      DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      upgradeVerNumber nextUpgrade;
      int indexOfStart;

      //we are testing the build numbers
      //we can skip because our build is already above the range of upgrades
      //or we can upgrade because our build is in the range of our upgrades.

      string nextWord = string.Empty;

      string currentBuildNumber = UIResources.LoginBuildLabel;
      int iCurrentBuildNum = buildNumToInt(currentBuildNumber);

      if (upgradeFileList == null)
        upgradeFileList = new List<upgradeVerNumber>();

      for (int i = 0; i < upgradeFiles.Length; i++)
      {
        string fileNameOnly = Path.GetFileName(upgradeFiles[i]);
        indexOfStart = fileNameOnly.IndexOf("_To_");
        nextWord = fileNameOnly.Substring(0, indexOfStart);
        if (processFile(nextWord, iCurrentBuildNum))
        {
          nextUpgrade = fillDbVersionStruc(nextWord);
          nextUpgrade.filePath = upgradeFiles[i];
          upgradeFileList.Add(nextUpgrade);
        }
      }
      upgradeFileList.Sort();
      return retVal;
    }

    /// <summary>
    /// Drops the text after the last dot, then removes the separators and parses what remains.
    /// Example: "2.19.1300.5" gives "2.19.1300" and then 2191300; "2_18_1200" gives 2181200. A
    /// string with neither a dot nor an underscore leaves noDots empty and returns 0, as does any
    /// text TryParse rejects, including values beyond Int32 range.
    /// </summary>
    public int buildNumToInt(string bldNum)
    {
      int bNum = 0;
      string noDots = string.Empty;

      if (bldNum.Contains("."))
      {
        int lastDot = bldNum.LastIndexOf(".");
        bldNum = bldNum.Substring(0, lastDot);
        noDots = bldNum.Replace(".", "");
      }
      if (bldNum.Contains("_"))
      {
        noDots = bldNum.Replace("_", "");
      }

      int.TryParse(noDots, out bNum);
      return bNum;
    }

    /// <summary>
    /// Strictly less than: a start build equal to the application build is not processed.
    /// </summary>
    public bool processFile(string bldNum, int appBuildNumber)
    {
      bool processIt;
      int buildNumber;
      buildNumber = buildNumToInt(bldNum);
      if (buildNumber < appBuildNumber)
        processIt = true;
      else
        processIt = false;
      return processIt;
    }

    /// <summary>
    /// Splits on '_' into major, minor and build. Example: "2_18_1200" gives 2, 18 and 1200. Fewer
    /// than three parts throws IndexOutOfRangeException and non-numeric parts throw
    /// FormatException.
    /// </summary>
    private upgradeVerNumber fillDbVersionStruc(string numberStr)
    {
      upgradeVerNumber retVal = new upgradeVerNumber();

      var dotCode = numberStr.Split('_');
      retVal.majVer = Convert.ToInt32(dotCode[0]);
      retVal.minVer = Convert.ToInt32(dotCode[1]);
      retVal.bldNumber = Convert.ToInt32(dotCode[2]);
      return retVal;
    }

    protected void setWorkPath()
    {
      // returns AppData location then appends config data to path
      workPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + upgradeBase.workLocation;
    }

    /// <summary>
    /// Returns success at once when the folder exists. Otherwise CreateDirectory builds any missing
    /// parent folders, and a failure is logged as CreateWorkDirFailed.
    /// </summary>
    protected DatabaseUpgradeEnum makeWorkPath()
    {
      DatabaseUpgradeEnum resultStatus = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
      setWorkPath();
      if (Directory.Exists(workPath) == true)
        return resultStatus;

      try
      {
        Directory.CreateDirectory(workPath);
      }
      catch (Exception ex)
      {
        errors.AddMessageLog("Creating working directories failed. " + ex.Message);
        resultStatus = DatabaseUpgradeEnum.CreateWorkDirFailed;
      }
      return resultStatus;
    }

    /// <summary>
    /// Empties workPath, then copies each selected archive into it and passes the original archive
    /// path to the unzip call with workPath as the target. The top level of workPath must then hold
    /// each archive copy plus twenty files per archive. Example: 2 archives need 2 × 20 + 2 = 42
    /// files. Any other count, or a caught exception, returns 1.
    /// </summary>
    protected int unzipScriptFiles()
    {
      int retVal = 0;
      int numScriptFiles;
      PhdZipFiles zipFiles = new PhdZipFiles();

      // marked read-only files still get deleted
      cleanWorkDir(workPath);

      try
      {
        for (int i = 0; i < upgradeFileList.Count; i++)
        {
          // copy the upgrade zip file to work directory
          File.Copy(upgradeFileList[i].filePath,
                    workPath + "\\" + Path.GetFileName(upgradeFileList[i].filePath));

          // unzip the upgrade file to the working directory
          zipFiles.UnZipFileToDirectory(workPath, workPath, upgradeFileList[i].filePath, "");
        }

        string[] files = Directory.GetFiles(workPath, "*.*");
        numScriptFiles = upgradeFileList.Count;
        if (files.Length != (numScriptFiles * 20) + numScriptFiles)
          retVal = 1;
      }
      catch (Exception ex)
      {
        errors.AddMessageLog("Unzip of script files failed. " + ex.Message);
        retVal = 1;
      }

      return retVal;
    }

    /// <summary>
    /// Deletes every file after resetting its attributes, since read-only files refuse deletion. It
    /// empties each subfolder recursively before deleting it, because DirectoryInfo.Delete without
    /// the recursive flag needs an empty folder. The folder itself is kept.
    /// </summary>
    protected void cleanWorkDir(string FolderName)
    {
      DirectoryInfo dir = new DirectoryInfo(FolderName);

      foreach (FileInfo fi in dir.GetFiles())
      {
        fi.Attributes = FileAttributes.Normal;
        fi.Delete();
      }

      foreach (DirectoryInfo di in dir.GetDirectories())
      {
        cleanWorkDir(di.FullName);
        di.Delete();
      }
    }

    /// <summary>
    /// load the scrips found in the scrip directory
    /// load from the directory list into a 
    /// structure with the scripts in the order
    /// required by SSDT deployment scipts
    /// </summary>
    /// <param name="dbLabel"></param>
    /// <returns></returns>
    protected List<String> loadDbScripts(string dbLabel)
    {
      List<string> filesInOrder = new List<string>();

      // 4 scripts found create list of files in the ssdt required order
      string[] scriptFiles = Directory.GetFiles(workPath, dbLabel);

      if (scriptFiles.Length == 4)
      {
        filesInOrder.Add(scriptFiles[preIndex]);
        filesInOrder.Add(scriptFiles[schemaIndex]);
        filesInOrder.Add(scriptFiles[dataIndex]);
        filesInOrder.Add(scriptFiles[postIndex]);
      }
      else
      {
        errors.AddMessageLog("The four required script files were not found.");
      }
      return filesInOrder;
    }

    /// load the scripts from the directory in the order specified by SSDT
    /// pre-script, schema creation, data updates, post-script
    public List<string> loadDbScripts(string dbLabel, string versionStr)
    {
      List<string> filesInOrder = new List<string>();
      string scheFile = dbLabel.Trim() + "_Schema_" + versionStr.Replace(".", "_") + "*.sql";
      string[] scriptFiles = Directory.GetFiles(workPath, scheFile.Trim());

      if (scriptFiles == null || scriptFiles.Length == 0)
      {
        errors.AddMessageLog("Reading the Schema upgrade script failed.");
        return null;
      }
      else
        filesInOrder.Add(scriptFiles[0]);

      string dataFile = dbLabel.Trim() + "_Data_" + versionStr.Replace(".", "_") + "*.sql";
      scriptFiles = Directory.GetFiles(workPath, dataFile.Trim());
      if (scriptFiles == null || scriptFiles.Length == 0)
      {
        errors.AddMessageLog("Reading the Data upgrade script failed.");
        return null;
      }
      else
        filesInOrder.Add(scriptFiles[0]);

      // get the end version number from one of the sql scripts, 
      // they all contain the number of the this maJor.minor.build
      string nn = Path.GetFileNameWithoutExtension(filesInOrder[1]);
      string endVer;
      int iTo = nn.IndexOf("_To_");
      // Example: "PhdRules_Data_2_18_1200_To_2_19_1300" has "_To_" at index 22, so endVer becomes
      // "2_19_1300".
      endVer = nn.Substring(iTo + 4);

      string preFile = dbLabel.Trim() + "_Pre_" + endVer;
      scriptFiles = Directory.GetFiles(workPath, preFile + "*.sql");
      if (scriptFiles == null || scriptFiles.Length == 0)
      {
        errors.AddMessageLog("Reading the Pre-Sql upgrade script failed.");
        return null;
      }
      else
        filesInOrder.Insert(0, scriptFiles[0]);

      string postFile = dbLabel.Trim() + "_Post_" + endVer;
      scriptFiles = Directory.GetFiles(workPath, postFile + "*.sql");
      if (scriptFiles == null || scriptFiles.Length == 0)
      {
        errors.AddMessageLog("Reading the Post-Sql upgrade script failed.");
        return null;
      }
      else
        filesInOrder.Add(scriptFiles[0]);

      return filesInOrder;
    }

    /// <summary>
    /// Fills versionUpdates with tableName and vn's four numbers as literal text. Example: vn
    /// 2.19.1300.0 yields "select 2, 19, 1300, 0". The statement runs on ado, which was built from
    /// the master connection string. The connection is opened only if it is not already open and
    /// closed only when this call opened it. There is no try block, so an exception from
    /// ExecuteNonQuery reaches the caller. The return value is 0 whenever the method returns.
    /// </summary>
    protected int updateVersionNumber(string tableName, dbVersionNumbers vn)
    {
      int retVal = 0;
      bool isOurConnection = false;

      if (ado.State != ConnectionState.Open)
      {
        ado.openConnection();
        isOurConnection = true;
      }
      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      string updateStr = versionUpdates.Replace("#tableName#", tableName);
      updateStr = updateStr.Replace("@majVer", vn.majorVersion.ToString());
      updateStr = updateStr.Replace("@minVer", vn.minorVersion.ToString());
      updateStr = updateStr.Replace("@buildNumber", vn.buildNumber.ToString());
      updateStr = updateStr.Replace("@PreReleaseNumber", vn.preReleaseNumber.ToString());
      ado.CmdText = updateStr;
      ado.ExecuteNonQuery();
      ado.CloseReader();
      if (ado.State != ConnectionState.Closed)
      {
        if (isOurConnection)
          ado.closeConnection();
      }
      return retVal;
    }

    /// copy the existing connection string making master the db value
    /// and opens the existing connection
    private void makeConnStr(PhdSqlConnStrCl connStr)
    {
      // verify the connection string for the login connection, this connection
      // string is used by the logging and by the actual login.
      // Login can change the database name, if so this connection string has to be changed 
      this.connStr = new PhdSqlConnStrCl();

      // load only data checked by connectionString.cs
      // tests to veirify valid network id, database and password
      // substitute particular database names when needed at run time0
      this.connStr.SrvLabel = connStr.SrvLabel;
      this.connStr.DataBaseLabel = "master";
      this.origDatabaseName = connStr.DataBaseLabel;
      this.connStr.IntegratedSecurity = connStr.IntegratedSecurity;
      this.connStr.UserName = connStr.UserName;
      this.connStr.PassW = connStr.PassW;
    }



    /// create a new SMO connection string from
    /// the dbName string in the argument list.
    /// Copy the old ID and Password from the original connection.
    private PhdSqlConnStrCl makeSmoConnStr(string dbName)
    {
      PhdSqlConnStrCl newConn = new PhdSqlConnStrCl();

      // copy the existing data to the new
      newConn.SrvLabel = connStr.SrvLabel;
      newConn.DataBaseLabel = dbName;
      newConn.IntegratedSecurity = connStr.IntegratedSecurity;
      if (connStr.IntegratedSecurity == false)
      {
        // there is no way to change the label in the connectionInformation class
        newConn.UserName = connStr.UserName;
        newConn.PassW = connStr.PassW;
      }
      return newConn;
    }



    #region database permission tests

    /// user is SA or DB creator then pass
    /// otherwise check for explicit permission
    /// if not then exit with exclusive message
    public bool HasBackuPermission()
    {
      bool retVal = false;

      DbPermissions dpermission;

      if (connStr.IntegratedSecurity == true)
        dpermission = new DbPermissions(
          connStr.SrvLabel,
          connStr.DataBaseLabel);
      else
        dpermission = new DbPermissions(
          connStr.SrvLabel,
          connStr.DataBaseLabel,
          connStr.UserName,
          connStr.PassW);

      retVal = isSysAdmin(dpermission);

      if (retVal == false)
      {
        // check for db_creator if not check for explicit
        // backup permission, if no permission then no backup
        retVal = isDbCreator(dpermission);
        if (retVal == false)
          retVal = hasExplicitBackupPermission();
      }

      if (retVal == false)
        errors.AddMessageLog("User does not have backup permission.");

      return retVal;
    }

    /// <summary>
    /// Calls the phdDefaults.corp.backupPermission procedure on ado. With no rows the answer stays
    /// false. An exception is logged and gives false, and the connection is closed in finally
    /// whenever it is not already closed.
    /// </summary>
    public bool hasExplicitBackupPermission()
    {
      string retValIndicator;
      bool hasPermission = false;

      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;

      string procName = "phdDefaults.corp.backupPermission";
      ado.CmdText = procName;

      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read())
        {
          retValIndicator = ado.GetString(0).Trim();
          // A row with an empty indicator stops the loop with no permission. A row with a
          // non-empty indicator grants permission.
          if (retValIndicator == null ||
              retValIndicator == string.Empty)
          {
            hasPermission = false;
            break;
          }
          else
            hasPermission = true;
        }
      }
      catch (Exception exErr)
      {
        errors.AddMessageLog(
          "Read of explicit backup permission failed.  Server Error -> " +
           exErr.Message);
        hasPermission = false;
      }
      finally { if (ado.State != ConnectionState.Closed)ado.closeConnection(); }

      return hasPermission;
    }

    private bool isSysAdmin(DbPermissions permission)
    {
      return permission.IsUserSysAdmin();
    }

    private bool isDbCreator(DbPermissions permission)
    {
      return permission.isDbCreator();
    }
    #endregion

    /// <summary>
    /// Initial load of the logged in users from the phd databases
    /// </summary>
    protected void readLoggedInUsers()
    {
      ado.clearParameters();
      ado.AddInOutputParameter<Int32>("inNotUsed", 0);
      ado.CmdType = CommandType.Text;
      ado.CmdText =
        " -- exclude the four support databases because they do not\r\n" +
        "          -- have logged in users\r\n" +
        "          declare @excludeTables table(dbName sysname not null);\r\n" +
        "              insert into @excludeTables(dbName)\r\n" +
        "          values('PhdReports'), ('PhdDefaults'), ('PhdRules'), ('PhdUsers')\r\n\r\n" +
        "         -- iterate over the list of databases and load any logged in users\r\n" +
        "         -- exclude any databases that do not contain the PHD prefix\r\n" +
        "         declare dbCursor cursor fast_forward read_only local for\r\n" +
        "         select d.name, d.recovery_model\r\n" +
        "         from sys.databases d\r\n" +
        "         where d.database_id > 4 and\r\n" +
        "               d.name like('phd%') and\r\n" +
        "               not exists(select et.dbName from @excludeTables et where et.dbName = d.name);\r\n\r\n" +
        "         --table to hold the result set\r\n" +
        "         create table #loggedInTable(userId int not null, userName nchar(60) not null, dbName sysname not null);\r\n\r\n" +
        "        declare @errMsg varchar(max), \r\n" +
        "                @recoveryModel smallint,\r\n" +
        "                @dbName sysname,\r\n" +
        "          @loggedInSql nvarchar(max), \r\n" +
        "          @loggedInSqlHolder nvarchar(max) =\r\n" +
        "          'insert into #loggedInTable (userId, userName, dbName)\r\n" +
        "           select liu.UserId, u.Label, @dbName\r\n" +
        "           from #dbName#.PhdUser.LoggedInUsers liu\r\n" +
        "           inner join phdUsers.PhdUser.Users u on\r\n" +
        "             u.UserId = liu.UserId; ';\r\n\r\n" +
        "        begin try\r\n" +
        "      \r\n" +
        "          --open and read\r\n" +
        "          open dbCursor;\r\n" +
        "      \r\n" +
        "            fetch next from dbCursor into\r\n" +
        "              @dbName, @recoveryModel;\r\n" +
        "      \r\n" +
        "            while (@@FETCH_STATUS = 0) begin\r\n" +
        "      \r\n" +
        "              set @loggedInSql = replace(@loggedInSqlHolder, '#dbName#', @dbName);\r\n" +
        "              exec sys.sp_executesql @loggedInSql, N'@dbName nchar(60)', @dbname;\r\n" +
        "      \r\n" +
        "            fetch next from dbCursor into\r\n" +
        "              @dbName, @recoveryModel;\r\n" +
        "      \r\n" +
        "            end; -- while loop\r\n" +
        "        \r\n" +
        "          close dbCursor;\r\n" +
        "          deallocate dbCursor;\r\n" +
        "      \r\n" +
        "          --read the temp table for the results         \r\n" +
        "           select distinct lit.userId, lit.userName, lit.dbName         \r\n" +
        "           from #loggedInTable lit\r\n" +
        "          \r\n" +
        "        end try\r\n" +
        "      \r\n" +
        "        begin catch\r\n" +
        "      \r\n" +
        "          close dbCursor;\r\n" +
        "          deallocate dbCursor;\r\n" +
        "      \r\n" +
        "          set @errMsg = 'Cannot load the list of databases and users. Server Error -> ' + error_message();\r\n" +
        "          raiserror(@errMsg, 16, 1);\r\n" +
        "      \r\n" +
        "         end catch;\r\n";

      // Starts from an empty list so repeated calls do not accumulate rows.
      if (loggedInUsers == null)
        loggedInUsers = new List<loggedInUser>();
      else
        loggedInUsers.Clear();
      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read())
        {
          loggedInUser liu = new loggedInUser();
          liu.userid = ado.GetInt32(0);
          liu.userName = ado.GetString(1).Trim();
          // Removes "Phd_" wherever it appears in the name, case-sensitively. Example: "Phd_Test"
          // becomes "Test".
          liu.dbName = ado.GetString(2).Trim().Replace("Phd_", "");
          loggedInUsers.Add(liu);
        }
      }
      catch (Exception e)
      {
        // Unlike the other readers, a failure here is rethrown with the original as the inner
        // exception rather than added to errors.
        throw new Exception("Unable to read the logged in users.", e);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }

    /// <summary>
    /// Reloads recoveryModels with the name and recovery model of every database with database_id
    /// above 4 whose name matches phd%. Rows come sorted by name, so updateRecoveryModel's binary
    /// search can work on the list. The connection is opened and closed only when this call found
    /// it closed. A failure is logged and returns 1.
    /// </summary>
    public int readRecoveryModels()
    {
      int retVal = 0;
      bool myOwnConnectionField = false;

      ado.clearParameters();
      ado.AddInputParameter<Int32>("inNotUsed", 0);
      ado.CmdType = CommandType.Text;
      ado.CmdText = "select d.name, d.recovery_model \r\n" +
                    "      from sys.databases d\r\n" +
                    "      where d.database_id > 4 and \r\n" +
                    "             d.name like('phd%')\r\n" +
                    "      order by d.name;";

      recoveryModels.Clear();

      try
      {
        if (ado.State != ConnectionState.Open)
        {
          ado.openConnection();
          myOwnConnectionField = true;
        }
        ado.ExecuteReader();

        while (ado.Read())
        {
          dbRecoveryModel rm = new dbRecoveryModel();
          rm.dbName = ado.GetString(0).Trim();
          // sys.databases stores recovery_model as tinyint, so the value is read with GetByte
          // before the cast to recoveryModelEnum.
          rm.recoveryModel = (recoveryModelEnum)ado.GetByte(1);
          recoveryModels.Add(rm);
        }
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Unable to load the recovery models. " + e.Message);
        retVal = 1;
      }
      finally
      {
        if (myOwnConnectionField == true &&
            ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }

      return retVal;
    }

    /// <summary>
    /// Builds a dynamic query with one union-all branch per database matching 'Phd[_]%', where the
    /// brackets make the underscore literal. It then adds fixed branches for the four support
    /// databases, each reading its own PhdVersion table, and orders the rows by major, minor and
    /// build. Each row becomes a dbVersionNumbers entry marked backupRequired when the target
    /// version is higher. Recovery models are then copied in from recoveryModels. Failures are
    /// logged and return 1.
    /// </summary>
    public int readVersionNumbers()
    {
      bool myOwnConnectionField = false;
      int retVal = 0;
      dbVersionNumbers vn;
      upgradeVerNumber cVer = new upgradeVerNumber();

      versionNumbers.Clear();
      ado.clearParameters();
      ado.CmdType = CommandType.Text;
      ado.CmdText = "/* reads the version numbers from all databases in an instance\r\n" +
        "     builds a string with the main databases and then adds the support \r\n" +
        "\t database names to the string, note the union all in the strings\r\n" +
        "\t called by the instance roll forward so any mixed datbase versions\r\n" +
        "\t in the instance can be handled. */\r\n\r\n" +
        "  declare @command varchar(1000),\r\n" +
        "          @dbName sysname,\r\n" +
        "  \u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002@versionQuery nvarchar(max),\r\n" +
        "  \u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002@holder nvarchar(max),\r\n" +
        "  \u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002\u2002@actualQuery nvarchar(max) =\r\n" +
        "  'select ''#dbName#'', rtrim(pv.MajorVer) + ''.'' + rtrim(pv.MinorVer) + ''.'' + rtrim(pv.BuildNumber) + ''.'' + rtrim(pv.preReleaseNumber),\r\n" +
        "cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int), cast(pv.preReleaseNumber as int)\r\n" +
        "from #dbName#.dbo.PhdVersion pv\r\n" +
        "union all ';\r\n" +
        "  declare dbCursor cursor read_only local fast_forward for\r\n" +
        "  select d.name\r\n" +
        "  from sys.databases d\r\n" +
        "  where d.name like('Phd[_]%');\r\n" +
        "  -- make sure it is not null at the start\r\n" +
        "  set @versionQuery = ''\r\n" +
        "  open dbCursor\r\n" +
        "  fetch next from dbCursor into @dbName;\r\n" +
        "  while (@@FETCH_STATUS = 0) begin\r\n" +
        "    set @holder = @actualQuery;\r\n" +
        "    set @holder = replace(@holder, '#dbName#', @dbName)\r\n" +
        "    set @versionQuery = @versionQuery + @holder;\r\n" +
        "\u2002\u2002\u2002\u2002\u2002\u2002fetch next from dbCursor into @dbName;\r\n" +
        "  end;\r\n" +
        "  close dbCursor;\r\n" +
        "  deallocate dbCursor;\r\n\r\n" +
        "  set @versionQuery = @versionQuery +\r\n" +
        "  'select ''PhdReports'', rtrim(pv.MajorVer) + ''.'' + rtrim(pv.MinorVer) + ''.'' + rtrim(pv.BuildNumber) + ''.'' + rtrim(pv.preReleaseNumber),\r\n" +
        "cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int), cast(pv.preReleaseNumber as int)\r\n" +
        "         from PhdReports.PhdRpt.PhdVersion pv\r\n" +
        "         union all\r\n" +
        "         select ''PhdDefaults'', rtrim(pv.MajorVer) + ''.'' + rtrim(pv.MinorVer) + ''.'' + rtrim(pv.BuildNumber) + ''.'' + rtrim(pv.preReleaseNumber),\r\n" +
        "cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int), cast(pv.preReleaseNumber as int)\r\n" +
        "         from phdDefaults.defaults.PhdVersion pv\r\n" +
        "         union all\r\n" +
        "         select ''PhdRules'', rtrim(pv.MajorVer) + ''.'' + rtrim(pv.MinorVer) + ''.'' + rtrim(pv.BuildNumber) + ''.'' + rtrim(pv.preReleaseNumber),\r\n" +
        "cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int), cast(pv.preReleaseNumber as int)\r\n" +
        "         from phdRules.imp.PhdVersion pv\r\n" +
        "         union all\r\n" +
        "         select ''PhdUsers'', rtrim(pv.MajorVer) + ''.'' + rtrim(pv.MinorVer) + ''.'' + rtrim(pv.BuildNumber) + ''.'' + rtrim(pv.preReleaseNumber),\r\n" +
        "cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int), cast(pv.preReleaseNumber as int)\r\n" +
        "         from phdUsers.PhdUser.PhdVersion pv\r\n" +
        "         order by 3, 4, 5;'\r\n\r\n" +
        "     exec sys.sp_executesql @versionQuery;";
      // The target version compared with each database row comes from endVersionNumber's major,
      // minor and build only.
      cVer.majVer = endVersionNumber.majorVersion;
      cVer.minVer = endVersionNumber.minorVersion;
      cVer.bldNumber = endVersionNumber.buildNumber;

      try
      {
        if (ado.State != ConnectionState.Open)
        {
          ado.openConnection();
          myOwnConnectionField = true;
        }

        ado.ExecuteReader();

        while (ado.Read())
        {
          vn = new dbVersionNumbers();
          // Column order of the built query is: database name, dotted version text, then major,
          // minor, build and pre-release as integers.
          vn.dbName = ado.GetString(0).Trim();
          vn.VersionStr = ado.GetString(1).Trim();
          vn.majorVersion = ado.GetInt32(2);
          vn.minorVersion = ado.GetInt32(3);
          vn.buildNumber = ado.GetInt32(4);
          vn.preReleaseNumber = ado.GetInt32(5);
          vn.originalVersion = ado.GetString(1).Trim();

          // if the version number is in range add a backup required flag
          if (inBackupRange(cVer, vn) == true)
            vn.backupRequired = true;
          else
            vn.backupRequired = false;

          // add to the list 
          versionNumbers.Add(vn);
        }

        // Runs after all rows are read; it finds recovery models only if readRecoveryModels
        // already filled recoveryModels.
        updateRecoveryModel();
      }
      catch (Exception e)
      {
        errors.AddMessageLog("Reading the version numbers failed. " + e.Message);
        retVal = 1;
      }
      finally
      {
        if (myOwnConnectionField == true && ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }

      return retVal;
    }

    /// <summary>
    /// Compares major, then minor, then build, and returns true only when the upgrade version is
    /// strictly higher. Example: target 2.19.1300 against database 2.18.1500 differs at minor (19
    /// &gt; 18), so it is true. Against 2.19.1300.3 all three parts are equal, so it is false,
    /// because the pre-release number is never compared.
    /// </summary>
    protected bool inBackupRange(upgradeVerNumber upgFile, dbVersionNumbers vn)
    {
      bool retVal = false;
      int compVal = upgFile.majVer.CompareTo(vn.majorVersion);
      if (compVal == 0)
      {
        compVal = upgFile.minVer.CompareTo(vn.minorVersion);
        if (compVal == 0)
          compVal = upgFile.bldNumber.CompareTo(vn.buildNumber);
      }
      if (compVal > 0)
        retVal = true;
      return retVal;
    }

    // reads the user zip files to see which databases need to be upgraded
    // if not within the range false is returned
    // the end version of the current zip backup has to be greater than the current 
    // database version number requiring the current upgrade to occur.
    protected bool inUpgradeRange(upgradeVerNumber upgFile, dbVersionNumbers vn)
    {
      bool retVal = false;
      int compVal = upgFile.majVer.CompareTo(vn.majorVersion);
      if (compVal == 0)
      {
        compVal = upgFile.minVer.CompareTo(vn.minorVersion);
        if (compVal == 0)
          compVal = upgFile.bldNumber.CompareTo(vn.buildNumber);
      }
      if (compVal >= 0)
        retVal = true;
      return retVal;
    }

    /// <summary>
    /// For each version entry, searches recoveryModels with a probe that carries only dbName. When
    /// found, it copies the model onto the entry; when not found, the entry's recoveryModel is left
    /// as it was.
    /// </summary>
    private void updateRecoveryModel()
    {
      int position;
      foreach (dbVersionNumbers ver in versionNumbers)
      {
        // search the recovery model list, if not found add
        // the recovery model to the version structure

        position = recoveryModels.BinarySearch(new dbRecoveryModel { dbName = ver.dbName });
        if (position >= 0)
          ver.recoveryModel = recoveryModels[position].recoveryModel;
      }

    }

    /// <summary>
    /// Exact, case-sensitive lookup in the sorted support name list; for example "phdusers" is not
    /// found while "PhdUsers" is.
    /// </summary>
    protected bool isSupportDatabase(string dbName)
    {
      bool found = false;
      if (supportDbNames.BinarySearch(dbName) >= 0)
        found = true;
      return found;
    }
  }
}
