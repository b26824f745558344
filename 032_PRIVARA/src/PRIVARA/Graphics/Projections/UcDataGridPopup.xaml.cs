/*
 * Shows a second data grid in a popup over a target grid and opens it when the target is clicked.
 * A mouse press inside a target grid with three or more records opens the popup, unless the press
 * is on a scroll bar or inside a LinkedDateButton. Before opening, the popup grid takes the
 * target's vertical scroll offset, and the matching cell is then put into edit mode. On close, the
 * offset is copied back to the target.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Controls;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics.Projections
{
	/// <summary>
	/// Interaction logic for UcDataGridPopup.xaml
	/// </summary>
	public partial class UcDataGridPopup : Popup
	{
		/// <summary>
		/// Setting a target hooks its PreviewMouseDown; the popup grid is read only when the popup
		/// opens, closes or activates a cell.
		/// </summary>
		public static readonly DependencyProperty TargetDataGridSegmentProperty = DependencyProperty.Register("TargetDataGridSegment", typeof(IDataGridControl), typeof(UcDataGridPopup), new PropertyMetadata(null, OnTargetDataGridSegmentChanged));
		public static readonly DependencyProperty PopupDataGridSegmentProperty = DependencyProperty.Register("PopupDataGridSegment", typeof(IDataGridControl), typeof(UcDataGridPopup), new PropertyMetadata(null));

		public UcDataGridPopup()
		{
			InitializeComponent();
		}

		public IDataGridControl TargetDataGridSegment
		{
			get { return (IDataGridControl)GetValue(TargetDataGridSegmentProperty); }
			set { SetValue(TargetDataGridSegmentProperty, value); }
		}

		public IDataGridControl PopupDataGridSegment
		{
			get { return (IDataGridControl)GetValue(PopupDataGridSegmentProperty); }
			set { SetValue(PopupDataGridSegmentProperty, value); }
		}

		private static void OnTargetDataGridSegmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var popup = o as UcDataGridPopup;
			if (popup == null)
				return;

			popup.InitializeTargetDataGridSegment(e.NewValue);
		}

		private void InitializeTargetDataGridSegment(object target)
		{
			var el = target as FrameworkElement;
			if (el == null)
				return;

			// This is a preview event, so the popup opens before the target grid handles the press
			// itself.
			el.PreviewMouseDown += OnTargetDataGridMouseDown;
		}

		private void OnTargetDataGridMouseDown(object sender, MouseButtonEventArgs e)
		{
			DependencyObject original = e.OriginalSource as DependencyObject;
			if (original == null)
				return;

			// The press source is either the grid itself or an element inside it; presses inside a
			// LinkedDateButton are left to that button.
			var dg = original as XamDataGrid;
			if (dg == null)
			{
				// Prevent a LinkedDateButton from starting the popup edit
				if (original.GetAncestorByType<LinkedDateButton>() != null)
					return;

				dg = original.GetAncestorByType<XamDataGrid>();
			}

			// Grids with two or fewer records never open the popup.
			if (dg == null || dg.Records.Count <= 2)
				return;

			if (original.GetAncestorByType<ScrollBar>() != null)
				return;

			var cell = original.GetAncestorByType<CellValuePresenter>();
			// Queued at Loaded priority, so the cell is activated after this handler has opened
			// the popup below.
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (DispatcherOperationCallback)delegate (object arg)
			{
				ActivatePopupCell(cell);
				return null;
			}, null);

			// The popup grid starts at the target's vertical offset, so it shows the same rows;
			// OnDataGridPopupClosed copies the offset back.
			SyncDataGrids(TargetDataGridSegment.DataGrid, PopupDataGridSegment.DataGrid);
			DataGridPopup.IsOpen = true;
		}

		private void OnDataGridPopupClosed(object sender, EventArgs e)
		{
			SyncDataGrids(PopupDataGridSegment.DataGrid, TargetDataGridSegment.DataGrid);
		}

		private void SyncDataGrids(XamDataGrid fromDataGrid, XamDataGrid toDataGrid)
		{
			// Does nothing unless both grids and their scroll info exist, and only the vertical
			// offset is copied.
			if (fromDataGrid == null || toDataGrid == null || fromDataGrid.ScrollInfo == null || toDataGrid.ScrollInfo == null)
				return;

			double verticalOffset = fromDataGrid.ScrollInfo.VerticalOffset;
			toDataGrid.ScrollInfo.SetVerticalOffset(verticalOffset);
		}

		private void ActivatePopupCell(CellValuePresenter cell)
		{
			try
			{
				// The pressed cell is matched by record index and field index, and both are
				// bounds-checked against the popup grid before activation and StartEditMode.
				if (cell != null && PopupDataGridSegment != null && PopupDataGridSegment.DataGrid != null
					&& cell.Record.Index < PopupDataGridSegment.DataGrid.Records.Count)
				{
					var record = PopupDataGridSegment.DataGrid.Records[cell.Record.Index] as DataRecord;
					if (record != null && cell.Field.Index < record.Cells.Count)
					{
						PopupDataGridSegment.DataGrid.ActiveCell = record.Cells[cell.Field.Index];
						PopupDataGridSegment.DataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
					}
				}
			}
			catch { }
		}

		private CustomPopupPlacement[] OnDataGridSegmentPopup(Size popupSize, Size targetSize, Point offset)
		{
			// Offers two placements, both at the target's origin: first with a horizontal primary
			// axis, then with a vertical one.
			CustomPopupPlacement placement = new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Horizontal);

			return new CustomPopupPlacement[] { placement, new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical) };
		}
	}
}
