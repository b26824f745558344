/*
 * Attached properties that change how an Infragistics XamDataGrid handles the keyboard, plus one
 * that ties an element's maximum width to another element's width. SkipNonEdit and AutoEdit
 * subscribe static handlers to grid events when set to true and unsubscribe them when set to
 * false, so the handlers keep no per-grid state beyond the grid passed as sender. RelationalWidth
 * carries a RelationalWidthSetting whose Sender is filled in by the property's metadata callback.
 */
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows;
using System.Windows.Input;

namespace PRIVARA.Controls.Classes
{
	public static class ExtendedProperties
	{
		public static readonly DependencyProperty SkipNonEditProperty = DependencyProperty.RegisterAttached("SkipNonEdit", typeof(bool), typeof(ExtendedProperties),
				new FrameworkPropertyMetadata(false, OnSkipNonEditChanged));

        /// <summary>
        /// Shared by every grid. It is set while this code issues its own command, so the
        /// ExecutedCommand raised by that nested call returns at once instead of recursing.
        /// </summary>
        static bool _handingTabAction;

		public static void SetSkipNonEdit(XamDataGrid element, bool value)
		{
			element.SetValue(SkipNonEditProperty, value);
		}

		public static bool GetSkipNonEdit(XamDataGrid element)
		{
			return (bool)element.GetValue(SkipNonEditProperty);
		}

		private static void OnSkipNonEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamDataGrid uc = d as XamDataGrid;
			if (uc == null) return;

			if (e.NewValue is bool && ((bool)e.NewValue))
				uc.ExecutedCommand += XamGridExecutedCommand;
			else
				uc.ExecutedCommand -= XamGridExecutedCommand;
		}

		private static void XamGridExecutedCommand(object sender, Infragistics.Windows.Controls.Events.ExecutedCommandEventArgs e)
		{
			if (_handingTabAction)
				return;

			if (e.Command != DataPresenterCommands.CellNextByTab && e.Command != DataPresenterCommands.CellPreviousByTab)
				return;

			var grid = sender as XamDataGrid;
			if (grid == null)
				return;
			if (grid.ActiveCell == null)
				return;

            _handingTabAction = true;
			// When a forward tab reaches a cell whose field does not allow editing, the grid tabs
			// again, so read-only cells are passed over; an editable cell is put into edit mode.
			if (e.Command == DataPresenterCommands.CellNextByTab)
				grid.ExecuteCommand(!grid.ActiveCell.Field.AllowEditResolved ? DataPresenterCommands.CellNextByTab : DataPresenterCommands.StartEditMode);
			// Backward tabbing reads the field's own AllowEdit setting rather than the resolved
			// value. Only an explicit false skips the cell, and an unset (null) setting starts
			// editing.
			if (e.Command == DataPresenterCommands.CellPreviousByTab)
				grid.ExecuteCommand(grid.ActiveCell.Field.Settings.AllowEdit == false ? DataPresenterCommands.CellPreviousByTab : DataPresenterCommands.StartEditMode);
            _handingTabAction = false;
		}

		public static readonly DependencyProperty AutoEditProperty = DependencyProperty.RegisterAttached("AutoEdit", typeof(bool), typeof(ExtendedProperties),
				new FrameworkPropertyMetadata(false, OnAutoEditChanged));

		public static void SetAutoEdit(XamDataGrid element, bool value)
		{
			element.SetValue(AutoEditProperty, value);
		}

		public static bool GetAutoEdit(XamDataGrid element)
		{
			return (bool)element.GetValue(AutoEditProperty);
		}

		private static void OnAutoEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamDataGrid uc = d as XamDataGrid;
			if (uc == null) return;

			if (e.NewValue is bool && ((bool)e.NewValue))
				uc.PreviewKeyDown += GridPreviewKeyDown;
			else
				uc.PreviewKeyDown -= GridPreviewKeyDown;
		}

		private static void GridPreviewKeyDown(object sender, KeyEventArgs e)
		{
			var dataGrid = (XamDataGrid)sender;
			if (dataGrid.ActiveCell == null)
				return;

			// Pressing Enter while editing first moves to the cell below, and the next line then
			// starts editing there.
			if (e.Key == Key.Return && dataGrid.ActiveCell.IsInEditMode)
				dataGrid.ExecuteCommand(DataPresenterCommands.CellBelow);

			// Runs on every key press that reaches the grid while a cell is active, not only on
			// editing keys.
			dataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

			// to avoid a ! beep
			if (e.Key == Key.F2)
				e.Handled = true;
		}

        public static readonly DependencyProperty RelationalWidthProperty = DependencyProperty.RegisterAttached("RelationalWidth", typeof(RelationalWidthSetting), typeof(ExtendedProperties),
            new FrameworkPropertyMetadata(null, OnRelationalWidthChanged));

        static object OnRelationalWidthChanged(DependencyObject d, object basevalue)
        {
            var element = d as FrameworkElement;
            if (element != null)
            {
                var rws = basevalue as RelationalWidthSetting;
                if (rws != null)
                    rws.Sender = element;
            }
            // The value is returned unchanged. The only effect is recording the element as Sender,
            // so the width handler knows which element to limit.
            return basevalue;
        }

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.DependencyObject))]
        public static void SetRelationalWidth(DependencyObject element, RelationalWidthSetting value)
        {
            element.SetValue(RelationalWidthProperty, value);

            // Each time Element resizes, Sender's MaxWidth becomes Element's width plus Offset;
            // for a 400-wide element and an Offset of -30, the limit is 370. SetValue runs first
            // so the metadata callback has filled Sender before this handler can fire.
            value.Element.SizeChanged += (s, o) => value.Sender.MaxWidth = value.Element.ActualWidth + value.Offset;
        }

        public static RelationalWidthSetting GetRelationalWidth(FrameworkElement element)
        {
            return (RelationalWidthSetting)element.GetValue(RelationalWidthProperty);
        }
    }

    public class RelationalWidthSetting
    {
        public FrameworkElement Sender { get; set; }
        public FrameworkElement Element { get; set; }

        public double Offset { get; set; }
    }
}
