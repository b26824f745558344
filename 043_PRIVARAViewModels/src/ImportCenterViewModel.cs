/*
 * Runs the import dialog for files and SQL Server sources. The constructor starts three background
 * workers that fill the project, scenario, unit, id-code and format lists, and LoadingComplete
 * then restores the saved choices from the registry. After that, a 1500 ms timer and the CanImport
 * predicate keep deciding whether the chosen source can be mapped or imported. An import runs on a
 * BackgroundWorker: .phz and .mod files go to an external converter process whose progress file
 * the timer polls, while files that ImportCanned recognises are loaded in-process. RunPreQueries
 * first records the highest product, phase-configuration and cash-template ids, so VerifyData and
 * RunPostQueries can single out rows the import added. A folder import reruns the worker once per
 * queued file and does the post-import work after the last one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using PRIVARA.Common;
using PRIVARA.Common.Utilities;
using PRIVARA.Constants;
using Caliburn.Micro;
using System.Threading;
using Infragistics;
using PRIVARA.Core;
using System.Collections.ObjectModel;
using System.Globalization;
using PRIVARA.PHD.EcoEngine;
using System.Data.SqlClient;
using PRIVARA.ViewModels.Classes;
using System.Linq;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Tables.Projects;
using System.Timers;
using PRIVARA.EventManager;
using System.ComponentModel.DataAnnotations;
using PRIVARA.ViewModels.Non_Generated_ViewModels;
using System.Data;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels;
using PRIVARA;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhaseConfig.Matching;

namespace PRIVARA.ViewModels
{
    public class ImportCenterViewModel : BaseImportCenterPropertyChangedClass
    {
        #region variables

        private const string ImportCenterTitle = "Import";
        /// <summary>
        /// These four strings are both the labels of the SeperatorList entries and the values
        /// GetLocaleSep returns, so a default separator is found by exact label match. For example,
        /// a .txt file yields the tab label, and FirstOrDefault then picks the entry with IdCodeId
        /// 2.
        /// </summary>
        private const string SepTypeComma = ", <comma>";
        private const string SepTypeTab = "  <tab>";
        private const string SepTypeSemi = "; <semicolon>";
        private const string SepTypePipe = "| <pipe>";
        /// <summary>
        /// Folder of the file handed to the converter. The progress and status files are built from
        /// it as prog&lt;pid&gt;.txt and ImpEnd&lt;pid&gt;.txt, and it stays empty until the first
        /// converter run sets it.
        /// </summary>
        string phdfiledir = "";

        /// <summary>
        /// _importInProgress stops TimerTick from re-evaluating mapping and tells CheckIfEnded and
        /// CheckTimer whether a run must be cancelled. _modOnly is set per run from the file
        /// extension. _devMode is switched on by the DEVMODE registry value in LoadingComplete.
        /// </summary>
        private bool _importInProgress, _devMode, _modOnly;
        private readonly bool startup;
        /// <summary>
        /// Highest ids, read by RunPreQueries just before a run; ids above them are treated as rows
        /// the run created. A value of zero or below makes CheckPhaseMatching and
        /// CheckCashTemplates do nothing. QuerySingleValue gives -1 when it reads no row or the
        /// query throws.
        /// </summary>
        private int MaxProdId, PrePhaseMaxId, PreCashTempMaxId;

        // Auto Fit Options
        private AutoDataToFitEnum _selectedDataToFitOption;
        private bool _overlapHistory, _allowIncliningForecast;
        private double _dm, _minBFactor, _maxBFactor;
        private int _maxYearsPastEOP;

        /// <summary>
        /// Handles opened by name in PauseDelete. Because the names are system-wide, any process
        /// opening the same names shares these events. The two importPause names carry
        /// SqlDependCtrl.GuidLabel with its dashes removed.
        /// </summary>
        private EventWaitHandle importPause, importPause_2, startUpDeletion;

        private string _fileExtensionFilter;
        /// <summary>
        /// In-process loader. CanImport asks it whether the chosen file qualifies, the canned
        /// branch of the worker configures and runs it, and CheckIfEnded sets its CancelImp flag.
        /// </summary>
        private readonly ImportCanned _canClass;

        /// <summary>
        /// Last value CanImport returned. Starting at true makes the first false result count as a
        /// change, which forces a ResolveCanMap pass. _rulename holds the canned rule type shown in
        /// ImpStatus.
        /// </summary>
        bool _oldCanImport = true;
        string _rulename = "";

        /// <summary>
        /// Queue for a folder run. It is filled with full paths, its head is copied into FileName,
        /// and each completion removes the finished entry before starting the next.
        /// </summary>
        private readonly List<string> FilesToImport;

        private bool _isMultiImport;
        /// <summary>
        /// Path saved when folder mode is switched on and restored when it is switched off.
        /// WriteSpecialStatus also writes it as the first line of the ImpEnd file.
        /// </summary>
        private string oldFileName = string.Empty;
        private string _importDirectory;

        #endregion variables

        /// <summary>
        /// The order of steps matters. ImportConnectionInfo must exist before InitializeCommands
        /// hands it MapDataCommand, and SelectedImportSettings stays null until the list workers
        /// reach LoadingComplete, so the property setters called here skip their settings updates.
        /// The startup flag makes CanImport return false while this runs.
        /// </summary>
        public ImportCenterViewModel()
        {
            // Build the lists we are going to need
            BuildDataToFitOptions();
            BuildYesNoOptions();

            // Records the current user's server for the import instance and blanks the import
            // database, both under the instance key and through the short-name overload.
            RegFunc.SetValue(@"SOFTWARE\PRIVARA Consultants\PHD\Instances\", "Import MsServerName", CurrentUser.ServerName.Trim());
            RegFunc.SetValue(@"SOFTWARE\PRIVARA Consultants\PHD\Instances\", "IMPORT DB", "");
            RegFunc.SetValue("IMPORT SERVERNAME", CurrentUser.ServerName.Trim());
            RegFunc.SetValue("IMPORT DATABASENAME", "");

            startup = true;
            _rulename = "";
            _canMap = false;
            _importInProgress = false;
            NotPhdImport = true;
            _devMode = false;
            p = null;

            LoadSelectLists();

            ImportConnectionInfo = new ImportConnectionInfo();

            MappingInfo = new MappingInfo();

            _canClass = new ImportCanned();
            IsCannedImport = false;
            AllPhzSelected = false;
            ImpAutoFit = false;

            FromMyComputerSelected = true;
            // Setting FromSqlServerSelected to false also sets IsCannedImport to true through its
            // setter, which switches ImpAutoFit on. CanImport later recomputes both flags from the
            // chosen file.
            FromSqlServerSelected = false;

            FilesToImport = new List<string>();

            // InitTimer only builds the timer and runs one ResolveCanMap pass. The timer starts
            // ticking in LoadingComplete.
            InitializeCommands();
            InitTimer();
            startup = false;

            ImportOptions = new ImportOptionsViewModel();
            // Reads the auto-fit values from the database synchronously, so the constructor waits
            // on that query.
            GetDefaultAutoFitOptions();
            // Usually false at this point, since no file is chosen yet. If an earlier pass already
            // allowed mapping, the auto-fit values just loaded are pushed into MappingInfo.
            if (CanMap)
                UpdateMappingInfo();
        }

        private void InitializeCommands()
        {
            MapDataCommand = new DelegateCommand(MapData);

            ImportCommand = new DelegateCommand(ImportData, CanImport);
            PickFileCommand = new DelegateCommand(PickFile, CanPickFile);
            PickDirCommand = new DelegateCommand(PickDir, CanPickDir);

            ImportConnectionInfo.MapCommand = MapDataCommand;
        }

        /// <summary>
        /// Callback run after the user picks a file and at the end of LoadingComplete, even when
        /// loading throws, so a view can react to a newly set path.
        /// </summary>
        public System.Action ImportPathLoadedAction { get; set; }

        #region Actions

        #region MapData

        public DelegateCommand MapDataCommand { get; private set; }

        /// <summary>
        /// Prepares mapping of a source that is neither canned nor converter-based. It checks for
        /// missing required selections, copies the auto-fit options and connection details into
        /// MappingInfo, and saves the choices to the registry. It then runs RunPreQueries so the id
        /// marks reflect the database just before mapping.
        /// </summary>
        private void MapData()
        {
            CheckFatalError();

            if (!_fatalError)
            {
                if (ImpAutoFit)
                    MappingInfo.AutoOpts = GetAutoFitOpt();

                UpdateConInfo();

                SaveRegValues();

                RunPreQueries();
            }
        }

        #endregion MapData

        /// <summary>
        /// Closes down only when no import is running, so a call during a run leaves the worker,
        /// the handles and the timer alone.
        /// </summary>
        public void CheckTimer()
        {
            if (!_importInProgress)
                CloseAll();
        }

        /// <summary>
        /// ShowLoader registers this as the loader callback. During a run it kills the converter
        /// process if one exists and, while a worker exists, sets CancelImp on the canned loader.
        /// CloseAll then clears runBigImport, which the completion handler reads as a signal to
        /// drop the rest of a folder queue.
        /// </summary>
        public void CheckIfEnded()
        {
            // Kill import if open
            if (_importInProgress)
            {
                if (p != null)
                {
                    try
                    {
                        ShowLoader(true, "Cancelling Import");
                        WriteSpecialStatus("Killing phdconversion due to window close.");

                        // Kill throws when the process has already exited. That and any other
                        // failure are ignored so that closing continues.
                        p.Kill();
                    }
                    catch { }
                }

                if (runBigImport != null)
                {
                    if (this._canClass != null)
                    {
                        _canClass.CancelImp = true;
                    }
                }
            }
            CloseAll();
        }

        public void UpdateServerList()
        {
            OnPropertyChanged("Servers");
        }

        /// <summary>
        /// Shared shutdown path for cancel, completion and error. It drops the worker reference,
        /// stops the poll timer, saves the registry values and releases the named handles, logging
        /// any failure. The loader is hidden outside the try so it closes even when a step throws.
        /// </summary>
        private void CloseAll()
        {
            try
            {
                runBigImport = null;

                timer1.Stop();
               
                SaveRegValues();

                AllowDelete();
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }

            ShowLoader(false, null);
        }

        #region ImportData

        public DelegateCommand ImportCommand { get; private set; }

        /// <summary>
        /// A .phz or .mod file, or folder mode, starts at once. Other files first show the import
        /// options dialog, which starts the run on Yes; on Cancel it replaces ImportOptions with a
        /// fresh instance, discarding the choices made there. _isMultiImport is reset so the flag
        /// from an earlier folder run does not carry over.
        /// </summary>
        private void ImportData()
        {
            _isMultiImport = false;

            var ext = Path.GetExtension(SelectedImportSettings.FileName);

            if (ext.ToLower() == ".phz" || ext.ToLower() == ".mod" || AllPhzSelected)
            {
                ImportDataExecute();
                return;
            }

            ImportOptions.OnDialogClosed = result =>
                                           {
                                               switch (result)
                                               {
                                                   case PrivaraDialogResults.Yes:
                                                       ImportDataExecute();
                                                       break;
                                                   case PrivaraDialogResults.Cancel:
                                                       ImportOptions = new ImportOptionsViewModel();
                                                       break;
                                               }
                                           };
            DialogService.Instance.Show(ImportOptions);
        }

        /// <summary>
        /// In folder mode FileName holds the folder. The matching files are queued as full paths
        /// and FileName is switched to the first queued entry, so the worker always sees a single
        /// file. For example, folder C:\in holding a.phz and b.phz queues C:\in\a.phz and
        /// C:\in\b.phz.
        /// </summary>
        private void ImportDataExecute()
        {
            if (AllPhzSelected)
            {
                _importDirectory = SelectedImportSettings.FileName;

                DirectoryInfo d = new DirectoryInfo(SelectedImportSettings.FileName);
                FileInfo[] Files;

                try
                {
                    Files = d.GetFiles("*.phz");

                    foreach (FileInfo file in Files)
                    {
                        if (file.Extension.ToLower() == ".phz" || file.Extension.ToLower() == ".98c")
                        {
                            _isMultiImport = true;
                            FilesToImport.Add(_importDirectory + "\\" + file.Name);
                        }
                    }

                    if (_isMultiImport)
                        SelectedImportSettings.FileName = FilesToImport.FirstOrDefault();
                }
                catch (UnauthorizedAccessException ex)
                {
                    ImpStatus = "Cannot Access Directory";
                    LogError(ex.Message);

                    return;
                }
            }

            bool goforit = true;

            SaveRegValues();
            // A run needs both a project and a scenario, each with a positive id. A null or
            // non-positive value shows an error instead of starting.
            if (SelectedImportSettings.Project == null || SelectedImportSettings.Scenario == null)
            {
                goforit = false;
            }
            else if (SelectedImportSettings.Scenario.ScenarioId <= 0 || SelectedImportSettings.Project.ProjectId <= 0)
            {
                goforit = false;
            }

            if (goforit)
            {
                // The loader is shown and the worker started before the dialog titled Import is
                // closed. _importInProgress is set right after starting, so TimerTick stops
                // re-evaluating mapping and CheckIfEnded knows to cancel.
                ShowLoader(true, "Importing");

                StartBig();
                _importInProgress = true;

                DialogService.Instance.CloseDialogByTitle(ImportCenterTitle);
            }
            else
                DialogService.Instance.ShowMessage("Invalid Scenario name.", "Error");
        }

        #endregion ImportData

        /// <summary>
        /// Current import worker. CloseAll sets it to null, and a completion handler that finds it
        /// null treats a folder run as cancelled.
        /// </summary>
        private BackgroundWorker runBigImport;

        /// <summary>
        /// Takes the named handles first and only then starts the worker, so each file's run
        /// happens while they are held; PauseDelete may block here until StartupDeletion is
        /// signalled. The completion handler calls this again for each remaining queued file.
        /// </summary>
        public void StartBig()
        {
            PauseDelete();

            runBigImport = new BackgroundWorker();
            runBigImport.DoWork += BigImportBackgroundWorker;
            runBigImport.RunWorkerCompleted += BigImportBackgroundWorkerCompleted;
            runBigImport.RunWorkerAsync(9000);
        }

        /// <summary>
        /// Runs on a thread-pool thread. A .phz, .mod or .phd run copies a .phz to the temp folder,
        /// launches the converter with the connection details and blocks until it exits. A canned
        /// run configures ImportCanned with scenario, convention, id code, found option and
        /// auto-fit settings, then loads the file. VerifyData runs afterwards in either case, and
        /// any exception reaches the completion handler as e.Error.
        /// </summary>
        private void BigImportBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            _modOnly = false;
            // A .mod file skips the pre-import queries here. In the completion handler it also
            // skips the post-import queries and qualifier linking, and only reloads cached data.
            if (Path.GetExtension(SelectedImportSettings.FileName.ToLower()).Contains("mod"))
                _modOnly = true;

            string sname = CurrentUser.ServerName.TrimEnd('\\');
            string dname = CurrentUser.DatabaseName.TrimEnd('\\');
            if (IsPhdImport)
            {
                if (sname == "" || dname == "")
                {
                    DialogService.Instance.ShowMessage("Empty Servername or Databasename in Current User Class.", "Error");
                }
                else
                {
                    // Refreshes the id marks right before the converter writes, so later checks
                    // see only what this file added.
                    if (!_modOnly)
                        RunPreQueries();

                    string fname = CopyFileToTemp(SelectedImportSettings.FileName);
                    string labelTrusted = "false";
                    string labelUser = "";
                    string labelPw = "";

                    // With Windows authentication the converter gets "true" and empty credentials;
                    // otherwise it gets "false" with the stored user name and password.
                    if (CurrentUser.TrustedConnection)
                    {
                        labelTrusted = "true";
                    }
                    else
                    {
                        labelUser = CurrentUser.DdUserName;
                        labelPw = CurrentUser.DdPassword;
                    }

                    phdfiledir = Path.GetDirectoryName(fname);

                    var startInfo = new ProcessStartInfo { FileName = GetConvDir() };
                    if (startInfo.FileName.Trim() == "")
                    {
                        DialogService.Instance.ShowMessage("Error finding conversion directory.", "Error");
                    }
                    else
                    {
                        startInfo.WorkingDirectory = Path.GetDirectoryName(startInfo.FileName);
                        // Every argument is wrapped in double quotes so paths and labels
                        // containing spaces stay single arguments. Example: server SRV1, database
                        // DB1, file C:\app\temp\a.phz, project North and Windows authentication
                        // give "SRV1" "DB1" "C:\app\temp\a.phz" "North" "true" "" "".
                        startInfo.Arguments = "\"" + sname + "\" \"" + dname + "\" \"" + fname + "\" \"" +
                                              SelectedImportSettings.Project.ProjectLabel + "\"";
                        startInfo.Arguments += " \"" + labelTrusted + "\" \"" + labelUser + "\" \"" + labelPw + "\"";
                        startInfo.UseShellExecute = false;

                        var timer = new Stopwatch();
                        timer.Start();

                        // phdconvactive switches TimerTick to CheckIfComplete while the converter
                        // runs. ImpState restarts at zero so the 20-tick delay before the first
                        // progress check counts from now. ConvProcId names the progress and status
                        // files.
                        phdconvactive = true;
                        ImpState = 0;
                        p = Process.Start(startInfo);
                        ConvProcId = p.Id;

                        // Waits first until the converter is idle for input, then until it exits.
                        // The timer may kill it earlier once its progress file reads 100, which
                        // also ends WaitForExit.
                        p.WaitForInputIdle();
                        p.WaitForExit();
                        p.Close();

                        // After exit, the finished progress file is removed, polling is switched
                        // off and the guid list is re-read.
                        DeleteProgFiles();

                        phdconvactive = false;

                        UpdateGuidList.readGuids();
                        timer.Stop();
                        timer1.Stop();
                    }
                }
            }
            else if (IsCannedImport)
            {
                RunPreQueries();

                AutofitOptionsStruct aos = GetAutoFitOpt();

                // The units convention comes from the currently open case rather than from the
                // Units choice, which is used only by LoadImportFile below.
                int convId = CurrentCaseCl.Instance.CorpConventionId;

                _canClass.SetupForCanned(1, SelectedImportSettings.Scenario.ScenarioId, convId,
                                         SelectedImportSettings.IdCode.IdCodeId, SelectedImportSettings.AddFound,
                                         ImpAutoFit, aos);

                // Each option chosen in the options dialog is registered with the loader before
                // the file is loaded.
                foreach (var item in ImportOptions.ImportOptions)
                {
                    _canClass.AddImpOption(item.ImportDataType, item.ImportOption);
                }

                _canClass.LoadImportFile(1, SelectedImportSettings.Scenario.ScenarioId,
                                         SelectedImportSettings.Units.UnitsId, SelectedImportSettings.IdCode.IdCodeId,
                                         SelectedImportSettings.AddFound, ImpAutoFit);
            }

            VerifyData();
        }

        /// <summary>
        /// Reads seven columns in fixed order. The first is a flag choosing MostRecentTrend (true)
        /// or AllData (false); then come OverlapHistory, AllowIncliningForecast, Dm, MinBFactor,
        /// MaxBFactor and MaxYearsPastEOP. Each row overwrites the previous values, so with several
        /// rows the last one wins, and each property setter refreshes MappingInfo. The connection
        /// is closed afterwards only if this method opened it.
        /// </summary>
        private void LoadAuto(string qstr)
        {

            bool closeCon = false;
          
            try
            {
                if (ado == null || ado.State == ConnectionState.Closed)
                {
                    CheckConnection();
                    closeCon = true;
                }

                ado.CmdText = qstr;
                ado.CmdType = CommandType.Text;
                ado.clearParameters();

                ado.ExecuteReader();
                while (ado.Read())
                {
                    bool dum = ado.GetBoolean(0);
                    if (dum == true)
                    {
                        SelectedDataToFitOption = AutoDataToFitEnum.MostRecentTrend;
                    }
                    else
                    {
                        SelectedDataToFitOption = AutoDataToFitEnum.AllData;
                    }

                    dum = ado.GetBoolean(1);
                    OverlapHistory = dum;

                    dum = ado.GetBoolean(2);
                    AllowIncliningForecast = dum;

                    Double dum2 = ado.GetDouble(3);
                    Dm = dum2;

                    dum2 = ado.GetDouble(4);
                    MinBFactor = dum2;

                    dum2 = ado.GetDouble(5);
                    MaxBFactor = dum2;

                    int dum3 = ado.GetInt32(6);
                    MaxYearsPastEOP = dum3;
                   
                }
            }catch(Exception ex)
            {
                LogError($"Error in QueryToList when trying: {qstr} ERROR: {ex.ExceptionInfo()}");
            }
            ado.CloseReader();

            if (closeCon)
            {
                ado.closeConnection();
            }

        }

        /// <summary>
        /// Uses the current user's saved row when the count query finds one; otherwise it uses the
        /// shared defaults table. A count of -1 from a failed query also falls through to the
        /// defaults.
        /// </summary>
        private void GetDefaultAutoFitOptions()
        {
            if (ado == null || ado.State == ConnectionState.Closed)
            {
                CheckConnection();
            }

           

            string qstr = "SELECT count(*) FROM PhdUsers.phdGrp.AutoFitValues where UserId = " + CurrentUser.CurrentUserId.ToString();

            if (QuerySingleValue(qstr) > 0)
            {
                qstr = "SELECT DataToFitMostRecentTrend,OverlapHistory,AllowIncliningForecast,Dm,MinBFactor,MaxBFactor,MaxYearsPastEop " +
                       "FROM PhdUsers.phdGrp.AutoFitValues where UserId = " + CurrentUser.CurrentUserId.ToString();

                LoadAuto(qstr);
            }
            else
            {
                qstr = "SELECT DataToFitMostRecentTrend,OverlapHistory,AllowIncliningForecast,Dm,MinBFactor,MaxBFactor,MaxYearsPastEop " +
                "FROM PhdDefaults.defaults.AutoFitValues";

                LoadAuto(qstr);
            }
        }

        /// <summary>
        /// Copies the auto-fit properties into the struct that MappingInfo and the canned loader
        /// consume. fitAllData is true only for AllData; any other enum value gives false.
        /// </summary>
        private PHD.EcoEngine.AutofitOptionsStruct GetAutoFitOpt()
        {
            PHD.EcoEngine.AutofitOptionsStruct returnValue;
            returnValue = new PHD.EcoEngine.AutofitOptionsStruct();

            if (SelectedDataToFitOption == AutoDataToFitEnum.AllData)
            {
                returnValue.fitAllData = true;
            }
            else{
                returnValue.fitAllData = false;
            }

            returnValue.overlapHistory = OverlapHistory;
            returnValue.allowIncline = AllowIncliningForecast;
            returnValue.dMin = Dm;
            returnValue.maxBfact = MaxBFactor;
            returnValue.minBfact = MinBFactor;
            returnValue.yrsPastEOP = MaxYearsPastEOP;

            return returnValue;
        }

        /// <summary>
        /// Completion handler for the import worker. On error it empties the queue, restores the
        /// folder path in folder mode, resets state and shows the failure, with no post-import
        /// queries. Otherwise a folder run removes the finished file and starts the next one, and
        /// post-processing runs only once the queue is empty. Example: with a.phz and b.phz queued,
        /// the first completion starts b.phz; the second restores the folder path, clears
        /// _isMultiImport and runs the post-import steps once.
        /// </summary>
        private void BigImportBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LogError(e.Error);
                FilesToImport.Clear();
                if (_isMultiImport)
                    SelectedImportSettings.FileName = _importDirectory;
                _isMultiImport = false;
                _importInProgress = false;
                p = null;
                CloseAll();
                MouseManager.SetCursor(false);
                DialogService.Instance.ShowMessage("Import failed: " + e.Error.Message, "Error");
                return;
            }

            if (_isMultiImport)
            {
                // CloseAll clears runBigImport when the loader or window is closed, so no
                // further queued file is started.
                if (runBigImport == null)
                    FilesToImport.Clear();

                // Remove matches by exact path string, which is why FileName is set to the queued
                // entry itself.
                FilesToImport.Remove(SelectedImportSettings.FileName);

                if (FilesToImport.Count > 0)
                {
                    SelectedImportSettings.FileName = FilesToImport.FirstOrDefault();
                    // Releases the current handles so that StartBig's PauseDelete can take a fresh
                    // set for the next file.
                    AllowDelete();
                    StartBig();
                }
                else
                {
                    SelectedImportSettings.FileName = _importDirectory;
                    SaveRegValues();
                    _isMultiImport = false;
                }
            }

            if (!_isMultiImport)
            {
                // A converter or canned run cleans up with RunPostQueries and then starts
                // qualifier linking on another worker, whose completion hides the loader and
                // reloads data. A .mod run reloads data right away.
                if (!_modOnly)
                {
                    RunPostQueries();
                    StartQualifierLinking();
                }
                else
                    ReloadData();

                _importInProgress = false;
                p = null;

                CloseAll();

                MouseManager.SetCursor(false);
            }

            // Released before each next file starts; PauseDelete then takes it again for that file.
            if (!_isMultiImport)
                AllowDelete();
        }

        #region props

        PRIVARA.Constants.PhdSqlConnStrCl connStr;
        /// <summary>
        /// Shared data-access object. SetUpConnection replaces it with a new one built from
        /// CurrentUser. The query helpers open it on demand and close it only when they opened it,
        /// so a caller that opens it first keeps one session across calls.
        /// </summary>
        PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado;

        /// <summary>
        /// Server and database names are trimmed of trailing backslashes, so SRV1\ becomes SRV1.
        /// User name and password are copied even when integrated security is on; the flag decides
        /// which is used.
        /// </summary>
        private void SetUpConnection()
        {
            connStr = new PRIVARA.Constants.PhdSqlConnStrCl()
            {
                UsePrefix = false
            };

            connStr.DataBaseLabel = CurrentUser.DatabaseName.TrimEnd('\\');
            connStr.SrvLabel = CurrentUser.ServerName.TrimEnd('\\');
            connStr.IntegratedSecurity = CurrentUser.TrustedConnection;
            connStr.UserName = CurrentUser.DdUserName;
            connStr.PassW = CurrentUser.DdPassword;

            ado = PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(connStr);
        }

        /// <summary>
        /// _phdselected is set by PhdImport for a .phd path, and _fileopen and _badfiletype are set
        /// by ResolveCanMap; SetStatusMessage turns them into ImpStatus.
        /// </summary>
        private bool _phdselected;

        private bool _fileopen;

        private bool _badfiletype;
        
        /// <summary>
        /// Set by CheckFatalError when a required selection is missing. No code here resets it, so
        /// from then on mapping, importing and saving registry values are refused.
        /// </summary>
        private bool _fatalError;
        
        /// <summary>
        /// Poll timer with a 1500 ms interval. Because no synchronizing object is set, Elapsed runs
        /// on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer timer1;
        
        private bool deleteIsPaused;
        /// <summary>
        /// Tick counter during conversion. CheckIfComplete counts it up to 20 before it starts
        /// reading the progress file.
        /// </summary>
        private int ImpState;

        private MsConnectData _connectionData;

        /// <summary>
        /// ResolveCanMap reads the server, database and credential fields of this value to decide
        /// whether a SQL Server source can be mapped, and UpdateConInfo copies them into
        /// MappingInfo.
        /// </summary>
        public MsConnectData ConnectionData
        {
            get
            {
                return this._connectionData;
            }
            set
            {
                _connectionData = value;

                MappingInfo.ConnectionData = _connectionData;
            }
        }

        private string _impstatus;

        /// <summary>
        /// Each list worker adds its own bits: projects add 1, scenarios 2, and units and codes 4
        /// plus 8. The sum reaches 15 only when all three have finished, in any order (for example
        /// 2, then 3, then 15), and LoadingComplete then runs once.
        /// </summary>
        private int _loadingBit;

        private SelectedImportSettings _selectedImportSettings;

        private MappingInfo _mappingInfo;

        private IdCode _sepcurrent;

        private bool _isCannedImport;

        private bool _isPhdImport;

        private bool _notPhdImport;

        private string _scenariosMessage;

        #endregion props

        /// <summary>
        /// Builds a fresh connection and removes metadata column rows whose positive IdCodeId has
        /// no matching corporate id code. It then reads the highest product id, sets context_info
        /// and a session-context key named Import on that connection, and records the highest
        /// phase-configuration and cash-template ids. Each group runs in its own try, so a failure
        /// in the first still lets the session values and later marks be set.
        /// </summary>
        public void RunPreQueries()
        {
            SetUpConnection();

            string qstr =
                "delete cl from metadata.Columns cl where not exists (select 1 from Corp.IdCodes cic where cic.CorpIdCodeId = cl.IdCodeId) and cl.IdCodeId > 0 ";

            ado.openConnection();

            ado.clearParameters();

            // The timeout is raised for the cleanup and session statements and put back at the end
            // of the second block, so later queries on this connection use the previous value.
            int restore = ado.Command.CommandTimeout;

            try
            {
                ado.Command.CommandTimeout = 3000;
                ado.ExecuteNonQuery(qstr);

                MaxProdId = QuerySingleValue("select max(CorpProductId) from Corp.Product");
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }

            try
            {
                ado.clearParameters();
                qstr = "set context_info 0x01010101";
                ado.Command.CommandTimeout = 3000;
                ado.ExecuteNonQuery(qstr);

                qstr = "exec sys.sp_set_session_context @key = N'Import', @value = '1';";
                NonQuery(qstr);

                ado.Command.CommandTimeout = restore;
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }

            // These marks are read on the same open connection; QuerySingleValue finds it open and
            // leaves it open for the closing call below.
            qstr = "select max(mpc.ModelPhaseConfigurationId) from Model.PhaseConfiguration mpc";
            PrePhaseMaxId = QuerySingleValue(qstr);

            qstr = "select max(ModelCashTemplateId) from Model.CashTemplate";
            PreCashTempMaxId = QuerySingleValue(qstr);

            ado.closeConnection();
        }

        /// <summary>
        /// Finds cases in Cases.Scenario that have no ownership row; the left join yields null,
        /// which ISNULL turns into -1. For each one it runs defaults.InitialCaseReversion with
        /// fixed qualifier and start-date arguments. DISTINCT keeps a case with several scenarios
        /// from being processed twice.
        /// </summary>
        private void CheckCaseOwnership()
        {
            string qstr = "set context_info 0x01010101";
            NonQuery(qstr);

            qstr = "select distinct(cs.CaseCaseId) from Cases.Scenario cs left outer join Cases.Ownership co on co.CaseCaseId = cs.CaseCaseId where ISNULL(co.CaseOwnershipId,-1) < 0";

            List<int> findem = QueryToList(qstr);
            if (findem != null)
            {
                if (findem.Count > 0)
                {
                    foreach (int fnd in findem)
                    {
                        qstr = "EXEC defaults.InitialCaseReversion @inCaseId = " + fnd.ToString() + ", @inQualId = 1, @inStartDate = '12-31-1799'";

                        NonQuery(qstr);
                    }
                }
            }
        }

        /// <summary>
        /// Collects configurations that have no products and configurations that duplicate another
        /// with the same major phase and attribute. Two configurations differ when a shared product
        /// has a different combined basis, ProjectionBasis * 10 + HistoryBasis; for example, bases
        /// 2 and 3 give 23 against 21 for 2 and 1. The result for a configuration includes itself,
        /// so only more than one id signals a duplicate.
        /// </summary>
        private void VerifyPhaseConfigs()
        {
            string qstr;
            StringBuilder strb = new StringBuilder();

            if (PrePhaseMaxId <= 0)
                return;

            qstr = "select ModelPhaseConfigurationId from Model.PhaseConfiguration";

            List<int> findem = QueryToList(qstr);

            foreach (int fnd in findem)
            {
                qstr = "select count(*) from Model.PhaseConfigProducts where ModelPhaseConfigurationId = " + fnd.ToString();

                if (QuerySingleValue(qstr) <= 0)
                {
                    strb.AppendLine("No Products for phase " + fnd.ToString());
                }
                

                qstr = @"select mpc.ModelPhaseConfigurationId from Model.PhaseConfiguration  mpc 
                                            inner join Model.PhaseConfiguration mpc2 on mpc2.MajorPhaseId = mpc.MajorPhaseId and mpc2.PhaseAttribute = mpc.PhaseAttribute 
                                            where mpc2.ModelPhaseConfigurationId = " + fnd.ToString() + @" and mpc.ModelPhaseConfigurationId not in 
                                            (select distinct(m1.ModelPhaseConfigurationId) from Model.PhaseConfigProducts m1 inner join Corp.Product cp on cp.CorpProductId = m1.CorpProductId inner join Model.PhaseConfigProducts m2 on m2.CorpProductId = m1.CorpProductId 
                                            where m1.ModelPhaseConfigurationId <> m2.ModelPhaseConfigurationId 
                                            and m1.ProjectionBasis * 10 + m1.HistoryBasis <> m2.ProjectionBasis * 10 + m2.HistoryBasis and m2.ModelPhaseConfigurationId = mpc2.ModelPhaseConfigurationId) ";
                List<int> x = QueryToList(qstr);
                if (x.Count > 1)
                {
                    foreach (int fnd2 in x)
                    {
                        if (fnd2 != fnd)
                        {
                            strb.AppendLine(fnd.ToString() + " same as " + fnd2.ToString());
                        }
                    }
                }
            }

            if (strb.Length > 0)
            {
                // The report goes to phase.txt in the current working directory and is written
                // only when something was found.
                File.WriteAllText("phase.txt", strb.ToString());
            }
        }
        
        /// <summary>
        /// Runs the ownership, phase-matching and cash-template checks in that order. It closes the
        /// connection afterwards only when it was missing or closed on entry. An exception in one
        /// check skips the checks after it.
        /// </summary>
        private void VerifyData()
        {
            bool closeCon = ado == null || ado.State == ConnectionState.Closed;
            try
            {
                // One connection stays open for all checks, so the session settings hold.
                CheckConnection();
                CheckCaseOwnership();
                CheckPhaseMatching();
                CheckCashTemplates();
            }
            catch (Exception e)
            {
                LogError(e.Message);
            }

            if (closeCon && ado != null)
                ado.closeConnection();
        }

        /// <summary>
        /// Runs four cleanup statements on a fresh connection, each in its own try so one failure
        /// does not stop the rest. Their failures are reported only through DebugThis.
        /// </summary>
        public void RunPostQueries()
        {
            SetUpConnection();

            string qstr;

            // Deletes product streams whose decks include any of the listed deck types but none of
            // types 2 or 9.
            qstr =
                "delete from cases.productstream where caseproductstreamid in( select distinct(cps.caseproductstreamid) from cases.productstream cps inner join Model.prodstreamdeck psd on psd.caseproductstreamid = cps.caseproductstreamid where not exists(select * from model.Prodstreamdeck where (CorpDeckTypesId = 2 or CorpDeckTypesId = 9) and CaseProductStreamId = cps.CaseProductStreamId) and(psd.COrpDeckTypesid = 14 or psd.COrpDeckTypesid = 15 or psd.COrpDeckTypesid = 8 or psd.COrpDeckTypesid = 5 or psd.COrpDeckTypesid = 6))";

            ado.openConnection();

            ado.clearParameters();
            try
            {
                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }

            try
            {
                // Deletes product streams that have a deck with no segments reachable through
                // Model.MM_StreamDeckModelDeck.
                qstr =
                    "delete from cases.productstream where caseproductstreamid in(select distinct(cps.caseproductstreamid) from cases.productstream cps inner join Model.prodstreamdeck psd on psd.caseproductstreamid = cps.caseproductstreamid where not exists(select * from Model.DeckSegment mds inner join Model.MM_StreamDeckModelDeck mm on mm.ProdStreamDeckId = psd.ProdStreamDeckId where mds.ModelDeckId = mm.ModelDeckId ))";

                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }

            try
            {
                // For each product added by this run (id above MaxProdId) whose TypeOf is below 2,
                // replaces its convention unit with the unit of product TypeOf + 1 in the same
                // convention when the two have different base units. Example: with MaxProdId 210,
                // a new product 215 of TypeOf 0 takes product 1's unit.
                qstr =
                    "update ccu set ccu.NunitId = x.NUnitId from corp.ConventionUnit ccu inner join corp.Product cp on cp.CorpProductId = ccu.CorpProductId inner join Corp.ConventionUnit x on x.CorpProductId = (cp.TypeOf + 1) and x.CorpConventionId = ccu.CorpConventionId inner join corp.Unit cu on cu.CorpUnitId = ccu.NUnitId inner join Corp.Unit cu2 on cu2.CorpUnitId = x.NUnitId where cu.CorpBaseUnitId != cu2.CorpBaseUnitId and cp.TypeOf < 2 and cp.CorpProductId > " +
                    MaxProdId.ToString();
                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }
            
            try
            {
                // Changes SumPlot from 6 to 4 for cases that have a projection with segments on
                // any product other than 4.
                qstr = "update gcp set SumPlot = 4 from Groups.CaseProperty gcp inner join Cases.ProjectionQualifier cpq on cpq.CaseCaseId = gcp.CaseId inner join Cases.ProductProjection cpp on cpp.CaseProjectionQualifierId = cpq.CaseProjectionQualifierId inner join Model.MML_CaseProdModelLink mm on mm.CaseProductProjectionId = cpp.CaseProductProjectionId inner join Model.Projection mp on mp.ModelProjectionId = mm.ModelProjectionId inner join Model.ProjSegment mps on mps.ModelProjectionId = mp.ModelProjectionId where gcp.SumPlot = 6 and cpp.ProductId <> 4";
                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }
            
            ado.closeConnection();
        }
    
        /// <summary>
        /// Only for converter runs with a positive pre-import mark. Each new configuration (id
        /// above PrePhaseMaxId) is matched against existing ones. When a match id comes back,
        /// ProjectionQualifier and ScenarioSettings are repointed to it before the new row is
        /// deleted, so those tables never reference the deleted row. Example: with mark 120, new
        /// 125 matching 40 becomes 40 in both tables and row 125 is removed.
        /// </summary>
        private void CheckPhaseMatching()
        {
            if (!IsPhdImport)
                return;
            string qstr;

            int startIdx = PrePhaseMaxId;
            if (startIdx <= 0)
                return;

            // Sets the same context_info value as RunPreQueries, ahead of the updates and deletes,
            // on the connection VerifyData keeps open.
            qstr = "set context_info 0x01010101";
            NonQuery(qstr);

            qstr = "select mpc.ModelPhaseConfigurationId from Model.PhaseConfiguration mpc where mpc.ModelPhaseConfigurationId > " +
                   startIdx.ToString();
            List<int> findem = QueryToList(qstr);
            foreach (int fnd in findem)
            {
                PhaseConfigMatching pm = new PhaseConfigMatching();
                int matchid = pm.ExecutePhaseConfigMatchSingle(fnd);
                if (matchid > 0)
                {
                    qstr = "update cases.ProjectionQualifier set ModelPhaseConfigurationId = " + matchid.ToString() +
                           " where ModelPhaseConfigurationId = " + fnd.ToString();
                    NonQuery(qstr);
                    qstr = "update cases.ScenarioSettings set ModelPhaseConfigurationId = " + matchid.ToString() +
                           " where ModelPhaseConfigurationId = " + fnd.ToString();
                    NonQuery(qstr);

                    qstr = "delete from Model.PhaseConfiguration where ModelPhaseConfigurationId = " + fnd.ToString();
                    NonQuery(qstr);
                }
            }            
        }

        /// <summary>
        /// Only for converter runs with a positive pre-import mark. Looks at new templates with
        /// ParentId 8 and merges any later template that duplicates one of them into the earlier
        /// id, repointing FiscalModels and deleting the duplicates.
        /// </summary>
        private void CheckCashTemplates()
        {
            if (!IsPhdImport)
                return;

            string qstr;
            int startIdx = PreCashTempMaxId;
            if (startIdx <= 0)
                return;

            qstr = "set context_info 0x01010101";
            NonQuery(qstr);

            qstr = "select ModelCashTemplateId from Model.CashTemplate where ParentId = 8 and ModelCashTemplateId > " +
                   startIdx.ToString();
            List<int> findem2 = QueryToList(qstr);
            // findem3 tracks the ids still to be handled. Ids absorbed into an earlier template
            // are removed from it so their own turn in the loop is skipped.
            List<int> findem3 = findem2.Copy();
            foreach (int fnd in findem2)
            {
                if (findem3.Contains(fnd))
                {
                    // Returns later templates (higher id) whose formulas match this template's
                    // formulas on product and on each listed flag and report column, and whose
                    // formula count is the same. These are treated as copies of this template.
                    qstr = @"select distinct(mcf2.ModelCashTemplateId) from Model.CashFormula mcf left outer join Model.CashFormula mcf2 on isnull(mcf2.CorpProductId,-1) = mcf.CorpProductId and mcf2.AffectEcl = mcf.AffectEcl and mcf2.AnnualSum = mcf.AnnualSum and mcf2.BinForm = mcf.BinForm and mcf2.InterestType  = mcf.InterestType  and mcf2.ConvertCurrency  = mcf.ConvertCurrency and mcf2.IsDisabled  = mcf.IsDisabled and mcf2.ReportProduct  = mcf.ReportProduct and mcf2.ReportStream = mcf.ReportStream and mcf2.SumAcrossCases = mcf.SumAcrossCases where mcf.ModelCashTemplateId = " + fnd.ToString() + @" and mcf2.ModelCashTemplateId > mcf.ModelCashTemplateId and
(select count(*) from Model.CashFormula mct where mct.ModelCashTemplateId = mcf.ModelCashTemplateId ) =
(select count(*) from Model.CashFormula mct2 where mct2.ModelCashTemplateId = mcf2.ModelCashTemplateId )";
                    List<int> ccc = QueryToList(qstr);
                    if (ccc.Count > 0)
                    {
                        // Example: ccc [131, 134] gives "(131,134)", used as the IN list in the
                        // statements below.
                        string rr = "(" + (string.Join(",", ccc.Select(x => x))) + ")";

                        // Decks are copied before FiscalModels are repointed, because
                        // CopyModelDecks finds its rows through FiscalModels entries that still
                        // reference the duplicate templates.
                        CopyModelDecks(fnd, ccc, rr);
                        qstr = "update cases.FiscalModels set ModelCashTemplateId = " + fnd.ToString() +
                                " where ModelCashTemplateId in " + rr;
                        NonQuery(qstr);
                        qstr = "delete from model.CashTemplate where ModelCashTemplateId in " + rr;
                        NonQuery(qstr);

                        // Example: fnd 130 absorbs 131 and 134; when the loop reaches 131 it is no
                        // longer in findem3 and is skipped.
                        findem3.RemoveAll(p => ccc.Contains(p));
                    }


                }
            }
        }

        /// <summary>
        /// For cases whose FiscalModels use a duplicate template, finds static variables whose deck
        /// segment value differs from the value in the kept template pcid. Each such row clones the
        /// LinkDate row, creates a deck on the clone with one segment holding the case's value, and
        /// adds an override for that qualifier, case, kept template and variable. The case keeps
        /// its own value after repointing. Columns read: 0 qualifier, 1 case, 4 link date, 5
        /// variable, 6 segment value.
        /// </summary>
        private void CopyModelDecks(int pcid, List<int> matchids, string rr)
        {

            string qstr;

            qstr = "select QualifierId,CaseId,mm.ModelCashTemplateId,md.ModelDeckId,md.LinkDateId,mm.CorpStaticVariableId,mds.SegmentValue " +
"from cases.FiscalModels fm inner join cases.MM_TemplateStatVar mm on mm.ModelCashTemplateId = fm.ModelCashTemplateId " +
"inner join Model.Deck md on md.ModelDeckId = mm.ModelDeckId " +
"inner join Model.DeckSegment mds on mds.ModelDeckId = md.ModelDeckId " +
"inner join cases.MM_TemplateStatVar mm2 on mm2.CorpStaticVariableId = mm.CorpStaticVariableId and mm2.ModelCashTemplateId = " + pcid.ToString() +
" inner join Model.DeckSegment mds2 on mds2.ModelDeckId = mm2.ModelDeckId " +
"where mds.SegmentValue != mds2.SegmentValue and fm.ModelCashTemplateId in " + rr;

            DataSet ds = GetDataSet(qstr);
            if (ds == null || ds.Tables.Count == 0)
                return;
            using (DataTable dt = ds.Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        qstr =
                            "insert into Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) select CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf " +
                            "from Corp.LinkDate where LinkDateId = " + row[4];
                        // Each insert goes on only when QueryWithIdOut returns a positive new id.
                        // A failed insert gives -1 and the rest of that row is skipped.
                        int locnChangeId = QueryWithIdOut(qstr);
                        if (locnChangeId > 0)
                        { 
                            qstr =
                                "insert into Model.Deck(IsPublished, Action, LinkDateId, CapValue, DoNotApplyCap, CorpQualifierTypeId, FixedEscalation, UntilMajorCap) values( 0,1," +
                                locnChangeId.ToString() + ",0,0,0,0,0)";
                            int NewmodelDeckId = QueryWithIdOut(qstr);
                            if (NewmodelDeckId > 0)
                            {
                                qstr =
                                    "insert into Model.DeckSegment (ModelDeckId, Sequence, Length,SegmentValue) values(" +
                                    NewmodelDeckId.ToString() + " , 1, -1, " + Convert.ToString(row[6], CultureInfo.InvariantCulture) + ")";
                                NonQuery(qstr);

                                qstr =
                                    "insert into Cases.OverrideStaticVar (QualifierId,CaseId,ModelCashTemplateId,ModelDeckId,CorpStaticVariableId) values(" +
                                    row[0] + "," + row[1] + "," + pcid.ToString() + "," + NewmodelDeckId.ToString() +
                                    "," + row[5] + ")";
                                NonQuery(qstr);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a DataSet through a SqlDataAdapter built on the shared command cast to SqlCommand.
        /// Any failure, including a failed cast, is logged and returns an empty DataSet with no
        /// tables, which CopyModelDecks checks for. The connection is closed only if opened here.
        /// </summary>
        public DataSet GetDataSet(string SQL)
        {
            DataSet ds = new DataSet();
            bool closeCon = false;
            try
            {
                if (ado.State == ConnectionState.Closed)
                {
                    ado.openConnection();
                    closeCon = true;
                }

                var dataAdapter = new SqlDataAdapter();
                ado.Command.CommandText = SQL;
                dataAdapter.SelectCommand = (SqlCommand)ado.Command;
                dataAdapter.Fill(ds);
            }
            catch (Exception ex)
            {
                LogError($"Error in GetDataSet when trying: {SQL} GET ERROR: {ex.ExceptionInfo()}");
            }

            ado.CloseReader();
            if (closeCon)
            {
                ado.closeConnection();
            }
            return ds;
        }

        /// <summary>
        /// Runs on the qualifier-linking worker. Canned runs skip the stored procedure, but
        /// CleanupZeroPhaseConfigs runs either way while the timeout is still raised.
        /// </summary>
        public void RunSp()
        {
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "qualWd.Import_QualifierWd";

            ado.openConnection();

            int restore = ado.Command.CommandTimeout;

            try
            {
                if (!IsCannedImport)
                {
                    ado.Command.CommandTimeout = 3000;
                    ado.ExecuteNonQuery();
                }

                CleanupZeroPhaseConfigs();

                ado.Command.CommandTimeout = restore;
            }
            catch (Exception e)
            {
                DebugThis(e.ExceptionInfo());
            }

          
            ado.closeConnection();
        }

        #region Process Run

        /// <summary>
        /// Converter process. The import worker sets it, CheckIfComplete or CheckIfEnded may kill
        /// it, and the completion paths reset it to null.
        /// </summary>
        private Process p;

        private bool phdconvactive;

        private int ConvProcId;


        #region Queries

        /// <summary>
        /// Builds a new data-access object before starting, so RunSp works with its own freshly
        /// created connection object.
        /// </summary>
        private void StartQualifierLinking()
        {
            SetUpConnection();

            var worker = new BackgroundWorker();
            worker.DoWork += WorkerQualifierLinking;
            worker.RunWorkerCompleted += EndQUalifierLinking;
            worker.RunWorkerAsync(5000);
        }

        private void WorkerQualifierLinking(object sender, DoWorkEventArgs e)
        {
            RunSp();
        }

        /// <summary>
        /// Creates the data-access object if it is missing and opens it if closed. A failure is
        /// only logged, so callers may go on with an unopened or null object.
        /// </summary>
        private void CheckConnection()
        {
            try
            {
                if (ado == null)
                    SetUpConnection();

                if (ado != null)
                {
                    if (ado.State == ConnectionState.Closed)
                        ado.openConnection();
                }
            }
            catch (Exception ex)
            {
                LogError($"Error opening ado connection with ERROR: { ex.ExceptionInfo() }");
            }
        }

        /// <summary>
        /// Returns the first column of every row as an int. Rows read before a failure are kept and
        /// the error is logged, so an empty list can mean either no rows or a failed query. The
        /// connection is closed only if this method opened it.
        /// </summary>
        public List<int> QueryToList(string qstr)
        {
            List<int> returnList = new List<int>();

            bool closeCon = false;

            try
            {
                if (ado == null || ado.State == ConnectionState.Closed)
                {
                    CheckConnection();
                    closeCon = true;
                }

                ado.CmdText = qstr;
                ado.CmdType = CommandType.Text;
                ado.clearParameters();

                ado.ExecuteReader();
                while (ado.Read())
                {
                    int dum = ado.GetInt32(0);
                    returnList.Add(dum);
                }
            }
            catch (Exception ex)
            {
                LogError($"Error in QueryToList when trying: {qstr } ERROR: {ex.ExceptionInfo()}");
            }

            ado.CloseReader();
            if (closeCon)
            {
                ado.closeConnection();
            }
            return returnList;
        }

        /// <summary>
        /// Scenario settings with configuration 0 on cases whose MajorPhaseId is below 3 get
        /// MajorPhaseId + 6, so 0 becomes 6, 1 becomes 7 and 2 becomes 8.
        /// </summary>
        private void CleanupZeroPhaseConfigs()
        {
            try
            {
                string qstr =
                    "update cs set cs.ModelPhaseConfigurationId = cc.MajorPhaseId + 6 from Cases.ScenarioSettings cs inner join Cases.Cases cc on cc.CaseCaseId = cs.CaseCaseId where cs.ModelPhaseConfigurationId = 0 and cc.MajorPhaseId < 3 ";
                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }
        #endregion Queries


        /// <summary>
        /// Logs only in dev mode, and then only messages containing "lock". Everything else passed
        /// here is dropped, so most failures in the pre- and post-import queries leave no trace
        /// outside dev mode.
        /// </summary>
        private void DebugThis(string err)
        {
            if (_devMode)
            {
                if (err.Contains("lock"))
                {
                    LogError(err);
                }
            }
        }

        public void NonQueryResult()
        {
            ado.closeConnection();
        }

        /// <summary>
        /// Completion of qualifier linking and the last step of a converter or canned run. It hides
        /// the loader, clears the in-progress flag, reloads cached data and restores the cursor.
        /// </summary>
        private void EndQUalifierLinking(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowLoader(false);

            _importInProgress = false;
            ReloadData();

            MouseManager.SetCursor(false);
        }

        /// <summary>
        /// Refreshes the engine's cached conventions, products and static variables, then fires
        /// RefreshAfterImport with the current case id so listeners reload. Failures are logged.
        /// </summary>
        private void ReloadData()
        {
            try
            {
                PRIVARA.PHD.EcoEngine.CaseEco.Instance.UpdateCorpConventions();
                PRIVARA.PHD.EcoEngine.CaseEco.Instance.UpdateCorpProduct();
                PRIVARA.PHD.EcoEngine.CaseEco.Instance.UpdateCorpStaticVariable();
                CurrentCaseCl.Instance.EventMgr.Fire("RefreshAfterImport", this,
                                                     new PhdEventArgs<string>("RefreshAfterImport",
                                                                              CurrentCaseCl.Instance.CaseId));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        private void CheckFilename()
        {
            SelectedImportSettings.FileName = CheckNetworkPath(SelectedImportSettings.FileName);
        }

        /// <summary>
        /// Keeps the path when its folder exists and the path is either that folder or an existing
        /// file. Anything else, including a path whose check throws, becomes the user's Documents
        /// folder. Example: C:\data\a.csv is kept while the folder and file exist, but becomes the
        /// Documents path once the file is gone.
        /// </summary>
        private string CheckNetworkPath(string instr)
        {
            bool goforit = false;
            string rstr = instr;

            try
            {
                string p = Path.GetDirectoryName(instr);

                if (Directory.Exists(p))
                {
                    if (p == instr.Trim() || File.Exists(instr))
                    {
                        goforit = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error validating location of: " + instr + " Error: " + ex.Message);
            }

            if (goforit == false)
            {
                rstr = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return rstr;
        }

        /// <summary>
        /// ImpStatus follows a precedence. A fatal error overrides everything; otherwise a locked
        /// file wins over type messages, and an unsupported type wins over a .phd warning because
        /// it is assigned later. With no flag set the status is cleared, which also removes a
        /// canned file-type message.
        /// </summary>
        private void SetStatusMessage()
        {
            if (!IsCannedImport)
                ImpStatus = "";

            if (_fileopen)
                ImpStatus = @"Cannot Access File.";
            else
            {
                if (_phdselected)
                    ImpStatus = @"Select a phz, not a phd.";

                if (_badfiletype)
                    ImpStatus = @"Unsupported file type.";
            }

            if (!_badfiletype && !_phdselected && !_fileopen)
                ImpStatus = "";

            if (_fatalError)
                ImpStatus = @"Fatal Error: Unable to load Corp Data.";
        }

        /// <summary>
        /// Only a .phz file (extension compared case-insensitively) is copied, overwriting any file
        /// of the same name in the temp folder under the application base directory. Other paths
        /// are returned unchanged. If the folder cannot be created, a message is shown and the copy
        /// still runs, so its exception reaches the worker's completion handler.
        /// </summary>
        private string CopyFileToTemp(string oldfile)
        {
            string fname;
            fname = AppDomain.CurrentDomain.BaseDirectory + "temp";
            var tf = Path.GetFileName(oldfile);
            if (Path.GetExtension(oldfile).Trim().ToUpper() == ".PHZ")
            {
                try
                {
                    if (!Directory.Exists(fname))
                    {
                        Directory.CreateDirectory(fname);
                    }
                }
                catch {
                    DialogService.Instance.ShowMessage("Need a temp directory in the install directory.", "Error"); }

                fname = fname + "\\" + tf;
                File.Copy(oldfile, fname, true);
            }
            else
            {
                fname = oldfile;
            }
            return fname;
        }

        /// <summary>
        /// Returns true for an existing file whose lower-cased extension contains phz or mod, for a
        /// .phd file only in dev mode, and for a path equal to its own directory name. A true
        /// result clears the bad-type and file-open flags and turns CanMap off.
        /// </summary>
        private bool PhdImport()
        {
            bool rv = false;

            if (!string.IsNullOrWhiteSpace(SelectedImportSettings.FileName))
            {
                if (Path.GetExtension(SelectedImportSettings.FileName.ToLower()) == "phd" || Path.GetExtension(SelectedImportSettings.FileName.ToLower()) == ".phd")
                {
                    _phdselected = true;
                }
                else
                {
                    _phdselected = false;
                }

                SetStatusMessage();

                string p = Path.GetDirectoryName(SelectedImportSettings.FileName);
                string e = Path.GetExtension(SelectedImportSettings.FileName.ToLower());

                if (!String.IsNullOrEmpty(SelectedImportSettings.FileName))
                {
                    if (p != SelectedImportSettings.FileName)
                    {
                        if (File.Exists(SelectedImportSettings.FileName))
                        {
                            if (e.Contains("phd"))
                            {
                                if (_devMode)
                                {
                                    rv = true;
                                }
                            }

                            if (e.Contains("phz"))
                            {
                                rv = true;
                            }

                            if (e.Contains("mod"))
                            {
                                rv = true;
                            }
                        }
                    }
                    else
                    {
                        rv = true;
                    }
                }
            }

            if (rv)
            {
                _badfiletype = false;
                _fileopen = false;
                CanMap = false;
            }
            return rv;
        }

        /// <summary>
        /// Probes the listed relative paths in order against the current working directory and
        /// returns the first that exists. It returns an empty string when none exists, which the
        /// import worker reports as an error.
        /// </summary>
        private string GetConvDir()
        {
            string rv = "";

            if (File.Exists(@".\Converter\PhdConversion.exe"))
            {
                rv = @".\Converter\PhdConversion.exe";
            }
            else if (File.Exists(@"..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe"))
            {
                rv = @"..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe";
            }
            else if (File.Exists(@"..\..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe"))
            {
                rv = @"..\..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe";
            }
            else if (File.Exists(@"..\..\..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe"))
            {
                rv = @"..\..\..\..\..\_ExternalComponents\PRIVARA\Converter\PhdConversion.exe";
            }

            return rv;
        }

        /// <summary>
        /// Returns a boolean indicating whether the specified filename (path + filename)
        /// is currently locked (in use by another process).
        /// </summary>
        /// <param name="filename">Full path + filename.</param>
        /// <returns></returns>
        protected virtual bool IsFileLocked(string filename)
        {
            bool isLocked = false;
            FileStream stream = null;

            if (string.IsNullOrWhiteSpace(filename))
                return isLocked;

            try
            {
                // Reading attributes of a missing file throws FileNotFoundException, an
                // IOException, which is caught below as locked. ResolveCanMap checks File.Exists
                // first, so this path is reached only for files that existed a moment before.
                var attributes = File.GetAttributes(filename);

                // A directory counts as not locked when it exists.
                if (attributes.HasFlag(FileAttributes.Directory))
                {
                    if (Directory.Exists(filename))
                        return false;
                    else
                        return true;
                }

                // if file exists
                FileInfo file = new FileInfo(filename);

                // try to open the file
                try
                {
                    // FileShare.None fails while any other handle is open on the file, and that
                    // failure is what marks the file locked.
                    stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (IOException)
                {
                    // the file is unavailable because it is:
                    // * still being written to
                    // * being processed by another thread
                    // * does not exist (has already been processed)
                    isLocked = true;
                }
            }
            catch (IOException e)
            {
                // Any IOException while reading attributes counts as locked. Other exception
                // types, such as denied access, fall into the next catch and leave the result
                // false.
                return true;
            }
            catch (Exception e)
            {

            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return isLocked;
        }

        #endregion Process Run

        #region Timer Tick
        
        /// <summary>
        /// Deletes a leftover progress file, builds the poll timer without starting it, and runs
        /// one ResolveCanMap pass.
        /// </summary>
        public void InitTimer()
        {
            ImpState = 0;

            try
            {
                // At construction phdfiledir is empty and ConvProcId is 0, so the path checked is
                // \prog0.txt at the root of the current drive. Failures are ignored.
                string pfile = phdfiledir + "\\prog" + ConvProcId.ToString() + ".txt";
                if (File.Exists(pfile))
                {
                    File.Delete(pfile);
                }
            }
            catch (Exception ex)
            {
                string di = ex.Message;
            }

            timer1 = new System.Timers.Timer();
            timer1.Elapsed += TimerTick;
            timer1.Interval = 1500;
            ResolveCanMap();
        }

        /// <summary>
        /// WaitOne blocks the calling thread until the manual-reset StartupDeletion event is
        /// signalled. Because it is opened by name, a signal from another process also releases it.
        /// importPause is then set and importPause_2 reset for the run, and deleteIsPaused tells
        /// AllowDelete there is something to release.
        /// </summary>
        private void PauseDelete()
        {
            deleteIsPaused = true;
            startUpDeletion = new EventWaitHandle(false, EventResetMode.ManualReset, "StartupDeletion");
            startUpDeletion.WaitOne();

            bool dummy;
            importPause = new EventWaitHandle(false, EventResetMode.ManualReset,
                                              "importPause" + SqlDependCtrl.GuidLabel.ToString().Replace("-", ""), out dummy);
            importPause_2 = new EventWaitHandle(false, EventResetMode.ManualReset,
                                                "importPause_2" + SqlDependCtrl.GuidLabel.ToString().Replace("-", ""), out dummy);

            importPause.Set();
            importPause_2.Reset();
        }

        /// <summary>
        /// Signals both import handles, closes all three and clears importPause. The guard makes a
        /// repeated call do nothing; CloseAll and the completion handler can both call it for the
        /// same run.
        /// </summary>
        private void AllowDelete()
        {
            if (importPause != null)
            {
                if (deleteIsPaused)
                {
                    // Allow Deletion
                    importPause_2.Set();
                    importPause_2.Close();

                    importPause.Set();
                    importPause.Close();

                    startUpDeletion.Close();

                    importPause = null;
                    deleteIsPaused = false;
                }
            }
        }

        /// <summary>
        /// Pushes the auto-fit options and connection details into MappingInfo only when no fatal
        /// error is set and mapping is possible. Each auto-fit property setter calls it, so edits
        /// reach MappingInfo while a mappable source is chosen.
        /// </summary>
        private void UpdateMappingInfo()
        {
            CheckFatalError();

            if (!_fatalError && CanMap)
            {
                if (ImpAutoFit)
                    MappingInfo.AutoOpts = GetAutoFitOpt();

                UpdateConInfo();
            }
        }

        /// <summary>
        /// Decides whether the current source can be mapped. A local file needs an .mdb, .accdb,
        /// .csv or .txt extension and must exist unlocked. A SQL Server source needs a server and
        /// database, plus a user and password unless integrated security is on. Example: an
        /// unlocked existing C:\d\wells.csv gives true; a .xls file sets _badfiletype (unless
        /// canned) and gives false.
        /// </summary>
        private void ResolveCanMap()
        {
            bool cm = _canMap;

            cm = !IsCannedImport && !IsPhdImport;

            if (SelectedImportSettings == null)
            {
                cm = false;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(SelectedImportSettings.FileName))
                {
                    cm = false;
                }

                if (FromMyComputerSelected && !string.IsNullOrWhiteSpace(SelectedImportSettings.FileName) )
                {
                    var ext = Path.GetExtension(SelectedImportSettings.FileName.ToLower());

                    if (ext == ".mdb" || ext == ".accdb" || ext == ".csv" || ext == ".txt")
                    {
                        cm = true;
                    }
                    else
                    {
                        if (!IsCannedImport)
                            _badfiletype = true;
                        else
                            _badfiletype = false;
                        cm = false;
                    }

                    if (!File.Exists(SelectedImportSettings.FileName))
                    {
                        cm = false;
                    }
                    else if (IsFileLocked(SelectedImportSettings.FileName))
                    {
                        _fileopen = true;
                        cm = false;
                    }
                }

                // A SQL Server source starts from true here, overriding the earlier canned or
                // converter check, and then only its connection fields can turn it off.
                if (FromSqlServerSelected)
                {
                    cm = true;

                    if (string.IsNullOrWhiteSpace(ConnectionData.SrvLabel) ||
                        string.IsNullOrWhiteSpace(ConnectionData.DataBaseLabel))
                    {
                        cm = false;
                    }

                    if (!ConnectionData.IntegratedSecurity)
                    {
                        if (string.IsNullOrWhiteSpace(ConnectionData.UserName) ||
                            string.IsNullOrWhiteSpace(ConnectionData.PassW))
                        {
                            cm = false;
                        }
                    }
                }
            }

            if (cm)
            {
                _fileopen = false;
                _badfiletype = false;
            }

            if (IsCannedImport || IsPhdImport)
            {
                _badfiletype = false;
            }

            if (_fatalError)
                cm = false;

            // Sets CanMap and raises CanExecuteChanged only when the result differs from the
            // previous pass, so repeated timer ticks with the same answer cause no UI churn.
            if (_oldCanMap != cm)
            {
                CanMap = cm;
                RefreshStuff();
            }

            _oldCanMap = cm;

            SetStatusMessage();

            if (CanMap)
            {
                UpdateMappingInfo();
            }
        }

        private bool _oldCanMap;

        private void RefreshStuff()
        {
            try
            {
                if (MapDataCommand != null)
                {
                    MapDataCommand.RaiseCanExecuteChanged();
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// During a converter run it polls for completion. When idle it re-evaluates mapping.
        /// During any other run it does nothing.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            if (phdconvactive)
                CheckIfComplete();
            else if (!_importInProgress)
                ResolveCanMap();
        }

        #endregion Timer Tick

        /// <summary>
        /// Example: with ConvProcId 4312, writes ImpEnd4312.txt in phdfiledir containing
        /// oldFileName and the message on two lines, after deleting any earlier file of that name.
        /// </summary>
        private void WriteSpecialStatus(string err)
        {
            string pfile = phdfiledir + "\\ImpEnd" + ConvProcId.ToString() + ".txt";
            if (File.Exists(pfile))
            {
                File.Delete(pfile);
            }

            var oWrite = new StreamWriter(pfile);
            oWrite.WriteLine(oldFileName);
            oWrite.WriteLine(err);
            oWrite.Close();
        }

        /// <summary>
        /// Deletes prog&lt;pid&gt;.txt only when its trimmed content is 100. A file left at any
        /// other value stays in place.
        /// </summary>
        private void DeleteProgFiles()
        {
            string pfile = phdfiledir + "\\prog" + ConvProcId.ToString() + ".txt";

            if (File.Exists(pfile))
            {
                string xxx = File.ReadAllText(pfile);
                if (xxx.Trim() == "100")
                {
                    File.Delete(pfile);
                }
            }

         
        }

        /// <summary>
        /// Both locale helpers return the current culture's DisplayName, the same text used as
        /// labels in DateFormList and NumFormList, so LoadingComplete can preselect the current
        /// culture by label.
        /// </summary>
        private string GetLocaleDateForm()
        {
            return Thread.CurrentThread.CurrentCulture.DisplayName;
        }

        private string GetLocaleNumForm()
        {
            return Thread.CurrentThread.CurrentCulture.DisplayName;
        }

        /// <summary>
        /// .csv gives comma, .txt gives tab, and anything else, including null or empty, gives
        /// comma. The match is case-insensitive, so A.TXT also gives tab.
        /// </summary>
        private string GetLocaleSep(string fn)
        {
            string rstr = SepTypeComma;

            if (fn != null && !string.IsNullOrEmpty(fn))
            {
                if (fn.ToLower().EndsWith(".csv"))
                {
                    rstr = SepTypeComma;
                }

                if (fn.ToLower().EndsWith(".txt"))
                {
                    rstr = SepTypeTab;
                }
            }
            return rstr;
        }

        /// <summary>
        /// Example: ImpState counts 1 to 20 over the first 20 ticks, about 30 seconds at 1500 ms.
        /// From the 21st tick it reads prog&lt;pid&gt;.txt. Once the file holds 100, it records the
        /// status, kills the converter and stops the timer, which lets the worker's WaitForExit
        /// return.
        /// </summary>
        private void CheckIfComplete()
        {
            try
            {
                if (ImpState >= 20)
                {
                    string fn = phdfiledir + "\\prog" + ConvProcId.ToString() + ".txt";

                    if (File.Exists(fn))
                    {
                        string prog = File.ReadAllText(fn);
                        if (prog.Trim() == "100")
                        {
                            WriteSpecialStatus("Killing phdconversion due to 100.");
                            p.Kill();
                            phdconvactive = false;
                            ImpState = 0;

                            timer1.Stop();
                        }
                    }
                }
                else
                    ImpState++;
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
            }
        }

        /// <summary>
        /// Command predicate with side effects. From the chosen file it sets IsCannedImport and
        /// IsPhdImport, switches id-code and found-option visibility, and updates ImpStatus and
        /// ScenariosMessage. It returns true when no fatal error is set, the path exists (a folder
        /// in folder mode, otherwise a file), and the source is canned or converter-based. It
        /// returns false while the constructor runs or before SelectedImportSettings exists.
        /// </summary>
        public bool CanImport()
        {
            bool nm = false;
            bool cm = false;
            bool bb;


            try
            {
                if (!startup)
                {
                    if (SelectedImportSettings == null)
                        return false;

                    if (FoundVisibility == Visibility.Visible)
                        nm = true;

                    Visibility ov = IdCodeVisibility;
                    Visibility oldod = IdCodeVisibility;

                    if (SelectedImportSettings.FromMyComputerSelected && !string.IsNullOrWhiteSpace(SelectedImportSettings.FileName))
                    {
                        // Folder mode counts as a converter run without inspecting the files
                        // inside; only the folder's existence is checked.
                        if (AllPhzSelected)
                        {
                            IsPhdImport = true;
                            cm = !string.IsNullOrWhiteSpace(SelectedImportSettings.FileName) &&
                                 Directory.Exists(SelectedImportSettings.FileName);
                        }
                        else
                        {
                            IsCannedImport = _canClass.CanLoadImportFile(SelectedImportSettings.FileName);
                            IsPhdImport = PhdImport();

                            if (IsPhdImport)
                            {
                                ov = Visibility.Collapsed;
                            }

                            cm = (!string.IsNullOrWhiteSpace(SelectedImportSettings.FileName) &&
                                  File.Exists(SelectedImportSettings.FileName));
                        }
                    }
                    else
                    {
                        // A SQL Server source, or an empty path, is neither canned nor
                        // converter-based, so it can only be mapped.
                        IsCannedImport = false;
                        IsPhdImport = false;
                    }

                    if (IsCannedImport)
                    {
                        ov = Visibility.Collapsed;

                        if (!string.IsNullOrEmpty(_rulename))
                        {
                            if (_rulename != _canClass.CannedRuleType())
                            {
                                _rulename = _canClass.CannedRuleType();
                            }
                            ImpStatus = _rulename.Trim() + @" file type.";
                            _canTypeName = _rulename.Trim();
                        }
                    }

                    if (IsCannedImport == false)
                    {
                        if (IsPhdImport == false)
                        {
                            if (AllPhzSelected == false)
                            {
                                ov = Visibility.Visible;
                            }
                        }
                    }

                    if (ov != oldod)
                    {
                        IdCodeVisibility = ov;
                    }

                    NotPhdImport = !IsPhdImport;

                    // nm records whether the found selector was visible on entry. Visibility is
                    // switched only when that differs from NotPhdImport, so a converter file with
                    // the selector visible collapses it.
                    if (nm != NotPhdImport)
                    {
                        if (NotPhdImport)
                        {
                            FoundVisibility = Visibility.Visible;
                        }
                        else
                        {
                            FoundVisibility = Visibility.Collapsed;
                        }
                    }

                    if (SelectedImportSettings.Scenario == null)
                    {
                        ScenariosMessage = "Data will be imported to the current Scenario unless specifically mapped to a qualifier.";
                    }
                    else
                    {
                        ScenariosMessage = "Data will be imported to the current '" +
                                           SelectedImportSettings.Scenario.ScenarioLabel +
                                           "' Scenario unless specifically mapped to a qualifier.";
                    }
                }
            }
            catch (Exception ex)
            {
                IsCannedImport = false;
                IsPhdImport = false;
                LogCl.Instance.LogMsg(LogSubsysEnum.Conversion, LogLevelEnum.Debug, 0, 0, "ImportCenterViewModel.CanImport",
                                      new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }

            if (IsCannedImport == false)
            {
                _rulename = "";
            }

            // Example: a readable .phz with no fatal error gives cm true and IsPhdImport true, so
            // true. A file that neither ImportCanned nor PhdImport accepts gives false and is left
            // to mapping.
            bb =  (!_fatalError && cm && (IsCannedImport || IsPhdImport));
            // A change in the result triggers ResolveCanMap, so mapping availability is
            // re-evaluated whenever import availability flips.
            if (_oldCanImport != bb)
            {
                _oldCanImport = bb;
                ResolveCanMap();
            }
            return bb;
        }
        #endregion Actions

        #region Commands

        #region PickFile

        public ICommand PickFileCommand { get; private set; }

        /// <summary>
        /// Validates the current path first so the dialog opens at an existing location. A
        /// cancelled dialog leaves FileName unchanged.
        /// </summary>
        private void PickFile()
        {
            CheckFilename();

            var fileName = DialogService.Instance.SelectOpenFile(GetExtensionFilter(),
                                                                 SelectedImportSettings?.FileName,
                                                                 "Select Import File");
            if (!string.IsNullOrEmpty(fileName))
            {
                SelectedImportSettings.FileName = fileName;
                ImportPathLoadedAction?.Invoke();
            }
        }

        /// <summary>
        /// Built once and cached, so the rule sets are read from the database only on the first
        /// call. The result is a standard pipe-separated open-file filter of label and pattern
        /// pairs.
        /// </summary>
        private string GetExtensionFilter()
        {
            if (_fileExtensionFilter == null)
            {
                MouseManager.SetCursor(true);
                try
                {
                    var fileFilterBuilder = new StringBuilder();

                    // default first one
                    fileFilterBuilder.Append("PHZ Import files (*.phz)|*.phz");

                    // in database
                    var ruleSets = RuleSetClass.RuleSetClassInstance.getAll();
                    var allFileTypes = new StringBuilder();
                    allFileTypes.Append("All Known File Types |*.phz;");
                   
                    foreach (var ruleSet in ruleSets)
                    {
                        // Uses the label text before the first '[' trimmed. For example, label
                        // "Field Data [v2]" with extension abc gives "|Field Data (*.abc)|*.abc".
                        var label = ruleSet.Label.Split('[')[0].Trim();
                        var ext = "*." + ruleSet.Extension;
                        label = $"|{label} ({ext})|{ext}";
                        fileFilterBuilder.Append(label);

                        allFileTypes.Append(ext + ";");
                    }

                    string style;

                    style = "| Comma-Separated Values (*.csv)|*.csv";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.csv;");

                    style = "| Tab Separated Values (*.txt)|*.txt";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.txt;");

                    style = "| Access 2007+ (*.accdb)|*.accdb";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.accdb;");

                    style = "| Access 2003- (*.mdb)|*.mdb";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.mdb;");

                    // OFM data file
                    style = "| OFM Data File (*.dat)|*.dat";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.dat;");

                    // PHD layouts
                    style = "| PHDWin Import Layout (*.phdlayout)|*.phdlayout";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.phdlayout;");

                    style = "| PHDWin 2.11 Models File (*.mod)|*.mod";
                    fileFilterBuilder.Append(style);
                    allFileTypes.Append("*.mod;");

                    // The trailing '|' becomes the separator before the PHZ entry once this string
                    // is inserted at the front, giving "All Known File Types
                    // |*.phz;*.abc;...;*.mod;|PHZ Import files (*.phz)|*.phz|...".
                    allFileTypes.Append("|");

                    // all the rest
                    fileFilterBuilder.Append("|All files (*.*)|*.*");

                    // "all"
                    fileFilterBuilder.Insert(0, allFileTypes.ToString());

                    _fileExtensionFilter = fileFilterBuilder.ToString();
                }
                finally
                {
                    MouseManager.SetCursor(false);
                }
            }

            return _fileExtensionFilter;
        }

        #endregion PickFile

        #region PickDir

        public ICommand PickDirCommand { get; private set; }

        /// <summary>
        /// A chosen folder replaces FileName; a cancelled dialog leaves it unchanged.
        /// </summary>
        private void PickDir()
        {         
            string folder = DialogService.Instance.SelectFolder(SelectedImportSettings?.FileName, "Select Folder");

            if (!string.IsNullOrEmpty(folder))
            {
                SelectedImportSettings.FileName = folder;
            }
        }

        #endregion PickDir

        #region All Phz

        public Visibility AllPhzVisibility
        {
            get
            {
                if (FromMyComputerSelected && AllPhzSelected)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        #endregion All Phz

        #region Auto Fit

        /// <summary>
        /// Every read also raises a change for AutoOptionsVisibility, so the options panel is
        /// re-read whenever this toggle's visibility is evaluated. The toggle is collapsed for
        /// converter runs.
        /// </summary>
        public Visibility AutoFitVisibility
        {
            get
            {
                OnPropertyChanged("AutoOptionsVisibility");

                if (!IsPhdImport)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
       
        /// <summary>
        /// Shown only for runs that are not converter-based and have auto-fit switched on.
        /// </summary>
        public Visibility AutoOptionsVisibility
        {
            get
            {
                if (!IsPhdImport)
                {
                    if (ImpAutoFit)
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }
         
        #endregion Auto Fit

        #region From Comp

        public Visibility FromCompVisibility
        {
            get
            {
                if (FromMyComputerSelected == true)
                {
                    if (AllPhzSelected == false)
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Hidden;
            }
        }

        #endregion From Comp

        /// <summary>
        /// Caption for the source button: Select Folder in folder mode, Select File for other local
        /// sources, and Select Database for a SQL Server source.
        /// </summary>
        public string ImportTypeString
        {
            get
            {
                string rstr = "Select File";

                if (FromMyComputerSelected)
                {
                    if (AllPhzSelected)
                    {
                        rstr = "Select Folder";
                    }
                    else rstr = "Select File";
                }
                else
                {
                    rstr = "Select Database";
                }

                return rstr;
            }
        }

        public string ImportPathDescription
        {
            get
            {
                if (SelectedImportSettings == null || string.IsNullOrWhiteSpace(SelectedImportSettings.FileName))
                    return null;

                return SelectedImportSettings.FileName;
            }
        }

        /// <summary>
        /// CanPickFile and CanPickDir are complementary for local sources: the file picker is
        /// enabled outside folder mode and the folder picker inside it. Both are disabled for a SQL
        /// Server source.
        /// </summary>
        private bool CanPickFile()
        {
            if (FromMyComputerSelected == true)
            {
                if (AllPhzSelected == false)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CanPickDir()
        {
            if (AllPhzSelected)
            {
                return FromMyComputerSelected == true;

            }
            return false;
        }

        #endregion Commands

        #region LoadLists

        private ObservableCollection<Project> _projectList;

        private ObservableCollection<Scenario> _scenarioList;

        private List<Units> _unitsList;

        private List<IdCode> _dateFormList;

        private List<IdCode> _numFormList;

        private List<IdCode> _encFormList;

        private List<IdCode> _seperatorList;

        private List<IdCode> _HeaderRowsList;

        private List<IdCode> _idCodeList;

        private LogOption _displayLog;
        private List<LogOption> _logList;
        private List<FoundOption> _foundList;
        private FoundOption _displayFound;

        /// <summary>
        /// Starts with empty lists, so bindings and later lookups always have a collection, then
        /// fills them on three background workers whose completions add up _loadingBit.
        /// </summary>
        private void LoadSelectLists()
        {
            ProjectList = new ObservableCollection<Project>();
            ScenarioList = new ObservableCollection<Scenario>();
            UnitsList = new List<Units>();
            IdCodeList = new List<IdCode>();
            DateFormList = new List<IdCode>();
            NumFormList = new List<IdCode>();
            EncFormList = new List<IdCode>();
            SeperatorList = new List<IdCode>();
            HeaderRowsList = new List<IdCode>();

            var worker = new BackgroundWorker();
            worker.DoWork += ProjectDataBackgroundWorker;
            worker.RunWorkerCompleted += ProjectDataBackgroundWorkerCompleted;
            worker.RunWorkerAsync(5000);

            var worker2 = new BackgroundWorker();
            worker2.DoWork += ScenarioDataBackgroundWorker;
            worker2.RunWorkerCompleted += ScenarioDataBackgroundWorkerCompleted;
            worker2.RunWorkerAsync(5000);

            var worker3 = new BackgroundWorker();
            worker3.DoWork += UnitsDataBackgroundWorker;
            worker3.RunWorkerCompleted += UnitsDataBackgroundWorkerCompleted;
            worker3.RunWorkerAsync(5000);
        }

        /// <summary>
        /// There is no catch here, so a failure arrives as e.Error. The empty project list is then
        /// kept while the loading bit still counts.
        /// </summary>
        private void ProjectDataBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            var projList = new ObservableCollection<Project>();

            foreach (var item in ProjectPropertiesClass.ProjectPropertiesClassInstance.getAll())
            {
                projList.Add(new Project() { ProjectId = item.ProjProjectId, ProjectLabel = item.Label });
            }

            e.Result = projList;
        }

        private void ProjectDataBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
                if (e.Result != null)
                {
                    ProjectList = (ObservableCollection<Project>)e.Result;
                }

            _loadingBit++;
            if (_loadingBit == 15)
                LoadingComplete();
        }

        /// <summary>
        /// Keeps only scenarios whose id equals CurrentUser.ScenarioId. A failure is logged and
        /// whatever was collected is returned.
        /// </summary>
        private void ScenarioDataBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            var scenList = new ObservableCollection<Scenario>();

            try
            {
                foreach (var item in CorpScenarioClass.CorpScenarioClassInstance.getAll())
                {
                    if (item.CorpScenarioId == CurrentUser.ScenarioId)
                    {
                        scenList.Add(new Scenario() { ScenarioId = item.CorpScenarioId, ScenarioLabel = item.Label });
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }

            e.Result = scenList;
        }

        private void ScenarioDataBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
                if (e.Result != null)
                {
                    ScenarioList = (ObservableCollection<Scenario>)e.Result;
                }

            _loadingBit = _loadingBit + 2;
            if (_loadingBit == 15)
                LoadingComplete();
        }

        private void UnitsDataBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            var unitsList = CorpConventionClass.CorpConventionClassInstance.getAll().Select(item => new Units { UnitsId = item.CorpConventionId, UnitsLabel = item.Label }).ToList();
            var idCodeList = CorpIdCodesClass.CorpIdCodesClassInstance.getAll().Select(item => new IdCode { IdCodeId = item.CorpIdCodeId, IdCodeLabel = item.Label }).ToList();

            var cts =
                CultureInfo.GetCultures(CultureTypes.AllCultures);

            List<IdCode> encbin = new List<IdCode>();
            encbin.Add(new IdCode() { IdCodeId = 1, IdCodeLabel = "UTF8" });
            encbin.Add(new IdCode() { IdCodeId = 2, IdCodeLabel = "ANSI" });
            encbin.Add(new IdCode() { IdCodeId = 3, IdCodeLabel = "ASCII" });
            encbin.Add(new IdCode() { IdCodeId = 4, IdCodeLabel = "UTF7" });
            encbin.Add(new IdCode() { IdCodeId = 5, IdCodeLabel = "UTF32" });
            encbin.Add(new IdCode() { IdCodeId = 6, IdCodeLabel = "BigEndianUnicode" });
            encbin.Add(new IdCode() { IdCodeId = 7, IdCodeLabel = "Unicode" });

            // The date and number lists are built the same way: one entry per culture, keyed by
            // LCID and labelled by DisplayName, which lets the current culture be matched by
            // label.
            var DateFormList = cts.Select(item => new IdCode { IdCodeId = item.LCID, IdCodeLabel = item.DisplayName }).ToList();
            var NumFormList = cts.Select(item => new IdCode { IdCodeId = item.LCID, IdCodeLabel = item.DisplayName }).ToList();

            var encList = encbin;

            List<IdCode> sepList = new List<IdCode>();

            sepList.Add(new IdCode() { IdCodeId = 1, IdCodeLabel = SepTypeComma });
            sepList.Add(new IdCode() { IdCodeId = 2, IdCodeLabel = SepTypeTab });
            sepList.Add(new IdCode() { IdCodeId = 3, IdCodeLabel = SepTypeSemi });
            sepList.Add(new IdCode() { IdCodeId = 4, IdCodeLabel = SepTypePipe });

            List<IdCode> headList = new List<IdCode>();

            // Header-row choices are the labels 1 through 10; i < 11 stops after 10.
            for (int i = 1; i < 11; i++)
            {
                headList.Add(new IdCode() { IdCodeId = i, IdCodeLabel = i.ToString() });
            }

            e.Result = new UnitIdCodeObject()
                       {
                           IdCodeList = idCodeList,
                           UnitsList = unitsList,
                           DateFormList = DateFormList,
                           NumFormList = NumFormList,
                           EncFormList = encList,
                           SeperatorList = sepList,
                           HeaderRowsList = headList
                       };
        }

        /// <summary>
        /// Completion of the units worker. The id-code loop runs even after an error, over the
        /// empty list LoadSelectLists created. Labels are matched case-insensitively after
        /// trimming.
        /// </summary>
        private void UnitsDataBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // this forloop is to find the -1 case id, and -2 unique id
            if (e.Error == null)
                if (e.Result != null)
                {
                    var pfb = (UnitIdCodeObject)e.Result;
                    UnitsList = pfb.UnitsList;
                    IdCodeList = pfb.IdCodeList;
                    DateFormList = pfb.DateFormList;
                    NumFormList = pfb.NumFormList;
                    EncFormList = pfb.EncFormList;
                    SeperatorList = pfb.SeperatorList;
                    HeaderRowsList = pfb.HeaderRowsList;
                }

            foreach (var item in IdCodeList)
            {
                if (item.IdCodeId <= 0)
                {
                    if (item.IdCodeLabel.Trim().ToUpper() == "CASE ID")
                    {
                        item.IdCodeId = -1; // safe to assume that it will be always -1, we need to set it that way
                    }
                    if (item.IdCodeLabel.Trim().ToUpper() == "UNIQUE ID")
                    {
                        item.IdCodeId = -2; // safe to assume that it will be always -2, we need to set it that way

                    }
                }
            }
            // Adds this worker's 12 (4 + 8), reaching 15 together with the other two workers.
            _loadingBit = _loadingBit + 4;
            _loadingBit = _loadingBit + 8;
            if (_loadingBit == 15) LoadingComplete();
        }

        /// <summary>
        /// Runs once all three list workers have finished. It restores the saved scenario,
        /// convention, id code, file name and found option from the registry, falling back to fixed
        /// defaults (Imperial, Retrieval_Code, ERROR, ALWAYS). It then builds
        /// SelectedImportSettings, forces local-file mode and starts the poll timer. The finally
        /// block runs even when a step throws.
        /// </summary>
        private void LoadingComplete()
        {
            try
            {
    
                string regsid = string.Empty;

                string regscen = RegFunc.GetValue("Import Scenario");
                string regunit = RegFunc.GetValue("Import Convention");
                string regidco = RegFunc.GetValue("Import idcode");

                string defdfor = GetLocaleDateForm();
                string defnfor = GetLocaleNumForm();
                string defsep = GetLocaleSep("");

                string regallfils = RegFunc.GetValue("All Files");
                string regfilsel = "TRUE";
                string regFilename = RegFunc.GetValue("Import Filename");
                string regSname = RegFunc.GetValue("Import ServerName");
                string regsInte = RegFunc.GetValue("Import IntegratedSecurity");
                string regdbname = RegFunc.GetValue("Import DatabaseName");
                string regLog = RegFunc.GetValue("DEVENV");
                if (string.IsNullOrEmpty(regLog))
                {
                    regLog = "ERROR";
                }

                if (LogList != null)
                {
                    DisplayLog = LogList.FirstOrDefault(x => x.Value == regLog);

                }

                string regDEV = RegFunc.GetValue("DEVMODE");
                if (string.IsNullOrEmpty(regDEV))
                {
                    regDEV = "OFF";
                }

                // Only the exact value ON enables dev mode, which lets PhdImport accept .phd files
                // and DebugThis log lock errors.
                if (regDEV == "ON")
                {
                    _devMode = true;
                }

                if (string.IsNullOrEmpty(regscen))
                {
                    regscen = "";
                }

                if (string.IsNullOrEmpty(regunit))
                {
                    regunit = "Imperial";
                }

                if (string.IsNullOrEmpty(regidco))
                {
                    regidco = "Retrieval_Code";
                }

                if (string.IsNullOrEmpty(regallfils))
                {
                    regallfils = "FALSE";
                }

                if (string.IsNullOrEmpty(regfilsel))
                {
                    regfilsel = "TRUE";
                }

                if (string.IsNullOrEmpty(regFilename))
                {
                    regFilename = "";
                }

                // regfilsel is fixed at TRUE above, so the default separator always comes from the
                // saved file name's extension.
                if (regfilsel.ToUpper().Contains("TRUE"))
                {
                    defsep = GetLocaleSep(regFilename.Trim());
                }

                SelectedImportSettings = new SelectedImportSettings(this)
                {
                    Project = ProjectList.FirstOrDefault(),                    
                    Scenario = ScenarioList.FirstOrDefault(),
                    Units = UnitsList.Count > 1 ? UnitsList.FirstOrDefault(p => p.UnitsLabel == regunit) : UnitsList.FirstOrDefault(),
                    IdCode = IdCodeList.Count > 1 ? (IdCodeList.FirstOrDefault(p => p.IdCodeLabel == regidco)) : (IdCodeList.FirstOrDefault()),
                    DateForm = DateFormList.Count > 1 ? (DateFormList.FirstOrDefault(p => p.IdCodeLabel == defdfor)) : DateFormList.FirstOrDefault(),
                    NumForm = NumFormList.Count > 1 ? (NumFormList.FirstOrDefault(p => p.IdCodeLabel == defnfor)) : NumFormList.FirstOrDefault(),
                    EncForm = EncFormList.Count > 1 ? (EncFormList.FirstOrDefault(p => p.IdCodeLabel == "UTF8")) : EncFormList.FirstOrDefault(),
                    Seperator = SeperatorList.Count > 1 ? (SeperatorList.FirstOrDefault(p => p.IdCodeLabel == defsep)) : SeperatorList.FirstOrDefault(),                    
                    HeaderRows = HeaderRowsList.Count > 1 ? HeaderRowsList.FirstOrDefault(p => p.IdCodeLabel == "1") : HeaderRowsList.FirstOrDefault(),
                    FileName = string.Empty
                };

                if (SelectedImportSettings.Project == null)
                {
                    SelectedImportSettings.Project = ProjectList.FirstOrDefault();
                }
                if (SelectedImportSettings.Scenario == null)
                {
                    SelectedImportSettings.Scenario = ScenarioList.FirstOrDefault();
                }
                if (SelectedImportSettings.Units == null)
                {
                    SelectedImportSettings.Units = UnitsList.FirstOrDefault();
                }
                if (SelectedImportSettings.IdCode == null)
                {
                    SelectedImportSettings.IdCode = IdCodeList.FirstOrDefault();
                }
                if (SelectedImportSettings.DateForm == null)
                {
                    SelectedImportSettings.DateForm = DateFormList.FirstOrDefault();
                }
                if (SelectedImportSettings.NumForm == null)
                {
                    SelectedImportSettings.NumForm = NumFormList.FirstOrDefault();
                }
                if (SelectedImportSettings.EncForm == null)
                {
                    SelectedImportSettings.EncForm = EncFormList.FirstOrDefault();
                }
                if (SelectedImportSettings.Seperator == null)
                {
                    // SepCurrent's setter also writes SelectedImportSettings.Seperator, keeping
                    // the two in step.
                    SepCurrent = SeperatorList.FirstOrDefault();
                }
                else
                {
                    SepCurrent = SelectedImportSettings.Seperator;
                }
                if (SelectedImportSettings.HeaderRows == null)
                {
                    SelectedImportSettings.HeaderRows = HeaderRowsList.FirstOrDefault();
                }
                

                SelectedImportSettings.FileName = regFilename; // must be after setting combos
                CheckFilename();

                string regfound = RegFunc.GetValue("IMPORTFOUND");
                if (string.IsNullOrEmpty(regfound))
                {
                    regfound = "ALWAYS";
                }

                if (FoundList != null)
                {
                    // DisplayFound's setter writes AddFound into SelectedImportSettings, so this
                    // must run after the settings object above exists.
                    DisplayFound = FoundList.FirstOrDefault(x => x.Value == regfound);

                }

                // Each load returns to local-file mode with folder mode off, whatever was saved
                // under Import FileSelected and All Files.
                FromMyComputerSelected = true;
                AllPhzSelected = false;
                UpdateConInfo();

                MappingInfo.SelectedImportSettings = SelectedImportSettings;

                // From here on TimerTick keeps re-evaluating mapping every 1500 ms.
                timer1.Start();
            }
            finally
            {
                CheckFatalError();

                MouseManager.SetCursor(false);

                ImportPathLoadedAction?.Invoke();
            }
        }

        /// <summary>
        /// Copies integrated security, database, server, user name and password from ConnectionData
        /// into MappingInfo.ImportConnectionInfo.
        /// </summary>
        private void UpdateConInfo()
        {
           MappingInfo.ImportConnectionInfo.IntegratedSecurity = ConnectionData.IntegratedSecurity;
            MappingInfo.ImportConnectionInfo.DatabaseName = ConnectionData.DataBaseLabel;
            MappingInfo.ImportConnectionInfo.ServerName = ConnectionData.SrvLabel;
            MappingInfo.ImportConnectionInfo.UserName = ConnectionData.UserName;
            MappingInfo.ImportConnectionInfo.Password = ConnectionData.PassW;            
        }

        /// <summary>
        /// A missing project, scenario, units or id code sets the fatal flag and shows its status
        /// message. Nothing happens before SelectedImportSettings exists.
        /// </summary>
        private void CheckFatalError()
        {
            if (SelectedImportSettings != null)
            {
                if (SelectedImportSettings.Project == null || SelectedImportSettings.Scenario == null ||
                    SelectedImportSettings.Units == null || SelectedImportSettings.IdCode == null)
                {
                    _fatalError = true;
                    SetStatusMessage();
                }
            }
        }

        /// <summary>
        /// Saves scenario, convention and id code, then either the local file name and folder-mode
        /// flag or the server, database and security choice. Nothing is saved once a fatal error is
        /// set.
        /// </summary>
        private void SaveRegValues()
        {
            try
            {
                CheckFatalError();

                if (!_fatalError)
                {
                    RegFunc.SetValue("Import Scenario", SelectedImportSettings.Scenario.ScenarioLabel);
                    RegFunc.SetValue("Import Convention", SelectedImportSettings.Units.UnitsLabel);
                    RegFunc.SetValue("Import idcode", SelectedImportSettings.IdCode.IdCodeLabel);

                    RegFunc.SetValue("Import FileSelected", SelectedImportSettings.FromMyComputerSelected);

                    if (SelectedImportSettings.FromMyComputerSelected)
                    {
                        RegFunc.SetValue("Import Filename", SelectedImportSettings.FileName);
                        RegFunc.SetValue("All Files", AllPhzSelected);
                    }
                    else
                    {
                        RegFunc.SetValue("Import DatabaseName", MappingInfo.ImportConnectionInfo.DatabaseName);
                        RegFunc.SetValue("Import IntegratedSecurity",
                                         MappingInfo.ImportConnectionInfo.IntegratedSecurity);
                        RegFunc.SetValue("Import ServerName", MappingInfo.ImportConnectionInfo.ServerName);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
        #endregion LoadLists

        #region CanFile, CanPHz

        /// <summary>
        /// True for a null or empty name. Otherwise it is a case-sensitive .txt suffix check, so
        /// a.txt gives true but a.TXT gives false.
        /// </summary>
        public bool CannedImportFile(string fileName)
        {
            bool returnValue = true;

            if (!string.IsNullOrEmpty(fileName))
            {
                returnValue = fileName.EndsWith(".txt");
            }

            return returnValue;
        }

        #endregion CanFile, CanPHz

        #region Error Handling

        /// <summary>
        /// Exceptions are logged through their ExceptionInfo text. A failure inside logging goes to
        /// DebugThis, which drops it outside dev mode.
        /// </summary>
        private void LogError(Exception ex)
        {
            LogError(ex.ExceptionInfo());
        }

        private void LogError(string ex)
        {
            try
            {
                LogCl.Instance.GuiLogError(ex);
            }
            catch(Exception e)
            {
                DebugThis(e.Message);
            }
        }
        #endregion Error Handling

        /// <summary>
        /// Only for extensions containing 98c. Splits the file into numbered files of the same
        /// extension inside a new folder under temp. The first line of the input is repeated at the
        /// top of every file after the first.
        /// </summary>
        private void SplitFile(string infile)
        {
            string hfile = "";
            string fext = Path.GetExtension(infile);

            if (!fext.Contains("98c"))
            {
                return;
            }

            // The folder name uses seconds elapsed since a fixed reference moment, so each run
            // gets its own folder unless two start within the same second.
            TimeSpan t = (DateTime.Now - new DateTime(2022, 1, 1));
            int secondsSinceEpoch = (int)t.TotalSeconds;
            string day = secondsSinceEpoch.ToString();

            string fname;
            fname = AppDomain.CurrentDomain.BaseDirectory + "temp\\spl_" + day;

            try
            {
                if (!Directory.Exists(fname))
                {
                    Directory.CreateDirectory(fname);
                }
            }
            catch {
                DialogService.Instance.ShowMessage("Need a temp directory in the install directory.", "Error");
                return;
            }
            
            StreamReader din = File.OpenText(infile);
            string outf = fname + "\\file{0}"+fext.Trim();
            int count = 0;
            int count2 = 1;
            string inputLine = "";

            StreamWriter frstwr = File.CreateText(string.Format(outf, count2++));

            int kount = 0;
            while (din.EndOfStream == false)
            {
                count++;
                inputLine = din.ReadLine();
                if (count == 1)
                {
                    hfile = inputLine.Trim();
                }

                if (inputLine.StartsWith("++"))
                {
                    kount++;
                }

                if (kount >= 20000)
                {
                    frstwr.Close();

                    frstwr = File.CreateText(string.Format(outf, count2++));
                    frstwr.WriteLine(hfile);
                    kount = 0;

                }

                frstwr.WriteLine(inputLine);

                if (din.EndOfStream == true)
                    break;
            }

            if (frstwr != null)
                frstwr.Close();
            din.Close();
        }

        private int QueryWithIdOut(string qstr)
        {
            bool closeCon = false;
            int outAutoId = -1;
            string qstr2 = qstr + @";
set @outAutoId = scope_identity(); 
                    if (@outAutoId is null) or (@outAutoId <= 0) begin 
                    set @outAutoId = -1;
                    end ";

            ado.clearParameters();
            ado.CmdText = qstr;
            ado.CmdType = System.Data.CommandType.Text;

            try
            {
                if (ado.IsReaderOpen())
                {
                    ado.CloseReader();
                }

                if (ado.State == ConnectionState.Closed)
                {
                    ado.openConnection();
                    closeCon = true;
                }

                ado.AddOutputParameter<int>("@outAutoId");
                ado.ExecuteNonQueryOut(qstr2, System.Data.CommandType.Text, (ado.Command.Parameters.Count - 1));
                outAutoId = (int)(((System.Data.IDataParameter)((System.Collections.IList)ado.Command.Parameters)[(ado.Command.Parameters.Count - 1)]).Value);
            }
            catch (Exception e)
            {
                LogError(e);
            }

            if (closeCon)
            {
                ado.closeConnection();
            }

            return outAutoId;
        }

        /// <summary>
        /// Closes any open reader first, because the connection is reused for the next command.
        /// Errors are logged with the statement text, and the connection is closed only if this
        /// method opened it.
        /// </summary>
        public void NonQuery(string qstr)
        {
            bool closeCon = false;

            try
            {
                if (ado.IsReaderOpen())
                {
                    ado.CloseReader();
                }

                if (ado.State == ConnectionState.Closed)
                {
                    ado.openConnection();
                    closeCon = true;
                }

                ado.clearParameters();
                ado.ExecuteNonQuery(qstr);
            }
            catch (Exception ex)
            {
                LogError($"ImportCenterViewModel NonQuery when trying: {qstr} GET ERROR: {ex.ExceptionInfo()}");
            }

            ado.CloseReader();
            if (closeCon)
            {
                ado.closeConnection();
            }
        }

        /// <summary>
        /// Returns column 0 of the first row as an int, or -1 when no row is read or the query
        /// throws. For example, a count query over no matching rows returns 0, not -1.
        /// </summary>
        private int QuerySingleValue(string qstr)
        {
            int returnVal = -1;

            ado.CmdText = qstr;
            ado.CmdType = CommandType.Text;
            ado.clearParameters();

            bool closeCon = false;

            try
            {
                if (ado.State == ConnectionState.Closed)
                {
                    ado.openConnection();
                    closeCon = true;
                }

                ado.ExecuteReader();
                if (ado.Read())
                {
                    returnVal = ado.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                LogError($"Error in QuerySingleValue when trying: {qstr} GET ERROR: {ex.ExceptionInfo()}");
            }

            ado.CloseReader();
            

            if (closeCon)
            {
                ado.closeConnection();
            }

            return returnVal;
        }


        #region new code

        #region Properties

        /// <summary>
        /// The auto-fit setters share one pattern: ignore an unchanged value, store it, refresh
        /// MappingInfo through UpdateMappingInfo, then notify. LoadAuto therefore updates
        /// MappingInfo once per changed column.
        /// </summary>
        public AutoDataToFitEnum SelectedDataToFitOption
        {
            get
            {
                return _selectedDataToFitOption;
            }
            set
            {
                if (_selectedDataToFitOption == value)
                    return;

                _selectedDataToFitOption = value;
                UpdateMappingInfo();
                OnPropertyChanged("SelectedDataToFitOption");
            }
        }

        public bool OverlapHistory
        {
            get
            {
                return _overlapHistory;
            }
            set
            {
                if (_overlapHistory == value)
                    return;

                _overlapHistory = value;
                UpdateMappingInfo();
                OnPropertyChanged("OverlapHistory");
            }
        }

        public bool AllowIncliningForecast
        {
            get
            {
                return _allowIncliningForecast;
            }
            set
            {
                if (_allowIncliningForecast == value)
                    return;

                _allowIncliningForecast = value;
                UpdateMappingInfo();
                OnPropertyChanged("AllowIncliningForecast");
            }
        }

        public double Dm
        {
            get
            {
                return _dm;
            }
            set
            {
                if (_dm == value)
                    return;

                _dm = value;
                UpdateMappingInfo();
                OnPropertyChanged("Dm");
            }
        }

        public double MinBFactor
        {
            get
            {
                return _minBFactor;
            }
            set
            {
                if (_minBFactor == value)
                    return;

                _minBFactor = value;
                UpdateMappingInfo();
                OnPropertyChanged("MinBFactor");
            }
        }

        public double MaxBFactor
        {
            get
            {
                return _maxBFactor;
            }
            set
            {
                if (_maxBFactor == value)
                    return;

                _maxBFactor = value;
                UpdateMappingInfo();
                OnPropertyChanged("MaxBFactor");
            }
        }

        public int MaxYearsPastEOP
        {
            get
            {
                return _maxYearsPastEOP;
            }
            set
            {
                if (_maxYearsPastEOP == value)
                    return;

                _maxYearsPastEOP = value;
                UpdateMappingInfo();
                OnPropertyChanged("MaxYearsPastEOP");
            }
        }        

        #endregion Properties

        #region lists

        public Dictionary<AutoDataToFitEnum, string> DataToFitOptions
        {
            get;
            private set;
        }

        public List<string> YesNoOptions
        {
            get;
            private set;
        }
        #endregion lists

        public ImportOptionsViewModel ImportOptions { get; private set; }

        #region Build

        /// <summary>
        /// Maps every enum value to the text GetDescription gives for it, for the data-to-fit
        /// choice list.
        /// </summary>
        private void BuildDataToFitOptions()
        {
            DataToFitOptions = new Dictionary<AutoDataToFitEnum, string>();
            foreach (AutoDataToFitEnum val in Enum.GetValues(typeof(AutoDataToFitEnum)))
            {
                DataToFitOptions.Add(val, val.GetDescription());
            }
        }

        private void BuildYesNoOptions()
        {
            YesNoOptions = new List<string>();

            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");
        }
        #endregion Build


        public string ImpStatus
        {
            get { return _impstatus; }
            set
            {
                if (_impstatus == value) return;
                _impstatus = value;
                OnPropertyChanged("ImpStatus");
            }
        }

        /// <summary>
        /// Uses the application's main window. When showing the loader it registers CheckIfEnded as
        /// the loader's callback.
        /// </summary>
        public void ShowLoader(bool show, string message = null)
        {
            Window mainWindow = Application.Current.MainWindow;

            if (show)
                LoadingViewModel.Instance.StartLoading(mainWindow, message, CheckIfEnded);
            else
                LoadingViewModel.Instance.StopLoading(mainWindow);
        }

        public FrameworkElement CurrentView { get; set; }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old settings object to the new one, so
        /// only the current instance's FileName changes reach the handler. Map availability is
        /// re-queried on every change.
        /// </summary>
        public SelectedImportSettings SelectedImportSettings
        {
            get
            {
                return _selectedImportSettings;
            }
            set
            {
                if (_selectedImportSettings != null)
                    _selectedImportSettings.PropertyChanged -= OnSelectedImportSettingsPropertyChanged;

                _selectedImportSettings = value;

                if (_selectedImportSettings != null)
                    _selectedImportSettings.PropertyChanged += OnSelectedImportSettingsPropertyChanged;

                OnPropertyChanged("SelectedImportSettings");
                MapDataCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// On a FileName change, reselects the separator from the extension; a .txt path selects
        /// the tab entry. If no entry matches, SepCurrent ignores the null and keeps its value. The
        /// path text and import availability are then refreshed.
        /// </summary>
        private void OnSelectedImportSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileName")
            {
                string defsep = GetLocaleSep(SelectedImportSettings.FileName.Trim());

                SepCurrent = SeperatorList.FirstOrDefault(p => p.IdCodeLabel == defsep);
                OnPropertyChanged("ImportPathDescription");

                if (ImportCommand != null)
                    ImportCommand.RaiseCanExecuteChanged();
            }
        }

        public ImportConnectionInfo ImportConnectionInfo { get; set; }

        public MappingInfo MappingInfo
        {
            get
            {
                return _mappingInfo;
            }
            set
            {
                _mappingInfo = value;
                OnPropertyChanged("MappingInfo");
            }
        }
        
        /// <summary>
        /// Ignores null and unchanged values. Otherwise it also writes
        /// SelectedImportSettings.Seperator, so it must not be set before that object exists.
        /// </summary>
        public IdCode SepCurrent
        {
            get
            {
                return _sepcurrent;
            }
            set
            {
                if (value != null)
                {
                    if (_sepcurrent != value)
                    {
                        _sepcurrent = value;
                        this.SelectedImportSettings.Seperator = value;

                        OnPropertyChanged("SepCurrent");
                    }
                }
            }
        }

        /// <summary>
        /// Auto-fit follows this flag: turning canned on enables ImpAutoFit and turning it off
        /// disables it. Each change then re-evaluates mapping.
        /// </summary>
        public bool IsCannedImport
        {
            get
            {
                return _isCannedImport;
            }
            set
            {
                if (_isCannedImport == value)
                    return;

            
                _isCannedImport = value;
                OnPropertyChanged("IsCannedImport");
                if (_isCannedImport)
                {
                    ImpAutoFit = true;
                }
                else
                {
                    ImpAutoFit = false;
                }

                ResolveCanMap();
            }
        }

        /// <summary>
        /// A change also refreshes AutoFitVisibility and re-evaluates mapping. CanImport sets this
        /// on every evaluation, so mapping follows the chosen file.
        /// </summary>
        public bool IsPhdImport
        {
            get
            {
                return _isPhdImport;
            }
            set
            {
                if (_isPhdImport == value)
                    return;

                _isPhdImport = value;
                OnPropertyChanged("IsPhdImport");
                OnPropertyChanged("AutoFitVisibility");

                ResolveCanMap();
            }
        }

        public bool NotPhdImport
        {
            get
            {
                return _notPhdImport;
            }
            set
            {
                if (_notPhdImport == value)
                    return;

                _notPhdImport = value;
                OnPropertyChanged("NotPhdImport");
            }
        }

        public string ScenariosMessage
        {
            get
            {
                return _scenariosMessage;
            }
            set
            {
                if (_scenariosMessage == value)
                    return;

                _scenariosMessage = value;
                OnPropertyChanged("ScenariosMessage");
            }        
        }

        private bool _AllPhzsSelected;

        /// <summary>
        /// Switching on remembers the current file path in oldFileName and replaces it with its
        /// folder (C:\d\a.phz becomes C:\d), then hides the id code and turns auto-fit off.
        /// Switching off restores the remembered path if one was saved.
        /// </summary>
        public bool AllPhzSelected
        {
            get
            {
                return _AllPhzsSelected;
            }
            set
            {
                if (_AllPhzsSelected == value)
                    return;

                _AllPhzsSelected = value;

                if (_AllPhzsSelected)
                {
                    this.oldFileName = this.SelectedImportSettings.FileName;

                    if (string.IsNullOrWhiteSpace(this.SelectedImportSettings.FileName))
                    {
                        this.SelectedImportSettings.FileName = string.Empty;
                    }
                    else
                    {
                        this.SelectedImportSettings.FileName = System.IO.Path.GetDirectoryName(this.SelectedImportSettings.FileName);
                    }
                    IdCodeVisibility = Visibility.Collapsed;
                    ImpAutoFit = false;
                }
                else
                {
                    if(!string.IsNullOrWhiteSpace(this.oldFileName))
                        this.SelectedImportSettings.FileName = this.oldFileName;

                    this.oldFileName = string.Empty;
                }

                OnPropertyChanged("AllPhzSelected");
                OnPropertyChanged("AllPhzVisibility");
                OnPropertyChanged("FromCompVisibility");
                OnPropertyChanged("ImportTypeString");

                if (ImportCommand != null)
                {
                    ImportCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool _ImpAutoFit;

        /// <summary>
        /// Mirrored into SelectedImportSettings.AutoFit when that exists. Only switching on pushes
        /// the options into MappingInfo, while visibility is refreshed either way.
        /// </summary>
        public bool ImpAutoFit
        {
            get
            {
                return _ImpAutoFit;
            }
            set
            {
                if (_ImpAutoFit == value)
                    return;

                _ImpAutoFit = value;

                if (this.SelectedImportSettings != null)
                {
                    this.SelectedImportSettings.AutoFit = _ImpAutoFit;
                }

                if (_ImpAutoFit)
                {
                    UpdateMappingInfo();
                }

                OnPropertyChanged("ImpAutoFit");
                OnPropertyChanged("AutoOptionsVisibility");
            }
        }

        private bool _canMap;

        public bool CanMap
        {
            get { return _canMap; }
            set
            {
                if (_canMap == value) return;

                _canMap = value;

                OnPropertyChanged("CanMap");
            }
        }

        private bool _fromMyComputerSelected;

        /// <summary>
        /// Sets both source flags so exactly one is true. The id-code selector is collapsed for
        /// local files and shown for a server. Unlike FromSqlServerSelected, this setter leaves
        /// IsCannedImport alone.
        /// </summary>
        public bool FromMyComputerSelected
        {
            get { return _fromMyComputerSelected; }
            set
            {
                _fromMyComputerSelected = value;
                _fromSqlServerSelected = !value;

                if (this.SelectedImportSettings != null)
                {
                    this.SelectedImportSettings.FromMyComputerSelected = value;
                    IdCodeVisibility = this.SelectedImportSettings.FromMyComputerSelected
                                           ? Visibility.Collapsed
                                           : Visibility.Visible;
                }

                OnPropertyChanged("FromCompVisibility");
                OnPropertyChanged("AllPhzVisibility");

                OnPropertyChanged("FromMyComputerSelected");
                OnPropertyChanged("FromSqlServerSelected");
                OnPropertyChanged("ShowAllPhzVisibility");
                OnPropertyChanged("ImportTypeString");

                if (ImportCommand != null)
                {
                    ImportCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string _canTypeName;

        public string CannedFileType
        {
            get
            {
                return _canTypeName;
            }
        }


        private bool _fromSqlServerSelected;

        /// <summary>
        /// Also sets IsCannedImport to the opposite value: choosing a server turns canned off, and
        /// clearing it turns canned on until CanImport re-checks the file.
        /// </summary>
        public bool FromSqlServerSelected
        {
            get { return _fromSqlServerSelected; }
            set
            {
                _fromSqlServerSelected = value;
                _fromMyComputerSelected = !value;
                IsCannedImport = !value;

                if (this.SelectedImportSettings != null)
                {
                    this.SelectedImportSettings.FromMyComputerSelected = !value;

                    IdCodeVisibility = this.SelectedImportSettings.FromMyComputerSelected
                                           ? Visibility.Collapsed
                                           : Visibility.Visible;
                }

                OnPropertyChanged("FromSqlServerSelected");
                OnPropertyChanged("FromMyComputerSelected");
                OnPropertyChanged("AllPhzVisibility");
                OnPropertyChanged("FromCompVisibility");
                OnPropertyChanged("IsCannedImport");
                OnPropertyChanged("ImportTypeString");

                if (ImportCommand != null)
                {
                    ImportCommand.RaiseCanExecuteChanged();
                }                
            }
        }

        /// <summary>
        /// The list setters ignore null but notify in every case, so a failed worker result keeps
        /// the current list.
        /// </summary>
        public ObservableCollection<Project> ProjectList
        {
            get
            {
                return _projectList;
            }

            set
            {
                if (value != null)
                {
                    _projectList = value;
                }
                OnPropertyChanged("ProjectList");
            }
        }

        public ObservableCollection<Scenario> ScenarioList
        {
            get
            {
                return _scenarioList;
            }

            set
            {
                if (value != null)
                {
                    _scenarioList = value;
                }
                OnPropertyChanged("ScenarioList");
            }
        }

        public List<Units> UnitsList
        {
            get
            {
                return _unitsList;
            }

            set
            {
                if (value != null)
                {
                    _unitsList = value;
                }

                OnPropertyChanged("UnitsList");
            }
        }

        public List<IdCode> DateFormList
        {
            get
            {
                return _dateFormList;
            }

            set
            {
                if (value != null)
                {
                    _dateFormList = value;
                }

                OnPropertyChanged("DateFormList");
            }
        }

        public List<IdCode> NumFormList
        {
            get
            {
                return _numFormList;
            }

            set
            {
                if (value != null)
                {
                    _numFormList = value;
                }

                OnPropertyChanged("NumFormList");
            }
        }

        public List<IdCode> EncFormList
        {
            get
            {
                return _encFormList;
            }

            set
            {
                if (value != null)
                {
                    _encFormList = value;
                }

                OnPropertyChanged("EncFormList");
            }
        }

        public List<IdCode> SeperatorList
        {
            get
            {
                return _seperatorList;
            }

            set
            {
                if (value != null)
                {
                    _seperatorList = value;
                }

                OnPropertyChanged("SeperatorList");
            }
        }

        public List<IdCode> HeaderRowsList
        {
            get
            {
                return _HeaderRowsList;
            }

            set
            {
                if (value != null)
                {
                    _HeaderRowsList = value;
                }

                OnPropertyChanged("HeaderRowsList");
            }
        }

        public List<IdCode> IdCodeList
        {
            get
            {
                return _idCodeList;
            }

            set
            {
                if (value != null)
                {
                    _idCodeList = value;
                }

                OnPropertyChanged("IdCodeList");
            }
        }

        private Visibility _idCodeVisibility = Visibility.Collapsed;
        public Visibility IdCodeVisibility
        {
            get
            {
                return _idCodeVisibility;
            }
            set
            {
                if (value != _idCodeVisibility)
                {
                    _idCodeVisibility = value;
                    OnPropertyChanged("IdCodeVisibility");
                }
            }
        }

        public Visibility UnitsVisibility
        {
            get
            {
                return _unitsVisibility;
            }
            set
            {
                _unitsVisibility = value;
            }
        }
        private Visibility _unitsVisibility = Visibility.Collapsed;

        public Visibility FoundVisibility
        {
            get
            {
                return _foundVisibility;
            }
            set
            {
                if (value != _foundVisibility)
                {
                    _foundVisibility = value;
                    OnPropertyChanged("FoundVisibility");
                }
            }
        }

        private Visibility _foundVisibility = Visibility.Collapsed;

        /// <summary>
        /// Built on first read, with the three options Never, Always and On Error. Their values are
        /// what DEVENV stores in the registry.
        /// </summary>
        public List<LogOption> LogList
        {
            get
            {
                if (_logList == null)
                {
                    BuildLogList();
                }
                return _logList;
            }
            set
            {
                _logList = value;
                OnPropertyChanged("LogList");
            }
        }

        private void BuildLogList()
        {
            _logList = new List<LogOption>();
            _logList.Add(new LogOption()
            {
                Label = "Never",
                Value = "NEVER"
            });
            _logList.Add(new LogOption()
            {
                Label = "Always",
                Value = "ALWAYS"
            });
            _logList.Add(new LogOption()
            {
                Label = "On Error",
                Value = "ERROR"
            });
        }

        /// <summary>
        /// The getter falls back to the first option once the list exists. The setter persists the
        /// choice under DEVENV.
        /// </summary>
        public LogOption DisplayLog
        {
            get
            {
                if (_displayLog == null)
                {
                    if (_logList != null)
                    {
                        _displayLog = _logList.FirstOrDefault();
                    }
                }

                return _displayLog;
            }
            set
            {
                if (_displayLog == value) return;
                _displayLog = value;

                RegFunc.SetValue("DEVENV", _displayLog.Value);

                OnPropertyChanged("DisplayLog");
            }
        }

        public List<FoundOption> FoundList
        {
            get
            {
                if (_foundList == null)
                {
                    BuildFoundList();
                }
                return _foundList;
            }
            set
            {
                _foundList = value;
                OnPropertyChanged("FoundList");
            }
        }

        private void BuildFoundList()
        {
            _foundList = new List<FoundOption>();
            _foundList.Add(new FoundOption()
            {
                Label = "Skip Unmatched Cases",
                Value = "NEVER"
            });
            _foundList.Add(new FoundOption()
            {
                Label = "Add New Cases",
                Value = "ALWAYS"
            });
        }

        /// <summary>
        /// Selecting ALWAYS sets AddFound to true and any other value sets it to false; the choice
        /// is persisted under IMPORTFOUND. The setter requires SelectedImportSettings to exist.
        /// </summary>
        public FoundOption DisplayFound
        {
            get
            {
                if (_displayFound == null)
                {
                    if (_foundList != null)
                    {
                        _displayFound = _foundList.FirstOrDefault();
                    }
                }

                return _displayFound;
            }
            set
            {
                if (_displayFound == value) return;
                _displayFound = value;

                bool addfound = false;
                if (value.Value == "ALWAYS")
                {
                    addfound = true;
                }

                SelectedImportSettings.AddFound = addfound;

                RegFunc.SetValue("IMPORTFOUND", _displayFound.Value);

                OnPropertyChanged("DisplayFound");
            }
        }

        #endregion new code
    }
}
