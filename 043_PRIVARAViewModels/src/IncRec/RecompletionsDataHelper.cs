/*
 * Turns case-level edits on the recompletions grid into calls on a RecompletionUI data object for
 * the generic IncRec data-helper base. These edits are moving, adding from the case list, deleting
 * and indenting. Each edit runs between StartOperation and EndOperation with its own modification
 * key. Moves, additions and deletions of chosen cases are written at once through Save, which
 * calls SaveRecompletions. DeleteCases sets _isFromMultipleDelete so that each inner DeleteCase
 * skips its own save, and one Save runs after the loop.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.CaseList.ReportGroups;

#endregion

namespace PRIVARA.ViewModels.IncRec
{
    public class RecompletionsDataHelper : IncRecDataHelperBase<RecompletionViewModel>
    {
        private readonly RecompletionUI _data;
        private bool _isFromMultipleDelete;

        public RecompletionsDataHelper() : base(new RecompletionUI())
        {
            // The object handed to the base constructor is cast back here so that
            // RecompletionUI-specific methods can be called.
            _data = Data as RecompletionUI;
        }


        public EventManager.PhdEventMgrCl EventMgr { get; set; }

        /// <summary>
        /// The data is read-only when it is a linked child.
        /// </summary>
        public override bool DataIsReadOnly => _data.IsLinkedChild;

        public override void Save()
        {
            _data.SaveRecompletions();
        }

        public override void MoveCases(IList<RecompletionViewModel> cases, RecompletionViewModel newParent)
        {
            // CanMoveCases is checked only when there is a target parent. A null parent moves the
            // cases to the base level without that check.
            if (newParent != null && !CanMoveCases(cases, newParent))
                return;

            if (cases == null)
                return;

            var newParentRow = newParent?.Row;

            StartOperation(DragDropSelfModificationKey);

            foreach (var recompletionCase in cases)
            {
                // Each case is dropped under the new parent row, or to the top level when that row
                // is null. One Save runs after the loop.
                _data.DropCaseFromSelf(recompletionCase.Row, newParentRow);
            }

            Save();

            EndOperation(DragDropSelfModificationKey);
        }

        public override void AddCasesFromCaseList(IList<DataRow> cases, RecompletionViewModel newParent = null)
        {
            if (cases == null || cases.Count == 0)
                return;

            var selfCases = new List<RecompletionViewModel>();
            var casesFromCaseList = new List<DataRow>();

            // Rows already in the grid become view models to be moved, and all other rows are
            // collected for adding. An existing row with no view model is skipped by both paths.
            foreach (var @case in cases)
            {
                if (CaseExists(@case))
                {
                    var selfCase = GetViewModelFromRow(@case);
                    if (selfCase != null)
                        selfCases.Add(selfCase);

                    continue;
                }

                casesFromCaseList.Add(@case);
            }

            if (selfCases.Any())
                MoveCases(selfCases, newParent);

            if (casesFromCaseList.Any())
            {
                StartOperation(DragDropCaseListModificationKey);

                // The second pass skips null and already-present rows, so only rows that are new
                // to the grid are added.
                foreach (var row in cases)//we need to iterate the original list, to ensure proper sorting
                {
                    if (row == null)
                        continue;

                    if (CaseExists(row))
                        continue;

                    // A row with no parent becomes a base case, and any other row becomes a child
                    // of the parent's row.
                    if (newParent == null)
                        _data.AddBaseCase(row);
                    else
                        _data.AddCase(row, newParent.Row);
                }

                Save();
                EndOperation(DragDropCaseListModificationKey);
            }
        }

        public override void DeleteCase(RecompletionViewModel caseViewModel)
        {
            if (caseViewModel == null)
                return;

            StartOperation(DeleteModificationKey);

            _data.DeleteCase(caseViewModel.Row);

            // Inside DeleteCases the save is left to the caller, so a batch of N deletions writes
            // once instead of N times.
            if (!_isFromMultipleDelete)
                Save();
            
            EndOperation(DeleteModificationKey);
        }

        public override void DeleteCases(IList<RecompletionViewModel> caseViewModels)
        {
            if (caseViewModels == null)
                return;

            // Deletes from the last item back to the first. The flag is set before each call and
            // cleared only after the final Save.
            for (var i = caseViewModels.Count - 1; i >= 0; i--)
            {
                var caseViewModel = caseViewModels[i];
                _isFromMultipleDelete = true;

                DeleteCase(caseViewModel);
            }

            Save();

            _isFromMultipleDelete = false;
        }

        public override void DeleteAllCases()
        {
            // Only rows of cases at the base link level are passed to the data object.
            var rowsToDelete = _flatCases.Where(flatCase => flatCase.LinkLevel == IncRecConstants.BaseLinkLevel).Select(flatCase => flatCase.Row)
                .ToArray();

            StartOperation(DeleteModificationKey);
            _data.DeleteCases(rowsToDelete);
            EndOperation(DeleteModificationKey);
        }

        public override void MoveCaseRight(RecompletionViewModel caseViewModel)
        {
            StartOperation(MoveRightModificationkey);
            _data.MoveRight(caseViewModel.Row, true);
            EndOperation(MoveRightModificationkey);
        }

        public override void MoveCaseLeft(RecompletionViewModel viewModel)
        {
            StartOperation(MoveLeftModificationkey);
            _data.MoveLeft(viewModel.Row, true);
            EndOperation(MoveLeftModificationkey);
        }

        protected override RecompletionViewModel CreateNewViewModel(DataRow row)
        {
            // The base uses this factory to wrap each DataRow in a RecompletionViewModel.
            return new RecompletionViewModel(row);
        }

    }
}
