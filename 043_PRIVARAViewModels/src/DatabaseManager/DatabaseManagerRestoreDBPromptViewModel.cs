/*
 * Dialog that proposes a name for restoring a backup and validates it before Restore can be
 * chosen. The constructor derives a starting name from the backup name and the set of names
 * already in use. Validation runs in the IDataErrorInfo indexer, which also sets the flag that
 * RestoreCanExecute reads. The command can only enable after the binding has asked for
 * DatabaseName's error. The dialog result stays Cancel unless Restore sets it to Yes and closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.DatabaseManager
{
    public class DatabaseManagerRestoreDBPromptViewModel : DialogViewModel, IDataErrorInfo
    {
        public DatabaseManagerRestoreDBPromptViewModel(IList<DatabaseViewModel> usedDatabases, string backupName)
        {
            DialogTitle = Resources.Properties.UIResources.DatabaseManagerRestoreDBTitle;
            CanResize = false;
            DefaultWidth = 500;
            // Cancel is the default, so closing the dialog any other way reports Cancel.
            DialogResult = PrivaraDialogResults.Cancel;
            DialogRightTitle = String.Empty;
            RestoreCommand = new DelegateCommand(RestoreCommandExecute, RestoreCanExecute);

            //Get set of existing databases
            _databaseNames = usedDatabases.Select(d => d.DatabaseName).ToHashSet();

            DatabaseName = backupName.GetUniqueLabel(_databaseNames, "_{0}", 60);

        }
        
        #region Properties

        private string _databaseName;
        public string DatabaseName
        {
            get { return _databaseName; }
            set
            {
                if (_databaseName == value)
                    return;

                // The equality check compares the raw value, but the stored value has spaces
                // turned into underscores. For example, "My DB" is stored as "My_DB".
                _databaseName = value.Replace(" ", "_");

                OnPropertyChanged("DatabaseName");

            }
        }


        #endregion


        #region Command: Restore
        public DelegateCommand RestoreCommand { get; }

        void RestoreCommandExecute()
        {
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        bool RestoreCanExecute()
        {
            // This returns the flag that the indexer last set. It is false until DatabaseName has
            // been validated once.
            return _isDatabaseNameValid;
        }
        #endregion



        private bool IsValidDatabaseLabel(string lbl)
        {
            // Only letters, digits, whitespace and '_' are kept, so any other character makes the
            // filtered copy differ. For example, "db-1" becomes "db1" and the label is rejected.
            var validLbl = new string(lbl.Where(c => char.IsLetter(c) || char.IsNumber(c) || char.IsWhiteSpace(c) || c == '_').ToArray());
            if (lbl != validLbl)
                return false;
            return true;
        }


        #region IDataErrorInfo and Validation
        /// <summary>
        /// Starting as false keeps Restore disabled until validation has run.
        /// </summary>
        private bool _isDatabaseNameValid = false;
        private HashSet<string> _databaseNames;

        /// <summary>
        /// There is no object-level error; messages come only per property.
        /// </summary>
        public string Error => "";
        public string this[string columnName] {
            get {
                var result = String.Empty;
                // The checks run in order (empty, then bad characters, then already in use) and
                // only the first failure is reported. The in-use check uses the set's default
                // comparer, which is case-sensitive.
                if (columnName == "DatabaseName")
                {
                    if (String.IsNullOrEmpty(DatabaseName))
                    {
                        result = Resources.Properties.UIResources.DatabaseManagerDBNameRequired;
                        _isDatabaseNameValid = false;
                    }
                    else if (!IsValidDatabaseLabel(DatabaseName))
                    {
                        result = Resources.Properties.UIResources.DatabaseManagerInvalidDBName;
                        _isDatabaseNameValid = false;
                    }
                    else if (_databaseNames.Contains(DatabaseName))
                    {
                        result = Resources.Properties.UIResources.DatabaseManagerUniqueDBName;
                        _isDatabaseNameValid = false;
                    }
                    else
                    {
                        _isDatabaseNameValid = true;
                    }
                }

                return result;
            }
        }
        #endregion
    }
}
