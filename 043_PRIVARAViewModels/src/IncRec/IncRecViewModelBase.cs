/*
 * Manages the incremental/recompletion rows shown in a flyout by keeping a flat list of rows
 * (FlatCases) in step with the indented CaseData tree built from each row's LinkLevel. LoadCases
 * fills FlatCases through a data helper, builds the tree, and hooks change handlers. Those
 * handlers move rows between CaseData and parent ChildRows as FlatCases gains or loses rows, or a
 * row's LinkLevel changes. The move, delete, drop, apply and cancel commands call the helper, then
 * restore selection and expansion by case id. Deletes and case-list drops that touch the active
 * case set _reloadOnSave, which SaveChanges reads to reload that case and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.IncRec
{
    /// <summary>
    /// This is the view model representing the incrementals/recompletions for a particular case.
    /// It does not represent a case row; rather, it handles how the rows are displayed in the flyout.
    /// It inherits from the <see cref="CaseDataRowCollectionFlyoutViewModel"/> which has logic
    /// for the collapsing/expanding, selecting/deselecting/dragging-dropping of its own rows, etc.
    /// </summary>
    public abstract class IncRecViewModelBase<T> : CaseDataRowCollectionFlyoutViewModel<T>
        where T : IncRecDataRowViewModel
    {
        /// <summary>
        /// These are all of the cases (the flat list, without hierarchy).
        /// This is used for any child->parent lookup we need to do and the row indexing.
        /// </summary>
        protected ObservableCollection<T> FlatCases;

        #region Fields

        /// <summary>
        /// Supplies loading, saving and the case edits the commands perform. It is assigned from
        /// GetDataHelper in InitializeViewModel, before the base initialisation runs, so LoadCases
        /// and the commands can read it.
        /// </summary>
        protected IncRecDataHelperBase<T> _dataHelper;
        /// <summary>
        /// Starts true in InitializeViewModel and is shared by the three delete commands. A
        /// confirmed dialog with its do-not-show-again box ticked turns it off, so later deletes
        /// skip the prompt.
        /// </summary>
        protected bool _showDeleteConfirmation;
        private ICommand _moveRightCommand;
        private ICommand _moveLeftCommand;
        /// <summary>
        /// Backing value for DataIsEditable. LoadCases sets it from the helper's DataIsReadOnly,
        /// and the delete, apply and drop checks read it.
        /// </summary>
        protected bool _dataIsEditable;
        /// <summary>
        /// Holds the result of the latest active-case check made by a delete or a case-list drop.
        /// The same value is ORed into _reloadOnSave, so one positive check survives later negative
        /// ones until the next reload.
        /// </summary>
        protected bool _isCurrent;
        // Set by every delete or drop that involves the active case; SaveChanges reloads that case
        // and clears it.
        protected bool _reloadOnSave;

        #endregion Fields

        #region Abstract Members

        /// <summary>
        /// Key passed to ShowConfirmationDialog by all three delete prompts.
        /// </summary>
        public abstract override string InteractionKey { get; }

        /// <summary>
        /// Called once from InitializeViewModel; the result is kept in _dataHelper for the life of
        /// the view model.
        /// </summary>
        protected abstract IncRecDataHelperBase<T> GetDataHelper();

        /// <summary>
        /// Format text for a childless row at the base link level. The row's trimmed case name is
        /// passed to string.Format as its first argument.
        /// </summary>
        protected abstract string DeleteCaseConfirmation { get; }

        /// <summary>
        /// Used when the deleted row has child rows; it is formatted with the row's own trimmed
        /// name.
        /// </summary>
        protected abstract string DeleteBranchConfirmation { get; }

        /// <summary>
        /// Used when a childless row's LinkLevel differs from the base level. It is formatted with
        /// the name of the parent found by GetParentByLinkLevel, not the row's own name.
        /// </summary>
        protected abstract string DeleteChildConfirmation { get; }

        /// <summary>
        /// Shown as-is by DeleteAllCases; no name is formatted into it.
        /// </summary>
        protected abstract string DeleteAllCasesConfirmation { get; }

        /// <summary>
        /// Shown as-is by DeleteSelectedCases; no name is formatted into it.
        /// </summary>
        protected abstract string DeleteSelectedCasesConfirmation { get; }

        #endregion Abstract Members

        #region Constructor  

        /// <summary>
        /// Has no body; commands and data are set up later through InitializeViewModel and
        /// InitializeCommands.
        /// </summary>
        protected IncRecViewModelBase()
            : base(true)
        {
        }

        #endregion Constructor      

        #region Properties

        /// <summary>
        /// Method used to determine whether two items are actually the same case, in which case they
        /// will be colored differently in the flyout.
        /// </summary>
        public Func<object, object, bool> CaseComparer { get; private set; }

        #region Commands

        /// <summary>
        /// Assigned in InitializeCommands. The setter raises change notification so the view picks
        /// up a replaced command.
        /// </summary>
        public ICommand MoveRightCommand
        {
            get { return _moveRightCommand; }
            set
            {
                _moveRightCommand = value;
                OnPropertyChanged("MoveRightCommand");
            }
        }

        /// <summary>
        /// Assigned in InitializeCommands alongside MoveRightCommand, with the same notification on
        /// set.
        /// </summary>
        public ICommand MoveLeftCommand
        {
            get { return _moveLeftCommand; }
            set
            {
                _moveLeftCommand = value;
                OnPropertyChanged("MoveLeftCommand");
            }
        }

        #endregion Commands

        /// <summary>
        /// The setter also raises ShowReadOnlyMessage, because that property is derived from this
        /// one and has no setter of its own.
        /// </summary>
        public bool DataIsEditable
        {
            get { return _dataIsEditable; }
            set
            {
                _dataIsEditable = value;
                OnPropertyChanged("DataIsEditable");
                OnPropertyChanged("ShowReadOnlyMessage");
            }
        }

        public bool ShowReadOnlyMessage
        {
            get { return !DataIsEditable; }
        }

        #endregion Properties

        #region Command Logic

        #region Move Right

        /// <summary>
        /// Passes each selected row to the helper's MoveCaseRight through MoveSelectedCases, which
        /// also preserves selection and expansion.
        /// </summary>
        private void MoveRight()
        {
            MoveSelectedCases(_dataHelper.MoveCaseRight);
        }

        /// <summary>
        /// Enabled only when something is selected and every selected row of type T is visible
        /// under the current filter and accepted by the helper. A single failing row disables the
        /// command for the whole selection.
        /// </summary>
        private bool CanMoveRight()
        {
            return SelectedCases != null
                   && SelectedCases.Length != 0
                   && SelectedCases.OfType<T>().All(i => !i.FilteredOut && _dataHelper.CanMoveCaseRight(i));
        }

        #endregion Move Right

        #region Move Left

        /// <summary>
        /// Mirror of MoveRight, using the helper's MoveCaseLeft.
        /// </summary>
        private void MoveLeft()
        {
            MoveSelectedCases(_dataHelper.MoveCaseLeft);
        }

        /// <summary>
        /// Same rule as CanMoveRight, but the helper's CanMoveCaseLeft decides for each selected
        /// row.
        /// </summary>
        private bool CanMoveLeft()
        {
            return SelectedCases != null
                   && SelectedCases.Length != 0
                   && SelectedCases.OfType<T>().All(i => !i.FilteredOut && _dataHelper.CanMoveCaseLeft(i));
        }

        #endregion Move Left

        #region Delete Case

        /// <summary>
        /// Ignores the row and only checks editability. DeleteCase itself returns early for a null
        /// row.
        /// </summary>
        private bool DeleteCaseCanExecute(T parameter)
        {
            return DataIsEditable;
        }

        /// <summary>
        /// If the user hasn't checked the 'do not show again' box, 
        /// then ask for confirmation before deleting the case
        /// </summary>
        protected virtual void DeleteCase(T parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // Stays true unless the confirmation callback sees a result other than true. It is
            // tested immediately after ShowConfirmationDialog returns.
            var delete = true;

            if (_showDeleteConfirmation)
            {
                // Picks the message. A row with children gets the branch text. A childless row
                // whose level differs from the base level gets the child text named after its
                // parent. Any other row gets the case text. For example, a leaf at level 4 under a
                // row named "Alpha" produces DeleteChildConfirmation with "Alpha" filled in.
                bool hasChildRows = parameter.ChildRows != null && parameter.ChildRows.Count > 0;
                bool isNotLinkLevel3 = parameter.LinkLevel != IncRecConstants.BaseLinkLevel;

                string caseName;
                string message;

                if (hasChildRows)
                {
                    caseName = _dataHelper.GetCaseNameFromViewModel(parameter).Trim();
                    message = DeleteBranchConfirmation;
                }
                else if (isNotLinkLevel3)
                {
                    var parentCase = GetParentByLinkLevel(parameter);
                    caseName = _dataHelper.GetCaseNameFromViewModel(parentCase).Trim();

                    message = DeleteChildConfirmation;
                }
                else
                {
                    caseName = _dataHelper.GetCaseNameFromViewModel(parameter).Trim();
                    message = DeleteCaseConfirmation;
                }

                string completeMessage = string.Format(message, caseName);

                ShowConfirmationDialog(InteractionKey, completeMessage,
                    dialog =>
                    {
                        // Only a confirmed dialog updates the prompt setting, so ticking
                        // do-not-show-again and then declining keeps the prompt for later deletes.
                        if (dialog.Result == true)
                            _showDeleteConfirmation = !dialog.DoNotShowAgain;

                        if (dialog.Result != true)
                            delete = false;
                    });
            }

            if (delete)
            {
                // Record whether the active case is in the deleted branch before the rows are
                // removed, because the check walks ChildRows. Save reloads the active case when it
                // was involved.
                _isCurrent = ValidateIfCurrent(parameter);
                _reloadOnSave |= _isCurrent;
                _dataHelper.DeleteCase(parameter);
            }
        }

        /// <summary>
        /// Depth-first check for the active case. It returns true when this row, or any descendant
        /// reached through ChildRows, carries CurrentUser.CurrentCaseId.
        /// </summary>
        protected bool ValidateIfCurrent(T parameter)
        {
            if (parameter.CaseId == CurrentUser.CurrentCaseId)
                return true;

            return ValidateIfCurrent(parameter.ChildRows.OfType<T>().ToList());
        }

        /// <summary>
        /// Tests each row and then recurses into its ChildRows, returning at the first match. An
        /// empty list yields false.
        /// </summary>
        protected bool ValidateIfCurrent(List<T> parameters)
        {
            foreach (var currentParameter in parameters)
            {
                if (currentParameter.CaseId == CurrentUser.CurrentCaseId)
                    return true;

                if (ValidateIfCurrent(currentParameter.ChildRows.OfType<T>().ToList()))
                    return true;
            }

            return false;
        }

        #endregion Delete Case

        #region Delete Selected Cases

        /// <summary>
        /// If the user hasn't checked the 'do not show again' box, 
        /// then ask for confirmation before deleting the case
        /// </summary>
        protected virtual void DeleteSelectedCases()
        {
            // Re-checks editability itself, so a direct call on read-only data does nothing even
            // though CanDeleteSelectedCases already guards the command.
            if (!DataIsEditable)
            {
                return;
            }

            var delete = true;

            // Uses the same shared prompt setting and callback pattern as DeleteCase. A result
            // other than true cancels the delete.
            if (_showDeleteConfirmation)
            {
                var message = DeleteSelectedCasesConfirmation;

                ShowConfirmationDialog(InteractionKey, message,
                    dialog =>
                    {
                        if (dialog.Result == true)
                            _showDeleteConfirmation = !dialog.DoNotShowAgain;

                        if (dialog.Result != true)
                            delete = false;
                    });
            }

            if (delete)
            {
                // Only selected items of type T are deleted. They are copied into a list so the
                // same rows are both checked for the active case and handed to the helper.
                var cases = SelectedCases.OfType<T>().ToList();
                _isCurrent = ValidateIfCurrent(cases);
                _reloadOnSave |= _isCurrent;
                _dataHelper.DeleteCases(cases);
            }
        }

        /// <summary>
        /// Disabled whenever the current case is read-only. Otherwise it also needs editable data,
        /// at least one top-level row and a non-empty selection.
        /// </summary>
        private bool CanDeleteSelectedCases()
        {
            if (CurrentCaseCl.Instance.IsReadOnly) return false;
            return DataIsEditable && CaseData != null && CaseData.Count > 0 && SelectedCases != null && SelectedCases.Length != 0;
        }

        #endregion Delete Selected Cases

        #region Delete All Cases

        /// <summary>
        /// If the user hasn't checked the 'do not show again' box, 
        /// then ask for confirmation before deleting the cases
        /// </summary>
        protected virtual void DeleteAllCases()
        {
            if (!DataIsEditable)
            {
                return;
            }

            // Cleared by the dialog callback when the user does not confirm. It is read right
            // after the dialog call returns.
            var deleteAll = true;

            if (_showDeleteConfirmation)
            {
                var message = DeleteAllCasesConfirmation;

                ShowConfirmationDialog(InteractionKey, message,
                    dialog =>
                    {
                        if (dialog.Result == true)
                            _showDeleteConfirmation = !dialog.DoNotShowAgain;

                        if (dialog.Result != true)
                            deleteAll = false;


                    });
            }

            if (deleteAll)
            {
                // The active-case check runs over FlatCases, the flat list holding rows at every
                // level, before the helper removes them.
                _isCurrent = ValidateIfCurrent(FlatCases.ToList());
                _reloadOnSave |= _isCurrent;
                _dataHelper.DeleteAllCases();
            }
        }

        /// <summary>
        /// Enabled when the data is editable and the tree has at least one top-level row; the
        /// selection is not considered.
        /// </summary>
        private bool CanDeleteAllCases()
        {
            return DataIsEditable && CaseData != null && CaseData.Count > 0;
        }

        #endregion Delete All Cases

        #region Save Changes

        /// <summary>
        /// Saves and reloads the active case. ApplyChanges returns without saving when the data is
        /// read-only.
        /// </summary>
        private void Apply()
        {
            ApplyChanges(true);
        }

        /// <summary>
        /// Apply and Cancel are both enabled only while IsDirty is set.
        /// </summary>
        private bool CanApply()
        {
            return IsDirty;
        }

        #endregion Save Changes

        #region Cancel Changes

        /// <summary>
        /// Nothing happens when there are no pending changes. Otherwise the prompt is queued on the
        /// UI dispatcher, and only a Yes answer discards the changes through CancelChanges.
        /// </summary>
        private void Cancel()
        {
            if (IsDirty)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new DispatcherOperationCallback(
                        delegate
                        {
                            DialogService.Instance.Show(
                                new ConfirmViewModel
                                {
                                    Message = UIResources.CancelChangesPrompt,
                                    MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                                    Mode = PrivaraMessageBoxModes.Question,
                                    DialogTitle = UIResources.CancelChangesPromptTitle,
                                    OnDialogClosed = result =>
                                    {
                                        if (result == PrivaraDialogResults.Yes)
                                            CancelChanges();
                                    }
                                }, null, false);

                            return null;
                        }), null);
            }
        }

        private bool CanCancel()
        {
            return IsDirty;
        }

        #endregion Cancel Changes

        #region Drop Cases

        /// <summary>
        /// This handles dropping other cases onto incrementals/recompletions.
        /// This can come from either the CaseList, Incrementals or Recompletions views,
        /// in which case the incoming object is either a CaseListViewModel or an IncRecDataRowViewModel.
        /// </summary>
        protected virtual void DropCases(DropCommandParameterNew parameter)
        {
            try
            {
                // Null when the drop target is not a T row; the null is passed through to the
                // helper as the target.
                var targetCase = parameter.TargetObject as T;

                // These can be Data from the Case List:
                if (parameter.Data is DataRowView)
                {
                    // A single case-list row is handled only when RowIsBlind reports it. Its cases
                    // from GetCasesByBlind are added together under targetCase. Selection and
                    // expansion are not captured or restored on this path.
                    var data = parameter.Data as DataRowView;
                    if (CaseListDataUtilities.Instance.RowIsBlind(data.Row))
                    {
                        var caseIds = CaseListDataUtilities.Instance.GetCasesByBlind(data.Row);
                        // Sets _isCurrent when any dropped case id equals the active case;
                        // SaveChanges reads _reloadOnSave.
                        _isCurrent = caseIds.Where(row => (int)row["CaseCaseId"] == CurrentUser.CurrentCaseId).Count() > 0;
                        _reloadOnSave |= _isCurrent;
                        _dataHelper.AddCasesFromCaseList(caseIds,targetCase);
                    }
                }
                else if (parameter.Data is IEnumerable<object>) // object can be a CaseListViewModel, IncRecDataRowViewModel or DataRow or DataRowView plus other types.
                {
                    // IEnumerable<object> is covariant, so a List<DataRow> or List<DataRowView>
                    // also lands in this branch. The type of the first element decides how the
                    // whole list is treated.
                    var dataBeingDropped = (parameter.Data as IEnumerable<object>).ToList();

                    if (dataBeingDropped.Count == 0)
                        return;

                    // These are the already-selected cases
                    // note that if the user drags just ONE case over to the target, this collection is NOT impacted.  Only multiple cases can be moved.
                    var currentlySelectedCases = SelectedCases != null ? SelectedCases.OfType<T>().Select(selectedCase => selectedCase.CaseId).ToList() : new List<int>();
                    // Selection and expansion are captured as case ids and cleared before the
                    // helper edits the rows, then reapplied by id once the add or move is done.
                    var currentlyExpandedCaseIds = ExpandedCases.Select(expandedCase => expandedCase.CaseId).ToList();

                    ClearSelectedCases();
                    ExpandedCases.Clear();

                    if (dataBeingDropped[0] is DataRowView)
                    {
                        // This is from the CaseList
                        var rows = dataBeingDropped
                            .Cast<DataRowView>()
                            .Select(view => view.Row).ToList();
                        // Any dropped row whose CaseCaseId equals the active case marks the next
                        // save for a reload of that case.
                        _isCurrent = rows.Where(row => (int)row["CaseCaseId"] == CurrentUser.CurrentCaseId).Count() > 0;
                        _reloadOnSave |= _isCurrent;
                        _dataHelper.AddCasesFromCaseList(rows, targetCase);
                    }
                    else if (dataBeingDropped[0] is DataRow)
                    {
                        // This is from the Parent Alias grid
                        var rows = dataBeingDropped.Cast<DataRow>().ToList();
                        // Rows arriving as plain DataRow are treated exactly like case-list rows,
                        // including the active-case check.
                        _isCurrent = rows.Where(row => (int)row["CaseCaseId"] == CurrentUser.CurrentCaseId).Count() > 0;
                        _reloadOnSave |= _isCurrent;
                        _dataHelper.AddCasesFromCaseList(rows, targetCase);
                    }
                    else if (dataBeingDropped[0] is T)
                    {
                        // These are incoming from Incrementals or Recompletions
                        var cases = dataBeingDropped.OfType<T>().ToList();
                        // Rows already in an incremental or recompletion list are moved under
                        // targetCase rather than added. They do not touch _isCurrent or
                        // _reloadOnSave.
                        _dataHelper.MoveCases(cases, targetCase);
                    }

                    // Re-apply the selection from before the move/add.
                    SelectCaseIds(currentlySelectedCases);

                    // The target is added to the expanded ids so that the dropped rows are visible
                    // under it after the reload of the tree state.
                    if (targetCase != null && !currentlyExpandedCaseIds.Contains(targetCase.CaseId))
                        currentlyExpandedCaseIds.Add(targetCase.CaseId);

                    ExpandCaseIds(currentlyExpandedCaseIds);
                }
            }
            catch { } // Just catch any exceptions and ignore them.
        }

        /// <summary>
        /// Returns false for a read-only current case, for a filtered-out target, or when any
        /// exception is thrown. The per-type branches below add editability and recompletion rules,
        /// and the closing group-case check applies to the rows those branches collected.
        /// </summary>
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            try
            {
                if (CurrentCaseCl.Instance.IsReadOnly) return false;

                var targetCase = parameter.TargetObject as T;
                if (targetCase != null && targetCase.FilteredOut)
                {
                    return false;
                }

                // Assigned only inside RecompletionsViewModel branches, so the closing group-case
                // check runs only for recompletions.
                List<DataRow> rows = null;

                // First handle: this goes BEFORE the final "can we do it" decision, and
                //                  only has to be handled for Recompletions.

                // These can be Incrementals:
                if (parameter.Data is IList<DataRow>)
                {
                    // IList<T> is not covariant, so a list of DataRow matches here and never
                    // reaches the IList<object> branch. Editable recompletions fall through to the
                    // group-case check. Read-only ones accept only when the rows have a Flags
                    // column and each row has Flags equal to 51 or a CaseCaseId in the helper's
                    // AllBaseCases.
                    if (this is RecompletionsViewModel)
                    {
                        rows = ((IList<DataRow>)parameter.Data).ToList();

                        if (!DataIsEditable)
                        {
                            // Incrementals can be dragged into other Incrementals. If the Recomp is for
                            // an incremental parent, the child changes that the user makes have to be saved first.
                            if (rows.First().Table.Columns.Contains("Flags"))
                                return rows.All(r => (int)r["Flags"] == 51 || _dataHelper.AllBaseCases.Contains((int)r["CaseCaseId"]));
                            else
                                return false;
                        }
                    }
                }
                else if (parameter.Data is IList<DataRowView>)
                {
                    // A list of case-list views is refused on read-only data. For recompletions,
                    // the underlying rows are collected for the group-case check.
                    if (!DataIsEditable)
                    {
                        return false;
                    }

                    if (this is RecompletionsViewModel)
                    {
                        rows = ((IList<DataRowView>)parameter.Data).Select(r => r.Row).ToList();

                    }
                }
                else if (parameter.Data is IList<object>)
                {
                    if (!DataIsEditable)
                    {
                        return false;
                    }

                    // Only T rows are considered. A drop onto one of the dragged rows is refused,
                    // and otherwise the helper's CanMoveCases decides. With no target row, this
                    // branch accepts.
                    var dataBeingDropped = ((IList<object>) parameter.Data).OfType<T>().ToList();
                    if (targetCase != null)
                    {
                        if (dataBeingDropped.Contains(targetCase))
                        {
                            return false;
                        }
                        if (!_dataHelper.CanMoveCases(dataBeingDropped, targetCase))
                        {
                            return false;
                        }

                        // For recompletions, the dragged rows are looked up in the case list by
                        // CaseId. Ids with no matching row are left out of the group-case check.
                        if (this is RecompletionsViewModel)
                        {
                            rows = new List<DataRow>();
                            foreach (var row in dataBeingDropped)
                            {
                                var dataRow = CaseListDataUtilities.Instance.GetCaseById(row.CaseId);
                                if (dataRow != null)
                                {
                                    rows.Add(dataRow);
                                }
                            }
                        }
                    }
                    
                }
                else if (parameter.Data is DataRow)
                {
                    // A single DataRow or DataRowView follows the same pattern: refused on
                    // read-only data, and collected for the group-case check when this is a
                    // recompletion view.
                    if (!DataIsEditable)
                    {
                        return false;
                    }

                    if (this is RecompletionsViewModel)
                    {
                        rows = new List<DataRow>() { (DataRow)parameter.Data };
                    }
                }

                else if (parameter.Data is DataRowView)
                {
                    if (!DataIsEditable)
                    {
                        return false;
                    }

                    if (this is RecompletionsViewModel)
                    {
                        rows = new List<DataRow>() { ((DataRowView)parameter.Data).Row };
                    }
                }

                // Now handle the part that is common for all cases-- that we CANNOT Recomp a group case.
                if (rows != null && targetCase != null)
                    foreach (var row in rows)
                    {
                        // Only rows whose table is named CaseList are tested, and only when a
                        // target row exists. One group case rejects the whole drop.
                        if (row.Table.TableName == "CaseList")
                        {
                            if (CaseListDataUtilities.Instance.RowIsGroupCase(row)) // Recompletions cannot be group cases.
                            {
                                return false;
                            }
                        }
                    }
            }
            catch { return false; }
            return true;
        }

        #endregion Drop Cases

        #endregion Command Logic

        #region Event Handlers

        #region Flat Cases Changed

        /// <summary>
        /// This should dig into the flat list and see whether we have
        /// added or removed items from the FlatCases list.
        /// </summary>
        private void FlatCasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New rows are placed by their position in FlatCases. Base-level rows go into
            // CaseData, and deeper rows go into the ChildRows of the nearest earlier row with a
            // smaller LinkLevel. A deeper row with no such parent is left out of the tree but is
            // still hooked for LinkLevel changes.
            if (e.NewItems != null)
            {
                foreach (T newItem in e.NewItems)
                {
                    if (newItem.LinkLevel == IncRecConstants.BaseLinkLevel)
                    {
                        // This has no parent
                        newItem.Parent = null;
                        // Example: FlatCases levels [3,4,3,3] with the new row last.
                        // GetChildIndexByLinkLevel counts the two earlier level-3 rows, so the row
                        // is inserted into CaseData at index 2.
                        int idx = GetChildIndexByLinkLevel(newItem);
                        // A root past the end of CaseData is appended. Otherwise the number of
                        // earlier roots is used as the CaseData insert position.
                        if (idx >= CaseData.Count)
                        {
                            CaseData.Add(newItem);
                        }
                        else
                        {
                            CaseData.Insert(idx, newItem);
                        }
                    }
                    else
                    {
                        // Set the new parent:
                        T parent = GetParentByLinkLevel(newItem);
                        if (parent != null)
                        {
                            newItem.Parent = parent;
                            // Same counting within the parent. For example, with levels [3,4,4]
                            // and the new row last, the parent is at index 0 and one earlier
                            // sibling exists, so the row goes to ChildRows index 1.
                            var idxByLevel = GetChildIndexByLinkLevel(newItem);

                            if (idxByLevel >= parent.ChildRows.Count)
                            {
                                parent.ChildRows.Add(newItem);
                            }
                            else
                            {
                                parent.ChildRows.Insert(idxByLevel, newItem);
                            }
                        }
                    }

                    // Listen for this object's LinkLevel property changed:
                    newItem.PropertyChanged += FlatCasePropertyChanged;


                }


            }

            if (e.OldItems != null)
            {
                // Removed rows are collapsed and deselected, taken out of CaseData or their
                // parent's ChildRows, unhooked and then disposed. They must not be reused after
                // leaving FlatCases.
                foreach (T removedItem in e.OldItems)
                {
                    // Make sure it isn't selected:
                    CollapseCase(removedItem);
                    DeselectCase(removedItem);

                    DataRowViewModel parent = removedItem.Parent;

                    // Remove this item from the CaseData list.
                    if (parent == null)
                    {
                        // No parent:
                        CaseData.Remove(removedItem);
                    }
                    else
                    {
                        // Remove it from the Parent:
                        parent.ChildRows.Remove(removedItem);
                    }

                    // Stop listening to this item for its LinkLevel property changing:
                    removedItem.PropertyChanged -= FlatCasePropertyChanged;

                    removedItem.Dispose();

                }
            }

            // Structural changes never mark recompletions dirty; every other subclass becomes
            // dirty after any add or remove.
            if (!(this is RecompletionsViewModel))
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// This is for the flat case grid; when those rows are shown, all of the cells are editable.
        /// This needs to sync those changes over to the CaseData collection, which shows
        /// an indented list of rows instead.
        /// </summary>
        protected virtual void FlatCasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only LinkLevel changes matter, and the row moves only when its nearest earlier row
            // with a smaller level changes. Example: with levels [3,4,4], raising the last row to
            // 5 makes the middle row its parent. It then moves from the root's ChildRows into the
            // middle row's ChildRows at index 0.
            if (e.PropertyName != "LinkLevel")
            {
                return;
            }

            T item = sender as T;
            if (item == null)
            {
                return;
            }

            var oldParent = item.Parent;

            // Now, we have to find the new parent:
            T newParent = GetParentByLinkLevel(item);
            // The casts force a reference comparison, so the row stays where it is only when it
            // would get the very same parent object.
            if ((object)newParent == (object)oldParent)
            {
                return;
            }

            // Collapsing and deselecting first keeps the expanded and selected sets from holding a
            // row while it is detached from the tree.
            CollapseCase(item);
            DeselectCase(item);

            // Remove it from the old Case Data Location:
            if (oldParent == null)
            {
                CaseData.Remove(item);
            }
            else
            {
                oldParent.ChildRows.Remove(item);
            }

            // Computed from FlatCases, which still holds the row, so it counts the earlier
            // siblings at the new level under the new parent.
            var idxByDepth = GetChildIndexByLinkLevel(item);
            if (newParent == null)
            {
                CaseData.Insert(idxByDepth, item);
                item.Parent = null;
            }
            else
            {
                newParent.ChildRows.Insert(idxByDepth, item);
                item.Parent = newParent;
            }

            // Runs after the row has its new place and Parent, so overrides see the updated tree.
            OnCaseLinkLevelChanged(item);

            if (!(this is RecompletionsViewModel))
            {
                IsDirty = true;
            }
        }

        #endregion Flat Cases Changed

        #endregion Event Handlers

        #region Public Methods

        /// <summary>
        /// Public save entry. It does nothing on read-only data, and it always removes empty
        /// top-level rows before the helper saves.
        /// </summary>
        public void ApplyChanges(bool reloadCase)
        {
            if (!DataIsEditable)
            {
                return;
            }

            SaveChanges(true, reloadCase);
        }

        /// <summary>
        /// Discards edits by reloading. Expansion is captured as case ids and reapplied afterwards,
        /// selection is not restored, and IsDirty and any pending reload of the active case are
        /// cleared.
        /// </summary>
        public void CancelChanges()
        {
            var currentlyExpandedCaseIds = ExpandedCases.Select(expandedCase => expandedCase.CaseId).ToList();

            ClearSelectedCases();
            ExpandedCases.Clear();

            ReloadCases();
            IsDirty = false;
            _reloadOnSave = false;

            ExpandCaseIds(currentlyExpandedCaseIds);
        }

        /// <summary>
        /// Called from FlatCasePropertyChanged after a row moves to a new parent. The base
        /// implementation does nothing.
        /// </summary>
        protected virtual void OnCaseLinkLevelChanged(IncRecDataRowViewModel viewModel)
        {
            // No Implementation in Base
        }

        #endregion Public Methods

        #region ViewModel Protected Methods

        /// <summary>
        /// Default row source for LoadCases; subclasses may override it to change what is loaded.
        /// </summary>
        protected virtual ObservableCollection<T> OnLoadCases(bool allCases)
        {
            return _dataHelper.LoadCases(allCases);
        }

        /// <summary>
        /// The dialog result is read right after Show returns. Cancel yields false, and Yes saves
        /// without removing empty top-level rows, then continues. No discards the changes and
        /// returns true at once, skipping the reload below because CancelChanges has already
        /// reloaded.
        /// </summary>
        protected override bool OnAllCasesChanged(bool activatingCase)
        {
            var cancel = true;

            if (IsDirty)
            {
                // The form name in the prompt depends on the concrete type. Any subclass other
                // than the two named ones is called "current".
                var changeFormName = this is RecompletionsViewModel ? "Recompletions" :
                    this is RiskTree.RiskTreeViewModel ? "Risk Tree" : "current";

                var message = string.Format("Save pending changes in the {0} form before updating?", changeFormName);

                // Cancel is offered only while a case is being activated, so only then can this
                // method return false.
                if (activatingCase)
                    message += " Click cancel to prevent the double-clicked Case from being activated.";

                var confirmViewModel = new ConfirmViewModel
                {
                    Message = message,
                    MessageBoxButtons = activatingCase
                        ? PrivaraMessageBoxButtons.YesNoCancel
                        : PrivaraMessageBoxButtons.YesNo,
                    Mode = PrivaraMessageBoxModes.Question,
                    DialogTitle = "Save Pending Changes?"
                };

                DialogService.Instance.Show(confirmViewModel);

                switch (confirmViewModel.DialogResult)
                {
                    case PrivaraDialogResults.Cancel:
                        {
                            cancel = false;
                            break;
                        }

                    case PrivaraDialogResults.Yes:
                        {
                            SaveChanges(false);
                            break;
                        }

                    case PrivaraDialogResults.No:
                        {
                            CancelChanges();
                            return true;
                        }
                }
            }

            // Outside case activation, the rows are reloaded with expansion kept by case id.
            // During activation, no reload happens here.
            if (!activatingCase)
            {
                var currentlyExpandedCaseIds = ExpandedCases.Select(expandedCase => expandedCase.CaseId).ToList();
                ExpandedCases.Clear();

                ReloadCases();

                ExpandCaseIds(currentlyExpandedCaseIds);
            }

            return cancel;
        }

        /// <summary>
        /// Empty top-level rows are removed before the helper saves when deleteBaseCases is set.
        /// With reloadCase, recompletions refresh the case and scenario lists, and reload the
        /// active case only when a delete or drop touched it. Other subclasses refresh the case
        /// list and always fire VM_LoadCase for the active case.
        /// </summary>
        protected void SaveChanges(bool deleteBaseCases = true, bool reloadCase = true)
        {
            if (deleteBaseCases)
            {
                DeleteEmptyBaseCases();
            }

            _dataHelper.Save();
            IsDirty = false;

            if (reloadCase)
            {
                if (this is RecompletionsViewModel)
                {
                    LoadingViewModel.Instance.StartLoading(this, "Saving Recompletions");

                    EventMgr.Fire(EventType.RefreshCaselist, this, new PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
                    EventMgr.Fire(EventType.ScenarioListChanged, this, new PhdEventArgs<string>("ScenarioListChanged", 0));
                    if (_reloadOnSave)
                    {
                        CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false);
                    }

                    LoadingViewModel.Instance.StopLoading(this, null, 10);
                }
                else
                {
                    LoadingViewModel.Instance.StartLoading(this, "Saving Incrementals");
                    EventMgr.Fire(EventType.RefreshCaselist, this, new PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
                    LoadingViewModel.Instance.StopLoading(this, null, 10);

                    EventMgr.Fire(EventType.VM_LoadCase, this, new PhdEventArgs<string>("VM_LoadCase", CurrentUser.CurrentCaseId));
                }

                // Cleared only on the reload path, so a save with reloadCase false keeps a pending
                // reload for a later save.
                _reloadOnSave = false;
            }
        }

        #endregion ViewModel Protected Methods

        #region ViewModel Overrides

        protected override void InitializeViewModel()
        {
            // Set before base initialisation so that anything it triggers which reads _dataHelper,
            // such as LoadCases, finds it assigned.
            _dataHelper = GetDataHelper();

            base.InitializeViewModel();

            _showDeleteConfirmation = true;
            EmptyCasesLabel = UIResources.IncRecEmptyDragDropLabel;
            // Exposed to the view so it can tell when two rows stand for the same case.
            CaseComparer = CompareCases;
        }

        /// <summary>
        /// Replaces the base command set with this type's handlers. Each handler is paired with its
        /// CanExecute check defined above.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            MoveRightCommand = new DelegateCommand(MoveRight, CanMoveRight);
            MoveLeftCommand = new DelegateCommand(MoveLeft, CanMoveLeft);
            DeleteCaseCommand = new DelegateCommand<T>(DeleteCase, DeleteCaseCanExecute);
            DeleteSelectedCasesCommand = new DelegateCommand(DeleteSelectedCases, CanDeleteSelectedCases);
            DeleteAllCasesCommand = new DelegateCommand(DeleteAllCases, CanDeleteAllCases);
            ApplyCommand = new DelegateCommand(Apply, CanApply);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases, CanDropCases);
        }

        #region Searching

        protected override SortFieldViewModelCollection ProcessSortFields(SortFieldViewModelCollection sortFields)
        {
            return sortFields.Reduce(3);
        }
        

        /// <summary>
        /// Search runs over a copy of every flat row, so rows nested at any depth can be found
        /// without walking the tree.
        /// </summary>
        protected override ObservableCollection<T> GetCaseSearchData()
        {
            return new ObservableCollection<T>(FlatCases);
        }

        /// <summary>
        /// A row matches when its formatted name, or the name of any row GetChildren returns for
        /// it, contains the filter text. string.Contains compares case-sensitively.
        /// </summary>
        protected override bool FilterParentCase(T caseViewModel, string filterText)
        {
            if (caseViewModel == null) return false;
            bool flagParentFound;
            flagParentFound = GetFormattedCaseName(caseViewModel).Contains(filterText);
            if (flagParentFound)
            {
                return true;
            }

            var children = GetChildren(caseViewModel) ?? new List<T>();
            flagParentFound = children.Any(child => GetFormattedCaseName(child).Contains(filterText));
            if (flagParentFound)
            {
                return true;
            }

            return flagParentFound;
        }

        #endregion Searching

        /// <summary>
        /// Routes case-list rows to the helper's AddCasesFromCaseList, the same call the drop
        /// handler uses.
        /// </summary>
        protected override void AddCases(IList<DataRow> cases, T newParent = null)
        {
            _dataHelper.AddCasesFromCaseList(cases, newParent);
        }

        #endregion ViewModel Overrides      

        #region ViewModel Private Methods

        /// <summary>
        /// Takes the flat list of items and turns it into a hierarchical collection.
        /// The full size of the 'flat list' is used in the Case Search
        /// </summary>
        private IEnumerable<T> GenerateHierarchicalData(IList<T> flatList)
        {
            // Rows are read in flat order. Level-3 rows become roots, and deeper rows attach to
            // the last row already read with a smaller level. Example: levels [3,4,5,4] attach the
            // 5 to the first 4 and the last 4 to the 3. Rows with no such earlier row, or below
            // level 3, are not placed in the result.
            var allParsedItems = new List<T>();
            var hierarchyRootItems = new List<T>();
            int numCases = flatList.Count;
            for (int i = 0; i < numCases; i++)
            {
                T thisItem = flatList[i];
                int thisLevel = thisItem.LinkLevel;

                if (thisLevel == 3)
                {
                    // These items have no parent:
                    thisItem.Parent = null;
                    hierarchyRootItems.Add(thisItem);
                }
                else if (thisLevel > 3)
                {
                    // Find the most recent parent (search backwards)
                    T parentItem = allParsedItems.LastOrDefault(vm => vm.LinkLevel < thisLevel);

                    if (parentItem != null)
                    {
                        // Found one:
                        thisItem.Parent = parentItem;
                        parentItem.ChildRows.Add(thisItem);
                    }
                }

                allParsedItems.Add(thisItem);
            }

            return hierarchyRootItems;
        }

        /// <summary>
        /// Used by MoveLeft and MoveRight
        /// </summary>
        private void MoveSelectedCases(Action<T> dataMethod)
        {
            if (dataMethod == null)
            {
                throw new ArgumentNullException("dataMethod");
            }

            // The selection is copied before it is cleared. The id projection below is evaluated
            // lazily over this copy, when SelectCaseIds runs after all moves.
            var currentlySelectedCases = SelectedCases != null ? SelectedCases.OfType<T>().ToList() : new List<T>();

            if (currentlySelectedCases.Count == 0)
            {
                return;
            }

            var currentlyExpandedCaseIds = ExpandedCases.Select(expandedCase => expandedCase.CaseId).ToList();
            var currentlySelectedCaseIds = currentlySelectedCases.Select(selectedCase => selectedCase.CaseId);

            ClearSelectedCases();
            ExpandedCases.Clear();

            foreach (T item in currentlySelectedCases)
            {
                dataMethod(item);

                // Read after the helper's move, so this is the row's new parent. It is added to
                // the expanded ids so the moved row stays visible.
                var parentViewModel = item.Parent as T;
                if (parentViewModel != null && !currentlyExpandedCaseIds.Contains(parentViewModel.CaseId))
                    currentlyExpandedCaseIds.Add(parentViewModel.CaseId);
            }

            // Expansion is restored before selection, and both are restored by case id against the
            // rows as they stand after the moves.
            ExpandCaseIds(currentlyExpandedCaseIds);
            SelectCaseIds(currentlySelectedCaseIds);
        }

        /// <summary>
        /// Hooks the collection and each existing row. Rows added later are hooked in
        /// FlatCasesCollectionChanged.
        /// </summary>
        private void RegisterFlatCasesChangedEvents()
        {
            if (FlatCases == null) return;
            FlatCases.CollectionChanged += FlatCasesCollectionChanged;

            foreach (T flatCase in FlatCases)
            {
                flatCase.PropertyChanged += FlatCasePropertyChanged;
            }
        }

        /// <summary>
        /// Runs before FlatCases is replaced, so the old list and its rows stop driving tree
        /// updates.
        /// </summary>
        private void UnregisterFlatCasesChangedEvents()
        {
            if (FlatCases == null) return;
            FlatCases.CollectionChanged -= FlatCasesCollectionChanged;

            foreach (T flatCase in FlatCases)
            {
                flatCase.PropertyChanged -= FlatCasePropertyChanged;
            }
        }

        /// <summary>
        /// Returns the rows following the parent in FlatCases up to the next row with the parent's
        /// LinkLevel, or null when the parent is the last row. Example: levels [3,4,5,3] give the 4
        /// and the 5 for the first row.
        /// </summary>
        private IList<T> GetChildren(T parentViewModel)
        {
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            var parentIndex = FlatCases.IndexOf(parentViewModel);
            if (parentIndex == FlatCases.Count - 1) // The last row can't be a parent
            {
                return null;
            }

            // We are assuming that children occur DIRECTLY after the parent row in the table, if the parent row is not the last row in the table.
            // As soon as we find something with a different depth, we know we're done.
            var parentDepth = parentViewModel.LinkLevel;
            var totalCasesCount = FlatCases.Count;

            var results = new List<T>();
            for (var i = parentIndex + 1; i < totalCasesCount; i++)
            {
                var childCase = FlatCases[i];
                if (childCase.LinkLevel == parentDepth)
                {
                    break;
                }
                results.Add(childCase);
            }

            return results;
        }

        /// <summary>
        /// Returns the first preceding case with a smaller LinkLevel.
        /// </summary>
        private T GetParentByLinkLevel(T viewModel)
        {
            // Returns null for the first row, for a row at level 3, or for a row not in FlatCases.
            // Example: with levels [3,4,5,4], the last row walks back past the 5 and the 4 and
            // returns the 3.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            var viewModelIdx = FlatCases.IndexOf(viewModel);
            var viewModelDepth = viewModel.LinkLevel;

            if (viewModelIdx == 0 || viewModelDepth == 3 || viewModelIdx == -1)
            {
                return default(T);
            }

            // Walk backwards until we find the first item with a smaller depth.
            for (int i = viewModelIdx - 1; i >= 0; i--)
            {
                var maybeParent = FlatCases[i];
                if (maybeParent.LinkLevel < viewModelDepth)
                {
                    return maybeParent;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Returns the index to use for where this IncRec should be inserted,
        /// taking into account child levels, due to a change in linklevel
        /// </summary>
        /// <param name="viewModel">Case</param>
        /// <returns>Index this can be safely inserted at</returns>
        private int GetChildIndexByLinkLevel(T viewModel)
        {
            // Counts rows at the same level between the parent and this row, or from the start of
            // the list for a top-level row, giving its position among siblings. It returns -1 for
            // null or for a row not in FlatCases. Example: with levels [3,4,3,4,4], the last row's
            // parent is at index 2 with one sibling before it, so the result is 1.
            if (viewModel == null)
            {
                return -1;
            }

            var viewModelDepth = viewModel.LinkLevel;
            var viewModelIdx = FlatCases.IndexOf(viewModel);

            if (viewModelIdx == -1)
            {
                return viewModelIdx;
            }

            var parentViewModel = GetParentByLinkLevel(viewModel);
            var parentIdx = parentViewModel == null ? 0 : FlatCases.IndexOf(parentViewModel);
            var start = parentViewModel != null ? parentIdx + 1 : parentIdx;

            int idbByDepth = 0;
            for (int i = start; i < viewModelIdx; i++)
            {
                if (FlatCases[i].LinkLevel == viewModelDepth)
                {
                    ++idbByDepth;
                }
            }

            return idbByDepth;
        }

        /// <summary>
        /// Each id is matched to the first FlatCases row with that CaseId; ids with no matching row
        /// are skipped silently.
        /// </summary>
        private void SelectCaseIds(IEnumerable<int> caseIds, bool clearCurrentSelection = true)
        {
            if (clearCurrentSelection)
            {
                ClearSelectedCases();
            }

            foreach (var caseId in caseIds)
            {
                var matchingCase =
                    FlatCases.FirstOrDefault(flatCase => flatCase.CaseId == caseId);

                if (matchingCase != null)
                {
                    SelectCase(matchingCase);
                }
            }
        }

        /// <summary>
        /// Allows the user to later assign the case to a different alias.
        /// This keeps incrementals with the same case id.
        /// </summary>
        protected override void DeleteEmptyBaseCases(bool deleteOnlyEmptyCases = true)
        {
            // Walks CaseData from the end so that removals do not shift the indexes still to be
            // visited. Only top-level rows are examined. With deleteOnlyEmptyCases false, every
            // non-null top-level row is passed to the helper.
            for (int i = CaseData.Count - 1; i >= 0; i--)
            {
                var viewModel = CaseData[i];

                if (viewModel == null)
                {
                    continue;
                }

                if (deleteOnlyEmptyCases && viewModel.ChildRows != null && viewModel.ChildRows.Count > 0)
                {
                    continue;
                }

                _dataHelper.DeleteCase(viewModel);
            }
        }

        #endregion ViewModel Private Methods

        #region Method for CaseComparer

        /// <summary>
        /// Rows count as the same case when the helper extracts equal case ids from their
        /// underlying rows. Anything that is not a CaseDataRowViewModel never matches.
        /// </summary>
        private bool CompareCases(object x, object y)
        {
            if (!(x is CaseDataRowViewModel) || !(y is CaseDataRowViewModel))
            {
                return false;
            }

            var row0 = x as CaseDataRowViewModel;
            var row1 = y as CaseDataRowViewModel;

            return _dataHelper.GetCaseIdFromRow(row0.Row) == _dataHelper.GetCaseIdFromRow(row1.Row);
        }

        #endregion Method for CaseComparer

        /// <summary>
        /// -1 is returned for any item that is not a T row.
        /// </summary>
        protected override int GetCaseId(object dataItem)
        {
            var viewModel = dataItem as T;
            return viewModel == null ? -1 : viewModel.CaseId;
        }

        protected override ObservableCollection<T> LoadCases(bool allCases)
        {
            // Handlers are detached before the old list is cleared, so the clear does not run
            // FlatCasesCollectionChanged against the tree.
            UnregisterFlatCasesChangedEvents();
            ClearSelectedCases();

            if (FlatCases != null)
                FlatCases.Clear();

            FlatCases = OnLoadCases(allCases);

            RegisterFlatCasesChangedEvents();

            // Editability is re-read from the helper on every load. When the data is read-only,
            // the empty-list drag-drop hint is blanked.
            DataIsEditable = !_dataHelper.DataIsReadOnly;
            EmptyCasesLabel = DataIsEditable ? UIResources.IncRecEmptyDragDropLabel : string.Empty;
            DataAllExpandedState = false;
            // The returned tree holds the same row objects as FlatCases, so a change made through
            // either is seen in both.
            return new ObservableCollection<T>(GenerateHierarchicalData(FlatCases));
        }
    }
}
