/*
 * Sets up the merge wizard step where the user picks the matching criteria used to pair records
 * between the source and target databases. Init builds a one-group tree of the ID codes found in
 * both databases by calling a stored procedure, so the wizard's source and target connection
 * details must be set on Wizard.mergeVM before Init runs. Dropped or selected criteria go into
 * SelectedCriteriaList, which holds at most one entry after each drop or selection. EmptyCriteria
 * and EmptyCriteriaLabel are worked out from that list on each read. ProcessBeforeGoingToNextStep
 * copies the selection and the AddAsNewOnNoMatch flag into Wizard.mergeVM.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class SelectMergeCriteriaStepViewModel : MergeWizardStepViewModelBase
    {
        private TreeItemsViewModel _AvailableMatchingCriteriaList;

        public SelectMergeCriteriaStepViewModel()
        {
            InitializeCommands();
        }

        // Init
        protected internal override void Init()
        {            
            var sourceIdCodeList = Wizard.mergeVM.MergeSourceIdCodeList;
            // Each Init rebuilds the tree from scratch. The tree is built with a synchronous
            // database query (FindIdCodesInBoth), so Init waits for the query and passes on any
            // exception it throws.
            AvailableMatchingCriteriaList = CreateTreeItemsViewModel();
            OnPropertyChanged("AvailableMatchingCriteriaList");
            // EmptyCriteriaLabel is computed from SelectedCriteriaList, so it is raised here to
            // refresh the empty-selection hint.
            OnPropertyChanged("EmptyCriteriaLabel");                 
        }

        #region Drop Commands
        private void InitializeCommands()
        {
            // Only the drop command has a can-execute check. The delete command is always enabled
            // and guards itself with its try/catch.
            DropCriteriaCommand = new DelegateCommand<DropCommandParameterNew>(DropCriteriaCommandExecute, CanDropCriteriaCommandExecute);
            DeleteDroppedSelectionCommand = new DelegateCommand<object>(DeleteDroppedSelectionExecute);
        }

        public ICommand DropCriteriaCommand { get; private set; }

        /// <summary>
        /// Returns false when the parameter, its Data or its TargetObject is null. The type of Data
        /// is not checked here; DropCriteriaCommandExecute sorts that out.
        /// </summary>
        bool CanDropCriteriaCommandExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }
            return true;            
        }

        private void DropCriteriaCommandExecute(DropCommandParameterNew parameter)
        {
            // Repeats the can-execute check, because Execute can be called directly without
            // CanExecute.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }
            List<MergeMatchCriteriaViewModel> droppedItemsToAdd = null;

            if (parameter.Data is MergeMatchCriteriaViewModel)
            {
                var data = (MergeMatchCriteriaViewModel)parameter.Data;
                droppedItemsToAdd = new List<MergeMatchCriteriaViewModel>();
                droppedItemsToAdd.Add(data);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                // An empty dropped collection ends the drop with no change to the current
                // selection.
                var myList = (parameter.Data as IEnumerable<object>).ToList();
                if (myList.Count == 0)
                {
                    return;
                }
                // Cast throws InvalidCastException if any dropped element is not a
                // MergeMatchCriteriaViewModel.
                droppedItemsToAdd = myList.Cast<MergeMatchCriteriaViewModel>().ToList();
            }

            // Data that is neither a criterion nor an enumerable leaves the list null, so the drop
            // is ignored.
            if (droppedItemsToAdd == null)
            {
                return;
            }

            // Assume only the last item dropped is valid, always replace the whole selected collection with this one item...

            if (SelectedCriteriaList != null)
            {
                // Only the first dropped element is kept. For example, dropping [A, B, C] leaves
                // SelectedCriteriaList as [A], whatever was selected before.
                SelectedCriteriaList.Clear();
                // Adding the first dropped item makes EmptyCriteria false.
                SelectedCriteriaList.Add(droppedItemsToAdd?.FirstOrDefault());
            }
            else
            {
                SelectedCriteriaList = new ObservableCollection<MergeMatchCriteriaViewModel>();
                SelectedCriteriaList.Add(droppedItemsToAdd?.FirstOrDefault());
                // The change event for the property itself is needed only when a new collection
                // replaces null. An existing ObservableCollection reports Clear and Add through
                // its own CollectionChanged.
                OnPropertyChanged("SelectedCriteriaList");
            }

            OnPropertyChanged("EmptyCriteriaLabel");
            IsDirty = true;
        }

        public ICommand DeleteDroppedSelectionCommand { get; private set; }

        void DeleteDroppedSelectionExecute(object itemToRemove)
        {
            try
            {                
                // A wrong item type, or a null SelectedCriteriaList, throws here and is logged,
                // not rethrown. Removing an item that is not in the list just returns false and
                // changes nothing.
                SelectedCriteriaList.Remove((MergeMatchCriteriaViewModel)itemToRemove);
                OnPropertyChanged("SelectedCriteriaList");
                OnPropertyChanged("EmptyCriteriaLabel");                 
            }
            catch (Exception exc)
            {
                Constants.LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0,
                  "SelectMergeCriteriaStepViewModel.DeleteDroppedSelectionExecute",
                  new StackFrame(0, true).GetFileLineNumber(),
                  exc.ExceptionInfo(true));
            }            
        }

        #endregion Drop Commands

        public override string StepName
        {
            get { return UIResources.MergeWizardSelectCriteriaStepName; }
        }

        public override string HeadingText
        {
            get { return UIResources.MergeWizardSelectCriteriaStepViewHeadingText; }
        }

        public TreeItemsViewModel AvailableMatchingCriteriaList
        {
            get
            {
                return _AvailableMatchingCriteriaList;
            }
            set
            {
                _AvailableMatchingCriteriaList = value;
                OnPropertyChanged("AvailableMatchingCriteriaList");
            }
        }

        public ObservableCollection<MergeMatchCriteriaViewModel> SelectedCriteriaList { get; set; }

        public string EmptyCriteriaLabel
        {
            get
            {             
                if (EmptyCriteria)
                {
                    return UIResources.MergeWizardSelectCriteriaStepEmptyCriteriaLabelText;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// True when the list is null or has no entries. Both DropCriteriaCommandExecute and
        /// SelectItem leave exactly one entry, which makes this false.
        /// </summary>
        public bool EmptyCriteria
        {
            get { return (SelectedCriteriaList == null || SelectedCriteriaList.Count == 0); }
        }

        /// <summary>
        /// Copied to Wizard.mergeVM.AddAsNewOnNoMatch on advancing. The options step also reads
        /// that property to decide whether to block and warn.
        /// </summary>
        public bool AddAsNewOnNoMatch { get; set; }

        public TreeItemsViewModel CreateTreeItemsViewModel()
        {
            return new TreeItemsViewModel
            {
                Items = CreateGroupsAndChidren(),
                SearchStrategy = new DialogSearchStrategy()
            };
        }

        /// <summary>
        /// Builds a single expanded header node (Value 0) whose children are one IdCode criterion
        /// per shared ID code, sorted by Text. For example, codes "B7" and "A2" are listed as A2,
        /// then B7. If no codes are found, the header has no children.
        /// </summary>
        private ObservableCollection<TreeItemViewModel> CreateGroupsAndChidren()
        {
            var list = new List<TreeItemViewModel>();

            var criteriaHeader2 = new TreeItemViewModel();
            criteriaHeader2.Text = UIResources.MergeWizardSelectCriteriaStepCriteriaGroupHeader2Text;
            criteriaHeader2.ToolTip = string.Empty;
            criteriaHeader2.Value = 0;
            criteriaHeader2.IsExpanded = true;

            var idCodeList = new List<MergeMatchCriteriaViewModel>();
            var idCodes = FindIdCodesInBoth();
            foreach (var idCodeItem in idCodes)
            {
                idCodeList.Add(new MergeMatchCriteriaViewModel(MatchCriteriaEnum.IdCode, 0, PhdVariantType.None, idCodeItem));
            }

            criteriaHeader2.Children = new ObservableCollection<TreeItemViewModel>(idCodeList.OrderBy(gc => gc.Text));
            list.Add(criteriaHeader2);

            return new ObservableCollection<TreeItemViewModel>(list);
        }

        /// <summary>
        /// Runs PhdMerge.findIdCodesInBoth on the default connection, passing the source and target
        /// database labels. It returns the codes in row order, or an empty list when no rows come
        /// back.
        /// </summary>
        private List<string> FindIdCodesInBoth()
        {
            var srcDb = Wizard.mergeVM.MergeSourcePhdSqlConnStrCl.DataBaseLabel;
            var destDb = Wizard.mergeVM.MergeTargetPhdSqlConnStrCl.DataBaseLabel;

            var dal = phdSqlDalCl.CreatePhdSqlDal("worker", phdSqlDalCl.GetDefaultConnStr());
            var idCodes = new List<string>();
            // Clears the parameters so that only the two database names below are sent.
            dal.clearParameters();
            dal.AddInputParameter<string>("inSrcDatabaseName", srcDb);
            dal.AddInputParameter<string>("inDestDatabaseName", destDb);
            dal.CmdType = CommandType.StoredProcedure;
            dal.CmdText = "PhdMerge.findIdCodesInBoth";

            try
            {
                dal.openConnection();
                dal.ExecuteReader();
                while (dal.Read())
                {
                    // Reads the second column of each row, because ordinals are zero-based.
                    var idCode = dal.GetString(1);
                    idCodes.Add(idCode);
                }
            }
            finally
            { // important, make sure connection closes
                // The finally block closes the reader, and the connection if it is still open,
                // even when opening or executing throws. The exception still propagates to Init.
                dal.CloseReader();
                if (dal.State == ConnectionState.Open)
                {
                    dal.closeConnection();
                }
            }
            return idCodes;
        }

        protected internal override void ProcessBeforeGoingToNextStep()
        {
            // The step is marked done whatever the selection, so advancing does not need any
            // criteria.
            IsStepDone = true;  // right away..

            Wizard.mergeVM.AddAsNewOnNoMatch = this.AddAsNewOnNoMatch;

            // A null list stores null, but an empty list stores an empty list, so the two cases
            // are different downstream.
            if (this.SelectedCriteriaList != null)
            {
                var mergeMatchCriteriaList = new List<MatchCriteriaStruc>();
                foreach (var item in SelectedCriteriaList)
                {
                    var mmc = item.MergeMatchCriteria;
                    mergeMatchCriteriaList.Add(mmc);
                }
                Wizard.mergeVM.MergeMatchCriteriaList = mergeMatchCriteriaList; // saves the selected list..
            }
            else
            { // set it to null..
                Wizard.mergeVM.MergeMatchCriteriaList = null;
            }
        }

        /// <summary>
        /// Exclusive selection: the previous entries are disposed before they are cleared. Unlike a
        /// drop, this path does not set IsDirty, and it always raises SelectedCriteriaList.
        /// </summary>
        public void SelectItem(MergeMatchCriteriaViewModel matchItem)
        {
            // do exclusive selection, remove and dispose of previous selection
            if (SelectedCriteriaList != null)
            {
                SelectedCriteriaList.ForEach(c => c.Dispose());
                SelectedCriteriaList.Clear();
                SelectedCriteriaList.Add(matchItem);
            }
            else
            {
                SelectedCriteriaList = new ObservableCollection<MergeMatchCriteriaViewModel>();
                SelectedCriteriaList.Add(matchItem);
            }
            OnPropertyChanged("SelectedCriteriaList");
            OnPropertyChanged("EmptyCriteriaLabel");
        }

        public override void Dispose()
        {
            // Selected criteria are disposed first, then the wizard is closed and released, then
            // the local event, and finally the base class.
            SelectedCriteriaList?.ForEach(c => c.Dispose());
            SelectedCriteriaList = null;
            Wizard?.CloseWizard();
            Wizard = null;
            LclEvent?.Dispose();
            base.Dispose();
        }

    }
}
