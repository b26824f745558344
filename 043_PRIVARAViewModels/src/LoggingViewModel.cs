/*
 * Lets the user view and edit the application's error-log settings (on/off, session or
 * until-disabled persistence, which log levels and subsystems are recorded, and the log file
 * path), and offers actions on that file. The constructor calls ReadRegistry, which fills the
 * backing fields from the error-log registry key and makes sure a log file exists, falling back to
 * a default path under the application folder. The level and subsystem checkboxes are bit views
 * over two integer masks, `_levels` and `_systems`; the "All" tri-state properties summarise each
 * mask. Save writes the fields back through WriteRegistry, re-initialises logging so the new
 * values apply, and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using System.Windows.Input;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// View model behind the log-settings dialog; it raises PropertyChanged so bound controls
    /// refresh when masks, flags or the file path change.
    /// </summary>
    public class LoggingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Registry location of every log setting read by ReadRegistry and written by
        /// WriteRegistry; both methods must use the same value names for settings to round-trip.
        /// </summary>
        private const string ErrorLogRegistryKey = @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Error Log";
        /// <summary>
        /// Read only by BuildBody, to fill the registration details of the support email.
        /// </summary>
        private const string RegistrationRegistryKey = @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration";

        private bool _enabled;
        private bool _clear;
        private string _filename;
        private int _levels;
        private int _systems;
        /// <summary>
        /// Mirrors whether Filename differs from DefaultFileName; it is set only by the Filename
        /// setter, so RevertCommand's availability follows every path change.
        /// </summary>
        private bool _canRevert;

        private bool _systemCaseListChecked;
        /// <summary>
        /// Each of these caches the last value reported or set for one subsystem checkbox; the
        /// masks in `_systems` stay the source of truth.
        /// </summary>
        private bool _systemGuiChecked, _systemGraphicsChecked, _systemDataLayerChecked, _systemDatabaseChecked, _systemEcoEngineChecked, _systemEcoDataLayerChecked, _systemEcoInterfaceChecked;
        private bool _systemParamFunctionsChecked;
        /// <summary>
        /// Tri-state cache (false = none, true = all, null = mixed) written by the SystemAllChecked
        /// getter and compared against in its setter.
        /// </summary>
        private bool? _systemAllChecked;
        private bool _session = true;
        /// <summary>
        /// Union of the nine subsystem bits used by the checkbox properties:
        /// 2+4+16+32+64+128+256+512+1024 = 2038. SystemAllChecked reports true only when `_systems`
        /// equals exactly this value.
        /// </summary>
        private readonly int _allSystemvalues = 2038;

        private bool _levelErrorChecked, _levelInfoChecked, _levelDebugChecked;
        private bool? _levelAllChecked;
        /// <summary>
        /// Union of the three level bits used below: 2+16+32 = 50, so LevelAllChecked is true only
        /// when Info, Debug and Error are all set.
        /// </summary>
        private readonly int _allLevelvalues = 50;

        public LoggingViewModel()
        {
            // Cancel only closes the dialog, so edits made since ReadRegistry are dropped without
            // touching the registry.
            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(CloseWindow);
            SelectFileCommand = new DelegateCommand(SelectFile);
            RevertCommand = new DelegateCommand(RevertFileLocation);
            ClearLogCommand = new DelegateCommand(PromptClearLogFile);
            // CanOpenLogFile is the enable predicate; methods that change or delete the file call
            // RaiseCanExecuteChanged so the button state follows the file on disk.
            OpenLogFileCommand = new DelegateCommand(OpenLogFile, CanOpenLogFile);
            EmailSupportCommand = new DelegateCommand(SetupSupportEmail);

            // Runs last so the commands exist before settings are loaded and before ReadRegistry
            // may assign Filename.
            ReadRegistry();
        }

        public bool Enabled { get => _enabled; set { _enabled = value; OnPropertyChanged("Enabled"); } }
        /// <summary>
        /// Session and UntilDisabled are opposite views of the single flag `_session`; setting
        /// either to its current value returns without raising a notification.
        /// </summary>
        public bool Session
        {
            get => _session;
            set
            {
                if (_session == value)
                    return;
                _session = value;
                OnPropertyChanged("Session");
            }
        }

        /// <summary>
        /// Example: with `_session` true, setting UntilDisabled to true passes the guard and stores
        /// `_session` false; setting it true again returns early because `_session` is now false.
        /// </summary>
        public bool UntilDisabled
        {
            get => !_session;
            set
            {
                if (_session != value)
                    return;
                _session = !value;
                OnPropertyChanged("UntilDisabled");
            }
        }


        public bool Clear { get => _clear; set { _clear = value; OnPropertyChanged("Clear"); } }
        /// <summary>
        /// Recomputes CanRevert on every assignment using ordinal string comparison, so a path
        /// differing from DefaultFileName only in letter case still counts as changed and keeps
        /// Revert enabled.
        /// </summary>
        public string Filename { get => _filename; set { _filename = value; OnPropertyChanged("Filename"); CanRevert = _filename != DefaultFileName; } }
        public int Levels { get => _levels; set { _levels = value; OnPropertyChanged("Levels"); } }
        public int Systems { get => _systems; set { _systems = value; OnPropertyChanged("Systems"); } }
        public ICommand SelectFileCommand { get; }
        public ICommand RevertCommand { get; }
        public bool CanRevert { get => _canRevert; set { _canRevert = value; OnPropertyChanged("CanRevert"); } }

        public ICommand ClearLogCommand { get; }
        public DelegateCommand OpenLogFileCommand { get; }
        public ICommand EmailSupportCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        #region[System]
        /// <summary>
        /// Each subsystem checkbox reads and writes one bit of `_systems`. The getter refreshes the
        /// cache; the setter returns early when the bit already matches, and also notifies
        /// SystemAllChecked and Systems because both are derived from the same mask.
        /// </summary>
        public bool SystemGuiChecked
        {
            get
            {
                var result = (_systems & 2) == 2;
                _systemGuiChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 2) == 2;
                if (value == result)
                    return;

                // The XOR below only runs when the bit is known to be set (the early return rules
                // out the other case), so it clears the bit; for example 6 ^ 2 = 4 leaves only the
                // Graphics bit.
                if (value)
                    _systems |= 2;
                else
                    _systems ^= 2;

                _systemGuiChecked = value;
                OnPropertyChanged("SystemGuiChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemGraphicsChecked
        {
            get
            {
                var result = (_systems & 4) == 4;
                _systemGraphicsChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 4) == 4;
                if (value == result)
                    return;
                if (value)
                    _systems |= 4;
                else
                    _systems ^= 4;

                _systemGraphicsChecked = value;
                OnPropertyChanged("SystemGraphicsChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemDataLayerChecked
        {
            get
            {
                var result = ((_systems & 16) == 16);
                _systemDataLayerChecked = result;
                return result;
            }
            set
            {
                var result = ((_systems & 16) == 16);
                if (value == result) return;

                if (value)
                    _systems |= 16;
                else
                    _systems ^= 16;

                _systemDataLayerChecked = value;
                OnPropertyChanged("SystemDataLayerChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemCaseListChecked
        {
            get
            {
                var result = (_systems & 1024) == 1024;
                _systemCaseListChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 1024) == 1024;
                if (value == result)
                    return;
                if (value)
                    _systems |= 1024;
                else
                    _systems ^= 1024;

                _systemCaseListChecked = value;
                OnPropertyChanged("SystemCaseListChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemDatabaseChecked
        {
            get
            {
                var result = (_systems & 32) == 32;
                _systemDatabaseChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 32) == 32;
                if (value == result)
                    return;
                if (value)
                    _systems |= 32;
                else
                    _systems ^= 32;

                _systemDatabaseChecked = value;
                OnPropertyChanged("SystemDatabaseChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemEcoEngineChecked
        {
            get
            {
                var result = (_systems & 64) == 64;
                _systemEcoEngineChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 64) == 64;
                if (value == result)
                    return;
                if (value)
                    _systems |= 64;
                else
                    _systems ^= 64;

                _systemEcoEngineChecked = value;
                OnPropertyChanged("SystemEcoEngineChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemEcoDataLayerChecked
        {
            get
            {
                var result = (_systems & 128) == 128;
                _systemEcoDataLayerChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 128) == 128;
                if (value == result)
                    return;
                if (value)
                    _systems |= 128;
                else
                    _systems ^= 128;

                _systemEcoDataLayerChecked = value;
                OnPropertyChanged("SystemEcoDataLayerChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemEcoInterfaceChecked
        {
            get
            {
                var result = (_systems & 256) == 256;
                _systemEcoInterfaceChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 256) == 256;
                if (value == result)
                    return;
                if (value)
                    _systems |= 256;
                else
                    _systems ^= 256;

                _systemEcoInterfaceChecked = value;
                OnPropertyChanged("SystemEcoInterfaceChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        public bool SystemParamFunctionsChecked
        {
            get
            {
                var result = (_systems & 512) == 512;
                _systemParamFunctionsChecked = result;
                return result;
            }
            set
            {
                var result = (_systems & 512) == 512;
                if (value == result)
                    return;
                if (value)
                    _systems |= 512;
                else
                    _systems ^= 512;

                _systemParamFunctionsChecked = value;
                OnPropertyChanged("SystemParamFunctionsChecked");
                OnPropertyChanged("SystemAllChecked");
                OnPropertyChanged("Systems");
            }
        }
        /// <summary>
        /// Tri-state summary of `_systems`: false for 0, true for exactly 2038, null for any other
        /// mix such as 6.
        /// </summary>
        public bool? SystemAllChecked
        {
            get
            {
                // The getter overwrites the cache on each read, so the setter's comparison uses
                // the state last shown to the binding.
                if (_systems == 0)
                {
                    _systemAllChecked = false;
                }
                else if (_systems == _allSystemvalues)
                {
                    _systemAllChecked = true;
                }
                else
                {
                    _systemAllChecked = null;
                }

                return _systemAllChecked;
            }
            set
            {
                // Setting the value already cached does nothing, which keeps a repeated binding
                // write from flipping the mask.
                if (value == _systemAllChecked)
                    return;
                // A false arriving while the state is mixed (null) selects all rather than none,
                // so a click from the mixed state goes to "all"; true also selects all, and only
                // false from the all state clears the mask.
                if ((value == false && !_systemAllChecked.HasValue) || value == true)
                {
                    _systemAllChecked = true;
                    _systems = _allSystemvalues;
                }
                else
                {
                    _systemAllChecked = false;
                    _systems = 0;
                }

                OnPropertyChanged("SystemAllChecked");
                // An empty property name signals that every property changed, refreshing all nine
                // subsystem checkboxes at once since `_systems` was written directly.
                OnPropertyChanged(string.Empty);
            }
        }
        #endregion

        #region[Level]

        /// <summary>
        /// Level checkboxes follow the same bit pattern as the subsystem ones, over `_levels`:
        /// Error is 32, Info 2, Debug 16.
        /// </summary>
        public bool LevelErrorChecked
        {
            get
            {
                var result = (_levels & 32) == 32;
                _levelErrorChecked = result;
                return result;
            }
            set
            {
                var result = (_levels & 32) == 32;
                if (value == result)
                    return;
                if (value)
                    _levels |= 32;
                else
                    _levels ^= 32;

                _levelErrorChecked = value;
                OnPropertyChanged("LevelErrorChecked");
                OnPropertyChanged("LevelAllChecked");
                OnPropertyChanged("Levels");
            }
        }
        public bool LevelInfoChecked
        {
            get
            {
                var result = (_levels & 2) == 2;
                _levelInfoChecked = result;
                return result;
            }
            set
            {
                var result = (_levels & 2) == 2;
                if (value == result)
                    return;
                if (value)
                    _levels |= 2;
                else
                    _levels ^= 2;

                _levelInfoChecked = value;
                OnPropertyChanged("LevelInfoChecked");
                OnPropertyChanged("LevelAllChecked");
                OnPropertyChanged("Levels");
            }
        }
        public bool LevelDebugChecked
        {
            get
            {
                var result = (_levels & 16) == 16;
                _levelDebugChecked = result;
                return result;
            }
            set
            {
                var result = (_levels & 16) == 16;
                if (value == result)
                    return;
                if (value)
                    _levels |= 16;
                else
                    _levels ^= 16;

                _levelDebugChecked = value;
                OnPropertyChanged("LevelDebugChecked");
                OnPropertyChanged("LevelAllChecked");
                OnPropertyChanged("Levels");
            }
        }
        /// <summary>
        /// Same tri-state rule as SystemAllChecked: 0 gives false, 50 gives true, anything else
        /// (for example 18 = Info + Debug) gives null.
        /// </summary>
        public bool? LevelAllChecked
        {
            get
            {
                if (_levels == 0)
                {
                    _levelAllChecked = false;
                }
                else if (_levels == _allLevelvalues)
                {
                    _levelAllChecked = true;
                }
                else
                {
                    _levelAllChecked = null;
                }

                return _levelAllChecked;
            }
            set
            {
                if (value == _levelAllChecked)
                    return;
                // Mixed-to-false selects all levels and only all-to-false clears them, matching
                // the subsystem "All" box.
                if ((value == false && !_levelAllChecked.HasValue) || value == true)
                {
                    _levelAllChecked = true;
                    _levels = _allLevelvalues;
                }
                else
                {
                    _levelAllChecked = false;
                    _levels = 0;
                }

                OnPropertyChanged("LevelAllChecked");
                OnPropertyChanged(string.Empty);
            }
        }

        #endregion

        #region[Read/Write Registry]
        /// <summary>
        /// Loads every setting from the error-log key. Registry.GetValue returns null when the key
        /// is absent and the supplied default when only the value is missing, hence the `?? 0`
        /// fallbacks. Any conversion failure, for example a non-numeric Levels string, is caught
        /// and logged, and the remaining steps are skipped.
        /// </summary>
        public void ReadRegistry()
        {
            MouseManager.SetCursor(true);
            try
            {
                // Going through the setters raises notifications for the masks before the backing
                // fields are reassigned below without notification.
                Levels = 0;
                Systems = 0;

                // Convert.ToBoolean accepts both the integer 0 written in session mode and the
                // "True"/"False" text that Registry.SetValue stores for a bool.
                _clear = Convert.ToBoolean(Registry.GetValue(ErrorLogRegistryKey, "Clear", 0));
                // LogPersistance true means logging persists until disabled, so Session is its
                // negation.
                Session = !Convert.ToBoolean(Registry.GetValue(ErrorLogRegistryKey, "LogPersistance", 0));

                object levels = Registry.GetValue(ErrorLogRegistryKey, "Levels", 0) ?? 0;
                // Levels is the active mask, stored as 0 by WriteRegistry when logging is
                // disabled; "-1" stands for every level, mapped here to 50.
                int ilevels = levels.ToString() == "-1" ? _allLevelvalues : Convert.ToInt32(levels.ToString());
                // Logging counts as enabled when it persists until disabled or when a non-zero
                // active level mask is stored; `_enabled` is never cleared here, so it keeps its
                // prior value otherwise.
                if (!_session || ilevels > 0)
                    _enabled = true;

                object persistLevels = Registry.GetValue(ErrorLogRegistryKey, "LevelPersistance", 0) ?? 0;
                // The checkbox state comes from LevelPersistance, which WriteRegistry always
                // saves, so the chosen levels survive even while logging is off.
                _levels = persistLevels.ToString() == "-1" ? _allLevelvalues : Convert.ToInt32(persistLevels.ToString());
                // Values above the full mask are clamped, e.g. 60 becomes 50; smaller values keep
                // any bits outside the three known ones.
                if (_levels > _allLevelvalues) { _levels = _allLevelvalues; }
                // Primes the tri-state cache so a later LevelAllChecked write compares against
                // false instead of the initial null.
                if (_levels == 0) _levelAllChecked = false;

                object systems = Registry.GetValue(ErrorLogRegistryKey, "Systems", 0) ?? 0;
                // Same "-1" convention and clamping as the levels, with 2038 as the full subsystem
                // mask.
                _systems = systems.ToString() == "-1" ? _allSystemvalues : Convert.ToInt32(systems.ToString());
                if (_systems > _allSystemvalues) { _systems = _allSystemvalues; }
                if (_systems == 0) _systemAllChecked = false;

                // An empty or missing value leaves Filename unchanged (null on first load), which
                // makes the existence check below fail and selects the default path.
                string filename = Registry.GetValue(ErrorLogRegistryKey, "Filename", String.Empty)?.ToString() ?? string.Empty;
                if (!string.IsNullOrEmpty(filename))
                {
                    Filename = filename;
                }

                // First tries the stored path without creating folders; only the default path may
                // have its missing Logs folder created.
                if (!CreateLogFile(false))
                {
                    Filename = DefaultFileName;
                    CreateLogFile(true);
                }
            }
            catch (Exception e)
            {
                // The `true` argument is passed on to the logger; loading failures are recorded
                // under the GUI subsystem and do not leave the dialog.
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Loading", e.ExceptionInfo(true), true);
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Builds the fallback log path from the application base directory, e.g. C:\App becomes
        /// C:\App\Logs\PHDwinLog.csv.
        /// </summary>
        private string DefaultFileName
        {
            get
            {
                // The trailing backslash is added only when absent so the join never doubles it.
                string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                if (!currentPath.EndsWith(@"\"))
                    currentPath += @"\";

                currentPath += @"Logs\PHDwinLog.csv";
                return currentPath;
            }
        }

        /// <summary>
        /// Makes sure the file at Filename exists, returning true if it already did or was created.
        /// Each stage has its own catch, so a failed existence or folder check is logged and the
        /// method still goes on to try creating the file.
        /// </summary>
        public bool CreateLogFile(bool createMissingDirectory)
        {
            if (string.IsNullOrEmpty(Filename)) return false;
            try
            {
                // An existing file is left untouched, so its contents are kept.
                if (File.Exists(Filename)) return true;
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Loading", e.ExceptionInfo(true), true);
            }

            try
            {
                string directory = Path.GetDirectoryName(Filename);
                // A bare file name such as "log.csv" has no directory part, so it is rejected
                // here.
                if (string.IsNullOrEmpty(directory)) return false;
                if (!Directory.Exists(directory))
                {
                    // With `createMissingDirectory` false a missing folder makes the path invalid
                    // instead of being created.
                    if (createMissingDirectory)
                        Directory.CreateDirectory(directory);
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Loading", e.ExceptionInfo(true), true);
            }

            try
            {
                // Creates an empty file and disposes the returned stream at once so no handle
                // stays open for the logger.
                File.Create(Filename).Dispose();
                return File.Exists(Filename);
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Loading", e.ExceptionInfo(true), true);
            }

            // Reached only after the create step threw and was logged.
            return false;
        }

        /// <summary>
        /// Writes the fields back to the error-log key in the format ReadRegistry expects. Failures
        /// are logged, not rethrown, so Save still re-initialises logging and closes the dialog.
        /// </summary>
        public void WriteRegistry()
        {
            try
            {
                // The Clear flag is kept only for until-disabled logging; session logging always
                // stores 0.
                if (!_session)
                {
                    Registry.SetValue(ErrorLogRegistryKey, "Clear", _clear);
                }
                else
                {
                    Registry.SetValue(ErrorLogRegistryKey, "Clear", 0);
                }

                // Bools passed to Registry.SetValue are stored as text; ReadRegistry's
                // Convert.ToBoolean parses that back.
                Registry.SetValue(ErrorLogRegistryKey, "LogPersistance", !_session);

                // LevelPersistance always records the checkbox mask, while Levels below holds the
                // mask actually in force.
                Registry.SetValue(ErrorLogRegistryKey, "LevelPersistance", _levels);
                // Disabling logging stores a zero active mask, which is what ReadRegistry uses to
                // restore Enabled as false in session mode.
                if (_enabled)
                {
                    Registry.SetValue(ErrorLogRegistryKey, "Levels", _levels);
                }
                else
                {
                    Registry.SetValue(ErrorLogRegistryKey, "Levels", 0);
                }

                Registry.SetValue(ErrorLogRegistryKey, "Systems", _systems);
                Registry.SetValue(ErrorLogRegistryKey, "Filename", _filename);
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Saving", e.ExceptionInfo(true), true);
            }
        }

        #endregion

        private void CloseWindow()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Order matters: the registry must be written before the re-initialisation calls so they
        /// pick up the new values, and the dialog closes only afterwards.
        /// </summary>
        internal void Save()
        {
            WriteRegistry();

            // update configuration with these settings immediately
            CaseEco.Instance.LogInit();
            LogCl.Instance.Init();

            CloseWindow();
        }

        /// <summary>
        /// Deletes the log through the logger, only when the file currently exists; the cursor is
        /// restored and the Open command re-evaluated even if deletion throws.
        /// </summary>
        private void ClearFile()
        {
            MouseManager.SetCursor(true);
            try
            {
                if (CanOpenLogFile())
                    LogCl.Instance.Delete();
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Clear Log File", e.ExceptionInfo(true), true);
            }
            finally
            {
                MouseManager.SetCursor(false);
                // After deletion CanOpenLogFile becomes false, so the Open command is disabled.
                OpenLogFileCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Lets the user pick a new log path through a save-file dialog and tries to create the
        /// file there without creating folders.
        /// </summary>
        private void SelectFile()
        {
            string currentFileName = Filename;
            // Suggests a plain file name when no path is set yet.
            if (string.IsNullOrEmpty(currentFileName)) currentFileName = @"LogFile.csv";

            var fileName = DialogService.Instance.SelectSaveFile("Log File (*.csv)|*.csv| All files (*.*)|*.*", currentFileName, @"Select a Folder and Name for the Log File");
            // An empty result is treated as a cancelled dialog and changes nothing.
            if (string.IsNullOrEmpty(fileName)) return;

            try
            {
                // Filename is assigned before the creation attempt, so on failure the chosen path
                // stays in place while the error message asks for another location.
                Filename = fileName;
                if (!CreateLogFile(false))
                {
                    DialogService.Instance.Error(@"There was an error creating the log file at the given path. Please select another location.", @"Error");
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            finally
            {
                OpenLogFileCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Restoring the default path also sets CanRevert to false through the Filename setter; the
        /// file itself is not created here.
        /// </summary>
        private void RevertFileLocation()
        {
            Filename = DefaultFileName;
            OpenLogFileCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Asks for confirmation before clearing; the answer arrives through
        /// OnSaveDialogCloseAction.
        /// </summary>
        private void PromptClearLogFile()
        {
            string msg = @"Are you sure you want to clear the log file?";
            // The confirmation uses Yes/No buttons, and its result is routed to ClearFile by the
            // close callback.
            DialogService.Instance.Show(new ConfirmViewModel() { Message = msg, MessageBoxButtons = PrivaraMessageBoxButtons.YesNo, Mode = PrivaraMessageBoxModes.Question, OnDialogClosed = OnSaveDialogCloseAction, DialogTitle = UIResources.DialogConfirmationTitle }, null, false);
        }

        /// <summary>
        /// Maps the dialog result to an action: No does nothing, Yes clears the file.
        /// </summary>
        private void OnSaveDialogCloseAction(PrivaraDialogResults result)
        {
            // The action starts as Save, so any result other than Yes or No also leads to
            // ClearFile.
            var action = SaveActions.Save;
            switch (result)
            {
                case PrivaraDialogResults.Yes:
                    action = SaveActions.Save;
                    break;
                case PrivaraDialogResults.No:
                    action = SaveActions.No;
                    break;
            }

            switch (action)
            {
                case SaveActions.Save:
                    ClearFile();
                    break;
                case SaveActions.No:
                    break;
            }
        }
        
        /// <summary>
        /// Shared test of whether the log file exists, used as the Open command predicate and as a
        /// guard before clear, open and attach; any file-system exception is logged and reported as
        /// false.
        /// </summary>
        private bool CanOpenLogFile()
        {
            try
            {
                return !string.IsNullOrEmpty(Filename) && File.Exists(Filename);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

            return false;
        }

        /// <summary>
        /// Hands the log path to Process.Start after re-checking that the file exists; failures are
        /// logged rather than shown.
        /// </summary>
        private void OpenLogFile()
        {
            try
            {
                if (CanOpenLogFile())
                    Process.Start(Filename);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }

        /// <summary>
        /// Prepares a support email addressed to the support address, attaching the log only when
        /// it exists, and opens it through MapiEmail.
        /// </summary>
        private void SetupSupportEmail()
        {
            MouseManager.SetCursor(true);
            try
            {
                var email = new MapiEmail();
                bool isAttached = false;
                // The attachment flag also selects the subject line, so the subject never claims a
                // log is attached when none is.
                if (CanOpenLogFile())
                {
                    isAttached = true;
                    email.AddAttachment(Filename);
                }

                email.AddRecipientTo(UIResources.SupportEmail);
                email.SendMailPopup(BuildSubject(isAttached), BuildBody(), UIResources.SupportEmail);
            }
            catch (Exception e)
            {
                LogCl.Instance.Error(LogSubsysEnum.GUI, "Log File Settings - Email", e.ExceptionInfo(true), true);
            }
            finally
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Example: true gives "PHDwin Support Request - Log File Attached"; false gives the base
        /// subject.
        /// </summary>
        private string BuildSubject(bool attachLogFile)
        {
            string subject = "PHDwin Support Request";
            if (attachLogFile) subject += " - Log File Attached";
            return subject;
        }

        /// <summary>
        /// Builds the email body from the registration values, the license system ID and the
        /// version of the assembly holding MsConnectData.
        /// </summary>
        private string BuildBody()
        {
            // A missing key or value yields an empty string, so the matching line of the body is
            // left blank instead of failing.
            string user = Registry.GetValue(RegistrationRegistryKey, "User", string.Empty)?.ToString() ?? string.Empty;
            string address = Registry.GetValue(RegistrationRegistryKey, "Address", string.Empty)?.ToString() ?? string.Empty;
            string cityStateZip = Registry.GetValue(RegistrationRegistryKey, "City State Zip", string.Empty)?.ToString() ?? string.Empty;
            string company = Registry.GetValue(RegistrationRegistryKey, "Company", string.Empty)?.ToString() ?? string.Empty;
            string email = Registry.GetValue(RegistrationRegistryKey, "eMail", string.Empty)?.ToString() ?? string.Empty;
            string phone = Registry.GetValue(RegistrationRegistryKey, "Phone", string.Empty)?.ToString() ?? string.Empty;
            // Only the system ID is used; the second output is discarded.
            CaseEco.Instance.GetLicense(out string systemId, out int _);

            var version = typeof(MsConnectData).Assembly.GetName().Version;
            string buildVersion = $" Version {version.Major}.{version.Minor}, Build {version.Build}.{version.Revision}";

            return "PHDwin " + buildVersion + " Support Request" + Environment.NewLine +
                Environment.NewLine +
                "User: " + user.Trim() + Environment.NewLine +
                "Company: " + company.Trim() + Environment.NewLine +
                "Address: " + address.Trim() + Environment.NewLine +
                "City, State/Prov, Zip: " + cityStateZip.Trim() + Environment.NewLine +
                "Phone: " + phone.Trim() + Environment.NewLine +
                "eMail: " + email.Trim() + Environment.NewLine +
                "System ID: " + systemId.Trim();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
