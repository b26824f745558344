using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// The view model for the scenario cases view.
    /// </summary>
    public class ScenarioCasesViewModel : ScenarioManagerContentViewModel
    {
        /// <summary>
        /// The value of the <see cref="ScenarioInfo"/> property.
        /// </summary>
        private string _scenarioInfo;

        /// <summary>
        /// The value of the <see cref="SelectedContent"/> property.
        /// </summary>
        private ScenarioManagerContentViewModel _selectedContent;

        /// <summary>
        /// The value of the <see cref="ScenarioCases"/> property.
        /// </summary>
        private DataTable _scenarioCases;

        /// <summary>
        /// The value of the <see cref="ActiveScenario"/> property.
        /// </summary>
        private ScenarioListViewModel _activeScenario;

        /// <summary>
        /// The value of the <see cref="DropCasesCommand"/> property.
        /// </summary>
        private ICommand _dropCasesCommand;

        /// <summary>
        /// The value of the <see cref="DeleteAllCasesCommand"/> property.
        /// </summary>
        private ICommand _deleteAllCasesCommand;

        private ObservableCollection<object> _selectedCases = new ObservableCollection<object>();

        // Handlers registered with the local event manager
        private readonly Action<object, PhdEventArgs<string>> _onUpdateScenarioInfo;
        private readonly Action<object, PhdEventArgs<string>> _onNewScenarioAdded;
        private readonly Action<object, PhdEventArgs<string>> _onScenarioRemoved;
        private readonly Action<object, PhdEventArgs<string>> _onScenarioRenamed;
        private readonly Action<object, PhdEventArgs<string>> _onScenarioLinked;
        private readonly Action<object, PhdEventArgs<string>> _onScenarioUnlinked;

        public ScenarioCasesViewModel()
        {
            // Register the event handlers
            LclEvent.removeEventHandlers();
            // Keeps each delegate in a field, so the same instance can be unregistered later.
            _onUpdateScenarioInfo = OnUpdateScenarioInfo;
            LclEvent.addEventItem("UpdateScenarioInfo", _onUpdateScenarioInfo);
            _onNewScenarioAdded = OnNewScenarioAdded;
            LclEvent.addEventItem("NewScenarioAdded", _onNewScenarioAdded);
            _onScenarioRemoved = OnScenarioRemoved;
            LclEvent.addEventItem("ScenarioRemoved", _onScenarioRemoved);
            _onScenarioRenamed = OnScenarioRenamed;
            LclEvent.addEventItem("ScenarioRenamed", _onScenarioRenamed);
            _onScenarioLinked = OnScenarioLinked;
            LclEvent.addEventItem("ScenarioLinked", _onScenarioLinked);
            _onScenarioUnlinked = OnScenarioUnlinked;
            LclEvent.addEventItem("ScenarioUnlinked", _onScenarioUnlinked);

            Title = UIResources.ScenarioManagerCasesLabel;
            HeaderLabel = UIResources.ScenarioManagerCasesHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteCaseToolTip;

            // Uses the shared adapter instance, so every user of that instance sees its AllCases
            // and CaseCount state.
            ScenariosListData = PRIVARA.PhdSql.ScenarioManager.CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
            SortFields = new SortFieldViewModelCollection();

            // Commands
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases, CanDropCases);
            DeleteAllCasesCommand = new DelegateCommand(DeleteAllCasesExecute, DeleteAllCasesCanExecute);
            DeleteSelectedCasesCommand = new DelegateCommand(DeleteSelectedCases, CanDeleteSelectedCases);

            LoadData();
        }

        public ObservableCollection<object> SelectedCases
        {
            get => _selectedCases;
            set
            {
                _selectedCases = value;
                OnPropertyChanged(nameof(SelectedCases));
            }
        }

        public string DeleteCasesText
        {
            get
            {
                // Plural wording only for two or more selected items.
                return SelectedCases.Count() > 1 ? "Delete Cases" : "Delete Case";
            }
        }

        public ICommand DeleteSelectedCasesCommand { get; private set; }

        // Handle an event when a scenario is linked, clearing the linked scenario's pending changes and cases,
        // then updating its cases from the heading scenario
        private void OnScenarioLinked(object sender, PhdEventArgs<string> ea)
        {

            // Data carries two ids: the heading scenario first, then the scenario being linked to
            // it.
            var id = ea.Data as int[];
            if (id == null) return;

            var heading = id[0];
            var linkedScenario = id[1];

            var scenario = ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == linkedScenario);
            if (scenario == null) return;

            // Remove pending adds and deletes for this scenario
            foreach (var key in Data.AddedRows.Where(kvp => kvp.Key.Item1 == scenario.Scenario.Id).Select(kvp => kvp.Key).ToList())
            { Data.AddedRows.Remove(key); }
            foreach (var key in Data.DeletedRows.Where(x => x.Key.Item1 == scenario.Scenario.Id).Select(kvp => kvp.Key).ToList())
            { Data.DeletedRows.Remove(key); }

            // Clear cases in the ScenarioListView for this scenario
            scenario.CaseCount = 0;
            scenario.Cases.Clear();
            scenario.CaseIds?.Clear();

            // Get the Scenario for the heading, load the data, set the cases to the newly linked scenario
            var s = ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == heading);
            if (s == null) return;

            // Demand load the cases for the heading scenario
            DemandLoadCases(s);

            scenario.ScenarioCases = s.ScenarioCases;
            scenario.CaseCount = s.CaseCount;
        }

        // Handle an event where a scenario is unlinked, ending the relationship to the scenario
        private void OnScenarioUnlinked(object sender, PhdEventArgs<string> ea)
        {

            // A direct cast, so any Data that is not a boxed int throws here, unlike the other
            // handlers.
            var id = (int)ea.Data;

            // Get the scenario
            var scenario = ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == id);
            if (scenario == null) return;

            // Record the removed link
            if (!Data.RemovedLinks.Contains(scenario.Label))
                Data.RemovedLinks.Add(scenario.Label);

            // Clear the cases of the unlinked scenario
            scenario.AllCases = false;
            scenario.Scenario.AllCases = false;
            scenario.CaseCount = 0;
            scenario.Cases.Clear();
            scenario.CaseIds?.Clear();
            scenario.ScenarioCases?.Clear();
            OnPropertyChanged(nameof(LinkedCases));
        }

        // Handle an event when a new scenario is added, adding the new scenario to the view source
        private void OnNewScenarioAdded(object sender, PhdEventArgs<string> ea)
        {
            // See if the scenario is already in the scenario collection
            var newScenario = ea.Data as ScenarioViewModel;
            if (newScenario == null) return;

            // Adds a scenario only if no scenario with the same id is already listed.
            var exists = ScenariosView.Cast<ScenarioListViewModel>().Any(x => x.Scenario.Id == newScenario.Id);
            if (exists) return; // The scenario exists, don't add it

            // AddNew followed by CommitNew inserts the item through the view, so the current
            // filter and sort apply to it.
            var scenarioListViewModel = (ScenarioListViewModel)ScenariosView.AddNew();
            scenarioListViewModel.Scenario = newScenario;
            ScenariosView.CommitNew();
            return;
        }

        // Handle an event when a scenario is removed, removing the Scenario from the view source
        private void OnScenarioRemoved(object sender, PhdEventArgs<string> ea)
        {
            // See if the scenario exists in the scenario collection
            ScenarioViewModel tmp = ea.Data as ScenarioViewModel;
            if (tmp == null) return;

            var scenario = ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == tmp.Id);
            if (scenario == null) return;

            // Set the IsInLinks property
            scenario.Scenario.IsInLinks = false;

            // Remove the item
            ScenariosView.Remove(scenario);

            // Drop the adapter's pending case rows of the removed scenario
            ScenariosListData.ScenarioRemoved(tmp.Label);
            return;
        }

        // Handle an event when a scenario is renamed.  Updates the name in the Data store and
        // updates the Scenario name in the SceanrioData adapter
        private void OnScenarioRenamed(object sender, PhdEventArgs<string> ea)
        {
            // Get the old and new scenario labels
            var labels = ea.Data as string[];

            // Pending adds carrying the old label (index 0) are moved to the new label (index 1).
            if (labels != null)
            {
                // Update the label of any pending adds for this scenario
                if (Data.AddedRows.Any(x => x.Value.ScenarioLabel == labels[0]))
                {
                    Data.AddedRows
                        .Where(x => x.Value.ScenarioLabel == labels[0])
                        .ForEach(x => x.Value.ScenarioLabel = labels[1]);
                }
            }

            // Update the adapter
            ScenariosListData.ScenarioRenamed(labels[0], labels[1]);
        }

        // Handle a request to update the scenario information string
        private void OnUpdateScenarioInfo(object sender, PhdEventArgs<string> ea)
        {
            SetScenarioInfoString();
        }

        // Load the data from the database and populate the Data store
        private void LoadData()
        {

            // Clear addeds and deletes
            Data.AddedRows?.Clear();
            Data.DeletedRows?.Clear();

            // Reset the view
            ScenariosView = null;
            ScenarioFilterText = string.Empty;

            // Add all scenarios to the new view source
            var list = new ObservableCollection<ScenarioListViewModel>();

            // Each scenario gets a fresh wrapper. Cases are loaded only when a scenario becomes
            // active.
            if (Data.Scenarios.Any())
            {
                foreach (var s in Data.Scenarios)
                {
                    var slvm = new ScenarioListViewModel() { Scenario = s };
                    slvm.ScenarioCases?.Rows.Clear();
                    list.Add(slvm);
                }
            }

            // The setter attaches FilterScenarios to this new view.
            ScenariosView = new System.Windows.Data.ListCollectionView(list);
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            // Clears the static ScenariosData, which affects every instance since it is shared.
            ScenariosData = null;
        }

        // Close the dialog
        private void CloseDialog()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        // Currently selected item in the scenario view source
        public ScenarioListViewModel ActiveScenario
        {
            get
            {
                // With no selection, the first default scenario is selected lazily through the
                // setter, which loads its cases. If there is no default scenario, the result stays
                // null.
                if (_activeScenario != null) return _activeScenario;
                if (ScenariosView.Count <= 0) return _activeScenario;

                // Set the ActiveScenario to the default scenario
                foreach (ScenarioListViewModel s in ScenariosView)
                {
                    if (!s.Scenario.IsDefault) continue;

                    ActiveScenario = s;
                    break;
                }
                return _activeScenario;
            }
            set
            {
                // Raised before the equality check, so LinkedCases is refreshed even when the same
                // scenario is set again.
                OnPropertyChanged(nameof(LinkedCases));

                if (_activeScenario == value) return;

                _activeScenario = value;

                if (_activeScenario != null)
                {
                    // Demand load cases
                    if (_activeScenario.ScenarioCases == null || _activeScenario.Cases.Count <= 0)
                    {
                        DemandLoadCases(_activeScenario);

                        // If this is a parent scenario, load the child scenarios
                        if (_activeScenario.Scenario != null && _activeScenario.Scenario.IsParentLink)
                        {
                            // Get all linked scenarios
                            var list = ScenariosView.Cast<ScenarioListViewModel>()
                                .Where(x => x.Scenario.ParentId == _activeScenario.Scenario.Id).ToList();

                            // If any, demand load the cases for these scenarios
                            if (list.Any())
                                list.ForEach(DemandLoadCases);
                        }
                    }

                    // If the ScenarioCases still isn't set, set it to the ActiveScenario's if it's not null
                    if (ScenarioCases == null)
                        ScenarioCases = ActiveScenario.ScenarioCases;

                    if (ActiveScenario.ScenarioCases == null)
                        SetScenarioInfoString();

                    // Set AllCases
                    AllCases = ActiveScenario.AllCases;
                }
                else
                {
                    ScenarioCases = null;
                }

                OnPropertyChanged(nameof(ActiveScenario));
                OnPropertyChanged(nameof(ScenarioCases));
                OnPropertyChanged(nameof(LinkedCasesVisibility));
                OnPropertyChanged(nameof(AllCasesVisibility));
                OnPropertyChanged("NotDefaultVisibility");
                OnPropertyChanged(nameof(EmptyCasesVisibility));
                SetScenarioInfoString();
            }
        }

        public SortFieldViewModelCollection SortFields { get; private set; }

        /// <summary>
        /// Gets and sets the scenario info string.
        /// </summary>
        public string ScenarioInfo
        {
            get { return _scenarioInfo; }
            set
            {
                if (_scenarioInfo == value) return;

                _scenarioInfo = value;
                OnPropertyChanged(nameof(ScenarioInfo));
            }
        }

        public DataTable ScenarioCases
        {
            get { return _scenarioCases; }
            set
            {
                _scenarioCases = value;
                OnPropertyChanged(nameof(ScenarioCases));
                OnPropertyChanged(nameof(LinkedCasesVisibility));
                OnPropertyChanged(nameof(AllCasesVisibility));
                OnPropertyChanged(nameof(EmptyCasesVisibility));
            }
        }

        public PRIVARA.PhdSql.CaseList.ReportGroups.ScenarioMembership ScenariosListData { get; private set; }

        /// <summary>
        /// The value of the <see cref="ScenarioFilterText"/> property.
        /// </summary>
        private string _scenarioFilterText;


        /// <summary>
        /// Gets or sets a flag indicating whether or not the ClearCaseFilter button is visible.
        /// </summary>
        private bool _clearScenarioFilterVisible;

        /// <summary>
        /// The value of the <see cref="ScenariosView"/> property.
        /// </summary>
        private ListCollectionView _scenariosView;

        /// <summary>
        /// Gets or sets the text that is used to filter the scenarios.
        /// </summary>
        public string ScenarioFilterText
        {
            get { return _scenarioFilterText; }
            set
            {
                if (_scenarioFilterText == value) return;

                _scenarioFilterText = value;
                OnPropertyChanged(nameof(ScenarioFilterText));
                ScenariosView?.Refresh();
                ClearScenarioFilterVisible = !String.IsNullOrEmpty(_scenarioFilterText);
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether or not the ClearScenarioFilter button is visible.
        /// </summary>
        public bool ClearScenarioFilterVisible
        {
            get { return _clearScenarioFilterVisible; }
            set
            {
                if (_clearScenarioFilterVisible == value) return;

                _clearScenarioFilterVisible = value;
                OnPropertyChanged(nameof(ClearScenarioFilterVisible));
            }
        }

        /// <summary>
        /// Gets or sets the view for case scenarios.
        /// </summary>
        public ListCollectionView ScenariosView
        {
            get { return _scenariosView; }
            set
            {
                // Detaches the filter from the outgoing view and attaches it to the incoming one,
                // so only one view runs FilterScenarios.
                if (_scenariosView != null)
                    _scenariosView.Filter = null;

                if (value != null)
                    value.Filter = FilterScenarios;

                _scenariosView = value;
                OnPropertyChanged(nameof(ScenariosView));
            }
        }


        public static ScenarioManagerData ScenariosData { get; private set; }


        /// <summary>
        /// Gets and sets the selected content.
        /// </summary>
        public ScenarioManagerContentViewModel SelectedContent
        {
            get { return _selectedContent; }
            set
            {
                if (_selectedContent == value) return;

                _selectedContent = value;
                OnPropertyChanged(nameof(SelectedContent));
            }
        }

        public Visibility EmptyCasesVisibility
        {
            get
            {
                // Visible only for a normal scenario with no cases in either the count or the
                // table. AllCasesVisibility is always Collapsed, so that term never blocks.
                return !AllCases &&
                       !LinkedCases &&
                       _activeScenario != null &&
                       ActiveScenario.CaseCount == 0
                       && (ScenarioCases == null || ScenarioCases.Rows.Count <= 0)
                       && AllCasesVisibility != Visibility.Visible
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility AllCasesVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }

        }

        public Visibility LinkedCasesVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public bool LinkedCases
        {
            get
            {
                if (ActiveScenario == null || ActiveScenario.Scenario == null) return false;
                // True only for a linked child. A parent scenario in a link does not count as
                // linked.
                return ActiveScenario.Scenario.IsInLinks && !ActiveScenario.Scenario.IsParentLink;
            }
            set
            {
                // Compares against AllCases rather than LinkedCases and stores nothing. The setter
                // only raises notifications and fires the event.
                if (ActiveScenario == null || ActiveScenario.AllCases == value) return;

                OnPropertyChanged(nameof(LinkedCases));
                OnPropertyChanged(nameof(LinkedCasesVisibility));
                OnPropertyChanged(nameof(AllCasesVisibility));
                OnPropertyChanged(nameof(EmptyCasesVisibility));

                // Fire the AllCases flag event
                EventMgr.Fire(nameof(NotificationType.ScenarioCaseListChanged), this,
                              new PhdEventArgs<string>("AllCases"));
                return;
            }
        }

        public bool AllCases
        {


            get
            {
                if (ActiveScenario == null) return false;

                // A linked child never reports AllCases, whatever its own flag says.
                return !LinkedCases && ActiveScenario.AllCases;
            }
            set
            {
                // The value is not stored. The setter only raises notifications and fires the
                // event.
                if (ActiveScenario is null || ActiveScenario.AllCases == value) return;

                OnPropertyChanged(nameof(AllCases));
                OnPropertyChanged(nameof(LinkedCasesVisibility));
                OnPropertyChanged(nameof(AllCasesVisibility));
                OnPropertyChanged(nameof(EmptyCasesVisibility));

                // Fire the AllCases flag event
                EventMgr.Fire(nameof(NotificationType.ScenarioCaseListChanged), this,
                    new PhdEventArgs<string>("AllCases"));
            }
        }

        /// <summary>
        /// Gets and sets the command handler for the DropCases command.
        /// </summary>
        public ICommand DropCasesCommand
        {
            get { return _dropCasesCommand; }
            protected set
            {
                _dropCasesCommand = value;
                OnPropertyChanged(nameof(DropCasesCommand));
            }
        }

        /// <summary>
        /// Gets and sets the command handler for the DeleteAllCases command.
        /// </summary>
        public ICommand DeleteAllCasesCommand
        {
            get { return _deleteAllCasesCommand; }
            protected set
            {
                _deleteAllCasesCommand = value;
                OnPropertyChanged(nameof(DeleteAllCasesCommand));
            }
        }

        // Delete an array of cases
        public void DeleteCases(SelectedRecordCollection cases)
        {
            MouseManager.StartTransaction();
            var deletes = new DataRow[cases.Count];

            // Remove from most recent
            for (var i = cases.Count - 1; i >= 0; i--)
            {
                var r = (DataRecord)cases[i];

                var sc = (ScenarioCase)r.DataItem;
                // Stops at the first case whose scenario is the default or a linked child. Cases
                // already removed from the local store stay removed, and nothing is sent to the
                // database.
                if (sc.Parent.Scenario.IsDefault || (sc.Parent.Scenario.IsInLinks && !sc.Parent.Scenario.IsParentLink))
                {
                    MouseManager.EndTransaction();
                    return;
                }

                Data.RemoveCase(_activeScenario, (ScenarioCase)r.DataItem);

                deletes[i] = ScenariosListData.CasesTable.NewRow();
                // Column 0 of a cases-table row carries the case id used as the delete key.
                deletes[i][0] = ((ScenarioCase)r.DataItem).Id;
            }

            SetScenarioInfoString();
            OnPropertyChanged(nameof(EmptyCasesVisibility));

            try
            {
                ScenariosListData.DeleteCases(deletes, 0,
                    _activeScenario.Scenario.Id, _activeScenario.Scenario.Label);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

            _activeScenario.IsDirty = true;
            MouseManager.EndTransaction();
        }

        // Copies all cases from one scenario to another
        public void CopyScenarioCases(int sourceScenarioId, int targetScenarioId)
        {
            var target =
                ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == targetScenarioId);
            var source =
                ScenariosView.Cast<ScenarioListViewModel>().FirstOrDefault(x => x.Scenario.Id == sourceScenarioId);
            // Does nothing unless both scenarios are in the view, including those hidden by the
            // filter.
            if (target == null || source == null) return;

            Mouse.OverrideCursor = Cursors.Wait;

            // Demand load the cases for this scenario, if needed
            DemandLoadCases(source);

            // A scenario with no cases has none to copy
            if (source.Cases.Count <= 0)
            {
                Mouse.OverrideCursor = null;
                return;
            }


            // Create a list to store added ScenarioCases rows
            var list = new List<DataRow>();

            // Add the currently selected scenario cases to the current scenario
            foreach (var sc in source.Cases)
            {
                // Create a new scenario case
                var newSc = new ScenarioCase()
                {
                    Id = sc.Id,
                    Label = sc.Label,
                    Parent = target,
                    BlindId = sc.BlindId,
                    Column1 = sc.Column1,
                    Column2 = sc.Column2,
                    Column3 = sc.Column3,
                    Scenario = targetScenarioId,
                    Row = source.ScenarioCases.NewRow()
                };

                // Set the ScenarioCases row
                newSc.Row[0] = targetScenarioId;
                newSc.Row[1] = sc.Id; // Case Id
                newSc.Row[2] = sc.Label; // Case name

                // Add the new scenarioCases row to the list
                list.Add(newSc.Row);

                // Add the scenario case to the case list
                target.Cases.Add(newSc);

                // Add the id to the CaseIds collection
                target.CaseIds.Add(newSc.Id);

                // Increase the casecount
                target.CaseCount++;

                // Add the scenarioCase to the Scenario Membership Adds collection
                if (Data.AddedRows != null && !Data.AddedRows.Any(x =>
                        x.Key.Item1 == targetScenarioId && x.Key.Item2 == ((int)newSc.Row[1])))
                {
                    Data.AddedRows.Add(new Tuple<int, int>(targetScenarioId, ((int)newSc.Row[1])), new CaseRow()
                    {
                        Row = newSc.Row,
                        ScenarioId = targetScenarioId,
                        ScenarioLabel = target.Label
                    });
                    // Fires once for each newly recorded case, not once per copy.
                    PhdEventMgrCl.EventManager.Fire(nameof(NotificationType.ScenarioCaseMembershipChanged), this,
                        new PhdEventArgs<string>("AddedRowsChanged"));
                }
            }

            // Demand load the cases for a parent scenario, if any
            DemandLoadCases(target);

            Mouse.OverrideCursor = null;

            try
            {
                ScenariosListData.AddCases(list, targetScenarioId, sourceScenarioId, target.Label);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }

            // Retrieve the new ScenarioCases DataTable
            target.ScenarioCases = ScenariosListData.CasesTable;
            // The count comes from the case list, not the table, so it matches what was added
            // locally.
            target.CaseCount = target.Cases.Count;
            target.IsDirty = true;
        }

        // Sets and updates the string that holds the scenario information to display in the view
        public void SetScenarioInfoString()
        {
            var info = string.Empty;

            // An empty string with no active scenario, otherwise the count, for example "Case
            // Count: 12".
            if (ActiveScenario != null)
                info += $"Case Count: {ActiveScenario.CaseCount}";

            ScenarioInfo = info;
        }

        // Calls when the ScenariosView needs to filter the input string
        private bool FilterScenarios(object item)
        {
            // If the string is null or empty return true, no filter applied
            if (string.IsNullOrWhiteSpace(ScenarioFilterText)) return true;

            // If the item isn't a ScenarioListViewModel item, return false
            var slvm = item as ScenarioListViewModel;
            if (slvm == null) return false;

            // Get the search string and compare it to the label of the ScenarioListViewModel item
            var search = ScenarioFilterText.ToLower();

            // Return true if the label contains the input string
            return slvm.Label.ToLower().Contains(search);
        }

        /// <summary>
        /// Loads the cases of the scenario lazily (i.e., only if they aren't already loaded).
        /// </summary>
        /// <param name="scenario">The scenario.  If null, it will use the active scenario.</param>
        public void DemandLoadCases(ScenarioListViewModel scenario = null)
        {

            // Nothing loads until the case list has finished loading. The callers then see
            // ScenarioCases still null.
            if (!CaseList.CaseListViewModel.Instance.Loaded) return;
            // With no argument and no active scenario, the next line throws a
            // NullReferenceException.
            if (scenario == null) scenario = _activeScenario;

            // A table that has rows counts as already loaded. An empty table is requested again on
            // each call.
            if (scenario.ScenarioCases?.Rows.Count > 0) return;
            if (scenario.Scenario == null) return;

            // Lock the objects so only this thread can access it
            var locked = false;

            try
            {
                // ScenariosListData is shared state: AllCases and CaseCount are read back from it
                // right after LoadCase. The lock keeps another load from changing them between the
                // load and those reads.
                Monitor.Enter(ScenariosListData, ref locked);

                try
                {
                    if (!scenario.Scenario.IsDefault)
                        ScenariosListData.AllCases = false;

                    MouseManager.SetCursor(true);

                    scenario.Cases.Clear();
                    scenario.CaseIds?.Clear();

                    SortFields.Clear();
                    CaseList.CaseListViewModel.Instance.SortedFields.ForEach(SortFields.Add);

                    OnPropertyChanged(nameof(SortFields));

                    scenario.ScenarioCases =
                        ScenariosListData.LoadCase(CurrentUserClass.Instance.ProjectId, scenario.Scenario.Id);

                    if (scenario.ScenarioCases.Rows.Count == 0)
                    {
                        // Adds a blank row and removes it again when the load returns nothing,
                        // leaving the table empty.
                        var dr = scenario.ScenarioCases.NewRow();
                        scenario.ScenarioCases.Rows.Add(dr);
                        scenario.ScenarioCases.Rows.RemoveAt(0);
                    }

                    // Keys the table on column 1. Duplicate values in that column make this
                    // assignment throw, and the catch below logs the error.
                    scenario.ScenarioCases.PrimaryKey = new[] { scenario.ScenarioCases.Columns[1] };

                    // Takes AllCases and CaseCount from the adapter's state after this LoadCase,
                    // so they must be read before any other load runs.
                    scenario.AllCases = ScenariosListData.AllCases;
                    scenario.CaseCount = ScenariosListData.CaseCount;
                    SetScenarioInfoString();
                }
                catch (Exception e)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                        nameof(ScenarioCasesViewModel) + "." + nameof(DemandLoadCases), new StackFrame(0, true).GetFileLineNumber(),
                        e.ExceptionInfo());
                }
            }
            finally
            {
                // Exits only if Enter actually took the lock. The cursor is reset even when the
                // load fails.
                if (locked) Monitor.Exit(ScenariosListData);
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Determines if a drop can succeed.
        /// </summary>
        /// <param name="parameter">The parameter for the drop.</param>
        /// <returns>True if the drop can succeed; otherwise, false.</returns>
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            // TargetObject is cast to this view model type below, so any other target type makes
            // the cast return null and the LinkedCases read throw.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null || _activeScenario == null ||
                _activeScenario.AllCases)
                return false;
            if ((parameter.TargetObject as ScenarioCasesViewModel).LinkedCases)
                return false;

            // Accepts one row, one row view, or a non-empty collection. Anything else cannot be
            // dropped.
            if (parameter.Data is DataRow || parameter.Data is DataRowView) return true;
            if (parameter.Data is IEnumerable<object> collection && collection.Any())
                return true;

            return false;
        }

        /// <summary>
        /// Determines if cases can be deleted.
        /// </summary>
        /// <returns></returns>
        public bool CanDeleteSelectedCases()
        {
            if (SelectedCases == null || SelectedCases.Count <= 0)
                return false;
            else
            {
                var caseList = SelectedCases.OfType<ScenarioCase>().ToList();
                // Default scenarios and any scenario in a link, parent or child, block deletion of
                // the whole selection.
                if (caseList.Any(c => c.Parent.Scenario.IsDefault ||
                                      c.Parent.Scenario.IsInLinks)) return false;
            }

            return true;
        }

        /// <summary>
        /// Handler for the DeleteSelectedCases command.
        /// </summary>
        public void DeleteSelectedCases()
        {
            if (SelectedCases != null && SelectedCases.Count > 0)
            {
                var list = SelectedCases.OfType<ScenarioCase>().ToList();
                if (list.Any())
                {
                    MouseManager.StartTransaction();
                    try
                    {
                        // Delete the cases to the database and local scenario managers, using the
                        // ID as the key to delete
                        var deletes = new DataRow[list.Count];

                        // Remove from most recent
                        for (var i = list.Count - 1; i >= 0; i--)
                        {
                            var c = list[i];
                            deletes[i] =
                                ScenariosListData.CasesTable.NewRow();
                            deletes[i][0] = c.Id;
                        }

                        try
                        {
                            ScenariosListData.DeleteCases(deletes, 0,
                                _activeScenario.Scenario.Id, _activeScenario.Scenario.Label);
                        }
                        catch (Exception e)
                        {
                            LogCl.Instance.GuiLogError(e);
                        }

                        // Delete the cases from the scenario listview model
                        foreach (var c in list)
                            _activeScenario.Cases.Remove(c);

                        // Delete the ScenarioCase objects from the local DataManager objects
                        Data.RemoveCases(_activeScenario, list);
                        // The count is taken from the remaining cases after removal, not reduced
                        // by the number deleted.
                        _activeScenario.CaseCount = _activeScenario.Cases.Count;

                        SetScenarioInfoString();
                        OnPropertyChanged(nameof(EmptyCasesVisibility));

                        // Clears a busy flag that this path never sets.
                        _activeScenario.IsBusy = false;
                        _activeScenario.IsDirty = true;
                    }
                    catch (Exception e)
                    {
                        LogCl.Instance.GuiLogError(e);
                    }
                    finally
                    {
                        MouseManager.EndTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// Execute method for <see cref="DeleteAllCasesCommand"/>.
        /// </summary>
        private void DeleteAllCasesExecute()
        {
            MouseManager.StartTransaction();

            _activeScenario.IsBusy = true;

            // Start the delete process in the background
            var bw = new BackgroundWorker();
            bw.DoWork += DeleteCasesBackGround;
            // The work item only hands back the list. All removal and the database delete happen
            // in the completed handler on the UI thread.
            bw.RunWorkerCompleted += DeleteCasesBackGroundCompleted;
            // The worker gets a copy of the cases, which the completed handler deletes after
            // emptying the scenario's own list.
            bw.RunWorkerAsync(new Tuple<ScenarioListViewModel, List<ScenarioCase>>(_activeScenario,
                _activeScenario.Cases.ToList()));
        }

        /// <summary>
        /// CanExecute method for <see cref="DeleteAllCasesCommand"/>.
        /// </summary>
        private bool DeleteAllCasesCanExecute()
        {
            if (_activeScenario?.Cases.Count > 0)
            {
                // Deleting all cases is refused for the default scenario, for all-cases scenarios
                // and for linked child scenarios.
                if (_activeScenario.Scenario?.IsDefault == false && !AllCases && !LinkedCases)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs a background task for <see cref="DeleteAllCasesExecute"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteCasesBackGround(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as Tuple<ScenarioListViewModel, List<ScenarioCase>>;
            e.Result = args.Item2;
        }

        /// <summary>
        /// Runs a background task for <see cref="DeleteAllCasesExecute"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteCasesBackGroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                var deleteCases = e.Result as List<ScenarioCase>;
                // Empties the scenario's case list before the delete rows are built from
                // deleteCases, a copy of it.
                _activeScenario.Cases.RemoveAll();

                if (deleteCases != null && deleteCases.Any())
                {
                    // Update the database and save the Scenario
                    try
                    {
                        var deletes = new DataRow[deleteCases.Count];
                        for (var i = 0; i < deleteCases.Count; i++)
                        {
                            var c = deleteCases[i];
                            deletes[i] = ScenariosListData.CasesTable
                                .NewRow();
                            deletes[i][0] = c.Id;
                        }

                        ScenariosListData.DeleteCases(deletes, 0, _activeScenario.Scenario.Id,
                            _activeScenario.Scenario.Label);
                    }
                    catch (Exception exception)
                    {
                        LogCl.Instance.GuiLogError(exception);
                    }

                    // Delete the ScenarioCase objects from the local DataManager objects
                    Data.RemoveCases(_activeScenario, deleteCases);
                }
            }

            _activeScenario.CaseCount = _activeScenario.Cases.Count;
            SetScenarioInfoString();
            OnPropertyChanged(nameof(EmptyCasesVisibility));

            _activeScenario.IsBusy = false;
            _activeScenario.IsDirty = true;
            MouseManager.EndTransaction();
        }

        /// <summary>
        /// Executes the <see cref="DropCasesCommand"/>.
        /// </summary>
        /// <param name="parameter"></param>
        private void DropCases(DropCommandParameterNew parameter)
        {
            // Ensure there are cases in the drop
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null) return;
            if (_activeScenario == null) return;

            object objectDropped = null;

            // Get the rows
            List<DataRow> rows = null;
            if (parameter.Data is DataRow)
            {
                // A single row stands for a blind, so every case row under that blind is added.
                objectDropped = parameter.Data as DataRow;
                var dr = parameter.Data as DataRow;
                rows = CaseList.CaseListDataUtilities.Instance.GetCasesByBlind(dr);
            }
            else if (parameter.Data is DataRowView)
            {
                objectDropped = parameter.Data as DataRowView;
                var drView = parameter.Data as DataRowView;
                rows = CaseList.CaseListDataUtilities.Instance.GetCasesByBlind(drView.Row);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                var collection = (parameter.Data as IEnumerable<object>).ToList();
                if (collection.Count == 0) return;

                objectDropped = collection.First();

                // In a collection, the first item's type decides the cast for all items. A mixed
                // collection throws on the cast.
                if (objectDropped is DataRow)
                    rows = collection.Cast<DataRow>().ToList();
                else if (objectDropped is DataRowView)
                    rows = collection.Cast<DataRowView>().Select(view => view.Row).ToList();
            }

            if (rows == null) return;

            // Get case(s)
            MouseManager.StartTransaction();

            // Get all rows that don't already exist in the scenario
            var insertIds = new HashSet<int>(rows.Select(view => (int)view.ItemArray[0]).ToList());
            insertIds.ExceptWith(_activeScenario.CaseIds);

            var insert = rows.Select(view => view).Where(r => insertIds.Contains((int)r.ItemArray[0])).ToList();
            // Rows with fewer than 9 columns are refused, since later steps read columns beyond
            // the case id. Only the first row is checked.
            if (insert.Count <= 0 || insert[0].ItemArray.Length < 9)
            {
                MouseManager.EndTransaction();
                return;
            }

            // The busy flag is cleared in AddCasesBackGroundCompleted. The transaction started
            // above is not ended on this path.
            _activeScenario.IsBusy = true;

            // Process in the background
            var bw = new BackgroundWorker();
            bw.DoWork += AddCasesBackGround;
            bw.RunWorkerCompleted += AddCasesBackGroundCompleted;
            bw.RunWorkerAsync(new Tuple<ScenarioListViewModel, List<DataRow>>(_activeScenario, insert));
        }

        /// <summary>
        /// Runs a background task for drop.
        /// </summary>
        /// <param name="e"></param>
        private void AddCasesBackGround(object sender, DoWorkEventArgs e)
        {
            // Get the ScenarioCases objects to return to the call to there
            var args = e.Argument as Tuple<ScenarioListViewModel, List<DataRow>>;
            var cases = new List<ScenarioCase>();
            if (args != null)
            {
                foreach (var row in args.Item2)
                    cases.Add(GetScenarioCase(args.Item1, row));
            }

            try
            {
                // Runs on the worker thread, where an adapter failure is only logged. The cases
                // are still returned, so the local store gains them even if the save failed.
                ScenariosListData.AddCases(args?.Item2.ToArray(), args.Item1.Scenario.Id, args.Item1.Scenario.Label);
            }
            catch (Exception exception)
            {
                LogCl.Instance.GuiLogError(exception);
            }

            e.Result = cases;
        }

        /// <summary>
        /// Completed method for the background task.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCasesBackGroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                var cases = e.Result as List<ScenarioCase>;
                // _activeScenario is read when the worker finishes, not when the drop started. If
                // the selection changed meanwhile, the cases go to the newly selected scenario.
                Data.AddCases(_activeScenario, cases);

                // Fire the event
                if (_activeScenario.Scenario.IsParentLink)
                    CurrentCaseCl.Instance.EventMgr.Fire(nameof(NotificationType.ParentScenarioCaseAdded),
                        this, new PhdEventArgs<Tuple<int, List<ScenarioCase>>>(nameof(NotificationType.ParentScenarioCaseAdded),
                            new Tuple<int, List<ScenarioCase>>(_activeScenario.Scenario.Id, cases)));
            }

            SetScenarioInfoString();
            _activeScenario.IsBusy = false;
            _activeScenario.IsDirty = true;
            Mouse.OverrideCursor = null;

            OnPropertyChanged(nameof(EmptyCasesVisibility));
        }

        /// <summary>
        /// Gets a <see cref="ScenarioCase"/> object from the input row.
        /// </summary>
        /// <param name="scenario">The scenario the case belongs to.</param>
        /// <param name="row">A <see cref="DataRow"/> object from the case list, with the case id in the first column.</param>
        /// <returns></returns>
        public ScenarioCase GetScenarioCase(ScenarioListViewModel scenario, DataRow row)
        {


            var sc = new ScenarioCase()
            {
                Scenario = scenario.Scenario.Id,
                Row = row,
                Id = (int)row.ItemArray[0],
                Parent = scenario
            };

            // Search backwards for the expanded property
            var index = 0;
            var nameIndex = 0;

            // Scans every column from last to first, so if a column name appears more than once
            // the leftmost match wins. "CaseCaseId" overrides the id read from column 0 only when
            // that column exists.
            for (int i = row.Table.Columns.Count - 1; i >= 0; i--)
            {
                if (row.Table.Columns[i].ColumnName == "CaseCaseId")
                    sc.Id = (int)(row.ItemArray[i]);

                if (row.Table.Columns[i].ColumnName == "Case Name")
                {
                    nameIndex = i;
                    sc.Label = (string)row.ItemArray[i];
                    sc.Column1 = row.ItemArray[i].ToString();
                }

                if (row.Table.Columns[i].ColumnName == "BlindId")
                    sc.BlindId = (long)row.ItemArray[i];

                if (row.Table.Columns[i].ColumnName == "IsExpanded")
                    index = i;
            }

            // Column2 and Column3 come from the columns just after "IsExpanded", and only when
            // "Case Name" lies far enough past it. For example, IsExpanded at 4 and Case Name at 8
            // gives a gap of 4, which fills both from columns 5 and 6; a gap of 3 fills only
            // Column2.
            if (index > 0 && nameIndex > 0)
            {
                if ((nameIndex - index) > 2)
                    sc.Column2 = row.ItemArray[index + 1].ToString();
                if ((nameIndex - index) > 3)
                    sc.Column3 = row.ItemArray[index + 2].ToString();
            }

            // The returned Row is rebuilt in the scenario-cases layout, replacing the case-list
            // row set in the initializer. Column 0 is the case id, column 1 the scenario id and
            // column 2 the name. This needs scenario.ScenarioCases to be loaded, or it throws.
            sc.Row = scenario.ScenarioCases.NewRow();
            sc.Row[0] = row.ItemArray[0];
            sc.Row[1] = scenario.Scenario.Id;

            // A nameIndex of 0 means no "Case Name" column was found, so column 2 is left unset.
            if (nameIndex > 0)
                sc.Row[2] = row.ItemArray[nameIndex];

            return sc;
        }
    }
}
