/*
 * Hides, rather than removes, the grid record holding the clicked button. The click walks up to
 * the enclosing DataRecordPresenter and requires its data item to be a DataRowView. If the row is
 * not detached, the record's visibility is collapsed. The underlying DataRow is left unchanged by
 * this code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System.Data;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.Reports
{
    public class ReportTableDeleteBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += AssociatedObjectClick;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= AssociatedObjectClick;
        }
        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject.GetAncestorByType<DataRecordPresenter>() is not { } presenter)
            {
                return;
            }

            if (presenter.DataRecord.DataItem is not DataRowView dataRow)
            {
                return;
            }

            // A detached row is no longer in its table, so nothing is hidden for it.
            if (dataRow.Row.RowState == DataRowState.Detached)
            {
                return;
            }

            presenter.DataRecord.Visibility = Visibility.Collapsed;
        }
    }
}
