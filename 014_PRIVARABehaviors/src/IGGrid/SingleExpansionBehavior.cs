/*
 * Keeps at most one record of the attached field layout expanded through this behavior. When a
 * record of that layout starts expanding, the previously remembered record is collapsed and the
 * new one is remembered. Expandable field records and records of other layouts are ignored. If the
 * layout has no data presenter when the behavior attaches, no handler is subscribed.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace PRIVARA.Behaviors.IGGrid
{
    public class SingleExpansionBehavior : BehaviorBase<FieldLayout>
    {
        private DataPresenterBase _grid;
        private Record _expandedRecord;

        protected override void OnAttached()
        {
            base.OnAttached();

            _grid = AssociatedObject.DataPresenter;
            if (_grid == null)
                return;

            _grid.RecordExpanding += GridRecordExpanding;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_grid != null)
                _grid.RecordExpanding -= GridRecordExpanding;
        }

        private void GridRecordExpanding(object sender, RecordExpandingEventArgs e)
        {
            if (e.Record.FieldLayout != AssociatedObject || e.Record is ExpandableFieldRecord)
                return;

            if (_expandedRecord != null)
                _expandedRecord.IsExpanded = false;

            _expandedRecord = e.Record;
        }
    }
}
