/*
 * On double-click, reads the grid's active data item as a DataRowView and moves the current case
 * to the id held in that row's second column through CurrentCaseCl.Instance. The handler is
 * subscribed on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;
using Infragistics.Windows.DataPresenter;
using System.Windows.Input;
using PRIVARA.ViewModels.ViewModels;
using System.Data;

namespace PRIVARA.Behaviors.Scenarios
{
	public class ScenarioCaseDoubleClickBehavior : BehaviorBase<XamDataGrid>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(OnDoubleClick);
		}

		protected void OnDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var grid = (XamDataGrid)sender;

			if (grid == null)
				return;

			if (grid.ActiveDataItem != null)
			{
				var drv = (DataRowView)grid.ActiveDataItem;
				// Takes column index 1 of the row, cast to int, so the column order of the bound
				// table decides which value is used. For example, a row ("A", 42, ...) leads to
				// MoveToCaseById(42).
				var id = (int)drv.Row.ItemArray[1];
				CurrentCaseCl.Instance.MoveToCaseById(id);
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.MouseDoubleClick -= new System.Windows.Input.MouseButtonEventHandler(OnDoubleClick);
		}
	}
}
