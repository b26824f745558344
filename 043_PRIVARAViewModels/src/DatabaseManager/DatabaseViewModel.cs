using System;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels.DatabaseManager
{
    public class DatabaseViewModel
    {
        // For Display
        public string DatabaseName { get; set; }

        // For Api Calls
        public string FullName { get; set; }

        public string Owner { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class BackupViewModel
    {
        /// <summary>
        /// Holds the name exactly as assigned; FullName is kept separately for API calls.
        /// </summary>
        private string _backupName;

        /// <summary>
        /// This property is used as the visible name of the database for user readability.
        /// </summary>
        public string BackupName
        {
            // Only the displayed name is stripped by DatabasePrefix.RemovePhdFromName, while the
            // setter keeps the raw value, so reading then writing BackupName can store the
            // shortened name.
            get => DatabasePrefix.RemovePhdFromName(_backupName);
            set => _backupName = value;
        }

        /// <summary>
        /// This property is for the FULL name of the database.
        /// This value is used in api calls where more specific database information is needed.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Date the database was created.
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}
