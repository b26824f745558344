/*
 * Drives a batch-reports dialog. It loads saved batches of report definitions, lets the user add,
 * rename, delete and select them, writes changes back, and runs a batch one report at a time.
 * Update has to run first: it reads the data model, builds the lookup lists and default choices,
 * and turns each saved batch into a BatchReportGroup with children, and until it succeeds saving
 * and running do nothing. SaveChanges compares the on-screen groups with the loaded records and
 * marks new, changed and removed ones before a single save call. Running a batch pushes its
 * reports onto a static stack, and each "BatchReport.Completed" event pops one and requests the
 * next until the stack is empty.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Rpt.BatchPrint;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels.Reports.BatchReports;
using PRIVARA.ViewModels.ViewModels;

#endregion

namespace PRIVARA.ViewModels.Reports
{
    public class MultiBatchReportsViewModel : DialogViewModel
    {
        #region Multi-Thread Framework

        #region Instance Management

        /// <summary>
        /// The only instance, created on the first read of Instance. The constructor is private and
        /// is called only here, so the event subscription in it happens once.
        /// </summary>
        private static MultiBatchReportsViewModel _instance;
        public static MultiBatchReportsViewModel Instance => _instance ?? (_instance = new MultiBatchReportsViewModel());

        #endregion

        #region Private Members

        /// <summary>
        /// Holds the completion handler that the constructor registers with the case event list; it
        /// is static but is assigned only by the single instance.
        /// </summary>
        private static Action<object, PhdEventArgs<string>> _onBatchReportCompleted;

        /// <summary>
        /// Built by Update. Its BatchReportsList is the source of the on-screen groups, the record
        /// list that SaveChanges edits and saves, and the list RunBatchReport runs from.
        /// </summary>
        private BatchReports _dataModel;
        /// <summary>
        /// Set only after the data model has been read without error; SaveChanges, RunCanExecute
        /// and RunBatchReport refuse to act while it is false.
        /// </summary>
        private bool _dataModelInitialized;
        private bool _isExpanded;
        /// <summary>
        /// Guard shared by ToggleExpandedState and UpdateExpandedState, so that neither does its
        /// work while the other is in progress.
        /// </summary>
        private bool _isExpanding;

        #endregion

        #region Private Constructors

        private MultiBatchReportsViewModel()
        {
            DialogTitle = UIResources.BatchReportsLabel;

            CanResize = true;
            DefaultHeight = 516;
            DefaultWidth = 920;
            MinimumWidth = 920;
            MinimumHeight = 220;

            _onBatchReportCompleted = OnBatchReportCompleted;

            // Completion events drive the batch chain: each one pops a finished report and
            // requests the next.
            CurrentCaseCl.Instance.LclEvent.addEventItem("BatchReport.Completed", _onBatchReportCompleted);

            // RunCommand's CanExecute depends on which group is selected, so OnItemSelected raises
            // CanExecuteChanged after a selection change.
            RunCommand = new DelegateCommand(RunExecute, RunCanExecute);
            RunBatchReportCommand = new DelegateCommand<BatchReportGroup>(RunBatchReport);
            CancelCommand = new DelegateCommand(CloseDialog);
            CloseCommand = new DelegateCommand(SaveAndClose);
            AddBatchCommand = new DelegateCommand(AddNewBatchGroup);
            EditBatchCommand = new DelegateCommand<BatchReportGroup>(EditBatchGroup);
            DeleteGroupCommand = new DelegateCommand<BatchReportGroup>(DeleteBatchGroup);
            ToggleExpandItemsCommand = new DelegateCommand(ToggleExpandedState);

            BatchReportGroups = new ObservableCollection<BatchReportGroup>();
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds all state from storage: reports supplies the selectable report types, and
        /// selectedReportId picks the default one. Each of the three stages has its own catch, so
        /// an error in one is shown and the later stages still run with whatever was built.
        /// </summary>
        public void Update(IList<ReportNamesStruc> reports, int? selectedReportId)
        {
            try
            {
                // initial our report groups
                BatchReportGroups.Clear();

                _dataModel = new BatchReports();
                _dataModel.readBatchReports();

                Scenarios = _dataModel.Scenarios.ToList();
                ReportGroups = _dataModel.reportGroups.ToList();
                Sorts = _dataModel.SortOrders.ToList();
                Filters = _dataModel.Filters.ToList();

                _dataModelInitialized = true;
            }
            catch (Exception e)
            {
                // report the exception but don't exit or anything. We'll report errors as we create the data items
                DialogService.Instance.ShowExceptionError(e, "Batch Reports Data Model Error");

                // ensure data is empty of if it does exist.
                if (Scenarios == null) Scenarios = new List<supportStruc>();
                if (ReportGroups == null) ReportGroups = new List<supportStruc>();
                if (Sorts == null) Sorts = new List<supportStruc>();
                if (Filters == null) Filters = new List<supportStruc>();
            }

            // Create our current defaults
            try
            {
                ReportOptions = new List<OptionViewModel>();
                // Value holds ReportNamesId and Description holds the report name; saved children
                // and runs are matched to these entries by name, not by id.
                foreach (var report in reports)
                {
                    ReportOptions.Add(new OptionViewModel
                    {
                        Value = report.ReportNamesId,
                        Text = report.Label,
                        Description = report.ReportName
                    });
                }

                if (selectedReportId != null)
                {
                    // set our current report to the one that generated the "add to batch"
                    CurrentReport = ReportOptions.FirstOrDefault(r => r.Value == selectedReportId.Value);
                }

                // Reached when no id was given or the id matched nothing; with an empty list
                // CurrentReport stays null.
                if (CurrentReport == null)
                {
                    // if still null, pick the first on the list
                    CurrentReport = ReportOptions.FirstOrDefault();
                }

                // These defaults fill in when a saved child's value cannot be found, and again at
                // save time for items with no selection; each is null when its list is empty.
                CurrentScenario = Scenarios.FirstOrDefault();
                CurrentSort = Sorts.FirstOrDefault();
                CurrentFilter = Filters.FirstOrDefault();

                // Prefers the group labelled exactly "Current Case" (case-sensitive compare) and
                // otherwise takes the first group.
                CurrentReportGroup = ReportGroups.FirstOrDefault(r => r.label == "Current Case");
                if (CurrentReportGroup == null)
                {
                    CurrentReportGroup = ReportGroups.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                DialogService.Instance.ShowExceptionError(e, "Batch Reports Data Model Error - missing required data.");
            }

            try
            {
                // Now run through our saved batch groups to create our hierarchy
                var firstGroup = true;
                foreach (var batchGroup in _dataModel.BatchReportsList)
                {
                    // Only the first saved batch is created with true as the last argument.
                    var group = new BatchReportGroup(this, batchGroup.BatchReportsId, batchGroup.BatchName,
                        RunBatchReportCommand, batchGroup.ProtectionLevel, firstGroup);
                    firstGroup = false;

                    // Children are shown in ordinalPos order, but the ReportStrucs list itself is
                    // not reordered.
                    foreach (var child in batchGroup.ReportStrucs.OrderBy(r => r.ordinalPos))
                    {
                        // Create our child
                        var dataItem = new BatchReportDataItem(group, child.ReportId);

                        // Store our report information here instead of as a separate item in our database
                        var reportItem = ReportOptions.FirstOrDefault(r => r.Description == child.ReportName) ??
                                         CurrentReport;
                        // A match on either id or label counts, taking the first hit in list
                        // order. For example, a record whose id no longer exists but whose label
                        // does still finds its entry.
                        var reportGroup = ReportGroups.FirstOrDefault(r =>
                                              r.Id == child.ReportGroupId || r.label == child.ReportGroupLabel) ??
                                          CurrentReportGroup;
                        var scenarioItem =
                            Scenarios.FirstOrDefault(r =>
                                r.Id == child.ScenarioId || r.label == child.ScenarioLabel) ?? CurrentScenario;
                        var sortBy = Sorts.FirstOrDefault(r => r.Id == child.SortId || r.label == child.SortLabel) ??
                                     CurrentSort;
                        var filter = Filters.FirstOrDefault(r =>
                                         r.Id == child.FilterId || r.label == child.FilterLabel) ?? CurrentFilter;
                        dataItem.SelectedReport = reportItem;
                        dataItem.SelectedReportGroup = reportGroup;
                        dataItem.SelectedScenario = scenarioItem;
                        dataItem.SelectedSort = sortBy;
                        dataItem.SelectedFilter = filter;

                        group.Children.Add(dataItem);
                    }

                    // True only while the collection is still empty, so only the first group added
                    // is selected.
                    if (!BatchReportGroups.Any())
                    {
                        // make the first one selected
                        group.IsSelected = true;
                    }

                    BatchReportGroups.Add(group);
                }
            }
            catch (Exception e)
            {
                DialogService.Instance.ShowExceptionError(e, "Batch Reports Data Model Error");
            }
        }

        #endregion

        #region Public Properties

        public ObservableCollection<BatchReportGroup> BatchReportGroups { get; }

        public List<OptionViewModel> ReportOptions { get; private set; }
        public List<supportStruc> Scenarios { get; private set; }
        public List<supportStruc> ReportGroups { get; private set; }
        public List<supportStruc> Sorts { get; private set; }
        public List<supportStruc> Filters { get; private set; }

        public OptionViewModel CurrentReport { get; private set; }
        public supportStruc CurrentScenario { get; private set; }
        public supportStruc CurrentReportGroup { get; private set; }
        public supportStruc CurrentSort { get; private set; }
        public supportStruc CurrentFilter { get; private set; }

        public DelegateCommand RunCommand { get; }
        public DelegateCommand<BatchReportGroup> RunBatchReportCommand { get; }
        public System.Windows.Input.ICommand CancelCommand { get; }
        public System.Windows.Input.ICommand CloseCommand { get; }
        public System.Windows.Input.ICommand AddBatchCommand { get; }
        public System.Windows.Input.ICommand EditBatchCommand { get; }
        public System.Windows.Input.ICommand DeleteGroupCommand { get; }
        public System.Windows.Input.ICommand ToggleExpandItemsCommand { get; }

        // could use IsChecked on the base class, but I distinctly do NOT want the Toggle to show a check.
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Flips the toggle and pushes the new state to every group, then sets IsExpanded last.
        /// While the flag is set, any call into UpdateExpandedState returns at once instead of
        /// recomputing from half-updated groups.
        /// </summary>
        private void ToggleExpandedState()
        {
            if (_isExpanding)
            {
                return;
            }
            _isExpanding = true;

            try
            {
                var newExpandState = !IsExpanded;
                foreach (var group in BatchReportGroups)
                {
                    group.IsExpanded = newExpandState;
                }

                IsExpanded = newExpandState;
            }
            finally
            {
                // Cleared in finally so a throwing setter cannot leave both methods locked out.
                _isExpanding = false;
            }
        }

        /// <summary>
        /// IsExpanded becomes true only when every group is expanded. With no groups, All returns
        /// true, so the toggle reads as expanded.
        /// </summary>
        public void UpdateExpandedState()
        {
            if (_isExpanding)
            {
                return;
            }
            _isExpanding = true;

            try
            {
                IsExpanded = BatchReportGroups.All(i => i.IsExpanded);
            }
            finally
            {
                _isExpanding = false;
            }
        }

        /// <summary>
        /// Clears the selection on every other group so that at most the given one stays selected;
        /// it does not set the given group itself.
        /// </summary>
        public void OnItemSelected(BatchReportGroup group)
        {
            foreach (var otherGroup in BatchReportGroups)
            {
                if (otherGroup != group && otherGroup.IsSelected)
                {
                    otherGroup.IsSelected = false;
                }
            }

            // force the evaluation of Run Command
            RunCommand.RaiseCanExecuteChanged();
        }

        #region Manage Batch Groups

        /// <summary>
        /// The stored label is trimmed but the candidate is not, and the compare ignores case under
        /// the current culture. So an existing " Q1 " matches "q1", but "Q1 " does not match "Q1".
        /// skipGroup leaves out the group being renamed, so keeping its own name is not a clash.
        /// </summary>
        private bool GroupNameExists(string label, BatchReportGroup skipGroup)
        {
            foreach (var group in BatchReportGroups)
            {
                if (skipGroup != null && skipGroup == group)
                {
                    continue;
                }

                if (group.Label.Trim()
                    .Equals(label, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private void EditBatchGroupName(BatchReportGroup batchGroup = null)
        {
            // The edit model gets GroupNameExists so it can check names; a null batchGroup means a
            // new group is being added.
            var viewModel = new AddEditReportViewModel(batchGroup, GroupNameExists);
            if (batchGroup != null)
            {
                viewModel.EditBatchReportLabel = batchGroup.Label;
            }
            else
            {
                // default our label
                var counter = 1;
                const string prefix = "Batch Report ";
                var newLabel = $"{prefix}{counter}";
                while (GroupNameExists(newLabel, null))
                {
                    counter += 1;
                    newLabel = $"{prefix}{counter}";
                }

                viewModel.EditBatchReportLabel = newLabel;
            }
            var control = new AddEditReport {DataContext = viewModel};
            var window = DialogService.Instance.GetDialogByViewModel(this) as Window;
            // The outcome is read right after Show returns; SaveEditBatchReportName tells whether
            // the user confirmed the name.
            DialogService.Instance.Show(control, "Add Batch Report", double.NaN, double.NaN, false, 110, 200, null, null, null, null, true, window);

            if (viewModel.SaveEditBatchReportName)
            {
                if (batchGroup == null)
                {
                    // new batch
                    if (BatchReportGroups.Any())
                    {
                        foreach (var otherGroup in BatchReportGroups)
                        {
                            otherGroup.IsSelected = false;
                        }
                        // New groups get Id -1, which SaveChanges treats as a new record, and
                        // Public protection. They go to the top, selected and expanded.
                        BatchReportGroups.Insert(0, new BatchReportGroup(this, -1, viewModel.EditBatchReportLabel, RunBatchReportCommand, ProtectionLevels.Public, true) {IsExpanded = true, IsSelected = true});
                    }
                    else
                    {
                        // With no existing groups there is nothing to deselect, and the new group
                        // is added the same way.
                        BatchReportGroups.Add(new BatchReportGroup(this, -1, viewModel.EditBatchReportLabel, RunBatchReportCommand, ProtectionLevels.Public, true) { IsExpanded = true, IsSelected = true });
                    }
                }
                else
                {
                    // existing batch
                    batchGroup.Label = viewModel.EditBatchReportLabel;
                }
            }
        }

        private void AddNewBatchGroup()
        {
            EditBatchGroupName();
        }

        private void EditBatchGroup(BatchReportGroup group)
        {
            EditBatchGroupName(group);
        }

        /// <summary>
        /// Removal happens on screen only. SaveChanges later marks the stored record Delete because
        /// no group still carries its id.
        /// </summary>
        private void DeleteBatchGroup(BatchReportGroup group)
        {
            if (group == null)
            {
                return;
            }

            var result = DialogService.Instance.ShowConfirmationDialog(
                $"Are you sure you want to delete Batch Report '{group.Label}'?", "Delete Batch Report?",
                PrivaraMessageBoxButtons.YesNo, PrivaraMessageBoxModes.Question);
            if (result != PrivaraDialogResults.Yes)
            {
                return;
            }

            var wasSelected = group.IsSelected;
            // remove it
            BatchReportGroups.Remove(group);
            // If the removed group was selected, the selection passes to the first remaining
            // group, so Run still has a target.
            if (wasSelected && BatchReportGroups.Any())
            {
                // select the first one
                BatchReportGroups.First()
                    .IsSelected = true;
            }
        }

        #endregion
        #region Run & Close Commands

        /// <summary>
        /// Saves and closes first, so the records RunBatchReport reads include the current edits.
        /// Only the first selected group that has children is run.
        /// </summary>
        private void RunExecute()
        {
            // save before running the batch.
            SaveAndClose();

            // pick our selected one
            var batchReport = BatchReportGroups.FirstOrDefault(r => r.IsSelected && r.Children.Any());
            if (batchReport == null)
            {
                return;
            }

            RunBatchReport(batchReport);
        }

        private bool RunCanExecute()
        {
            // Matches the check in RunExecute, so the command is enabled only when there is a
            // selected group with children to run.
            return _dataModelInitialized &&
                   BatchReportGroups.Any(r => r.IsSelected && r.Children.Any());
        }

        /// <summary>
        /// Runs the stored copy of the batch, found by matching BatchName to the group's label, not
        /// the on-screen children. A group run straight from its own command therefore uses the
        /// last saved contents, and a group whose current label was never saved gets the error
        /// message.
        /// </summary>
        private void RunBatchReport(BatchReportGroup batchReport)
        {
            // A batch already in progress blocks a new one and shows the remaining count.
            if (BatchReportIsRunning(true))
            {
                return;
            }

            // get the saved report
            if (batchReport == null || !batchReport.Children.Any() || !_dataModelInitialized ||
                !_dataModel.BatchReportsList.Any(r => r.BatchName == batchReport.Label))
            {
                DialogService.Instance.Error("There was an error running the batch report. Edit the Batch Report to make sure it contains valid report data.", "Error");
                return;
            }

            var savedBatch = _dataModel.BatchReportsList.FirstOrDefault(r => r.BatchName == batchReport.Label);
            if (savedBatch == null)
            {
                DialogService.Instance.Error($"There was an error running the batch report '{batchReport.Label}'", "Error");
                return;
            }

            // Reports whose name is no longer among ReportOptions are skipped. Each pushed tuple
            // pairs the saved record with its ReportNamesId.
            foreach (var report in savedBatch.ReportStrucs)
            {
                var reportTypeRow = ReportOptions.FirstOrDefault(r => r.Description == report.ReportName);
                if (reportTypeRow == null)
                {
                    continue;
                }
                _reportsStack.Push(new Tuple<BatchReportStruc, int>(report, reportTypeRow.Value));
            }

            // Only the first request is made here; later ones come from OnBatchReportCompleted.
            RunThreadedReport();
        }

        private void SaveAndClose()
        {
            SaveChanges();
            CloseDialog();
        }

        private void CloseDialog()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }
        #endregion

        #region Save Changes

        /// <summary>
        /// Syncs the loaded records with the on-screen groups: records whose group is gone are
        /// marked Delete, existing groups are compared field by field, and groups without a loaded
        /// record are appended as inserts. The data model is written once at the end, and only if
        /// something changed. Any exception is shown and not rethrown, so SaveAndClose still closes
        /// the dialog.
        /// </summary>
        private void SaveChanges()
        {
            try
            {
                if (!_dataModelInitialized)
                {
                    return;
                }

                var storeData = false;

                // save our deleted groups first
                var deletedGroups = _dataModel.BatchReportsList.Where(e =>
                    !BatchReportGroups.Any(b => b.Id == e.BatchReportsId))
                    .ToList();

                // These records stay in the list with Delete status rather than being removed.
                foreach (var deleted in deletedGroups)
                {
                    deleted.Status = RecordStatus.Delete;
                    storeData = true;
                }

                // Used as a decreasing id for new group records, so two new groups in one save get
                // -1 and -2, and their children carry the same ids.
                var ordinalPos = -1;
                foreach (var group in BatchReportGroups)
                {
                    // Groups added this session (Id -1), or ids with no loaded record, go to the
                    // insert branch.
                    if (group.Id >= 0 && _dataModel.BatchReportsList.Any(b => b.BatchReportsId == group.Id))
                    {
                        // existing group, check for updates
                        var existingReportData =
                            _dataModel.BatchReportsList.First(b => b.BatchReportsId == group.Id);

                        // batch report data
                        // check if we're updating data
                        if (UpdateBatchStruc(existingReportData, group))
                        {
                            storeData = true;
                            // A record still waiting for its insert keeps Insert status rather
                            // than becoming Change.
                            if (existingReportData.Status != RecordStatus.Insert)
                            {
                                existingReportData.Status = RecordStatus.Change;
                            }
                        }
                    }
                    else
                    {
                        // new group, deal like a new group
                        _dataModel.BatchReportsList.Add(GetNewBatchReportsStruc(group, ordinalPos--));
                        storeData = true;
                    }
                }

                if (storeData)
                {
                    // save to database
                    _dataModel.saveBatchPrint();
                }
            }
            catch (Exception e)
            {
                DialogService.Instance.ShowExceptionError(e, "Batch Reports Save Data Model Error");
            }
        }

        /// <summary>
        /// Builds an insert record for one child. Missing selections fall back to the Current
        /// defaults; if a default is also null, reading its fields throws and SaveChanges ends in
        /// its catch.
        /// </summary>
        private BatchReportStruc GetNewBatchReportStruc(BatchReportDataItem dataItem, int id, int ordinalPos)
        {
            var reportData = new BatchReportStruc
            {
                BatchReportsId = id,
                ReportId = dataItem.Id,
                ordinalPos = ordinalPos,
                Status = RecordStatus.Insert
            };

            var reportType = dataItem.SelectedReport ?? CurrentReport;
            reportData.ReportName = reportType.Description;
            reportData.ReportLabel = reportType.Text;

            var scenario = dataItem.SelectedScenario ?? CurrentScenario;
            reportData.ScenarioId = scenario.Id;
            reportData.ScenarioLabel = scenario.label;

            var sortBy = dataItem.SelectedSort ?? CurrentSort;
            reportData.SortId = sortBy.Id;
            reportData.SortLabel = sortBy.label;
            reportData.SortProtectionLevel = sortBy.ProtectionLevel;

            var filterBy = dataItem.SelectedFilter ?? CurrentFilter;
            reportData.FilterId = filterBy.Id;
            reportData.FilterLabel = filterBy.label;
            reportData.FilterProtectionLevel = filterBy.ProtectionLevel;

            var reportGroup = dataItem.SelectedReportGroup ?? CurrentReportGroup;
            reportData.ReportGroupId = reportGroup.Id;
            reportData.ReportGroupLabel = reportGroup.label;
            reportData.ReportGroupProtectionLevel = reportGroup.ProtectionLevel;

            return reportData;
        }

        /// <summary>
        /// Copies each part that differs into the saved record and returns whether anything
        /// changed. The report type is compared by name (Description), the scenario by id and label
        /// only, and sort, filter and report group also by protection level.
        /// </summary>
        private bool UpdateBatchReportStruc(BatchReportStruc existingReportData, BatchReportDataItem dataItem,
            int ordinalPos)
        {
            var foundChange = false;
            if (existingReportData.ordinalPos != ordinalPos)
            {
                existingReportData.ordinalPos = ordinalPos;
                foundChange = true;
            }

            var reportType = dataItem.SelectedReport ?? CurrentReport;
            // reportId is the same, but something changed...use the description as the name for the report
            if (existingReportData.ReportName != reportType.Description)
            {
                existingReportData.ReportName = reportType.Description;
                existingReportData.ReportLabel = reportType.Text;
                foundChange = true;
            }

            var scenario = dataItem.SelectedScenario ?? CurrentScenario;
            if (existingReportData.ScenarioId != scenario.Id || existingReportData.ScenarioLabel != scenario.label)
            {
                existingReportData.ScenarioId = scenario.Id;
                existingReportData.ScenarioLabel = scenario.label;
                foundChange = true;
            }

            var sortBy = dataItem.SelectedSort ?? CurrentSort;
            if (existingReportData.SortId != sortBy.Id || existingReportData.SortLabel != sortBy.label ||
                existingReportData.SortProtectionLevel != sortBy.ProtectionLevel)
            {
                existingReportData.SortId = sortBy.Id;
                existingReportData.SortLabel = sortBy.label;
                existingReportData.SortProtectionLevel = sortBy.ProtectionLevel;
                foundChange = true;
            }

            var filterBy = dataItem.SelectedFilter ?? CurrentFilter;
            if (existingReportData.FilterId != filterBy.Id || existingReportData.FilterLabel != filterBy.label ||
                existingReportData.FilterProtectionLevel != filterBy.ProtectionLevel)
            {
                existingReportData.FilterId = filterBy.Id;
                existingReportData.FilterLabel = filterBy.label;
                existingReportData.FilterProtectionLevel = filterBy.ProtectionLevel;
                foundChange = true;
            }

            var reportGroup = dataItem.SelectedReportGroup ?? CurrentReportGroup;
            if (existingReportData.ReportGroupId != reportGroup.Id ||
                existingReportData.ReportGroupLabel != reportGroup.label ||
                existingReportData.ReportGroupProtectionLevel != reportGroup.ProtectionLevel)
            {
                existingReportData.ReportGroupId = reportGroup.Id;
                existingReportData.ReportGroupLabel = reportGroup.label;
                existingReportData.ReportGroupProtectionLevel = reportGroup.ProtectionLevel;
                foundChange = true;
            }

            return foundChange;
        }

        /// <summary>
        /// Children get ordinal positions 0, 1, 2… in on-screen order and the same id as the batch;
        /// SavedData links each child to its new record.
        /// </summary>
        private BatchReportsStruc GetNewBatchReportsStruc(BatchReportGroup group, int id)
        {
            // batch report item
            var report = new BatchReportsStruc();
            report.BatchReportsId = id;
            report.BatchName = group.Label;
            report.ProtectionLevel = group.ProtectionLevel;
            report.Status = RecordStatus.Insert;

            var ordinalPos = 0;
            foreach (var child in group.Children)
            {
                child.SavedData = GetNewBatchReportStruc(child, id, ordinalPos++);
                report.ReportStrucs.Add(child.SavedData);
            }

            return report;
        }

        /// <summary>
        /// Updates a saved batch in place: name and protection level first, then removal of records
        /// with no matching child, then an update or insert for each on-screen child. Children are
        /// matched to records by report name plus ReportId, and ordinal positions are renumbered 0,
        /// 1, 2… in on-screen order.
        /// </summary>
        private bool UpdateBatchStruc(BatchReportsStruc existingReportData, BatchReportGroup group)
        {
            var foundChange = false;

            // update the report group
            if (existingReportData.BatchName != group.Label)
            {
                existingReportData.BatchName = group.Label;
                foundChange = true;
            }

            if (existingReportData.ProtectionLevel != group.ProtectionLevel)
            {
                existingReportData.ProtectionLevel = group.ProtectionLevel;
                foundChange = true;
            }

            // delete removed children
            // batch report item data
            var deletedChildren = existingReportData.ReportStrucs.Where(r =>
                !group.Children.Any(g =>
                    g.SelectedReport.Description == r.ReportName && r.ReportId == g.Id))
                .ToList();
            // Removed records get Delete status and leave ReportStrucs.
            foreach (var deletedChildReport in deletedChildren)
            {
                deletedChildReport.Status = RecordStatus.Delete;
                existingReportData.ReportStrucs.Remove(deletedChildReport);
                foundChange = true;
            }

            var childOrdinalPos = 0;
            // we need to account for existing items in our database that aren't necessarily in our children
            var foundItems = new List<int>();
            foreach (var child in group.Children)
            {
                // batchGroupDataItems

                var existingChildData = existingReportData.ReportStrucs.FirstOrDefault(r =>
                    r.ReportName == child.SelectedReport.Description && r.ReportId == child.Id &&
                    !foundItems.Contains(child.Id));
                if (existingChildData != null)
                {
                    foundItems.Add(child.Id);
                    // existing child
                    if (UpdateBatchReportStruc(existingChildData, child, childOrdinalPos++))
                    {
                        if (existingChildData.Status != RecordStatus.Insert)
                        {
                            existingChildData.Status = RecordStatus.Change;
                        }

                        foundChange = true;
                    }

                    child.SavedData = existingChildData;
                }
                else
                {
                    // new child
                    child.SavedData = GetNewBatchReportStruc(child, group.Id, childOrdinalPos++);
                    existingReportData.ReportStrucs.Add(child.SavedData);
                    foundChange = true;
                }
            }

            if (foundChange && existingReportData.Status != RecordStatus.Insert)
            {
                existingReportData.Status = RecordStatus.Change;
            }

            return foundChange;
        }
        #endregion

        #endregion

        #region Batch Execution

        /// <summary>
        /// Pending reports for the running batch. The top item is the one currently requested and
        /// stays on the stack until its completion event, so the count includes it.
        /// </summary>
        private static readonly Stack<Tuple<BatchReportStruc, int>> _reportsStack =
            new Stack<Tuple<BatchReportStruc, int>>();

        private static int RunningReportsCount => _reportsStack.Count;

        public static bool BatchReportIsRunning(bool showAlert)
        {
            var result = RunningReportsCount > 0;
            if (result && showAlert)
            {
                // Singular or plural wording: a count of 3 gives "3 reports remaining".
                var item = RunningReportsCount == 1 ? "report" : "reports";
                DialogService.Instance.ShowMessage($"Batch Report is currently running. {RunningReportsCount} {item} remaining. Please wait for the {item} to complete before continuing.", "Batch Reports Running", false, null, null, PrivaraMessageBoxModes.Warning, null);
            }

            return result;
        }

        /// <summary>
        /// First() enumerates a Stack from the top, so it returns the last report pushed. For
        /// ReportStrucs A, B, C, report C is requested first, then B, then A. SetCursor(true) here
        /// is paired with SetCursor(false) once the stack empties.
        /// </summary>
        private static void RunThreadedReport()
        {
            if (_reportsStack.Any())
            {
                MouseManager.SetCursor(true);
                CurrentCaseCl.Instance.EventMgr.Fire("BatchReport.Requested", CurrentCaseCl.Instance,
                    new PhdEventArgs<string>("BatchReport.Requested", _reportsStack.First()));
            }
        }

        /// <summary>
        /// Pops the finished report from the top, then requests the next one. If the stack is
        /// already empty, as after CancelBatchReports, nothing is popped and the cursor is reset.
        /// </summary>
        private void OnBatchReportCompleted(object sender, PhdEventArgs<string> ea)
        {
            if (_reportsStack.Any())
            {
                _reportsStack.Pop();
            }

            if (_reportsStack.Any())
            {
                RunThreadedReport();
            }
            else
            {
                MouseManager.SetCursor(false);
            }
        }

        /// <summary>
        /// Empties the pending list. A report already requested still raises its completion event,
        /// which then finds the stack empty and only resets the cursor.
        /// </summary>
        public void CancelBatchReports()
        {
            while (_reportsStack.Any())
            {
                _reportsStack.Pop();
            }
        }

        #endregion
    }
}
