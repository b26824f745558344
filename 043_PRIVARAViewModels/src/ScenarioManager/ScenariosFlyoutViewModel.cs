/*
 * Backs the scenarios flyout. It lists the scenarios from ScenarioManagerData, tracks an active
 * and a selected scenario, and loads the selected scenario's case rows into ScenarioCases. Work is
 * driven by LclEvent handlers registered in the constructor: login and scenario-list events
 * rebuild the list, while scenario, sort and case events update the active scenario or reload the
 * cases. Selecting a scenario calls DemandLoadCases, which does nothing until the case list view
 * model has finished loading. Dropping or deleting cases changes the scenario's membership through
 * ScenariosListData, reloads the rows and fires "ScenarioCaseListChanged" through EventMgr.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public class ScenariosFlyoutViewModel : PhdBaseViewModel, IHowItWorks
    {
        #region Variables

        /// <summary>
        /// These fields hold the same delegate instances that the constructor passes to
        /// LclEvent.addEventItem.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onLoginSuccess;
        private readonly Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
        private readonly Func<object, PhdEventArgs<string>, bool> _onScenariosLoaded;
        private readonly Func<object, PhdEventArgs<string>, bool> _onScenarioListChanged;
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        private readonly Func<object, PhdEventArgs<SortFieldViewModelCollection>, bool> _onSortChanged;

        /// <summary>
        /// Created on the first read of Instance and then returned on every later read.
        /// </summary>
        private static ScenariosFlyoutViewModel _instance;
        private ScenarioViewModel _activeScenario;
        private object _selectedScenario;
        private string _scenarioInfo;
        private DataTable _scenarioCases;
        private int _activeCase;
        private object _hiwVisibility = new object();
        private string _hiwGridName = string.Empty;

        #endregion
        
        public ScenariosFlyoutViewModel()
        {
            this._onLoginSuccess = OnLoginSuccess;
            LclEvent.addEventItem("Login_Success", this._onLoginSuccess);

            this._onScenarioChanged = OnScenarioChanged;
            LclEvent.addEventItem("Scenario_Changed", this._onScenarioChanged);

            this._onScenariosLoaded = OnScenariosLoaded;
            LclEvent.addEventItem("Scenarios_Loaded", this._onScenariosLoaded);

            this._onScenarioListChanged = OnScenarioListChanged;
            LclEvent.addEventItem("ScenarioListChanged", this._onScenarioListChanged);

            this._onCaseChanged = this.OnCaseChanged;
            LclEvent.addEventItem("VM_CaseChanged", this._onCaseChanged);

            this._onSortChanged = this.OnSortChanged;
            LclEvent.addEventItem("CaseList_SortOrderLoaded", this._onSortChanged);

            this.ScenariosData = new ObservableCollection<object>();
            this.OnPropertyChanged("ScenariosData");

            // The delete command expects a DataRowView parameter, because CaseDelete casts its
            // argument to that type.
            this.DeleteScenarioCaseCommand = new DelegateCommand<object>(CaseDelete);
            this.DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases, CanDropCases);

            this.HiwGridName = "ProjectsHiw";
        }

        public static ScenariosFlyoutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ScenariosFlyoutViewModel();
                }
                return _instance;
            }
        }

        public string Label
        {
            get
            {
                return "SCENARIOS";
            }
        }

        public ObservableCollection<object> ScenariosData { get; private set; }
        
        public ScenarioViewModel ActiveScenario
        {
            get
            {
                return this._activeScenario;
            }
            // The reference-equality guard means assigning the current scenario again has no
            // effect. A non-null value also becomes SelectedScenario, which starts a case load;
            // null leaves SelectedScenario as it was.
            set
            {
                if (this._activeScenario == value)
                {
                    return;
                }

                this._activeScenario = value;
                this.OnPropertyChanged("ActiveScenario");
                if (this._activeScenario != null)
                {
                    this.SelectedScenario = this._activeScenario;
                }
            }
        }

        public object SelectedScenario
        {
            get
            {
                return this._selectedScenario;
            }
            set
            {
                if (this._selectedScenario == value)
                {
                    return;
                }

                this._selectedScenario = value;
                this.OnPropertyChanged("SelectedScenario");
                // ScenariosData holds plain objects, so only a ScenarioViewModel selection loads
                // cases, using the current user's project id.
                if (this._selectedScenario != null && this._selectedScenario is ScenarioViewModel)
                {
                    var scenario = this._selectedScenario as ScenarioViewModel;
                    this.DemandLoadCases(CurrentUserClass.Instance.ProjectId, scenario.Id);
                }
            }
        }

        public ObservableCollection<ScenarioViewModel> Scenarios
        {
            get
            {
                return ScenarioManagerData.Instance.Scenarios;
            }
        }
        
        public string ScenarioInfo
        {
            get
            {
                return this._scenarioInfo;
            }
            set
            {
                if (this._scenarioInfo == value)
                {
                    return;
                }

                this._scenarioInfo = value;
                this.OnPropertyChanged("ScenarioInfo");
            }
        }

        public DataTable ScenarioCases
        {
            get
            {
                return this._scenarioCases;
            }
            set
            {
                this._scenarioCases = value;
                this.OnPropertyChanged("ScenarioCases");
                this.OnPropertyChanged("AllCasesVisibility");
                this.OnPropertyChanged("EmptyCasesVisibility");
            }
        }

        public Visibility EmptyCasesVisibility
        {
            get
            {
                // Shown only in per-scenario mode after a table has loaded with zero rows; a null
                // table keeps it collapsed.
                return (
                    !this.AllCases &&
                    this.ScenarioCases != null &&
                    this.ScenarioCases.Rows.Count <= 0
                ) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility AllCasesVisibility
        {
            get
            {
                return this.AllCases ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool AllCases
        {
            get
            {
                // Reads false while ScenariosListData is still unset.
                return this.ScenariosListData?.AllCases == true;
            }
            // The setter stores value on ScenariosListData.AllCases and returns when it already
            // matches. The setter then raises notifications and reloads.
            set
            {
                if (this.ScenariosListData == null || this.ScenariosListData.AllCases == value)
                {
                    return;
                }

                // If no scenario is active yet, one is resolved from the current user's scenario
                // id first. If there is still no scenario, the new value is dropped without being
                // stored.
                if (this.ActiveScenario == null)
                {
                    this.UpdateActiveScenario();
                }
                var scenario = this.GetCurrentScenario();
                if (scenario == null)
                {
                    return;
                }

                this.ScenariosListData.AllCases = value;
                var projId = CurrentUserClass.Instance.ProjectId;

                this.OnPropertyChanged("AllCases");
                this.OnPropertyChanged("AllCasesVisibility");
                this.OnPropertyChanged("EmptyCasesVisibility");
                EventMgr.Fire("ScenarioCaseListChanged", this, new PhdEventArgs<string>("AllCases"));
                this.DemandLoadCases(projId, scenario.Id);
            }
        }

        public SortFieldViewModelCollection SortFields { get; private set; }
        public ScenarioMembership ScenariosListData { get; private set; }

        public int ActiveCase
        {
            get
            {
                return this._activeCase;
            }
            set
            {
                this._activeCase = value;
                this.OnPropertyChanged("ActiveCase");
            }
        }
        
        public ICommand DropCasesCommand { get; private set; }
        public ICommand DeleteScenarioCaseCommand { get; private set; }

        public HowItWorksCommand HowItWorksCommand
        {
            get
            {
                return ScenariosFlyoutViewModel._howItWorksCommand;
            }
        }

        public object HiwVisibility
        {
            get
            {
                return this._hiwVisibility;
            }
            set
            {
                this._hiwVisibility = value;
                this.OnPropertyChanged("HiwVisibility");
            }
        }

        public string HiwGridName
        {
            get
            {
                return this._hiwGridName;
            }
            set
            {
                this._hiwGridName = value;
                this.OnPropertyChanged("HiwGridName");
            }
        }

        public void SetActiveScenario(int scenarioId)
        {
            // Searches the shared Scenarios collection. SetSelectedScenario searches the local
            // ScenariosData copy instead, and both ignore unknown ids.
            var scenario = this.Scenarios.FirstOrDefault(s => s.Id == scenarioId);
            if (scenario != null)
            {
                this.ActiveScenario = scenario;
            }
        }

        public void SetSelectedScenario(int scenarioId)
        {
            var scenario = this.ScenariosData.FirstOrDefault(s => s is ScenarioViewModel && ((ScenarioViewModel)s).Id == scenarioId) as ScenarioViewModel;
            if (scenario != null)
            {
                this.SelectedScenario = scenario;
            }
        }

        public object GetCase(int currentCaseId)
        {
            if (this.ScenarioCases == null)
            {
                return null;
            }

            // The first row whose CaseId column equals the id is returned; with no loaded table or
            // no match the result is null.
            var matches = this.ScenarioCases.Rows.Cast<DataRow>().Where(myRow => myRow.Field<int>("CaseId") == currentCaseId).ToList();

            return !matches.Any() ? null : matches.FirstOrDefault();
        }

        #region Private Methods

        /// <summary>
        /// Builds the flyout header. For a scenario labelled "Q1" with a CaseCount of 12, the
        /// result is "Q1 - Case Count: 12". It is the label alone when no cases are loaded, and
        /// empty when no scenario is current.
        /// </summary>
        private void SetScenarioInfoString()
        {
            var info = string.Empty;
            var scenario = this.GetCurrentScenario();
            var hasCases = this.ScenarioCases != null && this.ScenariosListData != null;
            if (scenario != null)
            {
                info = scenario.Label;
                if (hasCases)
                {
                    info += string.Format(" - Case Count: {0}", this.ScenariosListData.CaseCount);
                }
            }
            this.ScenarioInfo = info;
        }

        private void ReloadScenariosData()
        {
            if (this.ScenariosListData == null)
            {
                this.ScenariosListData = CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
            }

            // Both are cleared first because their setters ignore equal values. Without this,
            // picking the same scenario again in UpdateActiveScenario would not reload its cases.
            // SelectedScenario is cleared separately because setting ActiveScenario to null does
            // not touch it.
            this.ActiveScenario = null;
            this.SelectedScenario = null;

            // ScenariosData is cleared first, so each call lists the current Scenarios once.
            this.ScenariosData.Clear();
            foreach (var item in this.Scenarios)
            {
                this.ScenariosData.Add(item);
            }

            this.UpdateActiveScenario();
            this.SetScenarioInfoString();
            this.OnPropertyChanged("ScenariosData");
        }

        private void UpdateActiveScenario()
        {
            this.UpdateActiveScenario(CurrentUserClass.Instance.ScenarioId);
        }

        /// <summary>
        /// Prefers the scenario with the given id and falls back to the first listed scenario. An
        /// empty list leaves ActiveScenario unchanged.
        /// </summary>
        private void UpdateActiveScenario(int scenarioId)
        {
            var matches = this.ScenariosData.FirstOrDefault(s => s is ScenarioViewModel && ((ScenarioViewModel)s).Id == scenarioId) as ScenarioViewModel;
            if (matches != null)
            {
                this.ActiveScenario = matches;
                return;
            }
            if (this.ScenariosData.Any())
            {
                this.ActiveScenario = (ScenarioViewModel)this.ScenariosData.FirstOrDefault();
            }
        }

        /// <summary>
        /// The selection wins over the active scenario only when it is a ScenarioViewModel.
        /// </summary>
        private ScenarioViewModel GetCurrentScenario()
        {
            if (this._selectedScenario != null && this._selectedScenario is ScenarioViewModel)
            {
                return this._selectedScenario as ScenarioViewModel;
            }
            return this.ActiveScenario;
        }

        #endregion

        #region Event Handlers
        
        private bool OnLoginSuccess(object arg1, PhdEventArgs<string> arg2)
        {
            // Unlike ReloadScenariosData, this rebinds ScenariosListData even when it is already
            // set. AllCases is then re-announced because its getter reads from that object.
            this.ScenariosListData = CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
            this.ReloadScenariosData();
            this.OnPropertyChanged("AllCases");
            return false;
        }

        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            // Only an int payload is taken as the new scenario id; anything else is ignored.
            if (!(ea.Data is int))
            {
                return false;
            }
            this.UpdateActiveScenario((int)ea.Data);
            this.SetScenarioInfoString();
            return false;
        }

        private bool OnScenariosLoaded(object arg1, PhdEventArgs<string> ea)
        {
            this.ReloadScenariosData();
            return false;
        }

        private bool OnScenarioListChanged(object sender, PhdEventArgs<string> ea)
        {
            this.ReloadScenariosData();
            return false;
        }

        private bool OnSortChanged(object sender, PhdEventArgs<SortFieldViewModelCollection> ea)
        {
            // Stores the new sort fields and then reloads the current scenario's cases.
            this.SortFields = ea.Data as SortFieldViewModelCollection;
            this.OnPropertyChanged("SortFields");
            var scenario = this.GetCurrentScenario();
            if (scenario != null)
            {
                this.DemandLoadCases(CurrentUserClass.Instance.ProjectId, scenario.Id);
            }
            return false;
        }

        private bool OnCaseChanged(object arg1, PhdEventArgs<string> arg2)
        {
            this.SetActiveCase(CurrentUser.CurrentCaseId);
            return false;
        }

        private void SetActiveCase(int currentCaseId)
        {
            // Ids of zero or below are ignored. When the id equals the current one, ActiveCase is
            // first set to 0, so listeners see a change to 0 and then back to the id.
            if (currentCaseId <= 0)
            {
                return;
            }
            if (this.ActiveCase == currentCaseId)
            {
                this.ActiveCase = 0;
            }
            this.ActiveCase = currentCaseId;
        }

        #endregion

        #region Data Methods

        public void DemandLoadCases(int projId, int scenarioId)
        {
            // if the case list isn't loaded yet do nothing
            if (!CaseListViewModel.Instance.Loaded || CaseListViewModel.Instance.Loading)
            {
                return;
            }

            var lockTaken = false;
            try
            {
                if (this.ScenariosListData == null)
                {
                    this.ScenariosListData = CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
                }

                // Monitor.Enter with lockTaken ensures the finally block releases the lock only
                // when it was actually acquired.
                Monitor.Enter(this.ScenariosListData, ref lockTaken);
                try
                {
                    MouseManager.SetCursor(true);
                    // Clearing ScenarioCases first makes bindings drop the old table before
                    // LoadCase fills the shared CasesTable.
                    this.ScenarioCases = null;
                    this.ScenariosListData.LoadCase(projId, scenarioId);
                    if (this.ScenariosListData.CasesTable.Rows.Count == 0)
                    {
                        var blankRow = this.ScenariosListData.CasesTable.NewRow();
                        this.ScenariosListData.CasesTable.Rows.Add(blankRow);
                        this.ScenariosListData.CasesTable.Rows.RemoveAt(0);
                    }
                    this.ScenarioCases = this.ScenariosListData.CasesTable;
                    this.SetActiveCase(CurrentUserClass.Instance.CurrentCaseId);
                }
                catch (Exception ex)
                {
                    // Load errors are logged and not rethrown, so callers continue with
                    // ScenarioCases possibly left null.
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ScehariosFlyoutViewModel.DemandLoadCases", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
                }
            }
            finally
            {
                // Runs on both success and failure: it releases the lock, refreshes the header and
                // AllCases, and resets the cursor.
                if (lockTaken)
                {
                    Monitor.Exit(this.ScenariosListData);
                }
                this.SetScenarioInfoString();
                this.OnPropertyChanged("AllCases");
                MouseManager.SetCursor(false);
            }
        }

        public void CaseDelete(object Case)
        {
            DataRow[] cases = new DataRow[1];
            // The argument must be a DataRowView; the row behind it is deleted as a one-element
            // batch.
            DataRowView dataRowView = (DataRowView)Case;
            cases[0] = dataRowView.Row;
            this.CasesDelete(cases);
        }

        public void CasesDelete(DataRow[] cases)
        {
            // Deletion is skipped in all-cases mode or when no scenario is current. Otherwise the
            // rows are deleted, the cases are reloaded and the change is broadcast.
            if (this.AllCases)
            {
                return;
            }
            var scenario = this.GetCurrentScenario();
            if (scenario == null)
            {
                return;
            }

            this.ScenariosListData.DeleteCases(cases, CurrentUserClass.Instance.ProjectId, scenario.Id, scenario.Label);
            this.DemandLoadCases(CurrentUserClass.Instance.ProjectId, scenario.Id);
            EventMgr.Fire("ScenarioCaseListChanged", this, new PhdEventArgs<string>("Deleted"));
        }

        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            // A drop is allowed for a single DataRow or DataRowView, or for any non-empty
            // sequence, but only when a target and a current scenario exist.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null || this.GetCurrentScenario() == null)
            {
                return false;
            }

            if (parameter.Data is DataRow || parameter.Data is DataRowView)
            {
                return true;
            }

            var dropList = parameter.Data as IEnumerable<object>;
            if (dropList != null && dropList.Any())
            {
                return true;
            }

            return false;
        }

        private void DropCases(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }

            var scenario = this.GetCurrentScenario();
            if (scenario == null)
            {
                return;
            }

            List<DataRow> caesList = null;
            // A single dropped row is expanded through GetCasesByBlind into a list of rows.
            if (parameter.Data is DataRow)
            {
                DataRow cases = parameter.Data as DataRow;
                caesList = CaseListDataUtilities.Instance.GetCasesByBlind(cases);
            }
            else if (parameter.Data is DataRowView)
            {
                DataRowView cases = parameter.Data as DataRowView;
                caesList = CaseListDataUtilities.Instance.GetCasesByBlind(cases.Row);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                var source = (parameter.Data as IEnumerable<object>).ToList();
                if (source.Count == 0)
                {
                    return;
                }
                // The first element's type decides the cast for the whole sequence. A sequence
                // whose first element is neither DataRow nor DataRowView leaves caesList null, and
                // the drop is ignored.
                var item = source.First();
                if (item is DataRow)
                {
                    caesList = source.Cast<DataRow>().ToList();
                }
                else if (item is DataRowView)
                {
                    caesList = source.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

            if (caesList == null)
            {
                return;
            }

            var validList = caesList.Select(view => view).ToList();

            DataRow[] drAry = new DataRow[validList.Count];

            for (int i = 0; i < validList.Count; i++)
            {
                // Every source row needs at least nine columns. One short row abandons the whole
                // drop before anything is added.
                if (validList[i].ItemArray.Length < 9)
                {
                    return;
                }
                DataRow newRows = this.ScenariosListData.CasesTable.NewRow();
                // The new row's columns 0, 1 and 2 take source columns 2, 0 and 8, in that order.
                newRows[0] = validList[i].ItemArray[2];
                newRows[1] = validList[i].ItemArray[0];
                newRows[2] = validList[i].ItemArray[8];
                drAry[i] = newRows;
            }

            var currentProj = CurrentUserClass.Instance.ProjectId;

            try
            {
                // A failure in AddCases is only logged, so the reload and both events still run
                // afterwards.
                this.ScenariosListData.AddCases(drAry, scenario.Id);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }

            this.OnPropertyChanged("EmptyCasesVisibility");
            this.DemandLoadCases(currentProj, scenario.Id);
            EventMgr.Fire("RefreshProjects", this, new PhdEventArgs<string>("Added Cases", 0));
            EventMgr.Fire("ScenarioCaseListChanged", this, new PhdEventArgs<string>("Added"));
        }

        #endregion
        /// <summary>
        /// Shared by every instance through the HowItWorksCommand property.
        /// </summary>
        static HowItWorksCommand _howItWorksCommand = new HowItWorksCommand();

    }
}
