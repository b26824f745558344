/*
 * Provides one shared view model for the recompletions window and counts the forms using it:
 * OnFormOpened increments the count and creates Instance when it is missing, and OnFormClosed
 * decrements the count, clamped at zero, and disposes Instance at zero. On top of
 * IncRecViewModelBase it supplies a RecompletionsDataHelper, caches and restores each case's
 * Offset and gives the confirmation texts. An Offset change applies changes, and a case leaving
 * the base link level asks the view to edit its offset. Deletes and drops that involve the current
 * case reload it through CurrentCaseCl.
 */
#region

using System;
using System.Linq;
using PRIVARA.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;

#endregion

namespace PRIVARA.ViewModels.IncRec
{
    public class RecompletionsViewModel : IncRecViewModelBase<RecompletionViewModel>
    {
        #region private

        /// <summary>
        /// The number of open forms sharing Instance. It is kept at zero or above.
        /// </summary>
        static int _instanceCount;

        #endregion

        #region static properties

        public static RecompletionsViewModel Instance { get; private set; }

        #endregion

        #region static methods

        public static RecompletionsViewModel OnFormOpened()
        {
            // Example: with two forms open the count is 2. Closing one leaves 1 and keeps
            // Instance, and closing the second disposes it, so the next open creates a fresh
            // instance.
            _instanceCount = _instanceCount + 1;

            if (Instance == null)
            {
                Instance = new RecompletionsViewModel();
            }

            return Instance;
        }

        public static void OnFormClosed()
        {
            _instanceCount = _instanceCount - 1;
            if (_instanceCount < 0)
                _instanceCount = 0;

            if (_instanceCount == 0 && Instance != null)
            {
                Instance.DisposeViewModel();
                Instance = null;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Private, so instances come only from OnFormOpened.
        /// </summary>
        private RecompletionsViewModel()
        {
            Initialize();
        }

        private void DisposeViewModel()
        {
            Dispose(true);
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
        }
        #endregion

        #region public properties

        private const string RecompletionInteractionKey = "RecompletionsInteraction";

        private RecompletionsDataHelper _data;

        // Contains the KVP used for activating the offset edit mode
        KeyValuePair<object, string> _offsetToEdit;

        /// <summary>
        /// A pair of a row object and a column name. The setter notifies on every assignment, and
        /// the view uses the pair to enter edit mode on that cell.
        /// </summary>
        public KeyValuePair<object, string> OffsetToEdit
        {
            get
            {
                return _offsetToEdit;
            }
            set
            {
                _offsetToEdit = value;
                OnPropertyChanged("OffsetToEdit");
            }
        }

        #endregion

        #region event handlers

        protected override void FlatCasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.FlatCasePropertyChanged(sender, e);

            // Only Offset edits trigger ApplyChanges(false). Other properties get just the base
            // handling.
            if (e.PropertyName != "Offset")
                return;


            ApplyChanges(false);
        }

        protected override void OnCaseLinkLevelChanged(IncRecDataRowViewModel viewModel)
        {
            base.OnCaseLinkLevelChanged(viewModel);

            if (viewModel == null)
                return;

            //when a case's link level gets changed from 3 to anything else, we need to go into
            // editmode for its offset column
            if (viewModel.LastLinkLevel != IncRecConstants.BaseLinkLevel || viewModel.LinkLevel == IncRecConstants.BaseLinkLevel)
                return;

            // Deferred through the dispatcher so that it runs after the current link-level change
            // finishes. Two notifications follow: first an empty pair, then the row with the
            // "Offset" column.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OffsetToEdit = new KeyValuePair<object, string>(null, null);
                OffsetToEdit = new KeyValuePair<object, string>(viewModel, "Offset");
            }));
        }

        #endregion

        #region private IncRecViewModelBase overrides

        protected override object GetCacheData(RecompletionViewModel viewModel)
        {
            if (viewModel == null)
                return null;

            // The cached value for a case is its Offset, boxed as an int.
            return viewModel.Offset;
        }

        protected override void UpdateFromCachedData(RecompletionViewModel viewModel, object data)
        {
            // Cached data that is not an int is ignored, so the Offset is left as it was.
            if (viewModel == null || !(data is int))
                return;

            viewModel.Offset = (int)data;
        }

        protected override IncRecDataHelperBase<RecompletionViewModel> GetDataHelper()
        {
            // Kept in _data so that DeleteSelectedCases can call the typed DeleteCases. The helper
            // shares this view model's EventMgr.
            _data = new RecompletionsDataHelper {EventMgr = EventMgr};

            return _data;
        }

        public override string InteractionKey => RecompletionInteractionKey;

        protected override string DeleteCaseConfirmation => UIResources.IncRecDeleteCaseConfirmation;

        protected override string DeleteBranchConfirmation => UIResources.RecompletionsDeleteBranchConfirmation;

        protected override string DeleteChildConfirmation => UIResources.RecompletionsDeleteChildCaseConfirmation;

        protected override string DeleteAllCasesConfirmation => UIResources.RecompletionsDeleteAllCasesConfirmation;

        protected override string DeleteSelectedCasesConfirmation => UIResources.IncRecDeleteSelectedCasesConfirmation;

        protected override void DeleteSelectedCases()
        {
            if (!DataIsEditable)
                return;

            var delete = true;
            // delete stays true unless the dialog callback reports a result other than true. A
            // true result with DoNotShowAgain turns off later confirmations.
            if (_showDeleteConfirmation) // Asking the user for confimation, if they want to delete their selected branch.
            {
                var message = DeleteSelectedCasesConfirmation;
                ShowConfirmationDialog(InteractionKey, message, dialog =>
                {
                    if (dialog.Result ?? false)
                        _showDeleteConfirmation = !dialog.DoNotShowAgain;

                    if (!(dialog.Result ?? false))
                        delete = false;

                }, true);
            }

            if (delete) // Deleting the cases if the user confirmed (or he didn't know about the option not to ask again)
            {
                var caseViewModels = SelectedCases.OfType<RecompletionViewModel>().ToList();
                // _reloadOnSave is combined with OR, so once set it stays set here. The current
                // case is reloaded after the rows are deleted.
                _isCurrent = ValidateIfCurrent(caseViewModels);    
                _reloadOnSave |= _isCurrent;
                _data.DeleteCases(caseViewModels);
                if (_isCurrent)
                    CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, false);
            }
        }


        protected override void DeleteAllCases()
        {
            if (!DataIsEditable)
                return;

            base.DeleteAllCases();
            // Reloads the current case when _isCurrent is set after the base deletion.
            if (_isCurrent)
                CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, false);
        }

        protected override void DeleteCase(RecompletionViewModel parameter)
        {
            if (!DataIsEditable)
                return;

            base.DeleteCase(parameter);
            // Uses the same reload rule as DeleteAllCases.
            if (_isCurrent)
                CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, false);
        }

        protected override void DropCases(DropCommandParameterNew parameter)
        {
            base.DropCases(parameter);
            // Case-list icons are updated only when the drop target is a recompletion row. A
            // single dragged DataRowView counts only if it is a blind row, which is expanded to
            // its cases. A list is classified by the type of its first element, and at most one of
            // caseRows and recs is filled.
            if (parameter.TargetObject is RecompletionViewModel)
            {
                var caseRows = new List<DataRow>();
                var recs = new List<RecompletionViewModel>();
                if (parameter.Data is DataRowView) //if I dragged one case
                {
                    var caseview = parameter.Data as DataRowView;
                    if (CaseListDataUtilities.Instance.RowIsBlind(caseview.Row))
                        caseRows = CaseListDataUtilities.Instance.GetCasesByBlind(caseview.Row);
                }
                else if (parameter.Data is IEnumerable<object>)
                {
                    var enumerable = (parameter.Data as IEnumerable<object>).ToList();
                    if (enumerable[0] is DataRowView)
                        caseRows = enumerable.Cast<DataRowView>().Select(view => view.Row).ToList();
                    else if(enumerable[0] is DataRow)
                        caseRows = enumerable.Cast<DataRow>().ToList();
                    else if(enumerable[0] is RecompletionViewModel)
                        recs = enumerable.OfType<RecompletionViewModel>().ToList();
                }

                if (caseRows.Count > 0)
                    UpdateCaseListIcon(caseRows);
                else if (recs.Count > 0)
                    UpdateCaseListIcon(recs);
            }

            if (_isCurrent)
                CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, false);
        }

        /// <summary>
        /// Update case list icons for given rows when the rows get dropped in another window. 
        /// </summary>
        /// <param name="caseRows"></param>
        private void UpdateCaseListIcon(List<DataRow> caseRows)
        {
            // The enum value is written straight into each row's Flags column.
            foreach (var caseRow in caseRows)
                caseRow["Flags"] = GroupTypesEnum.Recompletion;
        }

        /// <summary>
        /// Update case list icons for given rows when the rows get dropped in the Recompletion window. 
        /// </summary>
        /// <param name="recs"></param>
        private void UpdateCaseListIcon(List<RecompletionViewModel> recs)
        {
            if (recs == null) return;
            var caseIds = recs.Select(r => r.CaseId).ToList();
            // An empty selection makes no call to CaseListViewModel.
            if (caseIds.Count > 0)
            {
                CaseListViewModel.Instance.UpdateFlags(caseIds, GroupTypesEnum.Recompletion);
            }
        }
        #endregion
    }
}
