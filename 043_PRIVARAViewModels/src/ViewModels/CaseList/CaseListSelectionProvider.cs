/*
 * Tracks which case rows in a case list are selected, keyed by the integer in each row's first
 * column, and mirrors that selection into each row's "IsSelected" column. Every public selection
 * method (one case, a set of cases, a group, a range of sibling groups, all cases, an inversion, a
 * clear) builds a new dictionary and assigns it through the SelectedCases setter. That setter
 * clears the flag on the old rows, sets it on the new ones and fires "CaseList_SelectedCases"
 * unless FireChangedEvents is false. Group contents, sibling checks and case ids come from the
 * CaseListDataUtilities given to the constructor. The group picked by a plain, Add or SelectAll
 * selection is kept as the anchor for a later AddRange.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.Common;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels.ViewModels.CaseList
{
    public class CaseListSelectionProvider
    {
        private readonly CaseListDataUtilities _caseListData;
        private readonly CaseRowComparer _caseComparer;
        /// <summary>
        /// The setter swaps in a new dictionary instead of editing this one, so a reference taken
        /// from SelectedCases earlier keeps the old selection; editing the returned dictionary
        /// directly updates no flags and fires no event.
        /// </summary>
        private Dictionary<int, DataRow> _selectedCases;
        /// <summary>
        /// Anchor for GroupSelectionType.AddRange; while it is null, AddRange does nothing.
        /// </summary>
        private DataRow _activeGroup;
        /// <summary>
        /// When false, IsSelected flags are still updated but no "CaseList_SelectedCases" event is
        /// raised.
        /// </summary>
        public bool FireChangedEvents = true;

        #region Constructor

        public CaseListSelectionProvider(CaseListDataUtilities caseListData)
        {
            if (caseListData == null)
                throw new ArgumentNullException("caseListData");

            _caseListData = caseListData;
            _caseComparer = new CaseRowComparer();
            _selectedCases = new Dictionary<int, DataRow>();
        }

        #endregion

        #region Public Properties

        public Dictionary<int, DataRow> SelectedCases
        {
            get { return _selectedCases; }
            // Old rows are cleared before the new set is marked; each row's state is checked, so
            // rows already deleted are not written to.
            set
            {
                if (_selectedCases != null && _selectedCases.Count > 0)
                {
                    _selectedCases.Values.Where(c => c.RowState != DataRowState.Deleted && c.RowState != DataRowState.Detached)
                        .ToList().ForEach(c => c["IsSelected"] = false);

                }
                
                _selectedCases = value;
                // This step does not check row state; the callers in this class drop deleted and
                // detached rows before assigning, and a null value throws here.
                _selectedCases.Values.ForEach(c => c["IsSelected"] = true);
                FireEvent();
            }
        }

        public int SelectedCaseCount
        {
            get { return SelectedCases?.Count ?? 0; }
        }

        #endregion

        #region Public Methods

        public void ClearSelection()
        {
            // The setter fires "CaseList_SelectedCases" with an empty dictionary first; the
            // "CaseList_ClearSelection" event below is fired even when FireChangedEvents is false.
            SelectedCases = new Dictionary<int, DataRow>();
            PhdEventArgs<string> args = new PhdEventArgs<string>("CaseList_ClearSelection", true);
            PhdEventMgrCl.EventManager.Fire("CaseList_ClearSelection", this, args);
        }

        public void SelectCase(DataRow caseRow)
        {
            if (caseRow == null)
                throw new ArgumentNullException("caseRow");

            if (caseRow.RowState == DataRowState.Deleted || caseRow.RowState == DataRowState.Detached)
                return;

            // Always replaces the whole selection with this one row, whatever the Control key
            // state.
            SelectedCases = new Dictionary<int, DataRow> { { CaseListDataUtilities.SafeInt(caseRow[0]), caseRow } };
        }

        public void SelectCases(IEnumerable<DataRow> rows)
        {
            // With Control held the rows are merged into the current selection; otherwise they
            // replace it.
            SelectCases(rows, PHDWinWPFHelper.ControlKeyIsDown);
        }

        /// <summary>
        /// mergeWithSelection is false where the caller already built the whole new selection, as
        /// SelectGroup does for a Control-click, so a deselected group is not merged back.
        /// </summary>
        private void SelectCases(IEnumerable<DataRow> rows, bool mergeWithSelection)
        {
            if (rows == null)
                throw new ArgumentNullException();

            MouseManager.StartTransactionND();

            List<DataRow> validRows = rows.ToList();
            validRows.RemoveAll(s => s.RowState == DataRowState.Deleted || s.RowState == DataRowState.Detached);
            
            // ToDictionary throws if two rows share a column-0 value; the group paths pass their
            // lists through Distinct(_caseComparer) before calling.
            Dictionary<int, DataRow> tempSelectionList = new Dictionary<int, DataRow>(validRows.Select(r => new 
            { 
                key = r.ItemArray[0], 
                r 
            }).ToDictionary(x => (int) x.key, x => x.r));
            // Example: with ids 1 and 2 selected and rows 2 and 3 passed, the result holds 1, 2
            // and 3.
            if (mergeWithSelection)
            {
                // Holding Control merges with the current selection; a case id already selected
                // is kept once.
                SelectedCases = SelectedCases.Append(tempSelectionList).GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.First().Value);
            }
            else
            {
                SelectedCases = tempSelectionList;
            }
            MouseManager.EndTransaction(true);
        }

        public void SelectGroup(DataRow groupRow, GroupSelectionType selectionType)
        {
            if (groupRow == null)
                throw new ArgumentNullException("groupRow");

            if (groupRow.RowState == DataRowState.Deleted || groupRow.RowState == DataRowState.Detached)
                return;

            List<DataRow> groupCases = _caseListData.GetCasesByBlind(groupRow);

            // An empty group leaves both the selection and the anchor unchanged.
            if (groupCases.Count == 0)
                return;

            switch (selectionType)
            {
                case GroupSelectionType.Add:
                    // Add the group to the selection
                    bool allGroupCasesSelected = groupCases.All(caseRow => _caseListData.CaseIsSelected(caseRow));
                    // Toggle example: for a group holding cases 4 and 5, selection {1,4,5} becomes
                    // {1}, while {1,4} becomes {1,4,5}.
                    if (allGroupCasesSelected)
                    {
                        // If ALL the options within the selected group are in the selected list already
                        // then deselect the group.
                        HashSet<int> groupCaseIds = _caseListData.GetCaseIdsByRow(groupCases);
                        var newCaseSelection = SelectedCases.ToList().Where(selectedCase => !groupCaseIds.Contains(selectedCase.Key)).Select(x => x.Value);
                        SelectCases(newCaseSelection, false);
                    }
                    else
                    {
                        // Otherwise, add the group to the selected group.
                        List<DataRow> selectedCases = SelectedCases.Values.ToList();
                        selectedCases.AddRange(groupCases);
                        var newSelectedCases = selectedCases.Distinct(_caseComparer);
                        // The list already contains the old selection, so false stops a held
                        // Control key from merging it a second time.
                        SelectCases(newSelectedCases, false);
                    }

                    // Make the group the last selected group
                    _activeGroup = groupRow;
                    break;
                // The anchor is not moved, so repeated range selections keep extending from the
                // same group; if the two groups are not siblings the selection is left unchanged.
                case GroupSelectionType.AddRange:
                    // Add the range of siblings groups to the selection
                    if (_activeGroup == null)
                        return;

                    bool siblings = _caseListData.BlindsAreSiblings(_activeGroup, groupRow);
                    if (!siblings)
                        return;

                    var groups = _caseListData.GetSiblingBlindsInRange(_activeGroup, groupRow);
                    groups.Add(groupRow);
                    groups.Add(_activeGroup);
                    // Both endpoints are added explicitly alongside the in-between groups; this
                    // call follows the live Control state, so the range replaces the selection
                    // unless Control is held.
                    var newCases = groups.SelectMany(group => _caseListData.GetCasesByBlind(group)).Distinct(_caseComparer);
                    SelectCases(newCases);
                    break;
                default:
                    // Single select the group
                    SelectCases(groupCases);
                    _activeGroup = groupRow;
                    break;
            }
        }

        public void SelectAll(DataRow groupRow)
        {
            // No null check here, so a null groupRow throws when its RowState is read.
            if (groupRow.RowState == DataRowState.Deleted || groupRow.RowState == DataRowState.Detached)
                return;

            SelectCases(_caseListData.AllCases);
            _activeGroup = groupRow;
        }

        public void InvertGlobalSelection()
        {
            if (LoadingViewModel.Instance.Loading)
            {
                return;
            }

            // Get the list of currently selected case ids.
            Dictionary<int, DataRow>.KeyCollection selectedCaseIds = SelectedCases.Keys;

            // Get all cases that do not match the selected cases.
            IEnumerable<DataRow> newCaseSelection = _caseListData.GetAllCases().Where(caseRow =>
            {
                int caseId = _caseListData.GetCaseIdByRow(caseRow);
                return !selectedCaseIds.Contains(caseId);
            });

            SelectCases(newCaseSelection);
        }

        public void InvertGroupSelection(DataRow groupRow)
        {
            if (groupRow == null)
                throw new ArgumentNullException("groupRow");

            if (groupRow.RowState == DataRowState.Deleted || groupRow.RowState == DataRowState.Detached)
                return;


            if (LoadingViewModel.Instance.Loading)
            {
                return;
            }

            // Get the list of currently selected case ids.
            Dictionary<int, DataRow>.KeyCollection selectedCaseIds = SelectedCases.Keys;

            // Get all cases within the group that do not match the selected cases.
            IEnumerable<DataRow> newCaseSelection = _caseListData.GetCasesByBlind(groupRow).Where(caseRow =>
            {
                int caseId = _caseListData.GetCaseIdByRow(caseRow);
                return !selectedCaseIds.Contains(caseId);
            });

            SelectCases(newCaseSelection);
        }

        #endregion

        #region Private Methods

        private void FireEvent()
        {
            if (!FireChangedEvents)
            {
                return;
            }
            // The event carries the live dictionary itself.
            PhdEventArgs<Dictionary<int, DataRow>> args = new PhdEventArgs<Dictionary<int, DataRow>>("CaseList_SelectedCases", SelectedCases);
            CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SelectedCases", this, args);
        }

        #endregion
    }

    /// <summary>
    /// Two rows are equal when their "CaseCaseId" values match, and the hash is that value; the
    /// cast throws if the value is DBNull or not a boxed int.
    /// </summary>
    public class CaseRowComparer : IEqualityComparer<DataRow>
    {
        #region DataRow Comparer Methods

        public bool Equals(DataRow x, DataRow y)
        {
            return (int)x["CaseCaseId"] == (int)y["CaseCaseId"];
        }

        public int GetHashCode(DataRow obj)
        {
            return (int)obj["CaseCaseId"];
        }

        #endregion
    }
}
