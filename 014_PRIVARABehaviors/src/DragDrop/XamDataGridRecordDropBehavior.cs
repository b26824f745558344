/*
 * Makes a XamDataGrid a drop target for Infragistics drag and drop. As a drag enters or moves over
 * the grid, the behavior hit-tests the row under the pointer and builds a DropCommandParameter for
 * where the items would go. DragDropCommand.CanExecute then picks the allowed operation, and
 * either a row indicator or a whole-grid empty-area visual is shown. _currentRecordPresenter,
 * _currentData and _emptyAreaDropVisualElement carry state from DragEnter/DragOver to Drop, and
 * Drop executes the command with the last parameter built. Passing null to
 * SetCurrentRecordPresenter, as leave, cancel and drop do, hides both visuals. When a drag starts
 * from this grid, the popup's template grid is handed to DragHelper once the popup opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Behaviors.DragDropNew;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDrop
{
    /// <summary>
    /// An implmentation of the XamDataGridDragRecordBehaviorBase that Is A Drop behavior.
    /// </summary>
    public class XamDataGridRecordDropBehavior : XamDataGridDragRecordBehaviorBase
    {
        #region Constants

        /// <summary>
        /// The name of the drag indicator in the Data RecordPresenter Template
        /// </summary>
        private const string RecordDragIndicatorName = "DragIndicator";

        #endregion //Constants

        #region Member Variables

        /// <summary>
        /// The row whose drag indicator is currently shown. It is null when no row is highlighted,
        /// including while an empty-area drop is set up.
        /// </summary>
        private DataRecordPresenter _currentRecordPresenter;
        /// <summary>
        /// The parameter from the most recent setup in InitializeDrag or
        /// InitializeDragEmptyAreaDrag. Drop does not rebuild it, so it reflects the last hover
        /// that reached that point.
        /// </summary>
        private DropCommandParameter _currentData;
        /// <summary>
        /// Held only so ClearEmptyAreaDropVisual can collapse the same element it showed.
        /// </summary>
        private FrameworkElement _emptyAreaDropVisualElement;

        #endregion //Member Variables

        #region DependencyProperties

        #region AllowDropOnEmptyArea
        /// <summary>
        /// Identifies the AllowDropOnEmptyArea dependency property
        /// </summary>
        public static readonly DependencyProperty AllowDropOnEmptyAreaProperty = DependencyProperty.Register("AllowDropOnEmptyArea", typeof(bool), typeof(XamDataGridRecordDropBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the AllowDropOnEmptyArea property.
        /// </summary>
        public bool AllowDropOnEmptyArea
        {
            // When false, empty-area setup never runs and Drop is ignored unless a row is
            // highlighted.
            get { return (bool)GetValue(AllowDropOnEmptyAreaProperty); }
            set { SetValue(AllowDropOnEmptyAreaProperty, value); }
        }
        #endregion //AllowDropOnEmptyArea

        #region EmptyAreaDropVisual
        /// <summary>
        /// Identifies the EmptyAreaDropVisual dependency property
        /// </summary>
        public static readonly DependencyProperty EmptyAreaDropVisualProperty = DependencyProperty.Register("EmptyAreaDropVisual", typeof(string), typeof(XamDataGridRecordDropBehavior), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the EmptyAreaDropVisual property.
        /// </summary>
        public string EmptyAreaDropVisual
        {
            // Name of an element in the grid's control template. When empty, empty-area drops can
            // still happen but nothing is drawn for them.
            get { return (string)GetValue(EmptyAreaDropVisualProperty); }
            set { SetValue(EmptyAreaDropVisualProperty, value); }
        }
        #endregion //EmptyAreaDropVisual

        #region DataGridDropOnChannel
        /// <summary>
        /// Identifies the DataGridDropOnChannel dependency property
        /// </summary>
        public static readonly DependencyProperty DataGridDropOnChannelProperty = DependencyProperty.Register("DataGridDropOnChannel", typeof(string), typeof(XamDataGridRecordDropBehavior), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the DataGridDropOnChannel property.  This dependency property 
        /// indicates the channel the behavior will allow drops on itself.
        /// </summary>
        public string DataGridDropOnChannel
        {
            // When the drop target's channels contain this value, InitializeDrag tries empty-area
            // setup first even while the pointer is over a row.
            get { return (string)GetValue(DataGridDropOnChannelProperty); }
            set { SetValue(DataGridDropOnChannelProperty, value); }
        }
        #endregion //DataGridDropOnChannel

        #endregion //DependencyProperties

        #region Methods


        #region SetCurrentRecordPresenter

        /// <summary>
        /// Sets the current record presenter.
        /// </summary>
        /// <param name="presenter">The new presenter.</param>
        /// <param name="operationType">The operation type.</param>
        private void SetCurrentRecordPresenter(DataRecordPresenter presenter, OperationType operationType = OperationType.None)
        {
            // The empty-area visual is cleared on every call, so it never stays visible alongside
            // a row indicator.
            ClearEmptyAreaDropVisual();
            // Calling again with the same presenter redraws nothing, even when operationType
            // differs from the earlier call.
            if (presenter != _currentRecordPresenter)
            {
                if (_currentRecordPresenter != null)
                {
                    DrawDragVisual(_currentRecordPresenter, false);
                }
                _currentRecordPresenter = presenter;
                if (_currentRecordPresenter != null)
                {
                    // The indicator is shown only for Move; any other operation type leaves it
                    // collapsed.
                    DrawDragVisual(_currentRecordPresenter, operationType == OperationType.Move);
                }
            }
        }

        #endregion //SetCurrentRecordPresenter

        #region DrawDragVisual
        /// <summary>
        /// Draws the drag visuals for the current element.
        /// </summary>
        private void DrawDragVisual(DataRecordPresenter presenter, bool show)
        {
            if (presenter == null)
                return;

            // The indicator is looked up by name in the presenter's template. A template without a
            // Border of that name gets no indicator and no error.
            Border border = presenter.Template.FindName(RecordDragIndicatorName, _currentRecordPresenter) as Border;
            if (border != null)
            {
                border.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion //DrawDragVisual

        #region DrawEmptyAreaDropVisual
        /// <summary>
        /// Draw visuals for dropping on empty area
        /// </summary>
        /// <param name="dataGrid">Datagrid</param>
        private void DrawEmptyAreaDropVisual(XamDataGrid dataGrid)
        {
            ClearEmptyAreaDropVisual();

            // NOTE: Leave method if not dropping on empty area
            if (!AllowDropOnEmptyArea || string.IsNullOrEmpty(EmptyAreaDropVisual))
            {
                return;
            }
            
            // The element is placed just inside the grid border and sized to the grid's actual
            // size minus the borders. Example: a 400×300 grid with 1-pixel borders gives a 398×298
            // element at (1,1).
            _emptyAreaDropVisualElement = dataGrid.Template.FindName(EmptyAreaDropVisual, dataGrid) as FrameworkElement;
            if (_emptyAreaDropVisualElement != null)
            {
                Canvas.SetTop(_emptyAreaDropVisualElement, dataGrid.BorderThickness.Top);
                Canvas.SetLeft(_emptyAreaDropVisualElement, dataGrid.BorderThickness.Left);
                _emptyAreaDropVisualElement.Width = dataGrid.ActualWidth - (dataGrid.BorderThickness.Left + dataGrid.BorderThickness.Right);
                _emptyAreaDropVisualElement.Height = dataGrid.ActualHeight - (dataGrid.BorderThickness.Top + dataGrid.BorderThickness.Bottom);

                _emptyAreaDropVisualElement.Visibility = Visibility.Visible;
            }
        }
        #endregion //DrawEmptyAreaDropVisual

        #region ClearEmptyAreaDropVisual
        /// <summary>
        /// Clears the empty area drop visual 
        /// </summary>
        private void ClearEmptyAreaDropVisual()
        {
            if (_emptyAreaDropVisualElement != null)
            {
                _emptyAreaDropVisualElement.Visibility = Visibility.Collapsed;
                // The reference is dropped after hiding, so a second clear does nothing and the
                // next draw looks the element up again.
                _emptyAreaDropVisualElement = null;
            }
        }
        #endregion //ClearEmptyAreaDropVisual

        private DataRecordPresenter GetRecordFromPoint(UIElement dropTarget, Point mousePoint)
        {
            // Hit-tests at a point relative to the drop target and walks up from the hit visual
            // with GetVisualParent to a DataRecordPresenter. Returns null when nothing is hit.
            HitTestResult result = VisualTreeHelper.HitTest(dropTarget, mousePoint);
            if (result != null && result.VisualHit is Visual)
            {
                return ((Visual)result.VisualHit).GetVisualParent<DataRecordPresenter>();
            }
            return null;
        }

        #region InitializeDragEmptyAreaDrag
        /// <summary>
        /// Checks for allowing drop on empty area and initializes it 
        /// </summary>
        /// <param name="e">Drag details</param>
        /// <returns>True if allowing drop on empty area, otherwise false</returns>
        private bool InitializeDragEmptyAreaDrag(DragDropEventArgs e)
        {
            // Returns false unless the target is the grid itself and empty-area drops are allowed,
            // so InitializeDrag continues with row handling.
            if (e.DropTarget is XamDataGrid && AllowDropOnEmptyArea)
            {
                XamDataGrid grid = (XamDataGrid) e.DropTarget;
                SetCurrentRecordPresenter(null);
                SetContext(grid.DataContext);
                IList<object> droppedItems = e.Data as IList<object>;
                if (droppedItems != null && DragDropCommand != null)
                {
                    // InsertIndex -1 with the grid's DataSource as target describes a drop not
                    // tied to any row; the command decides what that means.
                    DropCommandParameter param = new DropCommandParameter
                    {
                        InsertIndex = -1,
                        TargetObject = grid.DataSource,
                        OnGrid = true,
                        DroppedItems = droppedItems,
                    };
                    // The whole-grid visual is drawn only when the command accepts the drop.
                    e.OperationType = DragDropCommand.CanExecute(param) ? DropOperationType : OperationType.None;
                    if (e.OperationType != OperationType.None)
                    {
                        DrawEmptyAreaDropVisual(grid);
                    }
                    _currentData = param;
                }
                // Returns true even when the data is not an IList<object> or there is no command.
                // InitializeDrag then stops, and _currentData is left as it was.
                return true;
            }
            return false;
        }
        #endregion //InitializeDragEmptyAreaDrag

        #region InitializeDrag
        /// <summary>
        /// Parses the information from a DragOver or DragEnter and sets up all of the internal properties of the class with the necessary information.
        /// </summary>
        private void InitializeDrag(DataRecordPresenter recordPresenter, DragDropEventArgs e)
        {
            // NOTE: Check for empty area drag
            if (recordPresenter == null || (!string.IsNullOrEmpty(DataGridDropOnChannel) && DragDropManager.GetDropTarget(e.DropTarget).DropChannels.Contains(DataGridDropOnChannel)))
            {
                // Reached when no row is under the pointer or the target lists
                // DataGridDropOnChannel. In the second case a row under the pointer is bypassed
                // whenever empty-area setup succeeds.
                if (InitializeDragEmptyAreaDrag(e))
                {
                    return;
                }
            }
            // NOTE: Leave if already setup for record presenter
            if (recordPresenter == null || recordPresenter == _currentRecordPresenter)
                return;

            // The row's grid DataContext is passed to SetContext before DragDropCommand is checked
            // and queried.
            SetContext(recordPresenter.DataPresenter.DataContext);
            if (DragDropCommand == null)
                return;

            // The parameter starts empty. For a row that is neither a data record nor a header, or
            // for data that is not an IList<object>, CanExecute receives it without a target or
            // items.
            DropCommandParameter param = new DropCommandParameter();

            if (recordPresenter.Record.RecordType == RecordType.DataRecord || recordPresenter.IsHeaderRecord)
            {
                DataRecord dropRecord = recordPresenter.Record as DataRecord;
                if (dropRecord != null || recordPresenter.IsHeaderRecord)
                {
                    // Dropping on a data row inserts after it: DataItemIndex 4 gives InsertIndex
                    // 5. On a header, the target is the data record the header is attached to and
                    // the index is 0. A header with no attached data record gets no target.
                    int index = (dropRecord != null) ? dropRecord.DataItemIndex + 1 : 0;
                    if (recordPresenter.IsHeaderRecord)
                    {
                        param.OnHeader = true;
                        dropRecord = ((HeaderRecord)recordPresenter.Record).AttachedToRecord as DataRecord;
                        if (dropRecord != null)
                        {
                            index = 0;
                        }
                    }
                    IList<object> droppedItems = e.Data as IList<object>;
                    if (droppedItems != null && dropRecord != null)
                    {
                        param.InsertIndex = index;
                        param.TargetObject = dropRecord.DataItem;
                        param.DroppedItems = droppedItems;
                    }
                }
            }

            // OnGrid marks that the drop target is the grid itself rather than a row presenter.
            if (e.DropTarget is XamDataGrid)
            {
                param.OnGrid = true;
            }
            // The operation is DropOperationType when the command accepts the parameter, else
            // None. The row indicator follows this value.
            e.OperationType = DragDropCommand.CanExecute(param) ? DropOperationType : OperationType.None;
            SetCurrentRecordPresenter(recordPresenter, e.OperationType.Value);
            _currentData = param;
        }
        #endregion //InitializeDrag

        #region OnAttached
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragEnter += AssociatedObjectDragEnter;
            AssociatedObject.DragOver += AssociatedObjectDragOver;
            AssociatedObject.DragLeave += AssociatedObjectDragLeave;
            AssociatedObject.Drop += AssociatedObjectDrop;
        }
        #endregion //OnAttached

        #region OnDetaching
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragEnter -= AssociatedObjectDragEnter;
            AssociatedObject.DragOver -= AssociatedObjectDragOver;
            AssociatedObject.DragLeave -= AssociatedObjectDragLeave;
            AssociatedObject.Drop -= AssociatedObjectDrop;
        }
        #endregion //OnDetaching

        #region OnAssociatedObjectDragStart

        protected override void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            // The grid is located before the base class starts the drag, but only if it has not
            // been found yet.
            if (DataGrid == null)
                FindDataGrid();

            base.OnAssociatedObjectDragStart(sender, e);
            // Without a Popup there is no custom drag visual. Otherwise the template is configured
            // only after the popup opens, through DragPopupOpened.
            Popup popup = DragDropManager.DragPopup as Popup;
            if (popup == null)
                return;
            popup.Opened += DragPopupOpened;
            DragHelper.InitializeDragVisualWindow(e.DragSource);
        }

        #endregion //OnAssociatedObjectDragStart

        #region OnAssociatedObjectDragEnd
        protected override void OnAssociatedObjectDragEnd(object sender, DragDropEventArgs e)
        {
            // Drag visuals are disposed before the base class finishes the drag.
            DragHelper.DisposeDragVisuals();
            base.OnAssociatedObjectDragEnd(sender, e);
        }
        #endregion //OnAssociatedObjectDragEnd

        #endregion //Methods

        #region Event Handlers

        #region AssociatedObjectDragEnter

        /// <summary>
        /// Handles the <see cref="E:AssociatedObjectDragEnter" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.DragDrop.DragDropEventArgs" /> instance containing the event data.</param>
        protected virtual void AssociatedObjectDragEnter(object sender, DragDropCancelEventArgs e)
        {
            // Each entry starts with no row highlighted and no empty-area visual.
            SetCurrentRecordPresenter(null);

            DragDropSettings dropTargetSettings = DragDropManager.GetDropTarget(e.DropTarget);
            // A DragChannel that the target does not accept stops setup here, so nothing is
            // highlighted for this entry.
            if (DragChannel != null && !dropTargetSettings.DropChannels.Contains(DragChannel))
                return;

            DataRecordPresenter recordPresenter = null;
            // The target is either a row presenter or the grid. For the grid, the row comes from a
            // hit test at the mouse position.
            if (e.DropTarget is DataRecordPresenter)
            {
                recordPresenter = e.DropTarget as DataRecordPresenter;
            }
            else if (e.DropTarget is XamDataGrid)
            {
                recordPresenter = GetRecordFromPoint(e.DropTarget, Mouse.GetPosition(e.DropTarget));
            }
            InitializeDrag(recordPresenter, e);
        }
        #endregion //AssociatedObjectDragEnter

        #region AssociatedObjectDragOver

        /// <summary>
        /// Handles the <see cref="E:AssociatedObjectDragOver" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.DragDrop.DragDropMoveEventArgs" /> instance containing the event data.</param>
        protected virtual void AssociatedObjectDragOver(object sender, DragDropMoveEventArgs e)
        {
            DragDropSettings dropTargetSettings = DragDropManager.GetDropTarget(e.DropTarget);
            // Only grid targets are refreshed while moving; a null DragChannel accepts any target.
            if (e.DropTarget is XamDataGrid && (DragChannel == null || dropTargetSettings.DropChannels.Contains(DragChannel)))
            {
                // InitializeDrag returns early when the row under the pointer is already the
                // current one, so moving within a row rebuilds nothing.
                InitializeDrag(GetRecordFromPoint(e.DropTarget, e.GetPosition(e.DropTarget)), e);
            }
        }
        #endregion //AssociatedObjectDragOver

        #region AssociatedObjectDragLeave

        /// <summary>
        /// Handles the <see cref="E:AssociatedObjectDragLeave" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.DragDrop.DragDropEventArgs" /> instance containing the event data.</param>
        protected virtual void AssociatedObjectDragLeave(object sender, DragDropEventArgs e)
        {
            // Hides both visuals; _currentData is kept.
            SetCurrentRecordPresenter(null);
        }
        #endregion //AssociatedObjectDragLeave

        #region AssociatedObjectDrop

        /// <summary>
        /// Handles the <see cref="E:AssociatedObjectDrop" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.DragDrop.DropEventArgs" /> instance containing the event data.</param>
        protected virtual void AssociatedObjectDrop(object sender, DropEventArgs e)
        {
            // The drop is ignored when there is no command, when the operation is None, or when no
            // row is highlighted and empty-area drops are off.
            if (DragDropCommand == null || e.OperationType == OperationType.None || (_currentRecordPresenter == null && !AllowDropOnEmptyArea))
                return;

            // Any exception thrown while clearing visuals or running the command is caught and
            // discarded.
            try
            {
                SetCurrentRecordPresenter(null);
                if (e.DropTarget is XamDataGrid)
                {
                    // OnGrid is forced on when the drop lands on the grid itself, whatever the
                    // hover set.
                    _currentData.OnGrid = true;
                }
                if (DragDropCommand != null)
                {
                    DragDropCommand.Execute(_currentData);
                }
            }
            catch
            {

            }
        }
        #endregion //AssociatedObjectDrop

        #region AssociatedObjectDragCancel
        protected override void OnAssociatedObjectDragCancel(object sender, DragDropEventArgs e)
        {
            base.OnAssociatedObjectDragCancel(sender, e);
            // The highlight is cleared after the base class has handled the cancel.
            SetCurrentRecordPresenter(null);
        }
        #endregion //AssociatedObjectDragCancel

        #region ConfigureDragPopup

        private void DragPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
                return;
            // The handler unhooks itself, so it runs once per opening; each drag start hooks it
            // again.
            popup.Opened -= DragPopupOpened;
            ContentPresenter presenter = popup.Child.FindVisualChild<ContentPresenter>();
            if (presenter == null)
                return;

            // The template element named "TemplateGrid" is passed to DragHelper, or null if the
            // content template has no such element.
            DragHelper.InitializeDragVisual(presenter.ContentTemplate.FindName("TemplateGrid", presenter) as FrameworkElement);
        }

        #endregion //ConfigureDragPopup

        #endregion //Event Handlers
    }
}
