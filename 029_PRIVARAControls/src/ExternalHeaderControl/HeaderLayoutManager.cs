/*
 * Builds a separate header row for an Infragistics data presenter's field layout, keeps it aligned
 * with the presenter's horizontal scrolling and field widths, and lets the user drag header edges
 * to resize fields. Initialize stores the configuration, finds the presenter's vertical scroll
 * bar, adds one grid column per field, attaches handlers and then applies the current scroll
 * position. The columns go in this order: near-fixed fields, a splitter, scrollable fields, a
 * splitter, then far-fixed fields. Scroll changes move the header scroll viewer and shift fixed
 * headers through shared TranslateTransforms so they stay in view. Mouse handlers hit-test the
 * header under the pointer and switch the cursor near its edges. A press records a ResizeInfo
 * whose cumulative drag delta later moves pass to the subclass until release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    /// <summary>
    /// Subclasses decide how widths are applied through the four abstract hooks; this base class
    /// owns layout generation, scroll syncing and the drag state machine.
    /// </summary>
    public abstract class HeaderLayoutManager : IDisposable
    {
        protected const string InvalidSplitterFixedLocationError = "Fixed location for fixed field splitters cannot be scrollable";

        protected const string LeftSpacerKey = "LeftSpacer";
        /// <summary>
        /// Names given to splitter presenters; AddFixedFieldSplitter picks one according to the
        /// fixed location.
        /// </summary>
        protected const string NearFixedFieldSplitterKey = "NearFixedFieldSplitter";
        protected const string FarFixedFieldSplitterKey = "FarFixedFieldSplitter";

        /// <summary>
        /// Only PropertyChanged notifications carrying one of these two names cause
        /// OnFieldPropertyChanged to refresh header widths; other field properties are ignored.
        /// </summary>
        protected const string CellWidthPropertyName = "CellWidthResolved";
        protected const string FieldWidthPropertyName = "Width";

        /// <summary>
        /// Each transform is shared by every element on its side: the near one by near-fixed
        /// headers, the near splitter and the left spacer, and the far one by far-fixed headers and
        /// the far splitter. One X update in UpdateScrolling therefore moves a whole group
        /// together.
        /// </summary>
        protected readonly TranslateTransform FixedNearElementTransform;
        protected readonly TranslateTransform FixedFarElementTransform;
        protected readonly TranslateTransform RightSpacerTransform;

        protected WorkingHeaderConfiguration WorkingConfiguration;

        /// <summary>
        /// AllowResize is set while the pointer rests on a resizable edge and gates the press
        /// handler; Resizing is true from press to release, and during that time mouse moves go to
        /// ResizeField.
        /// </summary>
        protected bool AllowResize;
        protected bool Resizing;

        protected ScrollBar VerticalScrollBar;

        /// <summary>
        /// Drag state, replaced on every accepted press and read by MouseMove while Resizing is
        /// true.
        /// </summary>
        private ResizeInfo _resizeInfo;

        /// <summary>
        /// The transforms are created once here so they can be readonly and handed to elements
        /// added later by GenerateContent.
        /// </summary>
        protected HeaderLayoutManager()
        {
            FixedNearElementTransform = new TranslateTransform();
            FixedFarElementTransform = new TranslateTransform();
            RightSpacerTransform = new TranslateTransform();
        }

        /// <summary>
        /// Order matters: the scroll bar must be found before GenerateContent, because
        /// SetScrollViewerWidth subtracts its width, and content must exist before handlers and the
        /// first scroll update touch it. A null configuration throws ArgumentNullException.
        /// </summary>
        public void Initialize(WorkingHeaderConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            WorkingConfiguration = configuration;

            VerticalScrollBar = GetVerticalScrollBar(WorkingConfiguration.DataPresenter);

            GenerateContent();

            AttachEventHandlers();

            // Applies the presenter's present offset, viewport and extent at once, so headers line
            // up before any ScrollChanged event arrives.
            UpdateScrolling(WorkingConfiguration.DataPresenter.ScrollInfo.ScrollOwner.HorizontalOffset,
                WorkingConfiguration.DataPresenter.ScrollInfo.ScrollOwner.ViewportWidth,
                WorkingConfiguration.DataPresenter.ScrollInfo.ScrollOwner.ExtentWidth);
        }

        protected virtual void AttachEventHandlers()
        {
            // Returns without attaching anything if any required piece is missing, so a partial
            // configuration gets no handlers.
            if (WorkingConfiguration == null || WorkingConfiguration.DataPresenter == null || WorkingConfiguration.FieldLayout == null
                || WorkingConfiguration.HeaderContentGrid == null)
            {
                return;
            }

            WorkingConfiguration.DataPresenter.ScrollInfo.ScrollOwner.ScrollChanged += OnScrollOwnerScrollChanged;

            WorkingConfiguration.HeaderContentGrid.MouseMove += OnHeaderContentGridMouseMove;
            WorkingConfiguration.HeaderContentGrid.MouseLeave += OnHeaderContentGridMouseLeave;
            WorkingConfiguration.HeaderContentGrid.MouseLeftButtonDown += OnHeaderContentGridMouseLeftButtonDown;
            WorkingConfiguration.HeaderContentGrid.MouseLeftButtonUp += OnHeaderContentGridMouseLeftButtonUp;

            // Each field is hooked individually so width changes made in the presenter reach the
            // matching header.
            foreach (Field field in WorkingConfiguration.FieldLayout.Fields)
            {
                field.PropertyChanged += OnFieldPropertyChanged;
            }
        }

        protected virtual void DetachEventHandlers()
        {
            if (WorkingConfiguration == null || WorkingConfiguration.DataPresenter == null || WorkingConfiguration.FieldLayout == null)
            {
                return;
            }

            WorkingConfiguration.DataPresenter.ScrollInfo.ScrollOwner.ScrollChanged -= OnScrollOwnerScrollChanged;

            WorkingConfiguration.HeaderContentGrid.MouseMove -= OnHeaderContentGridMouseMove;
            WorkingConfiguration.HeaderContentGrid.MouseLeave -= OnHeaderContentGridMouseLeave;
            WorkingConfiguration.HeaderContentGrid.MouseLeftButtonDown -= OnHeaderContentGridMouseLeftButtonDown;
            WorkingConfiguration.HeaderContentGrid.MouseLeftButtonUp -= OnHeaderContentGridMouseLeftButtonUp;

            foreach (Field field in WorkingConfiguration.FieldLayout.Fields)
            {
                field.PropertyChanged -= OnFieldPropertyChanged;
            }
        }

        /// <summary>
        /// A left-edge drag actually resizes the previous field in the same collection (near,
        /// scrollable or far), so it needs that neighbour's AllowResizeResolved. The first field of
        /// a collection, at index 0, can never be resized from its left edge. A right-edge drag
        /// checks the field itself.
        /// </summary>
        protected virtual bool CanResize(Field targetField, FieldResizeSide side)
        {
            IList<Field> fieldCollection = GetFieldCollection(targetField);
            int index = fieldCollection.IndexOf(targetField);
            if (side == FieldResizeSide.Left)
            {
                return index > 0 && fieldCollection[index - 1].AllowResizeResolved;
            }
            else
            {
                return targetField.AllowResizeResolved;
            }
        }

        /// <summary>
        /// Matches the presenter by field Name rather than by reference, then reads the column from
        /// its Grid.Column value; returns null when no header shows that field.
        /// </summary>
        protected ColumnDefinition GetFieldColumn(Grid grid, Field field)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            ContentPresenter presenter =
                grid.Children.OfType<ContentPresenter>().FirstOrDefault(
                    p =>
                        {
                            Field f = p.Content as Field;
                            return f != null && f.Name == field.Name;
                        });

            if (presenter == null)
            {
                return null;
            }

            int columnIndex = Grid.GetColumn(presenter);

            return grid.ColumnDefinitions[columnIndex];
        }

        /// <summary>
        /// Returns null when the column is not in this grid, when no presenter sits in it, or when
        /// the presenter's content is not a Field, as with a splitter.
        /// </summary>
        protected Field GetColumnField(Grid grid, ColumnDefinition column)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            int columnIndex = grid.ColumnDefinitions.IndexOf(column);

            if (columnIndex < 0)
            {
                return null;
            }

            ContentPresenter presenter =
                grid.Children.OfType<ContentPresenter>().FirstOrDefault(child => Grid.GetColumn(child) == columnIndex);

            if (presenter == null)
            {
                return null;
            }

            return presenter.Content as Field;
        }

        /// <summary>
        /// Any location other than near or far falls through to the scrollable collection.
        /// </summary>
        protected IList<Field> GetFieldCollection(Field field)
        {
            switch (field.FixedLocation)
            {
                case FixedFieldLocation.FixedToNear:
                    return WorkingConfiguration.OrderedFixedNearFields;
                case FixedFieldLocation.FixedToFar:
                    return WorkingConfiguration.OrderedFixedFarFields;
                default:
                    return WorkingConfiguration.OrderedScrollableFields;
            }
        }

        /// <summary>
        /// AddHeader calls SetHeaderWidth with each newly added column. FieldWidthChanged runs
        /// after a width property change. SetHeaderContentMinWidth runs during generation, on every
        /// scroll update and on width changes. ResizeField receives each drag delta measured from
        /// the press point.
        /// </summary>
        protected abstract void SetHeaderWidth(WorkingHeaderConfiguration configuration, Field field, ColumnDefinition column);
        protected abstract void FieldWidthChanged(Field field, string propertyName);
        protected abstract void SetHeaderContentMinWidth(WorkingHeaderConfiguration configuration);
        protected abstract void ResizeField(ResizeInfo info, double xDelta);

        /// <summary>
        /// Uses the event's own offset and sizes, not the scroll owner's properties, so values
        /// match the change being reported.
        /// </summary>
        private void OnScrollOwnerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateScrolling(e.HorizontalOffset, e.ViewportWidth, e.ExtentWidth);
        }

        /// <summary>
        /// The content minimum width is recomputed before the subclass reacts, so FieldWidthChanged
        /// sees an up-to-date grid MinWidth.
        /// </summary>
        private void OnFieldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != CellWidthPropertyName && e.PropertyName != FieldWidthPropertyName)
            {
                return;
            }

            Field field = sender as Field;

            if (field == null)
            {
                return;
            }

            SetHeaderContentMinWidth(WorkingConfiguration);
            FieldWidthChanged(field, e.PropertyName);
        }

        /// <summary>
        /// During a drag, the delta is cumulative from the press point, not from the last move. For
        /// example, a press at X 200 and a move to 215 gives 15, and a later move to 210 gives 10.
        /// Outside a drag, the handler only updates the cursor and AllowResize.
        /// </summary>
        private void OnHeaderContentGridMouseMove(object sender, MouseEventArgs e)
        {
            if (Resizing)
            {
                Point currentPosition = e.GetPosition(WorkingConfiguration.HeaderContentGrid);
                double deltaX = currentPosition.X - _resizeInfo.StartPositionX;

                ResizeField(_resizeInfo, deltaX);

                return;
            }

            ContentPresenter presenter = GetPresenterFromMousePosition(e);

            if (presenter == null)
            {
                return;
            }

            // The position is taken relative to the hit header, so edge zones are tested against
            // that header's own width.
            Point currentHeaderPosition = e.GetPosition(presenter);

            bool isLeftResize = MouseIsLeftResize(currentHeaderPosition.X);
            bool isRightResize = MouseIsRightResize(currentHeaderPosition.X, presenter);

            // Leaving both edge zones clears AllowResize and the cursor.
            if (!isLeftResize && !isRightResize)
            {
                ResetResize();
                return;
            }

            FieldResizeSide side = isLeftResize
                ? FieldResizeSide.Left
                : FieldResizeSide.Right;

            Field curField = presenter.Content as Field;

            if (curField == null)
            {
                ResetResize();
                return;
            }

            bool canResize = CanResize(curField, side);

            // The cursor is only assigned when it is not already SizeWE, so repeated moves along
            // an edge don't set it again each time.
            if (canResize && Mouse.OverrideCursor != Cursors.SizeWE)
            {
                AllowResize = true;
                Mouse.OverrideCursor = Cursors.SizeWE;
            }
            else if (!canResize)
            {
                ResetResize();
            }
        }

        private void OnHeaderContentGridMouseLeave(object sender, MouseEventArgs e)
        {
            ResetResize();
        }

        /// <summary>
        /// Repeats the edge test at the press point instead of trusting AllowResize alone, because
        /// the press itself decides which side and which field is resized.
        /// </summary>
        private void OnHeaderContentGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AllowResize)
            {
                return;
            }

            // Find the field we're at...
            ContentPresenter presenter = GetPresenterFromMousePosition(e);

            if (presenter == null)
            {
                return;
            }

            Field field = presenter.Content as Field;

            if (field == null)
            {
                return;
            }

            Point currentHeaderPosition = e.GetPosition(presenter);

            bool isLeftResize = MouseIsLeftResize(currentHeaderPosition.X);
            bool isRightResize = MouseIsRightResize(currentHeaderPosition.X, presenter);

            if (!isLeftResize && !isRightResize)
            {
                return;
            }

            // A fresh ResizeInfo per press keeps values from an earlier drag from carrying over.
            _resizeInfo = new ResizeInfo();

            if (isRightResize)
            {
                _resizeInfo.Field = field;
                _resizeInfo.Presenter = presenter;
            }
            else
            {
                /*
                 * We overlap the right edge of the previous field header by one resize handle. This is a problem when
                 * trying to resize from both sides of a field. This method checks the mouse position to see if we're in
                 * the range of a left resize. If so, we use the previous collection index for the provided field. This
                 * appears seamless to the user because resizing a field on the left edge instead of on the right edge of
                 * the previous field results in the same field width change.
                 */

                IList<Field> fieldCollection = GetFieldCollection(field);
                int collectionIndex = fieldCollection.IndexOf(field);

                if (collectionIndex > 0)
                {
                    // The previous presenter is taken from the previous grid child. This matches
                    // the previous field because GenerateContent adds headers of one collection
                    // consecutively, and splitters only come before index 0 of a collection.
                    _resizeInfo.Field = fieldCollection[collectionIndex - 1];

                    int presenterIndex = WorkingConfiguration.HeaderContentGrid.Children.IndexOf(presenter);
                    _resizeInfo.Presenter = WorkingConfiguration.HeaderContentGrid.Children[presenterIndex - 1] as ContentPresenter;
                }
            }

            _resizeInfo.StartPositionX = e.GetPosition(WorkingConfiguration.HeaderContentGrid).X;

            // The drag floor is the larger of the field's own minimum and the configured header
            // minimum. For example, a cell minimum of 20 and a header minimum of 30 gives 30.
            _resizeInfo.MinimumFieldWidth = _resizeInfo.Field.CellMinWidthResolved >= WorkingConfiguration.MinimumHeaderWidth
                ? _resizeInfo.Field.CellMinWidthResolved
                : WorkingConfiguration.MinimumHeaderWidth;

            // Without an explicit width, the drag starts from the header's rendered width.
            _resizeInfo.OriginalFieldWidth = _resizeInfo.Field.Width.HasValue
                ? _resizeInfo.Field.Width.Value.Value
                : _resizeInfo.Presenter.ActualWidth;

            Resizing = true;

            // Capturing the grid keeps moves and the release flowing to these handlers even when
            // the pointer leaves the header row mid-drag.
            Mouse.Capture(WorkingConfiguration.HeaderContentGrid);
        }

        /// <summary>
        /// Release only ends the drag; AllowResize and the cursor stay as they are until the next
        /// move or leave re-evaluates them.
        /// </summary>
        private void OnHeaderContentGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!Resizing)
            {
                return;
            }

            Resizing = false;

            Mouse.Capture(null);
        }

        private void GenerateContent()
        {
            // Build children, adding a splitter after the last near fixed child and before the first far fixed child if they exist...

            foreach (Field field in WorkingConfiguration.OrderedFixedNearFields)
            {
                AddHeader(WorkingConfiguration, field);
            }

            if (WorkingConfiguration.OrderedFixedNearFields.Count > 0)
            {
                AddFixedFieldSplitter(WorkingConfiguration, FixedFieldLocation.FixedToNear);
            }

            foreach (Field field in WorkingConfiguration.OrderedScrollableFields)
            {
                AddHeader(WorkingConfiguration, field);
            }

            if (WorkingConfiguration.OrderedFixedFarFields.Count > 0)
            {
                AddFixedFieldSplitter(WorkingConfiguration, FixedFieldLocation.FixedToFar);
            }

            foreach (Field field in WorkingConfiguration.OrderedFixedFarFields)
            {
                AddHeader(WorkingConfiguration, field);
            }

            // Runs after every column exists, since the minimum width depends on all of them.
            SetHeaderContentMinWidth(WorkingConfiguration);

            // Add required transforms...
            WorkingConfiguration.LeftSpacer.RenderTransform = FixedNearElementTransform;

            // Size the scroll viewer
            SetScrollViewerWidth();
        }

        /// <summary>
        /// Scrollable is rejected because a splitter only separates a fixed group from the
        /// scrollable fields.
        /// </summary>
        private void AddFixedFieldSplitter(WorkingHeaderConfiguration configuration, FixedFieldLocation fixedLocation)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (fixedLocation == FixedFieldLocation.Scrollable)
            {
                throw new InvalidOperationException(InvalidSplitterFixedLocationError);
            }

            string name = fixedLocation == FixedFieldLocation.FixedToNear ? NearFixedFieldSplitterKey : FarFixedFieldSplitterKey;
            TranslateTransform transform = fixedLocation == FixedFieldLocation.FixedToNear ? FixedNearElementTransform : FixedFarElementTransform;

            ContentPresenter spacer = new ContentPresenter
                {
                    Name = name,
                    ContentTemplate = configuration.FixedFieldSplitterTemplate,
                    RenderTransform = transform
                };

            // Z-index 1 draws the splitter above scrollable headers (default 0) as they slide
            // beneath it.
            Panel.SetZIndex(spacer, 1);

            ColumnDefinition splitterColumn = AddColumnToGrid(configuration.HeaderContentGrid);
            // The splitter column has a fixed width from the configuration, unlike header columns
            // whose width SetHeaderWidth decides.
            splitterColumn.Width = new GridLength(configuration.FixedFieldSplitterWidth);

            AddChildToGrid(configuration.HeaderContentGrid, configuration.HeaderContentGrid.ColumnDefinitions.IndexOf(splitterColumn), spacer);
        }

        private void AddHeader(WorkingHeaderConfiguration configuration, Field field)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            // The Field itself is the content, so the template can bind to it and GetColumnField
            // and the mouse handlers can read it back.
            ContentPresenter header = new ContentPresenter
                {
                    Name = field.Name,
                    Height = field.Settings.LabelMaxHeight,
                    ContentTemplate = configuration.HeaderTemplate,
                    Content = field
                };

            // Scrollable headers get no transform and keep z-index 0. Near-fixed headers get 1 and
            // far-fixed headers get 2, so fixed headers cover scrollable ones passing under them,
            // and far headers draw over near ones where they overlap.
            switch (field.FixedLocation)
            {
                case FixedFieldLocation.FixedToNear:
                    header.RenderTransform = FixedNearElementTransform;
                    Panel.SetZIndex(header, 1);
                    break;
                case FixedFieldLocation.FixedToFar:
                    header.RenderTransform = FixedFarElementTransform;
                    Panel.SetZIndex(header, 2);
                    break;
            }

            ColumnDefinition column = AddColumnToGrid(configuration.HeaderContentGrid);
            SetHeaderWidth(configuration, field, column);

            AddChildToGrid(configuration.HeaderContentGrid, configuration.HeaderContentGrid.ColumnDefinitions.IndexOf(column), header);
        }

        /// <summary>
        /// Leaves Resizing untouched, so an active drag is not cancelled by leaving an edge zone.
        /// </summary>
        private void ResetResize()
        {
            AllowResize = false;

            MouseManager.SetCursor(false);
        }

        private ColumnDefinition AddColumnToGrid(Grid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            ColumnDefinition column = new ColumnDefinition();
            grid.ColumnDefinitions.Add(column);

            return column;
        }

        /// <summary>
        /// The child is appended first and then given its column; later code relies on children
        /// being in the same order as the columns they were added for.
        /// </summary>
        private void AddChildToGrid(Panel grid, int columnIndex, UIElement element)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            grid.Children.Add(element);
            Grid.SetColumn(element, columnIndex);
        }

        /// <summary>
        /// Returns null when nothing in the header grid is under the pointer, otherwise the
        /// ContentPresenter that GetAncestorByType finds from the hit visual.
        /// </summary>
        private ContentPresenter GetPresenterFromMousePosition(MouseEventArgs e)
        {
            Point point = e.GetPosition(WorkingConfiguration.HeaderContentGrid);

            HitTestResult resultTest = VisualTreeHelper.HitTest(WorkingConfiguration.HeaderContentGrid, point);

            if (resultTest == null || resultTest.VisualHit == null)
            {
                return null;
            }

            return resultTest.VisualHit.GetAncestorByType<ContentPresenter>();
        }

        /// <summary>
        /// The handle width is split across both edges. With a ResizeHandleWidth of 8 on a header
        /// 100 wide, the left zone is X ≤ 4 and the right zone is X ≥ 96. Callers test left first,
        /// so where both zones overlap on a narrow header, the left side wins.
        /// </summary>
        private bool MouseIsLeftResize(double mousePositionInElement)
        {
            return mousePositionInElement <= WorkingConfiguration.ResizeHandleWidth / 2;
        }

        private bool MouseIsRightResize(double mousePositionInElement, FrameworkElement element)
        {
            return mousePositionInElement >= (element.ActualWidth - WorkingConfiguration.ResizeHandleWidth / 2);
        }

        /// <summary>
        /// Near headers are shifted right by the offset so they stay pinned at the left edge. Far
        /// headers are shifted by offset − (extent − preferredWidth). For example, with extent
        /// 1000, viewport 400 and offset 0, X is −600, which pulls them into view. At offset 600,
        /// the end of the scroll, X is 0.
        /// </summary>
        private void UpdateScrolling(double horizontalOffset, double viewportWidth, double extentWidth)
        {
            SetScrollViewerWidth();

            SetHeaderContentMinWidth(WorkingConfiguration);
            WorkingConfiguration.HeaderScrollViewer.ScrollToHorizontalOffset(horizontalOffset);

            // When scrolled right to the end the last fixed header doesn't line up
            double preferredWidth = ((WorkingConfiguration.HeaderScrollViewer.ActualWidth - WorkingConfiguration.LeftIndentation) < WorkingConfiguration.HeaderContentGrid.MinWidth)
                ? WorkingConfiguration.HeaderContentGrid.MinWidth + WorkingConfiguration.LeftIndentation
                : viewportWidth;

            // Move the column header
            FixedNearElementTransform.X = horizontalOffset;
            FixedFarElementTransform.X = -(extentWidth - (preferredWidth)) + horizontalOffset;
        }

        /// <summary>
        /// The header viewer is sized to its parent grid minus the presenter's vertical scroll bar,
        /// so header columns align with the data columns beside that bar. For example, a parent of
        /// 500 and a bar of 17 gives 483. If the parent is not a Grid, the width is left unchanged.
        /// </summary>
        private void SetScrollViewerWidth()
        {
            Grid headerGrid = VisualTreeHelper.GetParent(WorkingConfiguration.HeaderScrollViewer) as Grid;

            if (headerGrid == null)
            {
                return;
            }

            double scrollBarWidth = VerticalScrollBar != null ? VerticalScrollBar.ActualWidth : 0;

            // Don't allow a scroll viewer width of 0 or the scroll to horizontal offset method will break
            WorkingConfiguration.HeaderScrollViewer.Width = Math.Max(16, headerGrid.ActualWidth - scrollBarWidth);
        }

        /// <summary>
        /// Takes the first ScrollViewer under the presenter, then its direct Grid child, then the
        /// first vertical ScrollBar among that grid's direct children. It returns null if any step
        /// finds nothing.
        /// </summary>
        private ScrollBar GetVerticalScrollBar(DataPresenterBase dataPresenter)
        {
            if (dataPresenter == null)
            {
                throw new ArgumentNullException("dataPresenter");
            }

            ScrollViewer viewer = dataPresenter.GetDescendantByType<ScrollViewer>();

            if (viewer == null)
            {
                return null;
            }

            Grid grid = viewer.GetDirectDescendantByType<Grid>();

            if (grid == null)
            {
                return null;
            }

            IList<ScrollBar> scrollBars = grid.GetDirectDescendantsByType<ScrollBar>();

            if (scrollBars == null || scrollBars.Count == 0)
            {
                return null;
            }

            return scrollBars.FirstOrDefault(scrollBar => scrollBar.Orientation == Orientation.Vertical);
        }

        #region IDisposable Members

        /// <summary>
        /// Handlers are detached before the configuration is cleared, because detaching reads the
        /// grid, presenter and fields from it.
        /// </summary>
        public void Dispose()
        {
            DetachEventHandlers();

            // Clear the working configuration
            WorkingConfiguration = null;
        }

        #endregion
    }
}
