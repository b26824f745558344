/*
 * Supplies the drag data for a drag started from a record. The owning grid is looked up on the
 * first drag start and cached. GetDragData then reads the grid's current selection: the selection
 * of an enclosing IDragDropDataRowGrid when it has any items, otherwise the data items of selected
 * records and of records owning selected cells.
 */
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.UiCore.Interfaces;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDropNew;

/// <summary>
/// Might not work for grid-header-records
/// </summary>
public class RecordSelectedItemsDragBehavior : DragBehaviorBase
{
    private DataPresenterBase _sourceGrid;

    protected override object GetDragData()
    {
        return GetSelectedRecords();
    }

    protected override void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
    {
        // Looked up only once; if the associated element is not a RecordPresenter it stays null
        // and every drag carries an empty list.
        if (_sourceGrid == null)
        {
            _sourceGrid = GetSourceDataGrid();
        }

        base.OnAssociatedObjectDragStart(sender, e);
    }

    private IEnumerable<object> GetSelectedRecords()
    {
        if (_sourceGrid != null)
        {
            // XamGridNew has their own drag drop interface to handle this for use on dashboards.
            // Otherwise LayoutPanel DragDrop stops working after running
            // a few dashboards.

            if (Utilities.Utilities.FindAncestor(typeof(IDragDropDataRowGrid), _sourceGrid) is IDragDropDataRowGrid gridInterface &&
                gridInterface.SelectedItems.Count > 0)
            {
                return gridInterface.SelectedItems.Values;
            }

            // A record with several selected cells yields one entry here after Distinct.
            var cellRecords = _sourceGrid.SelectedItems.Cells.Cast<Cell>().Select(x => x.Record).Distinct();

            // Selected records and cell-owning records are merged, ordered by Index, then
            // deduplicated by data item. For example, records at index 3 and 1 selected, plus a
            // selected cell in record 3, give the items of record 1 then record 3, each once.
            return _sourceGrid.SelectedItems.Records.Cast<DataRecord>().Concat(cellRecords).OrderBy(record => record.Index)
                    .Select(x => x.DataItem).Distinct().ToList();
        }

        return new List<object>();
    }

    private DataPresenterBase GetSourceDataGrid()
    {
        var recordPresenter = AssociatedObject.AssociatedObject as RecordPresenter;

        if (recordPresenter == null)
        {
            return null;
        }

        return recordPresenter.DataPresenter;
    }
}
