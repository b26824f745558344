/*
 * Holds one backup file entry, filled by dbMgrBase.readRows with a display name, full path and
 * creation date, and an empty DatabaseName.
 */
using System;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    public class BackupFiles
    {
        public string DatabaseName { get; set; }
        public string fullName { get; set; }
        public string displayName { get; set; }
        public DateTime backupDate { get; set; }
    }
}
