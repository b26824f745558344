using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using Forms = System.Windows.Forms;

namespace PRIVARA.Behaviors.DragDrop
{
    /// <summary>
    /// Implements drag-and-drop functionality for records (rows) in an Infragistics XamDataGrid.
    /// Supports any command interface, for passing operation parameters to the Drop() command and specifying
    /// a target for the drop operation.
    /// </summary>
    /// <remarks>This class can be used by setting it as attached behavior in the XAML of your view.</remarks>
    public abstract class XamDataGridDragRecordBehaviorBase : Behavior<DragSource>
    {
        /// <summary>
        /// Drops use Move unless a derived class or the XAML sets another OperationType.
        /// </summary>
        private const OperationType DefaultDropOperationType = OperationType.Move;

        /// <summary>
        /// The callback receives the list built by GetSelectedRecords; a null callback lets every
        /// drag proceed.
        /// </summary>
        public static readonly DependencyProperty IsDraggableCallbackProperty = DependencyProperty.Register("IsDraggableCallback", typeof(Predicate<object>), typeof(XamDataGridDragRecordBehaviorBase), new PropertyMetadata(null));
        private const string CommandNamePropertyName = "CommandName";
        /// <summary>
        /// The name is looked up by reflection on the target grid's DataContext, so it must match a
        /// public property returning an ICommand.
        /// </summary>
        public static readonly DependencyProperty CommandNameProperty = DependencyProperty.Register(CommandNamePropertyName, typeof(string), typeof(XamDataGridDragRecordBehaviorBase), new PropertyMetadata(null));

        private DispatcherTimer _dragScrollTimer;

        protected XamDataGridDragRecordBehaviorBase()
        {
            // Set here because an auto-property cannot carry a non-default initial value through
            // the dependency-property system.
            DropOperationType = DefaultDropOperationType;
        }

        /// <summary>
        /// If specified, a callback to determine whether or not a section (item) can be dragged.
        /// </summary>
        /// <remarks>
        /// The parameter is the list of items that will be dragged. An example of a callback that
        /// prevents the items from being dragged if any item in the list is 1066 is:
        /// <code>behavior.IsDraggableCallback = (o) => ((IList&lt;object&gt;)o).Any(item => (int)item == 1066) == false;</code>
        /// </remarks>
        public Predicate<object> IsDraggableCallback
        {
            get { return (Predicate<object>)GetValue(IsDraggableCallbackProperty); }
            set { SetValue(IsDraggableCallbackProperty, value); }
        }

        /// <summary>
        /// The name of the ICommand property on the XamDataGrid context object
        /// that is used as the DragDropCommand.
        /// </summary>
        public string CommandName
        {
            get { return (string)GetValue(CommandNameProperty); }
            set { SetValue(CommandNameProperty, value); }
        }

        /// <summary>
        /// The desired Infragistics.DragDrop.OperationType value that should be used when performing the drop operation.
        /// </summary>
        public OperationType DropOperationType { get; set; }

        /// <summary>
        /// If specified, the drag behavior will only enable drags if the user began the process using the channel matching this,
        /// and the drop behavior will only allow drops if the user moved over a XamDataGrid that supports the specified channel.
        /// </summary>
        /// <remarks>
        /// Infragistics documentation states that drag-drop from one XamDataGrid to another may have problems with the default drag UI.
        /// To enable the desired default drag UI, each grid DragSource should be specified with a common DragChannel, and the DropChannel
        /// property should be set to the DragChannel value.  Leave this value null to have all XamDataGrids support drag and drop.
        /// </remarks>
        public string DragChannel { get; set; }

        /// <summary>
        /// The XamDataGrid associated with the DragSource of this behavior.
        /// </summary>
        protected XamDataGrid DataGrid { get; private set; }

        /// <summary>
        /// The last known XamDataGrid that the user dragged over and can perform drops in.
        /// </summary>
        protected XamDataGrid TargetDataGrid { get; private set; }

        /// <summary>
        /// The current DataContext of the XamDataGrid over which a drag is taking place.
        /// </summary>
        protected object TargetDataContext { get; set; }

        /// <summary>
        /// The bound command that will be invoked during a drag-drop operation.
        /// </summary>
        /// <remarks>
        /// The command being invoked is expected to be specified in the XamDataGrid data context object,
        /// and must be named by CommandName; otherwise, no drag-drop command will be called from this behavior.
        /// </remarks>
        protected ICommand DragDropCommand { get; private set; }

        /// <summary>
        /// Indicates that a drag is in process for this behavior.
        /// </summary>
        public bool DragInProcess { get; private set; }

        #region Methods

        /// <summary>
        /// Both the base and derived classes subscribe to DragEnter, DragLeave and Drop, so each of
        /// these events runs two handlers.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragStart += OnAssociatedObjectDragStart;
            AssociatedObject.DragEnter += OnAssociatedObjectDragEnter;
            AssociatedObject.DragLeave += OnAssociatedObjectDragLeave;
            AssociatedObject.DragCancel += OnAssociatedObjectDragCancel;
            AssociatedObject.DragEnd += OnAssociatedObjectDragEnd;
            AssociatedObject.Drop += OnAssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragStart -= OnAssociatedObjectDragStart;
            AssociatedObject.DragEnter -= OnAssociatedObjectDragEnter;
            AssociatedObject.DragLeave -= OnAssociatedObjectDragLeave;
            AssociatedObject.DragCancel -= OnAssociatedObjectDragCancel;
            AssociatedObject.DragEnd -= OnAssociatedObjectDragEnd;
            AssociatedObject.Drop -= OnAssociatedObjectDrop;
        }

        /// <summary>
        /// Set up the drag.
        /// </summary>
        protected virtual void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            DragInProcess = true;

            // Starts as DropNotAllowed; a drop is only allowed once a row handler over a valid
            // target sets DropOperationType.
            e.OperationType = OperationType.DropNotAllowed;

            IEnumerable<object> records = GetSelectedRecords();
            // The drag payload is a List of data items, which the enter handler reads back as
            // IList<object>.
            e.Data = records;

            if(IsDraggableCallback != null)
            {
                // Cancels the drag when the callback returns false; an empty selection still
                // reaches the callback.
                e.Cancel = !IsDraggableCallback(records);
            }
        }

        protected virtual void OnAssociatedObjectDragEnter(object sender, DragDropCancelEventArgs e)
        {
            // Entering any drop target ends auto-scroll, since the pointer is back over a row and
            // no longer outside the grid.
            StopDragScrollingTimer();
        }

        protected virtual void OnAssociatedObjectDragLeave(object sender, DragDropEventArgs e)
        {
            e.OperationType = OperationType.DropNotAllowed;
            // Leaving a row of a grid on our channel starts auto-scroll; the timer tick decides
            // whether the pointer is actually above or below the grid.
            if (VerifyChannel(e) && e.DropTarget is XamDataGrid)
            {
                TargetDataGrid = e.DropTarget as XamDataGrid;
                StartDragScrollingTimer();
            }
            else
            {
                // Clearing the target makes the next timer tick stop itself.
                TargetDataGrid = null;
            }
        }

        protected virtual void OnAssociatedObjectDragCancel(object sender, DragDropEventArgs e)
        {
            // Cancel, end and drop all reset the same state so the scroll timer never outlives the
            // drag.
            StopDragScrollingTimer();
            DragInProcess = false;
        }

        protected virtual void OnAssociatedObjectDragEnd(object sender, DragDropEventArgs e)
        {
            StopDragScrollingTimer();
            DragInProcess = false;
        }

        protected virtual void OnAssociatedObjectDrop(object sender, DropEventArgs e)
        {
            StopDragScrollingTimer();
            DragInProcess = false;
        }

        /// <summary>
        /// Get the XamDataGrid that contains the record.
        /// </summary>
        protected void FindDataGrid()
        {
            // The DragSource is attached to a RecordPresenter; for any other element DataGrid
            // stays null and no records are gathered.
            RecordPresenter rp = AssociatedObject.AssociatedObject as RecordPresenter;
            if (rp == null)
            {
                return;
            }

            DataGrid = rp.DataPresenter as XamDataGrid;
        }

        /// <summary>
        /// Verify that the event was called due to this drag and drop behavior.
        /// </summary>
        protected bool VerifyChannel(DragDropEventArgs e)
        {
            // A target with no matching channel entry, or a null target, fails the check; with
            // DragChannel null any non-null target passes.
            return e.DropTarget != null && (DragChannel == null || DragDropManager.GetDropTarget(e.DropTarget).DropChannels.Contains(DragChannel));
        }

        /// <summary>
        /// Resolve context for the specified object.
        /// </summary>
        protected void SetContext(object newContext)
        {
            // Re-resolving the command only when the context changes avoids a reflection lookup on
            // every row entered in the same grid.
            if (newContext == TargetDataContext)
            {
                return;
            }

            TargetDataContext = newContext;
            InitializeTargetCommand();
        }

        /// <summary>
        /// Format the object to be an ICommand.
        /// </summary>
        protected void InitializeTargetCommand()
        {
            // Cleared first so a context without the named ICommand leaves no command from a
            // previous grid.
            DragDropCommand = null;

            // Throws if TargetDataContext or CommandName is null; callers must have set both.
            PropertyInfo p = TargetDataContext.GetType().GetProperty(CommandName);
            if (p == null)
            {
                return;
            }

            ICommand cmd = p.GetValue(TargetDataContext, null) as ICommand;
            if (cmd != null)
            {
                DragDropCommand = cmd;
            }
        }

        /// <summary>
        /// Returns the XamDataGrid records selected by the user.
        /// </summary>
        protected virtual IEnumerable<object> GetSelectedRecords()
        {
            if (DataGrid == null)
            {
                FindDataGrid();
            }

            if (DataGrid != null)
            {
                // We gather the DataRecords in two ways to overcome a potential issue (bug in Infragistics API)
                // that could result in SelectableItems being empty during the DragStart event

                var dataRecordsFromCells = from x in DataGrid.SelectedItems.Cells.Cast<Cell>() select x.Record;
                // One record can own several selected cells, so cell records are deduplicated
                // before merging.
                var distinctDataRecordsFromCells = dataRecordsFromCells.Distinct();

                var dataRecordsFromRows = DataGrid.SelectedItems.Records.Cast<DataRecord>();
                // Sorting by Index keeps the dropped items in grid order regardless of the order
                // in which they were selected.
                var allRowsAndCellsSorted = from record in dataRecordsFromRows.Concat(distinctDataRecordsFromCells) orderby record.Index select record;

                // A record selected both as a row and through its cells appears twice before this
                // Distinct.
                return (from x in allRowsAndCellsSorted select x.DataItem).Distinct().ToList();
            }

            // Returns an empty list rather than null so callers and IsDraggableCallback can always
            // enumerate the result.
            return new List<object>();
        }

        /// <summary>
        /// Starts the DispatcherTimer for scrolling up or down when the XamDataGrid being dragged over reaches the top or bottom.
        /// </summary>
        private void StartDragScrollingTimer()
        {
            // The timer is discarded and recreated on every start, so the interval always resets
            // to the 120 ms pace.
            StopDragScrollingTimer();

            // Scrolling needs a live drag over a grid that exposes ScrollInfo; otherwise no timer
            // runs.
            if (DragInProcess == false || TargetDataGrid == null || TargetDataGrid.ScrollInfo == null)
            {
                return;
            }

            if (_dragScrollTimer == null)
            {
                _dragScrollTimer = new DispatcherTimer();
                _dragScrollTimer.Tick += DragScrollTimerTick;
                _dragScrollTimer.Interval = TimeSpan.FromMilliseconds(120);
            }

            _dragScrollTimer.Start();
        }

        /// <summary>
        /// Stops the timer that scrolls the grid when being dragged, if it's running.
        /// </summary>
        private void StopDragScrollingTimer()
        {
            if (_dragScrollTimer != null)
            {
                _dragScrollTimer.Stop();
                // Nulling the field drops the timer so a stale Tick handler is never reused.
                _dragScrollTimer = null;
            }
        }

        /// <summary>
        /// Scrolls the grid if the mouse held during a drag is near the top or bottom edge of the grid.
        /// </summary>
        private void DragScrollTimerTick(object sender, EventArgs e)
        {
            if (DragInProcess == false || TargetDataGrid == null)
            {
                StopDragScrollingTimer();
                return;
            }

            // The Windows Forms cursor position is used because WPF mouse position is not updated
            // while the drag manager holds the pointer; both values are in screen pixels.
            System.Drawing.Point mouseWithinGrid = Forms.Cursor.Position;
            Point gridTopLeftCorner = TargetDataGrid.PointToScreen(new Point());

            // A pointer left or right of the grid's width does nothing but leaves the timer
            // running.
            if (mouseWithinGrid.X < gridTopLeftCorner.X || mouseWithinGrid.X > gridTopLeftCorner.X + TargetDataGrid.ActualWidth)
            {
                // Mouse was not in the grid area distance-wise, so do nothing
                return;
            }

            bool fasterPace = false;

            if (mouseWithinGrid.Y < gridTopLeftCorner.Y)
            {
                // Near the top, so scroll up towards the beginning
                TargetDataGrid.ScrollInfo.LineUp();

                // More than 200 pixels above the grid doubles the pace: the interval drops from
                // 120 ms to 60 ms.
                if (mouseWithinGrid.Y < (gridTopLeftCorner.Y - 200.0))
                {
                    fasterPace = true;
                }
            }
            else if (mouseWithinGrid.Y > (gridTopLeftCorner.Y + TargetDataGrid.ActualHeight))
            {
                // Near the bottom, so scroll down towards the end
                TargetDataGrid.ScrollInfo.LineDown();

                // Same rule below the grid: over 200 pixels past the bottom edge scrolls every 60
                // ms.
                if (mouseWithinGrid.Y > (gridTopLeftCorner.Y + TargetDataGrid.ActualHeight + 200.0))
                {
                    fasterPace = true;
                }
            }

            // The interval is reassigned only when it changes, so an unchanged pace keeps the
            // timer's current schedule.
            TimeSpan newInterval = TimeSpan.FromMilliseconds(fasterPace ? 60 : 120);
            if (_dragScrollTimer != null && _dragScrollTimer.Interval != newInterval)
            {
                _dragScrollTimer.Interval = newInterval;
            }
        }
        #endregion
    }
}
