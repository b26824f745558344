/*
 * On a right-click on a field's column label, clears the grid's selected cells, fields and
 * records. It then selects that field's cell in every data record of the presenter's Records
 * collection.
 */
using System.Linq;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IGGrid
{
    public class XamDataGridSelectFieldOnLabelRightClick : Behavior<LabelPresenter>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseRightButtonDown += SelectFieldOnMouseRightClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseRightButtonDown -= SelectFieldOnMouseRightClick;
        }

        private void SelectFieldOnMouseRightClick(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.DataPresenter.SelectedItems.Cells.Clear();
            AssociatedObject.DataPresenter.SelectedItems.Fields.Clear();
            AssociatedObject.DataPresenter.SelectedItems.Records.Clear();

            var selectedCells = new System.Collections.Generic.List<Cell>();

            // Only records directly in Records are scanned; entries that are not DataRecords, such
            // as group rows, are skipped.
            foreach(var record in AssociatedObject.DataPresenter.Records)
            {
                var dataRecord = record as DataRecord;
                if (dataRecord == null)
                    continue;

                // Cells are matched to the label by field name rather than by Field instance.
                var cell = dataRecord.Cells.FirstOrDefault(c => c.Field.Name == AssociatedObject.Field.Name);
                if (cell != null)
                    selectedCells.Add(cell);
            }

            if(selectedCells.Any())
            {
                // The event is marked handled only when cells were found. Otherwise the
                // right-click carries on, with the earlier selection already cleared.
                e.Handled = true;
                AssociatedObject.Dispatcher.Invoke(() =>
                {
                    AssociatedObject.DataPresenter.SelectedItems.Cells.AddRange(selectedCells.ToArray());
                });
            }
        }
    }
}
