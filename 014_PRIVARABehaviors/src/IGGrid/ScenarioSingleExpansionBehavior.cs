using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace PRIVARA.Behaviors.IGGrid;

/// <summary>
/// Used to ensure previous expanded record is collapsed when a new record is expanded <br />
/// Except for first record, as expanding that will collapse the second record <br />
/// Used in Data Source management since the number of columns change between Scenario expansions
/// </summary>
public class ScenarioSingleExpansionBehavior : BehaviorBase<FieldLayout>
{
    private DataPresenterBase _grid;
    private Record _expandedRecord;

    protected override void OnAttached()
    {
        base.OnAttached();
        _grid = AssociatedObject.DataPresenter;

        if (_grid == null)
        {
            return;
        }

        _grid.RecordExpanding += GridRecordExpanding;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (_grid == null)
        {
            return;
        }

        _grid.RecordExpanding -= GridRecordExpanding;
    }

    private void GridRecordExpanding(object sender, RecordExpandingEventArgs e)
    {
        // Expandable field records are neither tracked nor collapsed.
        if (e.Record is ExpandableFieldRecord)
        {
            return;
        }

        // The first record takes no part unless it is at nesting depth 2. It neither collapses the
        // tracked record nor replaces it.
        if (e.Record.Index == 0 && e.Record.NestingDepth != 2)
        {
            return;
        }

        //collapse previous expanded record
        if (_expandedRecord != null)
        {
            //only applies to portfolio records
            if (e.Record.ParentDataRecord?.Cells["Text"].Value.ToString() != "PORTFOLIOS")
            {
                return;
            }

            _expandedRecord.IsExpanded = false;
        }

        _expandedRecord = e.Record;
    }
}
