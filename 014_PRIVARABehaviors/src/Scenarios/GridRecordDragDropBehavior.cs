/*
 * Cancels a record drag when the grid's selection includes the record at Index 0 of the layout
 * keyed "Groups", and otherwise hands the drag to the base behavior. The grid is located on first
 * use.
 */
using Infragistics.Windows.DataPresenter;
using System.Linq;
using PRIVARA.Behaviors.DragDrop;

namespace PRIVARA.Behaviors.Scenarios
{
	public class GridRecordDragDropBehavior : XamDataGridRecordDragBehavior
	{
		private const string FieldLayoutKey = "Groups";

		protected override void OnAssociatedObjectDragStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
		{
			// If the grid still cannot be found, the check is skipped and the base behavior
			// handles the drag.
			if (this.DataGrid == null)
				this.FindDataGrid();

			if (this.DataGrid != null)
			{
				// For example, selecting Groups records 0 and 3 cancels the drag, while selecting
				// only record 3 lets it proceed.
				if (this.DataGrid.SelectedItems.Records
					.Cast<Record>()
					.Any(record => record.FieldLayout.Key.ToString() == FieldLayoutKey && record.Index == 0))
				{
					e.Cancel = true;
					return;
				}
			}

			base.OnAssociatedObjectDragStart(sender, e);
		}
	}
}
