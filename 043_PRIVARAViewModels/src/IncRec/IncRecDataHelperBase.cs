/*
 * Keeps an observable flat list of row view models in step with the case table held by Data, so
 * the list can be patched after each edit instead of being rebuilt. LoadCases builds the list from
 * the table and attaches table event handlers. Each edit is wrapped in StartOperation and
 * EndOperation with one of the key constants. Start picks a modification mode and clears the
 * matching history, the handlers record affected view models while Data changes the table, and End
 * applies that history to the flat list. Derived classes supply view model creation and saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.ViewModels.IncRec
{
    public abstract class IncRecDataHelperBase<T> where T : IncRecDataRowViewModel
    {
        /// <summary>
        /// Operation keys for StartOperation and EndOperation; DragDropSelf and MoveLeft share one
        /// mode, so both are handled as row deletes followed by row adds.
        /// </summary>
        protected const string DragDropSelfModificationKey = "DragDropSelf";
        protected const string DragDropCaseListModificationKey = "DragDropCaseList";
        protected const string DeleteModificationKey = "Delete";
        protected const string MoveLeftModificationkey = "MoveLeft";
        protected const string MoveRightModificationkey = "MoveRight";

        private enum ModificationType
        {
            DeleteAdd,
            LinkLevelChange,
            Disabled,
            Delete,
            Add
        }

        #region Fields

        /// <summary>
        /// Holds DeleteAdd, the enum's zero value, until the first EndOperation sets Disabled; the
        /// table handlers read it to decide what to record.
        /// </summary>
        private ModificationType _currentModificationType;
        protected readonly Incremental_RecompleteCasesUi Data;

        /// <summary>
        /// Null until a LoadCases call, so the helpers that search or index it need a load first.
        /// Its order follows the table's row order, which AddFlatCases and the move checks rely on.
        /// </summary>
        protected ObservableCollection<T> _flatCases;

        /// <summary>
        /// Filled by the table handlers during an operation and consumed by EndOperation; each is
        /// cleared only by a StartOperation that uses it.
        /// </summary>
        private readonly IList<T> _addHistory;
        private readonly IList<T> _deleteHistory;
        private readonly IList<T> _changeHistory;

        #endregion Fields

        #region Constructor

        protected IncRecDataHelperBase(Incremental_RecompleteCasesUi data)
        {
            Data = data;

            _addHistory = new List<T>();
            _deleteHistory = new List<T>();
            _changeHistory = new List<T>();
        }

        #endregion Constructor

        #region Properties

        public virtual bool DataIsReadOnly
        {
            get { return false; }
        }

        public virtual HashSet<int> AllBaseCases => Data.AllBaseCases;

        #endregion Properties

        #region Abstract Methods

        public abstract void Save();

        protected abstract T CreateNewViewModel(DataRow row);

        #endregion Abstract Methods

        #region Public Methods

        /// <param name="allCases">If false only the cases belonging to the currently loaded client will be loaded</param>
        public ObservableCollection<T> LoadCases(bool allCases)
        {
            // Handlers are detached while loading so loaded rows are not recorded as additions,
            // then attached to whatever table Data holds afterwards. A load error is logged and
            // the list is still rebuilt from the table.
            UnregisterTableEventHandlers(Data.IncrRecompCases);
            try
            {
                if (allCases)
                    Data.LoadCases();
                else
                    Data.LoadCases(CurrentCaseCl.Instance.CaseId);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            RegisterTableEventHandlers(Data.IncrRecompCases);

            _flatCases = GenerateFlatCases(Data.IncrRecompCases);
            return _flatCases;
        }

        public ObservableCollection<T> LoadCases(int caseId)
        {
            UnregisterTableEventHandlers(Data.IncrRecompCases);
            // Unlike the other overload, a load error here reaches the caller.
            Data.LoadCases(caseId);
            RegisterTableEventHandlers(Data.IncrRecompCases);

            _flatCases = GenerateFlatCases(Data.IncrRecompCases);
            return _flatCases;
        }

        public virtual void MoveCases(IList<T> cases, T newParent)
        {
            // With a null parent the check is skipped, because CanMoveCases reads the parent's
            // CaseId; the rows are then dropped with a null target row.
            if (newParent != null && !CanMoveCases(cases, newParent))
            {
                return;
            }

            if (cases == null)
                return;

            var row = newParent == null ? null : newParent.Row;

            // In DeleteAdd mode each dropped case shows up as a deleted row and an added row,
            // which EndOperation removes from and reinserts into the flat list.
            StartOperation(DragDropSelfModificationKey);
            foreach (var c in cases)
            {
                Data.DropCaseFromSelf(c.Row, row);
            }
            EndOperation(DragDropSelfModificationKey);
        }

        public bool CanMoveCases(IList<T> cases, T newParent)
        {
            if (cases == null || cases.Count == 0)
                return false;

            // Rejects the whole batch if any case is the target itself or lies above it, so a case
            // is never dropped into its own subtree. Expects a non-null newParent.
            return !cases.Any(caseViewModel => caseViewModel.CaseId == newParent.CaseId || TargetIsParentOfSource(newParent, caseViewModel));
        }

        public bool TargetIsParentOfSource(T targetCase, T sourceCase)
        {
            if (targetCase == null || sourceCase == null)
                return false;
            // Walks up the target's Parent chain and returns true when a parent's row carries the
            // source's caseId, so it detects the source being above the target. The walk stops at
            // a parent with no row or an id of -1.
            var targetParent = targetCase.Parent;
            var sourceId = sourceCase.CaseId;

            while (targetParent is { Row: not null })
            {
                var rowCaseId = GetCaseIdFromRow(targetParent.Row);
                if (rowCaseId == -1)
                    break;
                if (rowCaseId == sourceId)
                    return true;
                targetParent = targetParent.Parent;
            }

            return false;
        }

        public virtual void AddCasesFromCaseList(IList<DataRow> cases, T newParent = null)
        {
            if (cases == null || cases.Count == 0)
                return;

            // Rows whose caseId is already in the flat list are moved as existing view models; the
            // rest are added as new rows.
            var moveCases = new List<T>();
            var addRows = new List<DataRow>();
            foreach (var row in cases)
            {
                if (CaseExists(row))
                {
                    var newCase = GetViewModelFromRow(row);
                    if (newCase != null)
                        moveCases.Add(newCase);
                }
                else
                {
                    addRows.Add(row);
                }
            }
            if (moveCases.Any())
            {
                MoveCases(moveCases, newParent);
            }
            if (addRows.Any())
            {
                StartOperation(DragDropCaseListModificationKey);
                // Goes over all input rows again and skips those already present, including the
                // ones just moved. A null parent adds each row as a base case, otherwise it goes
                // under the parent's row.
                foreach (var row in cases)
                {
                    if (row == null || CaseExists(row))
                        continue;

                    if (newParent == null)
                        Data.AddBaseCase(row);
                    else
                        Data.AddCase(row, newParent.Row);
                }
                EndOperation(DragDropCaseListModificationKey);
            }
        }

        public virtual void DeleteCase(T caseViewModel)
        {
            if (caseViewModel is null)
                return;

            StartOperation(DeleteModificationKey);
            Data.DeleteCase(caseViewModel.Row);
            EndOperation(DeleteModificationKey);
        }

        public virtual void DeleteCases(IList<T> caseViewModels)
        {
            if (caseViewModels is null)
                return;

            // Remove each viewModel separately
            for (var i = caseViewModels.Count - 1; i >= 0; i--)
            {
                // Runs from last to first with one delete operation per case, so the flat list is
                // updated before the next case is deleted.
                var caseViewModel = caseViewModels[i];
                DeleteCase(caseViewModel);
            }
        }

        public virtual void DeleteAllCases()
        {
            // Only base-level rows are handed to Data; other rows the table deletes with them are
            // still caught by the RowDeleting handler while Delete mode is active.
            var rows = _flatCases.Where(flatCase => flatCase.LinkLevel == IncRecConstants.BaseLinkLevel).Select(flatCase => flatCase.Row).ToArray();
            StartOperation(DeleteModificationKey);
            Data.DeleteCases(rows);
            EndOperation(DeleteModificationKey);
        }

        public virtual void MoveCaseRight(T caseViewModel)
        {
            StartOperation(MoveRightModificationkey);
            // Right moves are recorded as LinkLevel column changes, not as deletes and adds, so
            // EndOperation only refreshes the levels of the affected view models.
            Data.MoveRight(caseViewModel.Row, true);
            EndOperation(MoveRightModificationkey);
        }

        public bool CanMoveCaseRight(T viewModel)
        {
            int index = _flatCases.IndexOf(viewModel);
            if (index == -1 || index == 0)
                return false;
            int linkLevel = viewModel.LinkLevel;
            // The row directly above must be at least as deep. Example: a level 4 case below a
            // level 4 row can move right; below a level 3 row it cannot. The first row never can.
            return _flatCases[index - 1].LinkLevel >= linkLevel;
        }

        public virtual void MoveCaseLeft(T viewModel)
        {
            StartOperation(MoveLeftModificationkey);
            // Left moves use the same delete-then-add recording as dragging within the list.
            Data.MoveLeft(viewModel.Row, true);
            EndOperation(MoveLeftModificationkey);
        }

        public bool CanMoveCaseLeft(T viewModel)
        {
            var index = _flatCases.IndexOf(viewModel);

            // Any listed case except one at the base link level can move left.
            return index != -1 && viewModel.LinkLevel != IncRecConstants.BaseLinkLevel;
        }

        public bool CaseIsParentOf(T viewModelToCheck, T childViewModel)
        {
            if (viewModelToCheck == null)
                throw new ArgumentNullException("viewModelToCheck");
            if (childViewModel == null)
                throw new ArgumentNullException("childViewModel");
            if (CaseIsBaseCase(childViewModel))
                return false;
            // Scans the rows above the child, relying on the flat list keeping the table's order.
            var childIndex = _flatCases.IndexOf(childViewModel);
            if (childIndex == -1)
                return false;

            // Starts at the row above the child; the search includes index 0.
            childIndex--;
            if (childIndex < 0)
                return false;

            var childLinkLevel = GetLinkLevelFromRow(childViewModel.Row);
            var nextParentLinkLevel = childLinkLevel;
            // linkLevel lags one row behind the scanned row, so the scan ends only after examining
            // a level 3 row. Example: child at 5 with rows above at 5, 4, 3: the level 5 row is
            // not shallower, the level 4 and 3 rows are compared with viewModelToCheck, then the
            // loop stops.
            for (var linkLevel = nextParentLinkLevel; linkLevel > 3 && childIndex >= 0; childIndex--)
            {
                var currentItem = _flatCases[childIndex];
                linkLevel = nextParentLinkLevel;
                nextParentLinkLevel = GetLinkLevelFromRow(currentItem.Row);

                if (nextParentLinkLevel < childLinkLevel && currentItem == viewModelToCheck)
                    return true;
            }
            return false;
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void TableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // Only LinkLevel column changes during a right move are recorded; the property name
            // constant equals the column name.
            if (_currentModificationType != ModificationType.LinkLevelChange || e.Column.ColumnName != IncRecDataRowViewModel.LinkLevelPropertyName)
            {
                return;
            }

            var viewModel = GetViewModelFromRow(e.Row);

            if (viewModel == null)
                return;

            _changeHistory.Add(viewModel);
        }

        private void TableRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            if (_currentModificationType != ModificationType.Delete && _currentModificationType != ModificationType.DeleteAdd)
            {
                return;
            }

            // RowDeleting fires before the row is removed, so its caseId can still be read to find
            // the existing view model.
            var viewModel = GetViewModelFromRow(e.Row);

            if (viewModel == null)
                return;
            _deleteHistory.Add(viewModel);
        }

        private void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action != DataRowAction.Add || _currentModificationType != ModificationType.Add && _currentModificationType != ModificationType.DeleteAdd)
            {
                return;
            }
            // Added rows have no view model yet, so a new one is created for AddFlatCases to
            // insert.
            var viewModel = CreateNewViewModel(e.Row);

            _addHistory.Add(viewModel);
        }

        private void RegisterTableEventHandlers(DataTable table)
        {
            if (table is null)
                return;
            table.RowChanged += TableRowChanged;
            table.RowDeleting += TableRowDeleting;
            table.ColumnChanged += TableColumnChanged;
        }

        private void UnregisterTableEventHandlers(DataTable table)
        {
            if (table is null)
                return;

            table.RowChanged -= TableRowChanged;
            table.RowDeleting -= TableRowDeleting;
            table.ColumnChanged -= TableColumnChanged;
        }

        private ObservableCollection<T> GenerateFlatCases(DataTable table)
        {
            var result = new ObservableCollection<T>();

            if (table == null)
                return result;

            // One view model per table row, in table order; a null table gives an empty list.
            foreach (DataRow row in table.Rows)
            {
                var vm = CreateNewViewModel(row);
                result.Add(vm);
            }
            return result;
        }

        private void DeleteFlatCases(ICollection<T> cases)
        {
            if (cases == null || cases.Count == 0)
                return;

            // Deepest link levels are removed first; entries not in the list are skipped.
            foreach (var caseViewModel in cases.OrderByDescending(caseViewModel => caseViewModel.LinkLevel))
            {
                if (_flatCases.Contains(caseViewModel))
                    _flatCases.Remove(caseViewModel);
            }
        }

        private void AddFlatCases(ICollection<T> cases)
        {
            if (cases == null || cases.Count == 0)
                return;

            // Inserted in table order, so each insert lands at its row's
            // table index. For example, rows at table indexes 2 and 5 are placed at 2 and then at
            // 5 in the list.
            foreach (var caseViewModel in cases.OrderBy(caseViewModel => Data.IncrRecompCases.Rows.IndexOf(caseViewModel.Row)))
            {
                var rowIndex = Data.IncrRecompCases.Rows.IndexOf(caseViewModel.Row);
                // Rows no longer in the table are skipped; an index past the end of the list
                // appends.
                if (rowIndex == -1)
                    continue;

                if (rowIndex > _flatCases.Count - 1)
                    _flatCases.Add(caseViewModel);
                else
                    _flatCases.Insert(rowIndex, caseViewModel);
            }
        }

        private void UpdateFlatCaseLinkLevels(ICollection<T> cases)
        {
            if (cases == null || cases.Count == 0)
                return;

            foreach (var caseViewModel in cases.OrderBy(caseViewModel => caseViewModel.LinkLevel))
            {
                // Setting LinkLevel from the row also moves the previous value into LastLinkLevel.
                caseViewModel.LinkLevel = GetLinkLevelFromRow(caseViewModel.Row);
            }
        }

        protected void StartOperation(string operationKey)
        {
            // Unknown keys change nothing here, though EndOperation still sets Disabled.
            switch (operationKey)
            {
                case DragDropSelfModificationKey:
                case MoveLeftModificationkey:
                    _addHistory.Clear();
                    _deleteHistory.Clear();
                    _currentModificationType = ModificationType.DeleteAdd;
                    break;

                case MoveRightModificationkey:
                    _changeHistory.Clear();
                    _currentModificationType = ModificationType.LinkLevelChange;
                    break;

                case DragDropCaseListModificationKey:
                    _addHistory.Clear();
                    _currentModificationType = ModificationType.Add;
                    break;

                case DeleteModificationKey:
                    _deleteHistory.Clear();
                    _currentModificationType = ModificationType.Delete;
                    break;
            }
        }

        protected void EndOperation(string operationKey)
        {
            switch (operationKey)
            {
                case DragDropSelfModificationKey:
                case MoveLeftModificationkey:
                    // Removing first keeps list positions aligned with the table when added rows
                    // are inserted at their table indexes.
                    DeleteFlatCases(_deleteHistory);
                    AddFlatCases(_addHistory);
                    break;

                case MoveRightModificationkey:
                    UpdateFlatCaseLinkLevels(_changeHistory);
                    break;

                case DragDropCaseListModificationKey:
                    AddFlatCases(_addHistory);
                    break;

                case DeleteModificationKey:
                    DeleteFlatCases(_deleteHistory);
                    break;
            }

            _currentModificationType = ModificationType.Disabled;
        }

        public string GetCaseNameFromViewModel(T viewModel)
        {
            // A null view model, a detached row or a non-string value such as DBNull gives an
            // empty string.
            if (viewModel is { Row.RowState: not DataRowState.Detached })
            {
                object caseName = viewModel.Row["Case Name"];
                if (caseName is string value)
                    return value;
            }

            return String.Empty;
        }

        public int GetCaseIdFromRow(DataRow caseRow)
        {
            if (caseRow is null)
                return -1;
            // Case list rows get their id from CaseListDataUtilities; other tables need a caseId
            // column, otherwise -1.
            if (caseRow.Table.TableName == "CaseList")
                return CaseListDataUtilities.Instance.GetCaseIdByRow(caseRow);
            return caseRow.Table.Columns.Contains("caseId") ? IncRecHelper.GetInt(caseRow["caseId"]) : -1;
        }

        public int GetLinkLevelFromRow(DataRow caseRow)
        {
            // Null and detached rows give -1.
            if (caseRow is { RowState: not DataRowState.Detached })
                return IncRecHelper.GetInt(caseRow["LinkLevel"]);

            return -1;
        }

        public bool CaseIsBaseCase(T viewModel)
        {
            if (viewModel == null)
                return false;
            // Level 3 is treated as the base link level here.
            return GetLinkLevelFromRow(viewModel.Row) == 3;
        }

        protected T GetViewModelFromRow(DataRow row)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            // Matches by caseId, not by row reference, and returns the first match or null.
            var caseId = GetCaseIdFromRow(row);
            return _flatCases.FirstOrDefault(flatCase => flatCase.CaseId == caseId);
        }

        public bool CaseExists(DataRow caseRow)
        {
            if (caseRow == null)
                throw new ArgumentNullException("caseRow");
            var caseId = caseRow.Table.TableName == "CaseList"
                ? CaseListDataUtilities.Instance.GetCaseIdByRow(caseRow)
                : GetCaseIdFromRow(caseRow);
            // Presence is checked by caseId in the flat list, not in the table.
            return _flatCases.Any(flatCase => flatCase.CaseId == caseId);
        }

        #endregion Protected Methods
    }
}
