using System;
using System.Collections.ObjectModel;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.DatabaseManager
{
    /// <summary>
    /// The Database Manager dialog: the program's databases on the current server and the history
    /// of their backups, read from the server's catalog.
    /// </summary>
    public class DatabaseManagerViewModel : DialogViewModel
    {
        public DatabaseManagerViewModel()
        {
            DialogTitle = Resources.Properties.UIResources.DatabaseManagerTitle;
            CanResize = true;
            Databases = new ObservableCollection<DatabaseViewModel>();
            Backups = new ObservableCollection<BackupViewModel>();
            Load();
        }

        public ObservableCollection<DatabaseViewModel> Databases { get; }

        public ObservableCollection<BackupViewModel> Backups { get; }

        public string DatabasesTabHeaderText =>
            string.Format(Resources.Properties.UIResources.DatabaseManagerDBTabTitle, CurrentUserClass.Instance.ServerName);

        /// <summary>
        /// Reads the user databases whose names carry the program's prefix, and their backups.
        /// </summary>
        public void Load()
        {
            Databases.Clear();
            Backups.Clear();

            var user = CurrentUserClass.Instance;
            var connStr = new PhdSqlConnStrCl { UsePrefix = false };
            connStr.SrvLabel = user.ServerName?.TrimEnd('\\');
            connStr.DataBaseLabel = "master";
            connStr.IntegratedSecurity = user.TrustedConnection;
            connStr.UserName = user.DdUserName;
            connStr.PassW = user.DdPassword;
            var ado = PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(connStr);

            try
            {
                ado.openConnection();
                ado.CmdType = CommandType.Text;
                ado.ExecuteReader("SELECT name, ISNULL(SUSER_SNAME(owner_sid), ''), create_date FROM sys.databases " +
                                  "WHERE database_id > 4 AND name LIKE 'Phd[_]%' ORDER BY name");
                while (ado.Read())
                {
                    var name = ado.GetString(0);
                    Databases.Add(new DatabaseViewModel
                    {
                        DatabaseName = DatabasePrefix.RemovePhdFromName(name),
                        FullName = name,
                        Owner = ado.GetString(1),
                        DateCreated = ado.GetDateTime(2)
                    });
                }
                ado.closeConnection();

                ado.openConnection();
                ado.ExecuteReader("SELECT bs.database_name, bmf.physical_device_name, bs.backup_finish_date " +
                                  "FROM msdb.dbo.backupset bs JOIN msdb.dbo.backupmediafamily bmf ON bs.media_set_id = bmf.media_set_id " +
                                  "WHERE bs.database_name LIKE 'Phd[_]%' AND bs.backup_finish_date IS NOT NULL ORDER BY bs.backup_finish_date DESC");
                while (ado.Read())
                {
                    Backups.Add(new BackupViewModel
                    {
                        BackupName = ado.GetString(0),
                        FullName = ado.GetString(1),
                        DateCreated = ado.GetDateTime(2)
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "DatabaseManagerViewModel.Load", 0, ex);
                Classes.DialogService.Instance.Error(ex.Message, DialogTitle);
            }
            finally
            {
                ado.closeConnection();
            }
        }
    }
}
