/*
 * Sets the caption of each group-by row, as records are initialized, to the text of its grouped
 * value. A null value gives an empty caption.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class GroupByValueBehavior : Behavior<XamDataGrid>
    {
        #region Behavior Events

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.InitializeRecord += OnAssociatedObjectInitializeRecord;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.InitializeRecord -= OnAssociatedObjectInitializeRecord;
        }

        #endregion // Behavior Events

        private void OnAssociatedObjectInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Records other than group-by rows are left unchanged.
            if (!(e.Record is GroupByRecord groupByRecord))
                return;

            // ToString on the group value produces the caption, so the value's own string form is
            // what the row shows.
            groupByRecord.Description = groupByRecord.Value != null ? groupByRecord.Value.ToString() : string.Empty;
        }
    }
}
