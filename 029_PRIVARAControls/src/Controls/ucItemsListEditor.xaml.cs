/*
 * Code-behind that links an Infragistics data grid named ItemsGrid to an ItemsListEditorViewModel
 * held as the DataContext. Setting ViewModel gives the view model a callback for editing the last
 * row and applies its visibility to a Value column. Because the grid's fields exist only once it
 * has loaded, that visibility is applied both here and on the grid's Loaded event. Selection
 * changes are copied back to the view model as CustomListItem lists.
 */
using System.Linq;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls
{
    public partial class ucItemsListEditor : UserControl
    {
        public ucItemsListEditor()
        {
            InitializeComponent();
        }

        public ItemsListEditorViewModel ViewModel
        {
            get { return DataContext as ItemsListEditorViewModel; }

            set
            {
                DataContext = value;
                if (value == null)
                    return;
                // Lets the view model start an edit in the grid without holding a reference to it.
                value.EditAction = EnterEditModeAction;
                SetValueFieldVisibility();
            }
        }

        private void EnterEditModeAction()
        {
            if (!ItemsGrid.Records.Any())
                return;
            var record = ItemsGrid.Records[ItemsGrid.Records.Count - 1] as DataRecord;
            if (record == null)
                return;
            // The Display cell is made active first because StartEditMode edits whichever cell is
            // active.
            record.Cells["Display"].IsActive = true;
            ItemsGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

        }

        private void OnSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // Records that are not DataRecords, or whose item is not a CustomListItem, are
            // dropped.
            ViewModel.SelectedItems = ItemsGrid.SelectedItems.OfType<DataRecord>()
                .Where(dataRecord => dataRecord.DataItem is CustomListItem)
                .Select(dataRecord => (CustomListItem)dataRecord.DataItem)
                .ToList();

        }

        private void OnEditModeEnded(object sender, EditModeEndedEventArgs e)
        {
            // After an edit, the edited row becomes the active record and the only selected one.
            ItemsGrid.ActiveRecord = e.Cell.Record;
            ItemsGrid.SelectedItems.Records.Clear();
            e.Cell.Record.IsSelected = true;
            
        }


        private void OnItemsGridLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SetValueFieldVisibility();
        }

        private void SetValueFieldVisibility()
        {
            if (!IsLoaded)
                return;
            if (ItemsGrid.FieldLayouts.Count == 0)
                return;
            // Returns early when the first layout has no Value field, so the indexer below is
            // never given a missing name.
            if (ItemsGrid.FieldLayouts[0].Fields.All(c => c.Name != "Value"))
                return;
            ItemsGrid.FieldLayouts[0].Fields["Value"].Visibility = ViewModel.ValueVisibility;
        }
    }
}
