/*
 * Contract for a control exposing its data grid, width, ribbon-style and deferred-scrolling
 * switches.
 */
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls
{
	public interface IDataGridControl
	{
		XamDataGrid DataGrid { get; }

		double ActualWidth { get; }

		bool UseRibbonStyle { get; set; }

		bool DeferredScrolling { get; set; }
	}
}
