/*
 * Models one named batch of report items, shown as an expandable row in a grid and owned by a
 * MultiBatchReportsViewModel. The group keeps its report items in an observable Children
 * collection. Edit and delete are forwarded to the owner's commands, while the run command is
 * passed in by whoever builds the group. Changing IsExpanded, or selecting the group, calls back
 * into the owner so it can update shared state. New items get decreasing negative ids and start
 * with the owner's current report, scenario, sort, filter and report group.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Rpt.BatchPrint;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Reports
{
    /// <summary>
    /// The IAccessable members are ProtectionLevel, InitialProtection and CanChangeAccessType; the
    /// constructor sets CanChangeAccessType to true for every group.
    /// </summary>
    public class BatchReportGroup : NotifiableDataViewModel, IAccessable
    {
        #region Variables

        private string _label;
        private bool _isExpanded;
        private bool _isSelected;
        private ProtectionLevels _protectionLevel;
        private bool _canChangeAccessType;

        #endregion

        public BatchReportGroup(MultiBatchReportsViewModel parent, int id, string label, ICommand runCommand, ProtectionLevels level = ProtectionLevels.Public, bool isExpanded = true)
        {
            // ViewModel must be set before IsExpanded is assigned below, because the IsExpanded
            // setter calls ViewModel.UpdateExpandedState and would fail on a null owner.
            this.ViewModel = parent;
            this.Id = id;
            this.Label = label;
            this.ProtectionLevel = level;

            this.Children = new ObservableCollection<BatchReportDataItem>();

            this.CanChangeAccessType = true;

            this.AddReportItemCommand = new DelegateCommand(this.AddBatchReportItem);

            this.RunCommand = runCommand;

            this.IsExpanded = isExpanded;
        }
        #region IAccessable

        /// <summary>
        /// For use by IAccessable interface implementations.
        /// </summary>
        public ProtectionLevels InitialProtection { get; set; }

        public ProtectionLevels ProtectionLevel
        {
            get
            {
                return this._protectionLevel;
            }
            set
            {
                this._protectionLevel = value;
                this.OnPropertyChanged("ProtectionLevel");
            }
        }

        public bool CanChangeAccessType
        {
            get
            {
                return this._canChangeAccessType;
            }
            set
            {
                this._canChangeAccessType = value;
                this.OnPropertyChanged("CanChangeAccessType");
            }
        }

        #endregion

        public MultiBatchReportsViewModel ViewModel { get; set; }

        /// <summary>
        /// This item's id, from the DB. This id is negative for new batches until saved 
        /// to the DB, at which stage it will receive a proper id.
        /// </summary>
        public int Id { get; }
        /// <summary>
        /// This is the report group display name.
        /// </summary>
        public string Label
        {
            get
            {
                return this._label;
            }
            set
            {
                this._label = value;
                this.OnPropertyChanged("Label");
            }
        }
        /// <summary>
        /// When this item is expanded in the grid.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                this._isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
                // The owner is called on every assignment, including the one in the constructor
                // and ones that leave the value unchanged.
                this.ViewModel.UpdateExpandedState();
            }
        }
        /// <summary>
        /// True if this item is the selected item in the grid
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                this.OnPropertyChanged("IsSelected");

                // Only becoming selected is reported to the owner; setting IsSelected to false
                // just raises the property change.
                if (this._isSelected)
                {
                    this.ViewModel.OnItemSelected(this);
                }
            }
        }
        /// <summary>
        /// The report sets for this report group.
        /// </summary>
        public ObservableCollection<BatchReportDataItem> Children { get; }
        /// <summary>
        /// All groups of one owner share the same edit and delete command instances, because these
        /// getters return the owner's commands.
        /// </summary>
        public ICommand EditBatchCommand
        {
            get
            {
                return this.ViewModel.EditBatchCommand;
            }
        }
        public ICommand DeleteGroupCommand
        {
            get
            {
                return this.ViewModel.DeleteGroupCommand;
            }
        }
        public ICommand AddReportItemCommand { get; }
        public ICommand RunCommand { get; }

        private void AddBatchReportItem()
        {
            // Unsaved items get decreasing negative ids. For example, children with ids 5 and 7
            // give a minimum of 5, so the new id is -1. Children 5, -1 and -2 give -2, so the new
            // id is -3. An empty group gives 0, so the new id is -1.
            var nextId = this.Children.Any() ? this.Children.Min(c => c.Id) : 0;
            if (nextId > 0)
            {
                nextId = -1; // marks an unsaved child
            }
            else
            {
                nextId--;
            }
            var item = new BatchReportDataItem(this, nextId);
            // The item constructor has already picked the first entry of each option list. These
            // assignments replace those picks with the owner's current choices, and also set the
            // report group, which the constructor leaves unset.
            item.SelectedReport = this.ViewModel.CurrentReport;
            item.SelectedScenario = this.ViewModel.CurrentScenario;
            item.SelectedSort = this.ViewModel.CurrentSort;
            item.SelectedFilter = this.ViewModel.CurrentFilter;
            item.SelectedReportGroup = this.ViewModel.CurrentReportGroup;

            this.Children.Add(item);
            // Forces the row open so the new item is visible; this also triggers the owner's
            // UpdateExpandedState.
            this.IsExpanded = true;
        }
    }
}
