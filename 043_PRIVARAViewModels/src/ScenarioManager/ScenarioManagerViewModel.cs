/*
 * Runs a resizable scenario manager dialog whose five tabs (scenarios, qualifiers, links, scenario
 * cases, hurdles) all work on the ScenarioManagerData singleton, which is held in a static field.
 * The constructor builds the tabs, watches their property changes to track dirty state and command
 * availability, and registers listeners for three named events: membership save, membership change
 * and busy re-evaluation. A save writes the data, reloads the corp scenario cases for the
 * scenarios whose case rows were added or deleted, reloads the data on the UI dispatcher, then
 * closes the dialog unless the save came from the membership-save event. Cancel, or a "No" when
 * closing a dirty dialog, discards changes and reloads, and Dispose undoes every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PRIVARA.Core;
using System.Windows.Input;
using System.ComponentModel;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.Resources.Properties;
using Caliburn.Micro;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Common;
using System.Windows;
using PRIVARA.EventManager;
using System.Windows.Threading;

using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public class ScenarioManagerViewModel : DialogViewModel
    {
        #region Fields
        /// <summary>
        /// Tab view models in display order; UpdateLinkedScenariosEnabledState reads the scenarios
        /// tab at index 0 and the links tab at index 2.
        /// </summary>
        private ObservableCollection<ScenarioManagerContentViewModel> _content;
        private ScenarioManagerContentViewModel _selectedContent;
        /// <summary>
        /// Static, so every instance shares it; Dispose sets it to null, and the next read of
        /// ScenariosData fetches the singleton again.
        /// </summary>
        private static ScenarioManagerData _scenariosData;
        /// <summary>
        /// Captured from the current user in the constructor and passed back to SetActiveScenario
        /// when the dialog closes.
        /// </summary>
        private static int ScenarioId;
        private static int CaseId;
        /// <summary>
        /// When set, a completed save clears the current case id; Dispose resets it to false.
        /// </summary>
        public static Boolean Currentcasedeleted = false;
        /// <summary>
        /// The delegate fields are static, so building a second instance overwrites them, and later
        /// removeEventListener calls pass whichever delegates were stored last.
        /// </summary>
        private static Action<object, PhdEventArgs<String>> _saveScenario;
        public static Action<object, PhdEventArgs<String>> ReEvaluateCanExecute
        {
            get { return _reEvaluateCanExecute; }
            set { _reEvaluateCanExecute = value; }
        }
        public static Action<object, PhdEventArgs<String>> SaveScenario
        {
            get { return _saveScenario; }
            set { _saveScenario = value; }
        }
        private static Action<object, PhdEventArgs<String>> _scenarioMembershipChanged;
        private static Action<object, PhdEventArgs<String>> _reEvaluateCanExecute;
        public static Action<object, PhdEventArgs<String>> ScenarioMembershipChanged
        {
            get { return _scenarioMembershipChanged; }
            set { _scenarioMembershipChanged = value; }
        }
        /// <summary>
        /// Shows or hides the loading overlay on this view model's dialog host, or on the main
        /// window when no host is found for it; show and hide pick their target the same way, so a
        /// matching pair acts on the same window.
        /// </summary>
        public void ShowLoader(bool show, string message = null)
        {
            IDialogHostControl activeDialog = DialogService.Instance.GetDialogByViewModel(this) as IDialogHostControl;
            if (show)
            {
                if (activeDialog != null)
                {
                    LoadingViewModel.Instance.StartLoading(activeDialog,
                        message);
                }
                else
                {
                    LoadingViewModel.Instance.StartLoading(Application.Current.MainWindow,
                        message);
                }
            }
            else
            {
                if (activeDialog != null)
                {
                    LoadingViewModel.Instance.StopLoading(activeDialog);
                }
                else
                {
                    LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                }
            }
        }

        /// <summary>
        /// Set to false only by SaveWithoutClose and set back to true at the end of every
        /// SaveWithoutThread, so a plain Apply save always closes the dialog.
        /// </summary>
        Boolean shouldclose = true;
        #endregion

        #region Constructor / Destructor
        public ScenarioManagerViewModel()
        {
            // Raised before any state is set, so bindings to ScenariosData read the shared data,
            // which its getter creates and initializes on first use.
            OnPropertyChanged("ScenariosData");
            ScenarioId = CurrentUserClass.Instance.ScenarioId;
            CaseId = CurrentUserClass.Instance.CurrentCaseId;
            DialogTitle = UIResources.ScenarioManagerTitle;
            CanResize = true;
            DefaultHeight = 516;
            DefaultWidth = 1000;
            MinimumWidth = 774;
            MinimumHeight = 400;
            // The host asks DialogClosing before it closes; a false result keeps the dialog open.
            CanCloseDialog = DialogClosing;

            // Commands must exist before the tabs are built, because OnContentPropertyChanged
            // calls ApplyCommand.RaiseCanExecuteChanged as soon as a tab raises a change.
            InitializeCommands();
            Content = LoadContent();
            // With no tabs, nothing is selected and neither the copy event nor the named event
            // listeners are registered.
            if (Content != null && Content.Count > 0)
            {
                SelectedContent = Content[0];
                UpdateLinkedScenariosEnabledState();
                // Removing before adding keeps this instance from being subscribed twice to the
                // shared data's event.
                ScenariosData.CopyScenarioCasesEvent -= ScenariosData_CopyScenarioCasesEvent;
                ScenariosData.CopyScenarioCasesEvent += ScenariosData_CopyScenarioCasesEvent;
                // The delegates are kept in static properties so the same instances can be handed
                // to removeEventListener.
                SaveScenario = SaveWithoutClose;
                EventManager.PhdEventMgrCl.EventManager.addEventListner("ScenarioCaseMemebershipSave", SaveScenario);
                ScenarioMembershipChanged = OnScenarioMembershipChanged;
                EventManager.PhdEventMgrCl.EventManager.addEventListner("ScenarioCaseMembershipChanged", ScenarioMembershipChanged);
                ReEvaluateCanExecute = OnReEvaluateBusy;
                EventManager.PhdEventMgrCl.EventManager.addEventListner("ReEvaluateBusy", ReEvaluateCanExecute);

            }
        }
        /// <summary>
        /// The finalizer removes the two membership listeners through the delegates stored in the
        /// static properties at that moment.
        /// </summary>
        ~ScenarioManagerViewModel()
        {
            EventManager.PhdEventMgrCl.EventManager.removeEventListener("ScenarioCaseMemebershipSave", SaveScenario);
            EventManager.PhdEventMgrCl.EventManager.removeEventListener("ScenarioCaseMembershipChanged", ScenarioMembershipChanged);
        }

        /// <summary>
        /// The close button on a dirty dialog asks Yes/No/Cancel: Yes saves and closes, No discards
        /// and closes, Cancel stays open. Closing for any other reason, or while not dirty, returns
        /// true without asking; a busy dialog never closes.
        /// </summary>
        private bool DialogClosing(bool closeButtonPressed)
        {
            if (IsBusy)
            {
                return false;
            }
            if (closeButtonPressed && IsDirty)
            {
                PrivaraDialogResults results = DialogService.Instance.ShowConfirmationDialog(UIResources.ScenariosClosingConfirm,
                    UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNoCancel,
                    PrivaraMessageBoxModes.Question);
                switch (results)
                {
                    case PrivaraDialogResults.Yes:
                        {
                            // SaveWithoutClose clears shouldclose, so the save itself does not
                            // call CloseDialog; returning true lets the host finish the close.
                            SaveWithoutClose(null, null);
                            return true;
                        }
                    case PrivaraDialogResults.No:
                        {
                            DialogResult = PrivaraDialogResults.Cancel;
                            if (IsDirty)
                            {
                                _scenariosData.Load(); //if cancel uncheck selectcase ,if not triggering scenario project syncsettinfgs called loadefaults.
                            }
                            return true;
                        }
                    case PrivaraDialogResults.Cancel:
                        {
                            return false;
                        }
                }
            }
            return true;
        }
        /// <summary>
        /// Detaches the copy event, the three named listeners and every tab subscription, disposes
        /// the tabs, and resets the shared static state. Setting ScenariosData to null also affects
        /// any other instance.
        /// </summary>
        protected override void Dispose(bool native)
        {
            if (_scenariosData != null)
            {
                _scenariosData.CopyScenarioCasesEvent -= ScenariosData_CopyScenarioCasesEvent;
            }
            EventManager.PhdEventMgrCl.EventManager.removeEventListener("ScenarioCaseMemebershipSave", SaveScenario);
            EventManager.PhdEventMgrCl.EventManager.removeEventListener("ScenarioCaseMembershipChanged", ScenarioMembershipChanged);
            EventManager.PhdEventMgrCl.EventManager.removeEventListener("ReEvaluateBusy", ReEvaluateCanExecute);
            base.Dispose(native);
            OnDialogClosed = null;
            ScenariosData = null;
            if (Content != null)
            {
                foreach (ScenarioManagerContentViewModel contentViewModel in Content)
                {
                    contentViewModel.PropertyChanged -= OnContentPropertyChanged;
                    contentViewModel.Dispose();
                }
                SelectedContent = null;
                Content = null;
            }
            Currentcasedeleted = false;
        }

        /// <summary>
        /// Restores the active scenario captured at construction before the dialog is closed.
        /// </summary>
        private void CloseDialog()
        {
            ProjectPropertiesViewModel.Instance.SetActiveScenario(ScenarioId, false, true);
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        #endregion

        #region Properties
        #region Static
        /// <summary>
        /// Lazily fetches the singleton and calls Initialize only if it has not been initialized
        /// yet, so repeated reads do no further work.
        /// </summary>
        public static ScenarioManagerData ScenariosData
        {
            get
            {
                if (_scenariosData == null)
                {
                    _scenariosData = ScenarioManagerData.Instance;
                    if (!_scenariosData.Initialized)
                    {
                        _scenariosData.Initialize();
                    }
                }
                return _scenariosData;
            }
            private set { _scenariosData = value; }
        }
        #endregion

        #region Non static
        public DelegateCommand ApplyCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// True while any content tab is busy; the cases tab sets the flag on its active scenario.
        /// </summary>
        public bool IsBusy => Content != null && Content.Any(content => content.IsBusy
            || (content as ScenarioCasesViewModel)?.ActiveScenario?.IsBusy == true);

        public ObservableCollection<ScenarioManagerContentViewModel> Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content == value)
                {
                    return;
                }

                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public ScenarioManagerContentViewModel SelectedContent
        {
            get
            {
                return _selectedContent;
            }
            set
            {
                if (_selectedContent == value)
                {
                    return;
                }

                _selectedContent = value;
                OnPropertyChanged("SelectedContent");
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Commands

        private void ApplyExecute()
        {
            Save();
        }

        /// <summary>
        /// Apply is available only when no tab is busy and there are unsaved changes;
        /// RaiseCanExecuteChanged in OnContentPropertyChanged asks the UI to re-check this.
        /// </summary>
        private bool ApplyCanExecute()
        {
            return !IsBusy && IsDirty;
        }

        private bool CancelCanExecute()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Discards edits through the data's Cancel, disposes each tab, reloads the data if it was
        /// dirty, then closes the dialog. Unlike Dispose, it leaves the tab PropertyChanged
        /// handlers attached.
        /// </summary>
        private void CancelExecute()
        {
            DialogResult = PrivaraDialogResults.Cancel;
            _scenariosData.Cancel();
            foreach (ScenarioManagerContentViewModel contentViewModel in Content)
            {
                contentViewModel.Dispose();
                //Need to Ensure that contentViewModel.Dispose(); is called to ensure that events that were dropped
                //during the closing of the dialog are reprocessed.
            }
            if (IsDirty)
            {
                _scenariosData.Load(); //if cancel uncheck selectcase ,if not triggering scenario project syncsettinfgs called loadefaults.
            }
            CloseDialog();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A change to IsDirty marks the dialog dirty. Any other property only asks the UI to
        /// re-check Apply. A HasChildSyncSettings change from the links tab also recomputes which
        /// scenarios are read-only before one of those two branches runs.
        /// </summary>
        private void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is LinksViewModel && e.PropertyName == "HasChildSyncSettings")
            {
                UpdateLinkedScenariosEnabledState();
            }
            if (e.PropertyName != IsDirtyPropertyName)
            {
                ApplyCommand.RaiseCanExecuteChanged();
                return;
            }
            SetDirty();
        }

        #endregion

        #region Private Methods

        private void InitializeCommands()
        {
            ApplyCommand = new DelegateCommand(ApplyExecute, ApplyCanExecute);
            CancelCommand = new DelegateCommand(CancelExecute, CancelCanExecute);
        }

        /// <summary>
        /// Refreshes the shared data before any tab is created. The cases tab is not subscribed to
        /// PropertyChanged, so its changes reach the dialog only through the named events handled
        /// here.
        /// </summary>
        private ObservableCollection<ScenarioManagerContentViewModel> LoadContent()
        {
            ScenarioManagerData.Instance.RefreshData();
            ScenariosViewModel scenariosViewModel = new ScenariosViewModel();
            QualifiersViewModel qualifiersViewModel = new QualifiersViewModel();
            LinksViewModel linksViewModel = new LinksViewModel();
            ScenarioCasesViewModel scenarioCasesViewModel = new ScenarioCasesViewModel();
            HurdlesTabViewModel HurdleViewModel=new HurdlesTabViewModel();

            scenariosViewModel.PropertyChanged += OnContentPropertyChanged;
            qualifiersViewModel.PropertyChanged += OnContentPropertyChanged;
            linksViewModel.PropertyChanged += OnContentPropertyChanged;
            HurdleViewModel.PropertyChanged += OnContentPropertyChanged;
            // The order here is the order UpdateLinkedScenariosEnabledState depends on: scenarios
            // at 0, links at 2.
            return new ObservableCollection<ScenarioManagerContentViewModel>
                       {
                           scenariosViewModel,
                           qualifiersViewModel,
                           linksViewModel,
                           scenarioCasesViewModel,
                           HurdleViewModel
                       };
        }

        /// <summary>
        /// Forwards the source and target scenario ids to the first cases tab found and stops
        /// there.
        /// </summary>
        private void ScenariosData_CopyScenarioCasesEvent(object sender, CopyScenarioCasesEventArgs e)
        {
            foreach (ScenarioManagerContentViewModel cvm in Content)
            {
                if (cvm is ScenarioCasesViewModel)
                {
                    (cvm as ScenarioCasesViewModel).CopyScenarioCases(e.SourceScenarioId, e.TargetScenarioId);
                    return;
                }
            }
        }

        /// <summary>
        /// Recomputes read-only flags from scratch: every scenario becomes editable, then each
        /// scenario whose label matches a child link with SyncSettings turns read-only. For
        /// example, a link whose child "B" syncs settings makes the scenario labelled "B"
        /// read-only. Without at least three tabs of the expected types it changes nothing.
        /// </summary>
        private void UpdateLinkedScenariosEnabledState()
        {
            if (Content != null && Content.Count >= 3)
            {
                ScenariosViewModel scenariosViewModel = Content[0] as ScenariosViewModel;
                LinksViewModel linksViewModel = Content[2] as LinksViewModel;
                if (scenariosViewModel != null && linksViewModel != null)
                {
                    //First reset all readonly flags for all scenario entries
                    foreach (ScenarioViewModel scenarioViewModel in scenariosViewModel.Scenarios)
                    {
                        scenarioViewModel.IsReadOnly = false;
                    }
                    foreach (LinkViewModel link in linksViewModel.LinkedScenarios)
                    {
                        if (link != null)
                        {
                            foreach (ChildLinkViewModel child in link.ChildLinks)
                            {
                                if (child.SyncSettings)
                                {
                                    // Matching is by label alone, and only the first scenario with
                                    // that label is marked.
                                    ScenarioViewModel matchingScenario = scenariosViewModel.Scenarios.FirstOrDefault(s => s.Label == child.Label);
                                    if (matchingScenario != null)
                                    {
                                        matchingScenario.IsReadOnly = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void OnScenarioMembershipChanged(object o, PhdEventArgs<String> phdEventArgs)
        {
            SetDirty();
        }
        /// <summary>
        /// Asks WPF to re-query commands, so buttons bound to them pick up a change in busy state
        /// raised elsewhere.
        /// </summary>
        private void OnReEvaluateBusy(object o, PhdEventArgs<String> phdEventArgs)
        {
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Handler for the membership-save event: saves but keeps the dialog open, because clearing
        /// shouldclose stops SaveWithoutThread from closing it.
        /// </summary>
        private void SaveWithoutClose(object o, PhdEventArgs<String> phdEventArgs)
        {
            shouldclose = false;
            ShowLoader(true, "Saving");
            SaveWithoutThread();
        }
        /// <summary>
        /// Hides the dialog and shows the overlay and a wait cursor while SaveWithoutThread runs
        /// synchronously on the calling thread; the cursor is reset only after the save returns.
        /// </summary>
        private void Save()
        {
            DialogService.Instance.HideDialogByViewModel(this);
            ShowLoader(true, "Saving");
            Mouse.OverrideCursor = Cursors.Wait;
            SaveWithoutThread();
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Saves the data, then reloads corp scenario cases for the changed rows, then reloads the
        /// data, then clears the current case if it was deleted. Errors in the corp step are logged
        /// and the rest still runs. An error in Save itself skips straight to logging. In every
        /// case the overlay is hidden and, unless shouldclose was cleared, the dialog is closed.
        /// </summary>
        private void SaveWithoutThread()
        {
            if (ScenariosData == null)
            {
                return;
            }

            try
            {
                ScenariosData.Save();
                #region Apply scenario Cases changes to corp
                try
                {
                    // Runs only when membership rows were added or deleted; otherwise the code
                    // goes straight to the reload.
                    if ((ScenariosData.DeletedRows.Any() || (ScenariosData.AddedRows.Any())))
                    {
                        PRIVARA.PhdSql.CaseList.ReportGroups.ScenarioMembership scenarioCases = CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
                        if (ScenariosData.DeletedRows.Any())
                        {
                            try
                            {
                                int scenarioId = 0;
                                string scenariolabel = string.Empty;
                                List<DataRow> testList = new List<DataRow>();
                                // Rows are copied before the dictionary is cleared, so the loop
                                // works on the copy and no deleted row is left pending there, even
                                // if LoadCase fails part way through.
                                List<CaseRow> dr = ScenariosData.DeletedRows.Values.ToList();
                                ScenariosData.DeletedRows.Clear(); //remove all items from the dictionary. since new 
                                // The inner loop removes every row, so this while body runs once.
                                // Rows are visited from last to first, and LoadCase runs for the
                                // previous scenario each time the scenario id changes.
                                while (dr.Any())
                                {
                                    for (int i = dr.Count - 1; i >= 0; i--)
                                    {
                                        CaseRow casedr = dr[i];
                                        // A zero id means no scenario has been seen yet, so the
                                        // first row with a nonzero id starts the first group.
                                        if (scenarioId == 0) { scenarioId = casedr.ScenarioId; scenariolabel = casedr.ScenarioLabel; }
                                        if (scenarioId != casedr.ScenarioId)
                                        {
                                            // Example: rows with ids [5, 5, 7] are visited as 7,
                                            // 5, 5. Moving from 7 to 5 loads scenario 7 here, and
                                            // the call after the loop loads 5.
                                            scenarioCases.LoadCase(CurrentUser.ProjectId, scenarioId); // process
                                            scenarioId = casedr.ScenarioId;
                                            scenariolabel = casedr.ScenarioLabel;
                                            testList.Add(casedr.Row);
                                            dr.RemoveAt(i);
                                        }
                                        else
                                        {
                                            testList.Add(casedr.Row);
                                            dr.RemoveAt(i);
                                        }
                                    }
                                }
                                // Loads the last group, which the loop never reaches because no id
                                // change follows it.
                                if (scenarioId != 0)
                                {
                                    scenarioCases.LoadCase(CurrentUser.ProjectId, scenarioId);
                                }
                            }
                            catch (Exception e)
                            {
                                LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.Database, LogLevelEnum.Error,
                                    0, 0);
                            }
                        }
                        // Same grouping as for deleted rows: LoadCase runs once per run of
                        // consecutive rows sharing a scenario id, visited from last to first.
                        if (ScenariosData.AddedRows.Any())
                        {
                            try
                            {
                                int scenarioId = 0;
                                string scenariolabel = string.Empty;



                                List<DataRow> testList = new List<DataRow>();
                                // The copy is taken and the dictionary cleared before the loop, as
                                // for the deleted rows.
                                List<CaseRow> dr = ScenariosData.AddedRows.Values.ToList();
                                ScenariosData.AddedRows.Clear(); //remove all items from the dictionary. since new 
                                while (dr.Any())
                                {
                                    for (int i = dr.Count - 1; i >= 0; i--)
                                    {
                                        CaseRow casedr = dr[i];
                                        if (scenarioId == 0)
                                        {
                                            scenarioId = casedr.ScenarioId;
                                            scenariolabel = casedr.ScenarioLabel;
                                        }
                                        if (scenarioId != casedr.ScenarioId)
                                        {
                                            scenarioCases.LoadCase(CurrentUser.ProjectId, scenarioId);
                                            testList = new List<DataRow>();
                                            scenarioId = casedr.ScenarioId;
                                            testList.Add(casedr.Row);
                                            dr.RemoveAt(i);
                                            scenariolabel = casedr.ScenarioLabel;
                                        }
                                        else
                                        {
                                            testList.Add(casedr.Row);
                                            dr.RemoveAt(i);
                                        }
                                    }
                                }
                                // Loads the final group after the loop.
                                if (scenarioId != 0)
                                {
                                    scenarioCases.LoadCase(CurrentUser.ProjectId, scenarioId);
                                }
                            }
                            catch (Exception e)
                            {
                                LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.Database, LogLevelEnum.Error,
                                    0, 0);
                            }
                        }
                    }
                    // Load runs through the UI dispatcher's Invoke, which waits until it finishes.
                    if (_scenariosData != null)
                    {
                        Application.Current.Dispatcher.Invoke(() => { _scenariosData.Load(); });
                    }
                }
                catch (Exception e)
                {
                    LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.Database, LogLevelEnum.Error,
                        0, 0);
                }
                #endregion
                // EventsOff is set only around the CurrentUser assignment, so that one change runs
                // with events off before CurrentCaseCl is cleared as well.
                if (Currentcasedeleted)
                {
                    CurrentUserClass.Instance.EventsOff = true;
                    CurrentUser.CurrentCaseId = 0;
                    CurrentUserClass.Instance.EventsOff = false;
                    CurrentCaseCl.Instance.CaseId = 0;
                }
            }
            catch (Exception e)
            {
                // Hides the overlay right away when the save fails; the call after the catch hides
                // it again on every path.
                ShowLoader(false);
                LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.Database, LogLevelEnum.Error,
                    0, 0);
            }
            ShowLoader(false);
            // The dialog closes even after a failed save unless SaveWithoutClose started this
            // save.
            if (shouldclose)
            {
                CloseDialog();
            }
            // Restored so the next save closes by default.
            shouldclose = true;
        }
        #endregion
        #endregion
    }
}
