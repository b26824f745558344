/*
 * Performs minor database upgrades whose changes come only from SQL scripts. CheckForMinorUpgrade
 * compares versions and, when an upgrade is due, checks ALTER permission, clears the schema cache
 * and runs the main-database upgrade through a separate upGradeDatabase, copying that object's
 * errors into this one; setEclStatus runs only when no failure code was collected. The private
 * helpers prepare a work folder, unzip minorUpgrade.zip into it, run each database's ChangeMinor
 * script inside an SMO transaction and then write the new version numbers with a MERGE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIVARA.Common;
using PRIVARA.Common.Zip;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.PhdSql.ManageDatabase
{
    #region upGradeMinor class
    /// <summary>
    /// This classes is used for minor upgrades.  Only script files are used for the actual upgrades.
    /// So the exe file being upgraded does to have to be built that same time that the files were built
    /// .  For this reason, there isn't much of the base class and the base class has to be pulled in in 
    /// this file to work correctly in version 2
    /// </summary>
    public class upGradeMinor : upGradeDatabase
    {
        private const string minorUpgradeZipName = "minorUpgrade.zip";
        /// <summary>
        /// MERGE template whose #tableName# and @ names are filled in by text replacement in
        /// minorUpdateVersionNumber. Matching on MajorVer is not null updates every existing row
        /// with a major version, and a row is inserted only when the table has none.
        /// </summary>
        public string minorVersionUpdates = @"merge #tableName# as target using
     (select @majVer, @minVer, @buildNumber, @preReleaseNumber) as 
     source(majVer, minVer, buildNumber, preReleaseNumber) on 
       target.MajorVer is not null 
     when matched then 
       update set 
         target.MajorVer = source.majVer,
         target.MinorVer = source.minVer,
     	   target.BuildNumber = source.buildNumber,
         target.PrereleaseNumber = source.preReleaseNumber
     when not matched then 
       insert(majorVer, minorVer, buildNumber, preReleaseNumber)  
       values(source.majVer, source.minVer, source.buildNumber, source.preReleaseNumber); ";


        public upGradeMinor(PhdSqlConnStrCl connStr)
            : base(connStr)
        {
        }

        /// <summary>
        /// This function only checks for the main data database.
        /// </summary>
        /// <returns></returns>
        public List<DatabaseUpgradeEnum> CheckForMinorUpgrade()
        {
            // Becomes true when any collected code is not DatabaseUpgradeSuccess, which then skips
            // setEclStatus.
            bool hitError = false;
            List<DatabaseUpgradeEnum> retVal = new List<DatabaseUpgradeEnum>();
            // fill in versions variable
            if (versions == null)
                versions = new PhdVersionClass(false);

            //
            // This matches the other places PhdSQL "checks" for upgrades.
            //
            if (versions.CompareMainVersion())
            {
                // 6/20/2018 Check to make sure that ALTER permissions exists for the user before starting the upgrade.
                if (!checkAlterDbPermission())
                {
                    // Without ALTER permission nothing is attempted and the list holds only this
                    // code.
                    retVal.Add(DatabaseUpgradeEnum.NoAlterDbPermission);
                }
                else
                {
                    // go look at the PhdSchema table to determine if we can do a minor upgrade.
                    minorUpgradeStatus minorUpgradeStatus = new minorUpgradeStatus(connStr);
                    minorUpgradeStatus.DeleteSchemaCache();

                    // Uses the main database's entry in the code version list.
                    PhdVersionStruc versStruc = versions.CodeList[(int)DbIndex.mainDb];
                    DatabaseUpgradeEnum err;
                    // A separate upGradeDatabase does the work, so its ErrorList has to be copied
                    // into this object's list afterwards.
                    upGradeDatabase ugBase = new upGradeDatabase(base.connStr);
                    err = ugBase.canMainDatabaseUpgrade(versStruc, true);
                    if (err == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                    {
                        // Runs only when the upgrade check succeeded; a failed check adds its own
                        // code instead.
                        err = ugBase.upgradeMainDatabase(false);
                        if (err != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                        {
                            retVal.Add(err);
                            for (int i = 0; i < ugBase.ErrorList.Count; ++i)
                            {
                                ErrorList.Add(ugBase.ErrorList[i]);
                            }
                        }
                    }
                    else
                    {
                        retVal.Add(err);
                    }
                }

                // Only failure codes are ever added, so an empty list means either no upgrade was
                // due or it succeeded; setEclStatus runs only in the second case.
                for (int i = 0; i < retVal.Count; ++i)
                {
                    if (retVal[i] != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                    {
                        hitError = true;
                        break;
                    }
                }
                if (!hitError)
                {
                    setEclStatus();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs the five scripts in a fixed order, users, rules, defaults, reports, then main, and
        /// keeps going after a failure so each failing database adds its own code. workPath must
        /// already hold the unzipped scripts; with no .sql file there, only NoSqlFilesFound is
        /// returned.
        /// </summary>
        private List<DatabaseUpgradeEnum> processScriptFiles()
        {
            List<DatabaseUpgradeEnum> retVal = new List<DatabaseUpgradeEnum>();
            // make sure that the workPath directory has sql files
            string[] fileList = Directory.GetFiles(workPath, "*.sql");
            if (fileList.Length != 0)
            {
                //
                // phdUsers database update
                //
                if (callTheSmoMinor(workPath + @"\phdUsersChangeMinor.sql", "phdUser.phdVersion",
                    "phdUsers", versions.CodeList[(int)DbIndex.userDb]) != 0)
                {
                    retVal.Add(DatabaseUpgradeEnum.UsersUpgradefailed);
                }

                //
                // phdRules database update
                //
                if (callTheSmoMinor(workPath + @"\phdRulesChangeMinor.sql", "imp.phdVersion",
                    "phdRules", versions.CodeList[(int)DbIndex.rulesDb]) != 0)
                {
                    retVal.Add(DatabaseUpgradeEnum.RulesUpgradefailed);
                }

                //
                // phdDefaults database update
                //
                if (callTheSmoMinor(workPath + @"\phdDefaultsChangeMinor.sql", "defaults.phdVersion",
                    "phdDefaults", versions.CodeList[(int)DbIndex.defaultsDb]) != 0)
                {
                    retVal.Add(DatabaseUpgradeEnum.DefaultssUpgradefailed);
                }

                //
                // phdReportsDB database update
                //
                if (callTheSmoMinor(workPath + @"\phdReportsChangeMinor.sql", "phdRpt.phdVersion",
                    "phdReports", versions.CodeList[(int)DbIndex.reportDb]) != 0)
                {
                    retVal.Add(DatabaseUpgradeEnum.ReportsUpgradefailed);
                }

                //
                // Main Data database update
                //
                if (callTheSmoMinor(workPath + @"\phdMainChangeMinor.sql", "dbo.phdVersion",
                      connStr.DataBaseLabel, versions.CodeList[(int)DbIndex.mainDb]) != 0)
                {
                    retVal.Add(DatabaseUpgradeEnum.MainDatabaseUpgradeFailed);
                }
            }
            else
            {
                retVal.Add(DatabaseUpgradeEnum.NoSqlFilesFound);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the script's result when the transaction reports an error, otherwise the result
        /// of the version update; processScriptFiles treats any non-zero value as failure. The
        /// version row is written before endTransaction, in the same transaction as the script.
        /// </summary>
        private int callTheSmoMinor(string fileName, string tableName, string dbName,
                                    PhdVersionStruc verNum)
        {
            PhdSmoServer smo = createSmo(dbName);
            smo.Connect();

            smo.beginTransaction();
            int rVal = smo.ExecuteFile(fileName);
            if (!smo.transactionError)
            {
                rVal = minorUpdateVersionNumber(smo, tableName, verNum);
            }
            smo.endTransaction();
            smo.Disconnect();
            smo = null;
            return rVal;
        }

        /// <summary>
        /// The work folder is emptied only when makeWorkPath reports success.
        /// </summary>
        private DatabaseUpgradeEnum setupWorkPath()
        {
            setWorkPath();
            DatabaseUpgradeEnum status = makeWorkPath();
            if (status == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                cleanWorkDir(workPath);
            }
            return status;
        }

        /// <summary>
        /// Looks for minorUpgrade.zip in the current directory only: a missing zip gives
        /// NoZipFilesFound and a zip without .sql files gives NoSqlFilesFound.
        /// </summary>
        private DatabaseUpgradeEnum unzipMinorScript()
        {
            DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            upgradeFiles =
                Directory.GetFiles(Environment.CurrentDirectory, minorUpgradeZipName);
            if (upgradeFiles.Length == 0)
            {
                retVal = DatabaseUpgradeEnum.NoZipFilesFound;
            }
            else
            {
                retVal = copyMinorZip();
            }

            if (retVal == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                PhdZipFiles zipF = new PhdZipFiles();
                // Extracts the copied zip from workPath into workPath itself, where
                // processScriptFiles looks for the scripts.
                zipF.UnZipDirectory(workPath, workPath, @"");
                string[] checkForScripts = Directory.GetFiles(workPath, "*.sql");
                if (checkForScripts.Length == 0)
                {
                    retVal = DatabaseUpgradeEnum.NoSqlFilesFound;
                }
            }
            return retVal;
        }

        private DatabaseUpgradeEnum copyMinorZip()
        {
            DatabaseUpgradeEnum retVal = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            // Overwrite is allowed so a copy left in workPath by an earlier run does not make
            // File.Copy throw.
            File.Copy(Environment.CurrentDirectory + "\\" + minorUpgradeZipName,
                      workPath + "\\" + minorUpgradeZipName, true);
            if (!File.Exists(workPath + "\\" + minorUpgradeZipName))
            {
                retVal = DatabaseUpgradeEnum.NoZipFilesFound;
            }
            return retVal;
        }

        private bool checkAlterDbPermission()
        {
            DbPermissions dbPerm;
            // Integrated security passes the name "permissions" with the connection; the DAL under
            // that name is destroyed after the check in both branches.
            if (connStr.IntegratedSecurity)
            {
                dbPerm = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel,
                                      "permissions");
            }
            else
            {
                dbPerm = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel, connStr.UserName,
                                           connStr.PassW);
            }
            bool hasAlterPermission = dbPerm.AlterDbPermissions();
            phdSqlDalCl.DestroyPhdSqlDal("permissions");
            return  hasAlterPermission; 
        }

        /// <summary>
        /// Table dbo.phdVersion and version 5, 2, 10, 0 turn the source into select 5, 2, 10, 0 and
        /// the target into merge dbo.phdVersion; the result of ExecuteCommand is returned
        /// unchanged.
        /// </summary>
        protected int minorUpdateVersionNumber(PhdSmoServer smo, string tableName,
                                               PhdVersionStruc verNumber)
        {
            string tQuery = minorVersionUpdates.Replace(@"#tableName#", tableName);
            tQuery = tQuery.Replace(@"@majVer", verNumber.MajorVer);
            tQuery = tQuery.Replace(@"@minVer", verNumber.MinorVer);
            tQuery = tQuery.Replace(@"@buildNumber", verNumber.BuildNumber);
            tQuery = tQuery.Replace(@"@preReleaseNumber", verNumber.PreRelaseNumber);
            return smo.ExecuteCommand(tQuery);
        }
    }
    #endregion
}
