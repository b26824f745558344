using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Rpt.BatchPrint;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels.Reports
{
    /// <summary>
    /// Data for each line of a batch report.
    /// </summary>
    public class BatchReportDataItem : NotifiableDataViewModel
    {
        #region Variables

        private OptionViewModel _selectedReport;
        private supportStruc _selectedScenario;
        private supportStruc _selectedReportGroup;
        private supportStruc _selectedSort;
        private supportStruc _selectedFilter;
        private bool _isDuplicate;

        #endregion

        /// <summary>
        /// Initial choices default to the first entry of each list owned by the parent. Parent and
        /// Parent.ViewModel must already be set.
        /// </summary>
        public BatchReportDataItem(BatchReportGroup parent, int id)
        {
            this.Id = id;
            this.Parent = parent;
            this.DeleteItemCommand = new DelegateCommand(this.DeleteItem);

            this.SelectedReport = this.ReportOptions.FirstOrDefault();
            this.SelectedScenario = this.Scenarios.FirstOrDefault();
            this.SelectedSort = this.Sorts.FirstOrDefault();
            this.SelectedFilter = this.Filters.FirstOrDefault();

            this.DragDropReorderCommand = new DelegateCommand<DropCommandParameterNew>(this.DragDropReorder, this.CanDragDropReorder);
        }
        /// <summary>
        /// The item's ID, either from the database or, if new, a temporary negative number.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Indicates this item is a duplicate in some way. The view uses this to highlight it.
        /// </summary>
        public bool IsDuplicate
        {
            get
            {
                return this._isDuplicate;
            }
            set
            {
                this._isDuplicate = value;
                this.OnPropertyChanged("IsDuplicate");
            }
        }
        /// <summary>
        /// The report file to print.
        /// </summary>
        public OptionViewModel SelectedReport
        {
            get
            {
                return this._selectedReport;
            }
            set
            {
                this._selectedReport = value;
                this.OnPropertyChanged("SelectedReport");
            }
        }
        /// <summary>
        /// The report group to follow.
        /// </summary>
        public supportStruc SelectedReportGroup
        {
            get
            {
                return this._selectedReportGroup;
            }
            set
            {
                this._selectedReportGroup = value;
                this.OnPropertyChanged("SelectedReportGroup");
            }
        }
        /// <summary>
        /// The scenario membership to follow.
        /// </summary>
        public supportStruc SelectedScenario
        {
            get
            {
                return this._selectedScenario;
            }
            set
            {
                this._selectedScenario = value;
                this.OnPropertyChanged("SelectedScenario");
            }
        }
        /// <summary>
        /// The sort to follow.
        /// </summary>
        public supportStruc SelectedSort
        {
            get
            {
                return this._selectedSort;
            }
            set
            {
                this._selectedSort = value;
                this.OnPropertyChanged("SelectedSort");
            }
        }
        /// <summary>
        /// The filter to follow.
        /// </summary>
        public supportStruc SelectedFilter
        {
            get
            {
                return this._selectedFilter;
            }
            set
            {
                this._selectedFilter = value;
                this.OnPropertyChanged("SelectedFilter");
            }
        }
        /// <summary>
        /// The batch report that this item belongs to.
        /// </summary>
        public BatchReportGroup Parent { get; }
        public ICommand DeleteItemCommand { get; }
        /// <summary>
        /// This command handles drag and drop reordering in both the table and report coordination flyout.
        /// </summary>
        public ICommand DragDropReorderCommand { get; }
        /// <summary>
        /// All available report file options. This list comes from the parent report group.
        /// </summary>
        public List<OptionViewModel> ReportOptions
        {
            get
            {
                return this.Parent.ViewModel.ReportOptions;
            }
        }
        /// <summary>
        /// The data to populate the scenario/shri membership selection combo box.
        /// </summary>
        public List<supportStruc> Scenarios
        {
            get
            {
                return this.Parent.ViewModel.Scenarios;
            }
        }
        /// <summary>
        /// The data to populate the report group selection combo box.
        /// </summary>
        public List<supportStruc> ReportGroups
        {
            get
            {
                return this.Parent.ViewModel.ReportGroups;
            }
        }
        /// <summary>
        /// The data to populate the sort selection combo box.
        /// </summary>
        public List<supportStruc> Sorts
        {
            get
            {
                return this.Parent.ViewModel.Sorts;
            }
        }
        /// <summary>
        /// The data to populate the filter selection combo box.
        /// </summary>
        public List<supportStruc> Filters
        {
            get
            {
                return this.Parent.ViewModel.Filters;
            }
        }
        /// <summary>
        /// This holds the original values that we do change tracking against.
        /// </summary>
        public BatchReportStruc SavedData { get; set; }

        /// <summary>
        /// After removing the item, the parent's run command is asked to re-evaluate whether it can
        /// still run with the remaining items.
        /// </summary>
        private void DeleteItem()
        {
            this.Parent.Children.Remove(this);
            this.Parent.ViewModel.RunCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Allows reordering only between two different items of the same batch; drops across
        /// batches are refused.
        /// </summary>
        private bool CanDragDropReorder(DropCommandParameterNew parameter)
        {
            if (parameter == null)
            {
                return false;
            }

            if (parameter.Data is BatchReportDataItem && parameter.TargetObject is BatchReportDataItem && parameter.Data != parameter.TargetObject)
            {
                var source = (BatchReportDataItem)parameter.Data;
                var target = (BatchReportDataItem)parameter.TargetObject;
                return source.Parent == target.Parent; // drag only within the same batch
            }
            return false;
        }

        private void DragDropReorder(DropCommandParameterNew parameter)
        {
            if (parameter == null)
            {
                return;
            }

            if (parameter.Data is BatchReportDataItem && parameter.TargetObject is BatchReportDataItem && parameter.Data != parameter.TargetObject)
            {
                var source = (BatchReportDataItem)parameter.Data;
                var target = (BatchReportDataItem)parameter.TargetObject;

                if (source.Parent != target.Parent)
                {
                    return;
                }

                var parentBatch = source.Parent;

                // Both indexes are read before the move; Move takes the index the item ends up at
                // once it has been removed.
                int sourceIndex = parentBatch.Children.IndexOf(source);
                int targetIndex = parentBatch.Children.IndexOf(target);

                switch (parameter.Location)
                {
                    case DropLocation.Below:
                    case DropLocation.Right:
                        {
                            // Moving up the list with "After": source 4 dropped after target 1
                            // gives 1+1=2, right after the target. Moving down, source 1 dropped
                            // after target 3 keeps 3, which is right after the target once the
                            // source is removed.
                            if (targetIndex < sourceIndex)
                            {
                                targetIndex++;
                            }
                            if (targetIndex != sourceIndex) // not already at the target
                            {
                                parentBatch.Children.Move(sourceIndex, targetIndex);
                            }
                            break;
                        }
                    case DropLocation.Above:
                        {
                            // Compensates for the removal of the source. For example, source 1
                            // dropped before target 3 gives 3-1=2, and the item lands right before
                            // the old target; source 4 dropped before target 1 keeps 1.
                            if (targetIndex > sourceIndex)
                            {
                                targetIndex--;
                            }
                            if (targetIndex != sourceIndex) // not already at the target
                            {
                                parentBatch.Children.Move(sourceIndex, targetIndex);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }
}
