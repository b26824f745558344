/*
 * Holds the state of a database deployment window and drives two background jobs: fetching the
 * server's database names and running the deployment. The server, authentication, username and
 * password setters restart the name fetch. RunCommand builds PackageExecutorOptions from the
 * current fields and passes them to an IDeploymentExecutor, whose progress reports come back
 * through SetStatus into the log and progress bar. The deploy task and its CancellationTokenSource
 * define DeploymentRunning, and task continuations record the outcome and clear that state. Every
 * setter raises PropertyChanged unconditionally, and derived classes extend OnPropertyChanged to
 * notify dependents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DatabasePackage;

namespace Package.UI
{
    /// <summary>
    /// The Description attributes give the display text for each mode; Integrated is value zero, so
    /// it is also the default of the unset field.
    /// </summary>
    public enum AuthenticationType
    {
        [Description("Windows Authentication")]
        Integrated,
        [Description("SQL Server Authentication")]
        SqlServer
    }

    public class WindowModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts in create mode, so DatabaseName initially reads CreateDatabaseName.
        /// </summary>
        private bool m_MakeDatabase = true;
        public WindowModel(IDeploymentExecutor deploymentExecutor,
                           IDatabaseNameListProvider databaseNameListProvider,
                           IFileNamePicker fileNamePicker)
        {
            m_DeploymentExecutor = deploymentExecutor;
            m_DatabaseNameListProvider = databaseNameListProvider;
            m_FileNamePicker = fileNamePicker;

            // Run is gated by CanRun; Cancel is available only while a deploy task reference is
            // held, and that reference is cleared by CancelDeployment or the final continuation.
            m_RunCommand = new RelayCommand(RunDeployment, CanRun);
            m_CancelCommand = new RelayCommand(CancelDeployment, () => m_DeployTask != null);
            // Each browse command passes the current file name to the picker and stores the result
            // through the property setter, so a blank result becomes null.
            m_BrowsePreDeployScriptCommand = new RelayCommand(() =>
                    { PreDeployScriptFilename = m_FileNamePicker.PickFileName(PreDeployScriptFilename); }, null);
            m_BrowsePostDeployScriptCommand = new RelayCommand(() =>
                    { PostDeployScriptFilename = m_FileNamePicker.PickFileName(PostDeployScriptFilename); }, null);
            m_BrowseCustomCreationScriptCommand = new RelayCommand(() =>
                    { CustomCreationScriptFilename = m_FileNamePicker.PickFileName(CustomCreationScriptFilename); }, null);

            // Progress reports from the executor are routed into SetStatus.
            m_Progress = new RelayProgress<ProgressStatus>(SetStatus);
        }

        /// <summary>
        /// Example: with ServerName "srv", create mode, CreateDatabaseName "db", Integrated auth
        /// and nothing running, it returns true. The same inputs in SqlServer mode with an empty
        /// Password return false.
        /// </summary>
        private bool CanRun()
        {
            // While a name-list fetch is outstanding, upgrade mode cannot run but create mode can.
            bool shouldFetchNames = m_DatabaseNameListTask != null;
            if (shouldFetchNames && !MakeDatabase)
                return false;

            bool usernameAndPasswordRequirementSatisfied = AuthenticationType == AuthenticationType.Integrated ||
                                                           (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password));

            return !DeploymentRunning && !string.IsNullOrWhiteSpace(ServerName) && !string.IsNullOrWhiteSpace(DatabaseName) &&
                   usernameAndPasswordRequirementSatisfied;
        }

        /// <summary>
        /// This means a deploy task reference is held, not that the task is still executing.
        /// </summary>
        public bool DeploymentRunning { get { return m_DeployTask != null; } }

        /// <summary>
        /// A negative Percentage leaves the bar unchanged, and a blank Message adds nothing.
        /// Example: Percentage 40 with Message "Schema" sets the bar to 40, appends "Schema" plus a
        /// newline to the log, and makes "Schema" the last message.
        /// </summary>
        private void SetStatus(ProgressStatus status)
        {
            if (status.Percentage >= 0)
            {
                ProgressBarPercentage = status.Percentage;
            }
            if (!string.IsNullOrWhiteSpace(status.Message))
            {
                LogWindowText = LogWindowText + status.Message + "\n";
                LastLogMessage = status.Message;
            }
        }

        /// <summary>
        /// Does nothing when no deployment was started. Otherwise it signals the token and drops
        /// the references at once, so DeploymentRunning turns false before the task has stopped;
        /// the old task's continuations still run later.
        /// </summary>
        private void CancelDeployment()
        {
            if (m_DeployTaskCancel == null)
                return;

            m_DeployTaskCancel.Cancel();
            m_DeployTaskCancel = null;
            m_DeployTask = null;
            DeploymentFinishedSuccessfully = false;
            OnPropertyChanged("DeploymentRunning");
        }

        /// <summary>
        /// Posts a command CanExecute requery to the dispatcher; when there is no Application
        /// instance, nothing happens.
        /// </summary>
        private void ForceRefreshOfCanExecuteStates()
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Any current deployment is cancelled first, so at most one deploy task is tracked.
        /// </summary>
        private void RunDeployment()
        {
            CancelDeployment();

            m_DeployTaskCancel = new CancellationTokenSource();
            PackageExecutorOptions options;
            if (!TryGetOptions(out options))
                return;

            m_DeployTask = m_DeploymentExecutor.Run(options, m_Progress, m_DeployTaskCancel.Token);
            // Clears the success state left by a previous run.
            DeploymentFinishedSuccessfully = false;

            // Runs only when the task faulted, writing the inner exception to the log and the last
            // message.
            m_DeployTask.ContinueWith(task =>
            {
                Exception exception = task.Exception.InnerException;
                LogWindowText = LogWindowText + "\n" + exception;
                LastLogMessage = exception.Message;
                DatabasePackage.Package.DebugLogger.Log("Exception during deployment", exception);
                DeploymentFinishedSuccessfully = false;
            },
                    CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion |
                                            TaskContinuationOptions.NotOnCanceled |
                                            TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);

            // Runs only when the task ran to completion.
            m_DeployTask.ContinueWith(task =>
            {
                DeploymentFinishedSuccessfully = true;
            },
                    CancellationToken.None, TaskContinuationOptions.NotOnFaulted |
                                            TaskContinuationOptions.NotOnCanceled |
                                            TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);

            // Runs only when the task was cancelled.
            m_DeployTask.ContinueWith(task =>
            {
                DeploymentFinishedSuccessfully = false;
                LastLogMessage = "Cancelled";
            },
                    CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion |
                                            TaskContinuationOptions.NotOnFaulted |
                                            TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);

            // Runs for every outcome. The identity check stops a late continuation of a replaced
            // or cancelled task from clearing the references of a newer deployment. It then
            // requests a command requery and notifies DeploymentRunning.
            m_DeployTask.ContinueWith(task =>
            {
                if (m_DeployTask == task)
                {
                    m_DeployTaskCancel = null;
                    m_DeployTask = null;
                }
                ForceRefreshOfCanExecuteStates();
                OnPropertyChanged("DeploymentRunning");
            },
                    CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);
            // Raised after the continuations are attached, so bindings see DeploymentRunning true
            // for the new task.
            OnPropertyChanged("DeploymentRunning");
        }

        /// <summary>
        /// Uses the mode-dependent DatabaseName. A PackageException from the constructor is shown
        /// in a message box and returned as false, so RunDeployment returns without starting a
        /// task.
        /// </summary>
        private bool TryGetOptions(out PackageExecutorOptions options)
        {
            try
            {
                options = new PackageExecutorOptions(m_ServerName,
                                                     DatabaseName,
                                                     m_Username,
                                                     m_Password,
                                                     m_MakeDatabase,
                                                     m_CustomCreationScriptFilename,
                                                     m_PreDeployScriptFilename,
                                                     m_PostDeployScriptFilename);
            }
            catch (PackageException exc)
            {
                System.Windows.MessageBox.Show("An error occurred while starting the deployment:\n" + exc.Message);
                options = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The previous fetch is cancelled first; a blank ServerName stops there and starts no new
        /// fetch.
        /// </summary>
        private void OnServerDetailsChanged()
        {
            if (m_DatabaseNameListTaskCancel != null)
                m_DatabaseNameListTaskCancel.Cancel();

            if (string.IsNullOrWhiteSpace(ServerName))
                return;

            m_DatabaseNameListTaskCancel = new CancellationTokenSource();
            m_DatabaseNameListTask = m_DatabaseNameListProvider.GetNames(m_ServerName,
                                                                         AuthenticationType,
                                                                         Username,
                                                                         Password,
                                                                         m_DatabaseNameListTaskCancel.Token);

            // Placeholder entry shown while the fetch runs.
            DatabaseNameList = new List<string> { "<Fetching...>" };

            // The continuation uses this fetch's token, so if a newer change cancels it first, the
            // continuation is cancelled too and leaves the list alone. A faulted or cancelled
            // fetch yields an empty list.
            m_DatabaseNameListTask.ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    DatabaseNameList = task.Result;
                }
                else
                {
                    if (task.Exception != null)
                        DatabasePackage.Package.DebugLogger.Log("Exception while fetching database names", task.Exception.InnerException);
                    DatabaseNameList = new List<string>();
                }
                // Clearing the task lets CanRun allow upgrade mode again.
                m_DatabaseNameListTask = null;
            },
                    m_DatabaseNameListTaskCancel.Token, TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Current);
        }

        /// <summary>
        /// Example: "  " becomes null, while "post.sql" is returned unchanged.
        /// </summary>
        private static string WhitespaceToNull(string input)
        {
            return !string.IsNullOrWhiteSpace(input) ? input : null;
        }

        private string m_ServerName;
        private string m_CreateDatabaseName;
        private string m_UpdateDatabaseName;
        /// <summary>
        /// Non-null while a name fetch is outstanding; read by CanRun.
        /// </summary>
        private Task<List<string>> m_DatabaseNameListTask;
        private CancellationTokenSource m_DatabaseNameListTaskCancel;
        private List<string> m_DatabaseNameList;
        private AuthenticationType m_AuthenticationType;
        private string m_Username;
        private string m_Password;
        private bool m_RememberPassword;
        private string m_CustomCreationScriptFilename;
        private string m_PreDeployScriptFilename;
        private string m_PostDeployScriptFilename;
        private string m_LogWindowText;
        private int m_ProgressBarPercentage;
        /// <summary>
        /// Together with m_DeployTaskCancel, this is the state behind DeploymentRunning and the
        /// Cancel command.
        /// </summary>
        private Task m_DeployTask;
        private CancellationTokenSource m_DeployTaskCancel;
        private string m_LastLogMessage;
        private bool m_DeploymentFinishedSuccessfully;
        private readonly ICommand m_RunCommand;
        private readonly ICommand m_CancelCommand;
        private readonly ICommand m_BrowsePreDeployScriptCommand;
        private readonly ICommand m_BrowsePostDeployScriptCommand;
        private readonly ICommand m_BrowseCustomCreationScriptCommand;
        private readonly IPackageProgress<ProgressStatus> m_Progress;
        private readonly IDeploymentExecutor m_DeploymentExecutor;
        private readonly IDatabaseNameListProvider m_DatabaseNameListProvider;
        private readonly IFileNamePicker m_FileNamePicker;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null name throws instead of signalling a change to all properties. The handler is
        /// copied to a local first, so an unsubscribe between the check and the call cannot make it
        /// null.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every assignment, even of the same value, restarts the name fetch.
        /// </summary>
        public string ServerName
        {
            get { return m_ServerName; }
            set
            {
                m_ServerName = value;
                OnPropertyChanged("ServerName");
                OnServerDetailsChanged();
            }
        }

        /// <summary>
        /// CreateDatabaseName when MakeDatabase is true, otherwise UpdateDatabaseName.
        /// </summary>
        private string DatabaseName
        {
            get { return MakeDatabase ? CreateDatabaseName : UpdateDatabaseName; }
        }

        public string CreateDatabaseName
        {
            get { return m_CreateDatabaseName; }
            set
            {
                m_CreateDatabaseName = value;
                OnPropertyChanged("CreateDatabaseName");
            }
        }

        public string UpdateDatabaseName
        {
            get { return m_UpdateDatabaseName; }
            set
            {
                m_UpdateDatabaseName = value;
                OnPropertyChanged("UpdateDatabaseName");
            }
        }

        public List<string> DatabaseNameList
        {
            get { return m_DatabaseNameList; }
            set
            {
                m_DatabaseNameList = value;
                OnPropertyChanged("DatabaseNameList");
            }
        }

        public bool MakeDatabase
        {
            get { return m_MakeDatabase; }
            set
            {
                m_MakeDatabase = value;
                OnPropertyChanged("MakeDatabase");
            }
        }

        public AuthenticationType AuthenticationType
        {
            get { return m_AuthenticationType; }
            set
            {
                m_AuthenticationType = value;
                OnPropertyChanged("AuthenticationType");
                OnServerDetailsChanged();
            }
        }

        public string Username
        {
            get { return m_Username; }
            set
            {
                m_Username = value;
                OnPropertyChanged("Username");
                OnServerDetailsChanged();
            }
        }

        public string Password
        {
            get { return m_Password; }
            set
            {
                m_Password = value;
                OnPropertyChanged("Password");
                OnServerDetailsChanged();
            }
        }

        public bool RememberPassword
        {
            get { return m_RememberPassword; }
            set
            {
                m_RememberPassword = value;
                OnPropertyChanged("RememberPassword");
            }
        }

        /// <summary>
        /// Blank names are stored as null, and this field is what TryGetOptions passes on.
        /// </summary>
        public string CustomCreationScriptFilename
        {
            get { return m_CustomCreationScriptFilename; }
            set
            {
                m_CustomCreationScriptFilename = WhitespaceToNull(value);
                OnPropertyChanged("CustomCreationScriptFilename");
            }
        }

        public string PreDeployScriptFilename
        {
            get { return m_PreDeployScriptFilename; }
            set
            {
                m_PreDeployScriptFilename = WhitespaceToNull(value);
                OnPropertyChanged("PreDeployScriptFilename");
            }
        }

        public string PostDeployScriptFilename
        {
            get { return m_PostDeployScriptFilename; }
            set
            {
                m_PostDeployScriptFilename = WhitespaceToNull(value);
                OnPropertyChanged("PostDeployScriptFilename");
            }
        }

        /// <summary>
        /// Appended to by SetStatus and the fault continuation; each append replaces the whole text
        /// and raises the change again.
        /// </summary>
        public string LogWindowText
        {
            get { return m_LogWindowText; }
            set
            {
                m_LogWindowText = value;
                OnPropertyChanged("LogWindowText");
            }
        }

        public string LastLogMessage
        {
            get { return m_LastLogMessage; }
            set
            {
                m_LastLogMessage = value;
                OnPropertyChanged("LastLogMessage");
            }
        }

        public int ProgressBarPercentage
        {
            get { return m_ProgressBarPercentage; }
            set
            {
                m_ProgressBarPercentage = value;
                OnPropertyChanged("ProgressBarPercentage");
            }
        }

        /// <summary>
        /// Set false at start and on fault or cancel; set true only on successful completion.
        /// </summary>
        public bool DeploymentFinishedSuccessfully
        {
            get { return m_DeploymentFinishedSuccessfully; }
            set
            {
                m_DeploymentFinishedSuccessfully = value;
                OnPropertyChanged("DeploymentFinishedSuccessfully");
            }
        }

        public ICommand RunCommand { get { return m_RunCommand; } }
        public ICommand CancelCommand { get { return m_CancelCommand; } }
        public ICommand BrowseCustomCreationScriptCommand { get { return m_BrowseCustomCreationScriptCommand; } }
        public ICommand BrowsePreDeployScriptCommand { get { return m_BrowsePreDeployScriptCommand; } }
        public ICommand BrowsePostDeployScriptCommand { get { return m_BrowsePostDeployScriptCommand; } }
    }

    /// <summary>
    /// Returns the deployment task; the model watches its outcome through continuations and cancels
    /// it with the given token.
    /// </summary>
    public interface IDeploymentExecutor
    {
        Task Run(PackageExecutorOptions options, IPackageProgress<ProgressStatus> progress, CancellationToken token);
    }

    /// <summary>
    /// The token is cancelled when server details change again or a new fetch starts.
    /// </summary>
    public interface IDatabaseNameListProvider
    {
        Task<List<string>> GetNames(string serverName,
                                    AuthenticationType authType,
                                    string username,
                                    string password,
                                    CancellationToken token);
    }
}
