using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Behaviors.DragDrop
{
    /// <summary>
    /// Implements drag-and-drop functionality for records (rows) in an Infragistics XamDataGrid.
    /// Supports any command interface, for passing operation parameters to the Drop() command and specifying
    /// a target for the drop operation.
    /// </summary>
    /// <remarks>This class can be used by setting it as attached behavior in the XAML of your view.</remarks>
    public class XamDataGridRecordDragBehavior : XamDataGridDragRecordBehaviorBase
    {
        private const string RecordDragIndicatorName = "DragIndicator";

        private DataRecordPresenter _currentRecordPresenter;
        private DropCommandParameter _currentData;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragEnter += AssociatedObjectDragEnter;
            AssociatedObject.DragLeave += AssociatedObjectDragLeave;
            AssociatedObject.Drop += AssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragEnter -= AssociatedObjectDragEnter;
            AssociatedObject.DragLeave -= AssociatedObjectDragLeave;
            AssociatedObject.Drop -= AssociatedObjectDrop;
        }

        /// <summary>
        /// Set up the drag.
        /// </summary>
        protected override void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            // The grid must be known before the base collects the selected records from it.
            if (DataGrid == null)
            {
                FindDataGrid();
            }

            base.OnAssociatedObjectDragStart(sender, e);
            
            // The popup is repositioned once its template has loaded; see DragPopupOpened.
            Popup popup = DragDropManager.DragPopup as Popup;
            if (popup == null)
            {
                return;
            }

            popup.Opened += DragPopupOpened;
        }

        /// <summary>
        /// Check drag target - is it a row in the grid?
        /// </summary>
        protected virtual void AssociatedObjectDragEnter(object sender, DragDropCancelEventArgs e)
        {
            if (!VerifyChannel(e))
            {
                return;
            }

            // row was the drop target
            if (e.DropTarget.GetType() != typeof(DataRecordPresenter))
            {
                return;
            }

            _currentRecordPresenter = e.DropTarget as DataRecordPresenter;
            if (_currentRecordPresenter == null)
            {
                return;
            }

            // Set up the context.
            object dp = _currentRecordPresenter.DataPresenter.DataContext;
            SetContext(dp);

            // Build the parameter set
            DropCommandParameter data = new DropCommandParameter();

            DropTarget tgt = DragDropManager.GetDropTarget(_currentRecordPresenter);
            // Data rows and header rows accept drops; other record types such as groups are marked
            // as not drop targets.
            bool isDropTarget = _currentRecordPresenter.Record.RecordType == RecordType.DataRecord || _currentRecordPresenter.IsHeaderRecord;
            if (tgt != null)
            {
                tgt.IsDropTarget = isDropTarget;
            }

            if (isDropTarget)
            {
                DataRecord dr = _currentRecordPresenter.Record as DataRecord;
                if (dr != null || _currentRecordPresenter.IsHeaderRecord)
                {
                    // Inserting after the target row: dropping onto the row with DataItemIndex 4
                    // gives InsertIndex 5.
                    int index = (dr != null) ? dr.DataItemIndex + 1 : 0;

                    // Special case for dragging onto the header record
                    if (_currentRecordPresenter.IsHeaderRecord)
                    {
                        data.OnHeader = true;
                        // A header drop inserts at position 0, and the target becomes the data
                        // record the header is attached to, which may be null.
                        index = 0;
                        dr = ((HeaderRecord)_currentRecordPresenter.Record).AttachedToRecord as DataRecord;
                    }

                    IList<object> records = e.Data as IList<object>;
                    if (records != null)
                    {
                        data.InsertIndex = index;
                        // With an empty or non-list payload, the parameter is left with its
                        // defaults but is still passed to CanExecute.
                        data.TargetObject = (dr != null) ? dr.DataItem : null;
                        data.DroppedItems = records;
                    }
                }
            }

            if (DragDropCommand == null)
            {
                return;
            }

            // The command's CanExecute decides whether the cursor shows a drop as allowed.
            e.OperationType = DragDropCommand.CanExecute(data) ? DropOperationType : OperationType.DropNotAllowed;

            Border bd = (_currentRecordPresenter.Template.FindName(RecordDragIndicatorName, _currentRecordPresenter) as Border);
            if (bd != null)
            {
                // The template's DragIndicator border shows only for Move drops.
                bd.Visibility = e.OperationType == OperationType.Move ? Visibility.Visible : Visibility.Collapsed;
            }
            // Stored so the drop handler executes with the same parameter CanExecute approved.
            _currentData = data;
        }

        /// <summary>
        /// All done - clean up
        /// </summary>
        protected virtual void AssociatedObjectDragLeave(object sender, DragDropEventArgs e)
        {
            if (!VerifyChannel(e))
            {
                return;
            }

            if (_currentRecordPresenter == null)
            {
                return;
            }

            Border bd = (_currentRecordPresenter.Template.FindName(RecordDragIndicatorName, _currentRecordPresenter) as Border);
            if (bd != null)
            {
                bd.Visibility = Visibility.Collapsed;
            }

            _currentRecordPresenter = null;
        }

        /// <summary>
        /// Do the actual drop command.
        /// </summary>
        protected virtual void AssociatedObjectDrop(object sender, DropEventArgs e)
        {
            try
            {
                // DropNotAllowed here reflects the result of the last CanExecute check on entering
                // the row.
                if (!VerifyChannel(e) || DragDropCommand == null || e.OperationType == OperationType.DropNotAllowed)
                {
                    return;
                }

                // row was the drop target
                if (e.DropTarget.GetType() != typeof(DataRecordPresenter))
                {
                    return;
                }

                // clean up
                if (_currentRecordPresenter != null)
                {
                    Border bd = (_currentRecordPresenter.Template.FindName(RecordDragIndicatorName, _currentRecordPresenter) as Border);
                    if (bd != null)
                    {
                        bd.Visibility = Visibility.Collapsed;
                    }

                    _currentRecordPresenter = null;
                }

                // Any exception from the command is swallowed, so a failed drop leaves the grids
                // unchanged without surfacing an error.
                DragDropCommand.Execute(_currentData);
            }
            catch
            {
                // Failed droppage.
            }
        }

        /// <summary>
        /// Moves the drag popup to the correct location; this is needed because loading the ContentTemplate is an
        /// asynchronous call and this needs to be called after the visual tree has been loaded.
        /// </summary>
        protected void DragPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            // Unsubscribed at once so the handler runs only for the first opening after this drag
            // start.
            popup.Opened -= DragPopupOpened;

            ContentPresenter contentPresenter = PHDWinWPFHelper.FindVisualChild<ContentPresenter>(popup.Child);
            if (contentPresenter == null)
            {
                return;
            }

            FrameworkElement templateGrid = contentPresenter.ContentTemplate.FindName("TemplateGrid", contentPresenter) as FrameworkElement;
            if (templateGrid == null)
            {
                return;
            }

            double width = templateGrid.ActualWidth;
            double height = templateGrid.ActualHeight;

            // Offsets the template grid by its own size, placing the drag visual below and to the
            // right of the pointer; a 80×20 grid gets a margin of 80,20.
            templateGrid.Margin = new Thickness(width, height, 0, 0);
        }
    }
}
