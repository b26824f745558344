/*
 * A WPF control that edits tabular data in an Infragistics XamDataGrid, bound to the shared
 * GridEditorViewModel singleton. The constructor sets that singleton as the DataContext and then
 * initializes it, and Dispose detaches the grid behaviors, kills the singleton and clears the
 * DataContext. Grid delete commands are routed to the view model rather than handled by the grid,
 * and the select-all handler replaces any mixed selection with only data records.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors.Events;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Controls
{
    public partial class UcGridEditor : IFormBuilderComponent
    {
        public UcGridEditor()
        {
            // This call is required by the designer.
            InitializeComponent();
            
            // Every instance of this control binds to the same view model instance, and Initialize
            // runs only after it becomes the DataContext.
            GridEditorViewModel gridEditorViewModel = GridEditorViewModel.Instance;
            DataContext = gridEditorViewModel;
            gridEditorViewModel.Initialize();
        }

        ControlTemplate IFormBuilderComponent.Template
        {
            get { return Template; }
            set { Template = value; }
        }

        /// <summary>
        /// Behaviors are detached from the grid before the view model is killed, and only then is
        /// the binding source cleared.
        /// </summary>
        public void Dispose()
        {
            DialogWindow.DetachBehaviors(GridEditorDataGrid);
            GridEditorViewModel.Instance.Kill();
            DataContext = null;
        }

        public void OnFormDeactivated()
        {
        }

        private void OnDataGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // Every item gets the first field layout, whatever its type.
            e.FieldLayout = GridEditorDataGrid.FieldLayouts[0];
        }

        private void OnDataGridExecutingCommand(object sender, ExecutingCommandEventArgs e)
        {
            if (e.Command == DataPresenterCommands.DeleteSelectedDataRecords)
            {
                // Remove selected records from our ItemsSource.
                if (GridEditorDataGrid.SelectedItems.Records.Count > 0)
                {
                    List<DataRow> rowsToRemove = new List<DataRow>();
                    foreach (Record gridRecord in GridEditorDataGrid.SelectedItems.Records)
                    {
                        // Only data records backed by a DataRowView are collected, so other
                        // selected record kinds are skipped. The list can therefore be empty and
                        // still be passed on.
                        if (gridRecord is DataRecord dataRecord && dataRecord.DataItem is DataRowView dataRowView)
                        {
                            rowsToRemove.Add(dataRowView.Row);
                        }
                    }

                    GridEditorViewModel.Instance.RemoveSelectedCases(rowsToRemove);
                }

                // Cancel this command so the XamDataGrid doesn't think it needs to delete these records itself.
                e.Cancel = true;
            }
        }

        void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Abort if there are no records.
            if (!GridEditorDataGrid.Records.Any())
            {
                return;
            }

            // Clear any existing selections.
            GridEditorDataGrid.SelectedItems.Cells.Clear();
            GridEditorDataGrid.SelectedItems.Fields.Clear();
            GridEditorDataGrid.SelectedItems.Records.Clear();

            // Select all DataRecords.
            var selectedItems = GridEditorDataGrid.SelectedItems.Records;
            // OfType keeps only DataRecord entries from the grid's top-level Records, typed as
            // Record[] to suit AddRange.
            Record[] dataRecords = GridEditorDataGrid.Records.OfType<DataRecord>().ToArray();
            selectedItems.AddRange(dataRecords);

            // Put focus on XamDataGrid so that we get keyboard input.
            GridEditorDataGrid.Focus();
        }
    }
}
