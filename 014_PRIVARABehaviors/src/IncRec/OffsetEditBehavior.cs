/*
 * Stops edit mode from starting on the Offset cell of any DataRowViewModel row whose LinkLevel
 * column equals 3, while other cells and other row types edit normally. The LinkLevel value must
 * be stored as a short for the cast to succeed.
 */
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels.Flyout;

namespace PRIVARA.Behaviors.IncRec
{
    public class OffsetEditBehavior: Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.EditModeStarting += AssociatedObjectEditModeStarting;
        }

        private void AssociatedObjectEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (e.Cell.Field.Name != "Offset")
            {
                return;
            }

            if (!(e.Cell.Record.DataItem is DataRowViewModel dataItem))
            {
                return;
            }

            if ((short)dataItem.Row["LinkLevel"] == 3)
            {
                e.Cancel = true;
            }
        }
    }
}
