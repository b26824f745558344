using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A typical WPF Control to display the various graph titles available to display.
    /// This is outside the GraphTitleDialog and can be used in many places.
    /// Right now, it is used in the GraphTitleDialog and Titles section of the Legend section of the graph.
    /// </summary>
    public partial class UcGraphTitles
    {
        /// <summary>
        /// The names of the top level records that were expanded.
        /// Used to cache the expanded items for the 
        /// 'Expand All', followed with a 'Contact All', followed with an 'Expand'
        /// </summary>
        private List<string> _cachedRecordNames = new List<string>();

        /// <param name="graph">This object will exist ONLY when displayed within the graph.
        /// For the settings page it is NULL. This is how we can customize behavior in the GraphTitlesViewModel
        /// </param>
        public UcGraphTitles(GraphViewModel graph)
        {
            // The DataContext is set before InitializeComponent so XAML bindings resolve against
            // the shared instance as they are created.
            var vm = GraphTitlesViewModel.Instance;
            DataContext = vm;
            InitializeComponent();                                        
            vm.Loaded(graph);
            // The shared view model keeps callbacks into this control; they are cleared on unload
            // so it does not keep calling a control that is gone.
            vm.SelectAction = SelectTitle;
            vm.ExpandCollapseChoices = ExpandCollapseAll;
        }

        private void OnGraphTitlesDialogLoaded(object sender, RoutedEventArgs e)
        {
            DataContext = GraphTitlesViewModel.Instance;
            GraphTitlesViewModel.Instance.SelectAction = SelectTitle;
            GraphTitlesViewModel.Instance.ExpandCollapseChoices = ExpandCollapseAll;
            // When a user model exists, the per-user setting overrides the view model's
            // ShowTitles.
            if (GraphManager.CurrentUserModel != null)
            {
                //user specific settings option
                GraphTitlesViewModel.Instance.ShowTitles = GraphManager.CurrentUserModel.ShowGraphTitles;
            }

            if (GraphTitlesViewModel.Instance.ShowTitles)
            {
                GraphTitlesViewModel.Instance.UpdateDialogBackground();
            }

            //set default expand for the records in the first page
            foreach (var record in ChoiceList.Records.Where(r => r.RecordType == RecordType.GroupByField))
            {
                if (record.Description != null && record.Description.Contains("General Info"))
                {
                    record.IsExpanded = true;
                }
            }
        }

        private void OnGraphTitlesDialogUnloaded(object sender, RoutedEventArgs e)
        {
            if (GraphTitlesViewModel.Instance.SelectAction?.Target == this)
            {
                GraphTitlesViewModel.Instance.SelectAction = null;
            }
            if (GraphTitlesViewModel.Instance.ExpandCollapseChoices?.Target == this)
            {
                GraphTitlesViewModel.Instance.ExpandCollapseChoices = null;
            }
            this.DataContext = null;

            // The five grids have behaviors detached on unload, matching the five grids declared
            // in the XAML.
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(ChoiceList);
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(TopLeftTitlesDataGrid);
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(TopRightTitlesDataGrid);
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(BottomLeftTitlesDataGrid);
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(BottomRightTitlesDataGrid);
        }

        /// <summary>
        /// Selects the record bound to the given title in the grid whose data source is the given
        /// collection, then clears the other three grids so only one selection shows.
        /// </summary>
        private void SelectTitle(GraphTitleLinesCl title, ObservableCollection<GraphTitleLinesCl> dataSource)
        {
            var grids = new[]{TopLeftTitlesDataGrid, TopRightTitlesDataGrid, BottomLeftTitlesDataGrid, BottomRightTitlesDataGrid};

            foreach (var grd in grids)
            {
                if (grd.DataSource == dataSource)
                {
                    foreach (var r in grd.Records)
                    {
                        if (r is DataRecord rec && rec.DataItem == title)
                        {
                            rec.IsActive = true;
                            rec.IsSelected = true;
                            ClearOtherDataGridsSelection(grd);
                            break;
                        }
                    }
                }
            }
        }

        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
        {
            ExpandCollapseAll(true, false);
        }

        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
        {
            ExpandCollapseAll(false, false);
        }

        private void ProdListMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rp = sender as DataRecordPresenter;
            if (rp?.DataRecord == null || rp.DataRecord.DataItem == null)
            {
                return;
            }

            rp.DataRecord.IsActive = true;
            rp.DataRecord.IsSelected = true;
            // A double-click adds the title only when the row is a title line, not a group row.
            if (e.ClickCount == 2 && (rp.DataRecord.DataItem is TitleLineCl))
            {
                GraphTitlesViewModel.Instance.TryAddTitle((TitleLineCl)rp.DataRecord.DataItem);
            }
        }

        private void ProdListMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clear selection from other data grids.
            if (!(sender is DataRecordPresenter drp) || drp.DataRecord == null || drp.DataRecord.DataItem == null ||
                 drp.DataRecord.DataPresenter == null)
            {
                return;
            }

            // Runs after the mouse-up so the clicked grid keeps its selection while the other
            // title grids are cleared.
            Dispatcher.Invoke(new Action(
                () => ClearOtherDataGridsSelection(drp.DataRecord.DataPresenter as XamDataGrid)));
        }

        private void ClearOtherDataGridsSelection(XamDataGrid exclueDataGrid)
        {
            var grids = new[]{TopLeftTitlesDataGrid, TopRightTitlesDataGrid, BottomLeftTitlesDataGrid, BottomRightTitlesDataGrid};

            foreach (var dg in grids)
            {
                if (dg != exclueDataGrid)
                {
                    ClearDataGridSelection(dg);
                }
            }
        }

        private void ClearDataGridSelection(XamDataGrid dataGrid)
        {
            dataGrid.SelectedItems.Records.Clear();
            dataGrid.SelectedItems.Cells.Clear();
            dataGrid.ActiveRecord = null;
        }

        /// <summary>
        /// Expands/Collapse all the root records.
        /// </summary>
        /// <param name="expand"></param>
        /// <param name="persistExpandedItems">It true, it caches the curretly expanded records.</param>
        private void ExpandCollapseAll(bool expand, bool persistExpandedItems)
        {
            if (ChoiceList == null || ChoiceList.Records.Count <= 0)
            {
                return;
            }

            if (expand)
            {
                if (persistExpandedItems)
                {
                    _cachedRecordNames.Clear();
                    foreach (var record in ChoiceList.Records.Where(item => item.RecordType == RecordType.GroupByField))
                    {
                        if (record is GroupByRecord r && r.IsExpanded && r.Description != null)
                        {
                            var description = r.Description;
                            var index = description.IndexOf('(');
                            // The index must be above 4 before the text is cut, so a "(" near the
                            // start of the name is kept.
                            if (index > 4)
                            {
                                //remove the count appended to the title - ex: "General Info (10)"
                                description = description.Substring(0, index).Trim(); // make it "General Info"
                            }
                            _cachedRecordNames.Add(description);
                        }
                    }
                }

                ChoiceList.Records.ExpandAll(true);
            }
            else
            {
                // Restores only groups remembered by an earlier expand that cached them; with
                // nothing cached, everything collapses.
                if (persistExpandedItems && _cachedRecordNames.Any())
                {
                    foreach (var record in ChoiceList.Records.Where(item => item.RecordType == RecordType.GroupByField))
                    {
                        if (record is GroupByRecord groupRecord && groupRecord.Description != null)
                        {
                            //Do a 'starts with' check -  
                            //because when expanded the record would have "General Info (5)", but the cached record's name is "General Info"
                            groupRecord.IsExpanded = _cachedRecordNames.Any(g => groupRecord.Description.StartsWith(g));
                        }
                    }
                }
                else
                {
                    ChoiceList.Records.CollapseAll(true);
                }
            }
        }
    }
}
