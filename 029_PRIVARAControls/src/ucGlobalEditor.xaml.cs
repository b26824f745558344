/*
 * Code-behind for the global editor control, bound to the shared GlobalEditorViewModel singleton,
 * which it initializes on construction and kills on Dispose after detaching dialog behaviors from
 * its four child controls. Selected items in ItemsList can be dragged out as a list of
 * TreeItemViewModel with a copy effect, or double-clicked to add a leaf item as a field. The
 * editor grid's delete command is intercepted: the DataRows behind the selected records go to the
 * view model's removal routine, and the grid's own delete is always cancelled. Deactivating the
 * form commits any pending cell edit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.GlobalEditor;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucGlobalEditor.xaml
    /// </summary>
    public partial class UcGlobalEditor : ISearchableFormComponent
    {

        public UcGlobalEditor()
        {
            InitializeComponent();
            // Every UcGlobalEditor binds to this same singleton instance; Dispose later clears the
            // binding and calls Kill on it.
            DataContext = GlobalEditorViewModel.Instance;
            GlobalEditorViewModel.Instance.Initialize();
        }

        public void Dispose()
        {
            DialogWindow.DetachBehaviors(ItemsList);
            DialogWindow.DetachBehaviors(ExcludedRowGrid);
            DialogWindow.DetachBehaviors(TreeView1);
            DialogWindow.DetachBehaviors(GlobalEditorGrid);

            // Clearing DataContext first detaches the bindings from the view model before Kill
            // runs on it.
            DataContext = null;
            GlobalEditorViewModel.Instance.Kill();
        }

        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        #region Drag and Drop

        private void StartDragging(object sender, MouseButtonEventArgs e)
        {
            // On a double click the second press has ClickCount 2, so no drag starts and the
            // DoubleClick handler adds the item instead.
            if (e.ClickCount > 1)
                return;

            // The drag runs from a queued Render-priority callback, so SelectedItems is read after
            // the current mouse handling has finished and the click has had its chance to change
            // the selection.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(() =>
            {
                if (ItemsList.SelectedItems.Records.Count <= 0)
                    return;

                // OfType skips records that are not DataRecords; a DataItem that is not a
                // TreeItemViewModel becomes a null entry in the list.
                var items = ItemsList.SelectedItems.Records.OfType<DataRecord>().Select(rec => rec.DataItem as TreeItemViewModel).ToList();

                // The drag payload is the List<TreeItemViewModel> itself, so a drop target reads
                // it back under that type.
                DragDrop.DoDragDrop((DependencyObject)sender, items, DragDropEffects.Copy);
            }));
        }

        private void DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Get the selected tree item.
            var treeViewItem = (sender as DataRecordCellArea)?.Record.DataItem as TreeItemViewModel;
            // Only leaf items are added; a parent item, or a sender that is not a
            // DataRecordCellArea, returns without effect.
            if (treeViewItem == null || treeViewItem.HasChildren)
                return;

            GlobalEditorViewModel.Instance.AddField(treeViewItem);
        }

        #endregion

        /// <summary>
        /// Committing the active record here writes an edit the user has not yet left before the
        /// form goes inactive.
        /// </summary>
        public void OnFormDeactivated()
        {
            //force save the edits
            GlobalEditorGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }

        #region Command Behaviors

        /// <summary>
        /// Only the grid's delete-selected-records command is handled; every other command passes
        /// through untouched.
        /// </summary>
        private void OnCasesDataGridExecutingCommand(object sender, ExecutingCommandEventArgs e)
        {
            // Determine what the command is
            if (e.Command != DataPresenterCommands.DeleteSelectedDataRecords)
                return;

            // Because the finally block cancels the command on every path, the grid never deletes
            // records itself, even when nothing is selected or removal throws; rows leave only
            // through the view model.
            try
            {
                var selectedCount = GlobalEditorGrid.SelectedItems.Records.Count; // Get the number of selected items
                if (selectedCount == 0) // If nothing is selected, exit
                {
                    return;
                }

                // Capacity is the selected count, but only records backed by a DataRowView are
                // collected; with three selected records where one is not a DataRecord, two
                // DataRows are passed on.
                var selectedRows = new List<System.Data.DataRow>(selectedCount);
                foreach (Record rec in GlobalEditorGrid.SelectedItems.Records)
                {
                    var dataRecord = rec as DataRecord;
                    if (dataRecord != null)
                    {
                        var dataRowView = dataRecord.DataItem as System.Data.DataRowView;
                        if (dataRowView != null)
                        {
                            selectedRows.Add(dataRowView.Row);
                        }
                    }
                }

                if (selectedRows.Any())
                {
                    GlobalEditorViewModel.Instance.RemoveSelectedCases(selectedRows); // Call the delete routine
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from collecting or removing rows are logged and not rethrown, so they
                // never escape the command handler.
                LogCl.Instance.GuiLogMsg(ex.ExceptionInfo());
            }
            finally
            {
                e.Cancel = true; // when deleting, cancel so nothing happens
                e.Handled = true; // mark as handled
            }
        }

        /// <summary>
        /// Every item uses the first field layout of the grid.
        /// </summary>
        private void GlobalEditorGrid_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // FieldLayouts must hold at least one layout, or this indexer throws.
            e.FieldLayout = GlobalEditorGrid.FieldLayouts[0];
        }

        #endregion
    }
}
