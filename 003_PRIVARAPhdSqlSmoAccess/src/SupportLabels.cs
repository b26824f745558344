/*
 * Fixed table of four support databases. Each entry gives the database name, its version table as
 * database.schema.table, and the executable name recorded for it. The static constructor fills the
 * list once, before SupportDbs is first used.
 */
using System.Collections.Generic;

namespace PRIVARA.PhdSql.SmoAccess
{
    public class SupportLabels
    {

        public string dbName { get; set; }
        public string versionTable { get; set; }
        public string newDbPath { get; set; }

        public SupportLabels(string dbName, string verLabel, string newDbPath)
        {
            this.dbName = dbName;
            this.versionTable = verLabel;
            this.newDbPath = newDbPath;
        }
    }

    public static class SupportDbs
    {
        /// <summary>
        /// Public and not read-only, so any caller can change the shared list.
        /// </summary>
        public static List<SupportLabels> dbList;

        static SupportDbs()
        {
            dbList = new List<SupportLabels>();

            dbList.Add(new SupportLabels("PhdUsers", "PhdUsers.PhdUser.PhdVersion", "NewDatabase_Users.exe"));
            dbList.Add(new SupportLabels("PhdRules", "PhdRules.imp.PhdVersion", "NewDatabase_Rules.exe"));
            dbList.Add(new SupportLabels("PhdDefaults", "PhdDefaults.defaults.PhdVersion", "NewDatabase_Defaults.exe"));
            dbList.Add(new SupportLabels("PhdReports", "PhdReports.PhdRpt.PhdVersion", "NewDatabase_Rpt.exe"));
        }
    }
}
