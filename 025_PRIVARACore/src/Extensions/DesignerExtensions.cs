using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Core.Extensions;

/// <summary>
/// Extensions for positioning and sizing elements on a designer surface
/// </summary>
public static class DesignerExtensions
{
    /// <summary>
    /// The minimum size of an element when resized.
    /// </summary>
    public const double MinimumElementDimension = 20d;

    /// <summary>
    /// A for each wrapper for a selected object list.
    /// </summary>
    /// <param name="selectedObjects">The selected objects.</param>
    /// <param name="action">The action.</param>
    public static void SetAll(this Collection<DependencyObject> selectedObjects, Action<DependencyObject> action)
    {
        // A null list is a no-op rather than an error.
        if (selectedObjects.IsNull()) return;

        selectedObjects.ForEach(action);
    }
    /// <summary>
    /// Gets the left coordinate of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The left coordinate of the ui object</returns>
    public static double GetLeft(this DependencyObject uiObject)
    {
        // Anything that is not a FrameworkElement has no margin or layout, so it reports 0.
        if (!(uiObject is FrameworkElement element)) return 0;

        // A right-aligned element keeps its offset in the right margin, so the left edge is
        // derived from it; e.g. container 300, width 50, right margin 20 gives left 230.
        if (element.IsRightAligned())
        {
            var width = element.GetWidth();
            var containerWidth = element.GetContainerWidth();

            // With no measured container (0) the derivation would be negative, so it falls back to
            // the margin below.
            if (containerWidth > 0)
                return containerWidth - (element.Margin.Right + width);
        }

        // Centered or fixed-width stretched elements are placed by layout, not by the left margin,
        // so the rendered offset inside the parent is used instead.
        if (element.WidthIsCenterPivoted() && element.Parent is FrameworkElement { } parent)
        {
            // TransformToAncestor throws if the parent is not a visual ancestor, so this relies on
            // the element being in the parent's visual tree.
            return element.TransformToAncestor(parent).Transform(new Point()).X;
        }

        return element.Margin.Left;
    }
    /// <summary>
    /// Gets the right coordinate of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The right coordinate of the ui object</returns>
    public static double GetRight(this DependencyObject uiObject)
    {
        if (!(uiObject is FrameworkElement element)) return 0;

        // A left-aligned element has no meaningful right margin; the right distance is derived,
        // e.g. container 300, left margin 30, width 50 gives right 220.
        if (element.IsLeftAligned())
        {
            var width = element.GetWidth();
            var containerWidth = element.GetContainerWidth();

            if (containerWidth > 0)
                return containerWidth - (element.Margin.Left + width);
        }

        // For layout-placed elements the right distance is container width minus rendered offset
        // and width.
        if (element.WidthIsCenterPivoted() && element.Parent is FrameworkElement parent)
        {
            var containerWidth = element.GetContainerWidth();

            if (containerWidth > 0)
            {
                var offsetPoint = element.TransformToAncestor(parent).Transform(new Point());

                return containerWidth - (offsetPoint.X + element.GetWidth());
            }
        }

        return element.Margin.Right;
    }
    /// <summary>
    /// Gets the top coordinate of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The top coordinate of the ui object</returns>
    public static double GetTop(this DependencyObject uiObject)
    {
        if (!(uiObject is FrameworkElement element)) return 0;

        // Mirror of the right-aligned case in GetLeft: a bottom-aligned element's top is derived
        // from its bottom margin and height.
        if (element.IsBottomAligned())
        {
            var height = element.GetHeight();
            var containerHeight = element.GetContainerHeight();

            if (containerHeight > 0)
                return containerHeight - (element.Margin.Bottom + height);
        }

        // Centered or fixed-height stretched elements use the rendered vertical offset inside the
        // parent.
        if (element.HeightIsCenterPivoted() && element.Parent is FrameworkElement { } parent)
        {
            return element.TransformToAncestor(parent).Transform(new Point()).Y;
        }

        return element.Margin.Top;
    }
    /// <summary>
    /// Gets the bottom coordinate of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The bottom coordinate of the ui object</returns>
    public static double GetBottom(this DependencyObject uiObject)
    {
        if (!(uiObject is FrameworkElement element)) return 0;

        // Mirror of GetRight: a top-aligned element's bottom distance is derived from its top
        // margin and height.
        if (element.IsTopAligned())
        {
            var height = element.GetHeight();
            var containerHeight = element.GetContainerHeight();

            if (containerHeight > 0)
                return containerHeight - (element.Margin.Top + height);
        }

        // For layout-placed elements the bottom distance is container height minus rendered offset
        // and height.
        if (element.HeightIsCenterPivoted() && element.Parent is FrameworkElement parent)
        {
            var containerHeight = element.GetContainerHeight();

            if (containerHeight > 0)
            {
                var offsetPoint = element.TransformToAncestor(parent).Transform(new Point());

                return containerHeight - (offsetPoint.Y + element.GetHeight());
            }
        }

        return element.Margin.Bottom;
    }
    /// <summary>
    /// Gets the width of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The width of the ui object</returns>
    public static double GetWidth(this DependencyObject uiObject)
    {
        var result = 0d;

        // An unset Width is NaN, so the laid-out ActualWidth is used; that is 0 before the first
        // layout pass.
        if (uiObject is FrameworkElement element)
            result = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;

        return result;
    }
    /// <summary>
    /// Gets the width of the container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The width of the container</returns>
    public static double GetContainerWidth(this DependencyObject uiObject)
    {
        var result = 0d;

        // Uses the logical parent; an element without one reports 0, which callers treat as "no
        // container".
        if (uiObject is FrameworkElement element && element.Parent is { } parent)
        {
            if (parent is Grid tmpGrid)
            {
                var columnCount = tmpGrid.ColumnDefinitions.Count;

                // Inside a grid with several columns the container is only the columns the element
                // occupies, not the whole grid.
                if (columnCount > 1)
                {
                    // Column and span are clamped so stale attached values past the end still
                    // address real columns; e.g. column 5 in a 3-column grid becomes column 2 with
                    // span 1.
                    var columnIndex = Math.Max(Math.Min(Grid.GetColumn(element), columnCount - 1), 0);
                    var columnWidth = Math.Max(Math.Min(Grid.GetColumnSpan(element), columnCount - columnIndex), 1);

                    // Sums ActualWidth, so the result is 0 until the grid has been laid out.
                    result = tmpGrid.ColumnDefinitions.Skip(columnIndex).Take(columnWidth).Sum(r => r.ActualWidth);
                }
                else
                {
                    result = parent.GetWidth();
                }
            }
            else
            {
                result = parent.GetWidth();
            }
        }

        return result;
    }
    /// <summary>
    /// Gets the height of the ui object
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The height of the ui object</returns>
    public static double GetHeight(this DependencyObject uiObject)
    {
        var result = 0d;

        // An unset Height is NaN, so the laid-out ActualHeight is used; that is 0 before the first
        // layout pass.
        if (uiObject is FrameworkElement element)
            result = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;

        return result;
    }
    /// <summary>
    /// Gets the height of the container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The height of the container</returns>
    public static double GetContainerHeight(this DependencyObject uiObject)
    {
        var result = 0d;

        // Same rules as GetContainerWidth, applied to rows.
        if (uiObject is FrameworkElement element && element.Parent is { } parent)
        {
            if (parent is Grid tmpGrid)
            {
                var rowCount = tmpGrid.RowDefinitions.Count;

                if (rowCount > 1)
                {
                    // Row and span are clamped to existing rows, with span at least 1.
                    var rowIndex = Math.Max(Math.Min(Grid.GetRow(element), rowCount - 1), 0);
                    var rowHeight = Math.Max(Math.Min(Grid.GetRowSpan(element), rowCount - rowIndex), 1);

                    result = tmpGrid.RowDefinitions.Skip(rowIndex).Take(rowHeight).Sum(r => r.ActualHeight);
                }
                else
                {
                    result = parent.GetHeight();
                }
            }
            else
            {
                result = parent.GetHeight();
            }
        }

        return result;
    }
    /// <summary>
    /// Gets the position of the element
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <returns>The position of the element</returns>
    public static Point GetPosition(this DependencyObject uiObject)
    {
        // Returns (0,0) when there is no FrameworkElement or FrameworkElement parent.
        var offsetPoint = new Point();

        if (uiObject is not FrameworkElement element) return offsetPoint;
        if (element.Parent is not FrameworkElement parent) return offsetPoint;

        // TransformToAncestor throws if the parent is not a visual ancestor of the element.
        return element.TransformToAncestor(parent).Transform(offsetPoint);
    }

    /// <summary>
    /// Sets the dimensions of an element
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="dimensions">The dimensions.</param>
    public static void SetDimensions(this FrameworkElement element, Rect dimensions)
    {
        // Negative positions are clamped to the container's top-left edge; Rect keeps the width
        // and height when X or Y changes.
        if (dimensions.X < 0)
            dimensions.X = 0;
        if (dimensions.Y < 0)
            dimensions.Y = 0;

        // In a grid the rectangle first picks the cells it covers, then is made relative to the
        // first cell.
        if (element.Parent is Grid parentGrid)
        {
            var current = 0d;
            int? columnIndex = null;
            int? columnWidth = null;

            var columnCount = parentGrid.ColumnDefinitions.Count;

            if (columnCount > 1)
            {
                // Walks running column edges: the first column whose right edge passes the
                // rectangle's left is the start; the first edge at or beyond its right fixes the
                // span. E.g. widths 100,100,100 and rect 150..250 give column 1, span 2.
                for (var i = 0; i < columnCount; i++)
                {
                    current += parentGrid.ColumnDefinitions[i].ActualWidth;

                    if (!columnIndex.HasValue && dimensions.Left < current)
                        columnIndex = i;

                    if (dimensions.Right <= current && columnIndex.HasValue)
                        columnWidth = i + 1 - columnIndex;

                    if (columnIndex.HasValue && columnWidth.HasValue) break;
                }

                // If the rectangle runs past the last column the span falls back to the total
                // column count.
                if (!columnWidth.HasValue)
                    columnWidth = columnCount;
            }

            // With zero or one column nothing was computed, so column 0 span 1 is used.
            Grid.SetColumn(element, columnIndex ?? 0);
            Grid.SetColumnSpan(element, columnWidth ?? 1);

            if (columnIndex is > 0)
            {
                // Shifts X so it is measured from the start of the chosen column rather than the
                // grid.
                dimensions.X -= parentGrid.ColumnDefinitions.Take(columnIndex.Value).Sum(r => r.ActualWidth);
            }

            current = 0;
            int? rowIndex = null;
            int? rowHeight = null;

            var rowCount = parentGrid.RowDefinitions.Count;

            if (rowCount > 1)
            {
                for (var i = 0; i < rowCount; i++)
                {
                    // Same cell search as the columns, for rows.
                    current += parentGrid.RowDefinitions[i].ActualHeight;

                    if (!rowIndex.HasValue && dimensions.Top < current)
                        rowIndex = i;

                    if (dimensions.Bottom <= current && rowIndex.HasValue)
                        rowHeight = i + 1 - rowIndex;

                    if (rowIndex.HasValue && rowHeight.HasValue) break;
                }

                if (!rowHeight.HasValue)
                    rowHeight = rowCount;
            }

            Grid.SetRow(element, rowIndex ?? 0);
            Grid.SetRowSpan(element, rowHeight ?? 1);

            if (rowIndex is > 0)
            {
                // Shifts Y so it is measured from the start of the chosen row.
                dimensions.Y -= parentGrid.RowDefinitions.Take(rowIndex.Value).Sum(r => r.ActualHeight);
            }
        }

        // The container is measured after the cell is set, so a grid element is sized against its
        // new cells.
        var rightMargin = 0d;
        var containerWidth = element.GetContainerWidth();

        if (containerWidth > 0)
        {
            // A rectangle running past the container is cut to fit, but never below
            // MinimumElementDimension.
            if (dimensions.Right >= containerWidth)
                dimensions.Width = Math.Max(MinimumElementDimension, containerWidth - dimensions.Left);

            // Only non-left-aligned elements keep a right margin; left-aligned ones get 0 there.
            if (element.HorizontalAlignment != HorizontalAlignment.Left)
                rightMargin = Math.Max(0, containerWidth - dimensions.Right);
        }

        var bottomMargin = 0d;
        var containerHeight = element.GetContainerHeight();

        if (containerHeight > 0)
        {
            if (dimensions.Bottom >= containerHeight)
                dimensions.Height = Math.Max(MinimumElementDimension, containerHeight - dimensions.Top);

            // Only non-top-aligned elements keep a bottom margin.
            if (element.VerticalAlignment != VerticalAlignment.Top)
                bottomMargin = Math.Max(0, containerHeight - dimensions.Bottom);
        }

        // A stack panel stacks children, so the space used by earlier siblings (size plus margins
        // along the stacking axis) is removed from the offset.
        if (element.Parent is StackPanel stackPanel)
        {
            var minPosition = 0d;

            foreach (var item in stackPanel.Children)
            {
                if (item is not FrameworkElement { } childElement) continue;

                // Only siblings before this element count; the loop stops at the element itself.
                if (ReferenceEquals(childElement, element)) break;

                if (stackPanel.Orientation == Orientation.Vertical)
                {
                    minPosition += childElement.ActualHeight + childElement.Margin.Top + childElement.Margin.Bottom;
                }
                else
                {
                    minPosition += childElement.ActualWidth + childElement.Margin.Left + childElement.Margin.Right;
                }
            }

            if (stackPanel.Orientation == Orientation.Vertical)
            {
                dimensions.Y -= minPosition;
            }
            else
            {
                dimensions.X -= minPosition;
            }
        }

        // A right-aligned element is placed by its right margin, so its left margin is 0; likewise
        // bottom-aligned for the top margin.
        var left = element.HorizontalAlignment == HorizontalAlignment.Right ? 0 : dimensions.Left;
        var top = element.VerticalAlignment == VerticalAlignment.Bottom ? 0 : dimensions.Top;

        element.Margin = new Thickness(left, top, rightMargin, bottomMargin);
    }
    /// <summary>
    /// Repositions the element to the specified location
    /// Calculates all margins so that visual position correct regardless of alignment
    /// </summary>
    /// <param name="uiObject">The UI object.</param>
    /// <param name="value">The value.</param>
    public static void RepositionLeft(this DependencyObject uiObject, double value)
    {
        if (!(uiObject is FrameworkElement element)) return;

        // Keeps the current rendered position on the axis that is not being changed.
        var offsetPoint = element.GetPosition();

        SetDimensions(element, new Rect
        {
            X = value,
            Y = offsetPoint.Y,
            Width = uiObject.GetWidth(),
            Height = uiObject.GetHeight()
        });
    }
    /// <summary>
    /// Repositions the element to the specified location
    /// Calculates all margins so that visual position correct regardless of alignment
    /// </summary>
    /// <param name="uiObject">The UI object.</param>
    /// <param name="value">The value.</param>
    public static void RepositionRight(this DependencyObject uiObject, double value)
    {
        if (!(uiObject is FrameworkElement element)) return;

        // The value is the right edge, so the rectangle starts one width to its left.
        var offsetPoint = element.GetPosition();
        var width = uiObject.GetWidth();

        SetDimensions(element, new Rect
        {
            X = value - width,
            Y = offsetPoint.Y,
            Width = width,
            Height = uiObject.GetHeight()
        });
    }
    /// <summary>
    /// Repositions the element to the specified location
    /// Calculates all margins so that visual position correct regardless of alignment
    /// </summary>
    /// <param name="uiObject">The UI object.</param>
    /// <param name="value">The value.</param>
    public static void RepositionTop(this DependencyObject uiObject, double value)
    {
        if (!(uiObject is FrameworkElement element)) return;

        var offsetPoint = element.GetPosition();

        SetDimensions(element, new Rect
        {
            X = offsetPoint.X,
            Y = value,
            Width = uiObject.GetWidth(),
            Height = uiObject.GetHeight()
        });
    }
    /// <summary>
    /// Repositions the element to the specified location
    /// Calculates all margins so that visual position correct regardless of alignment
    /// </summary>
    /// <param name="uiObject">The UI object.</param>
    /// <param name="value">The value.</param>
    public static void RepositionBottom(this DependencyObject uiObject, double value)
    {
        if (!(uiObject is FrameworkElement element)) return;

        var offsetPoint = element.GetPosition();
        // The value is the bottom edge, so the rectangle starts one height above it.
        var height = uiObject.GetHeight();

        SetDimensions(element, new Rect
        {
            X = offsetPoint.X,
            Y = value - height,
            Width = uiObject.GetWidth(),
            Height = height
        });
    }

    /// <summary>
    /// Sets the distance between the uiObject and the left side of the parent container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The distance between left side of uiObject and left side of container</param>
    /// <param name="calculateAlignment">if set to <c>true</c> [calculate alignment].</param>
    /// <param name="isResize">if set to <c>true</c> [is resize].</param>
    public static void SetLeft(this DependencyObject uiObject, double value, bool calculateAlignment = true, bool isResize = false)
    {
        if (!(uiObject is FrameworkElement element)) return;

        // Negative distances are clamped to 0.
        if (value < 0)
            value = 0;

        var margin = element.Margin;
        var parent = element.Parent as FrameworkElement;
        var actualWidth = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
        // Uses the whole parent size, not the grid cell size that GetContainerWidth gives.
        var availableWidth = parent == null ? 0 : double.IsNaN(parent.Width) ? parent.ActualWidth : parent.Width;

        // With no measured element or parent size, the value is written straight into the left
        // margin.
        if (actualWidth > 0 && availableWidth > 0)
        {
            // Keeps a fixed-width element inside the parent: left cannot exceed parent width minus
            // element width.
            if (calculateAlignment && !element.WidthIsAutoSize() && value >= availableWidth - actualWidth)
                value = availableWidth - actualWidth;
            if (calculateAlignment && element.HorizontalAlignment != HorizontalAlignment.Left)
            {
                switch (element.HorizontalAlignment)
                {
                    // A right-aligned element stores its position in the right margin; e.g. parent
                    // 300, left 100, width 50 gives right margin 150.
                    case HorizontalAlignment.Right:
                        var newRight = Math.Max(0, availableWidth - (value + actualWidth));
                        element.Margin = new Thickness(0, margin.Top, newRight, margin.Bottom);
                        break;
                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.Stretch:
                        double newLeft;
                        // For centered or fixed-width stretched elements both margins move by the
                        // same shift, so the element moves without changing size.
                        if (element.WidthIsCenterPivoted())
                        {
                            newLeft = element.GetLeft();
                            newRight = element.GetRight();

                            var shiftBy = value - newLeft;

                            newLeft += shiftBy;
                            newRight -= shiftBy;
                        }
                        else
                        {
                            newLeft = margin.Left;
                            newRight = margin.Right;

                            var shiftBy = value - newLeft;

                            newLeft += shiftBy;
                            // In a resize only the left edge moves, so the right margin is kept.
                            if (!isResize)
                            {
                                newRight -= shiftBy;
                            }
                        }

                        element.Margin = new Thickness(newLeft, margin.Top, newRight, margin.Bottom);
                        break;
                }
            }
            else
            {
                // Left-aligned elements carry no right margin.
                element.Margin = new Thickness(value, margin.Top, element.HorizontalAlignment == HorizontalAlignment.Left ? 0 : margin.Right, margin.Bottom);
            }
        }
        else
        {
            element.Margin = new Thickness(value, margin.Top, element.HorizontalAlignment == HorizontalAlignment.Left ? 0 : margin.Right, margin.Bottom);
        }
    }
    /// <summary>
    /// Sets the distance between the uiObject and the right side of the parent container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The distance between right side of uiObject and right side of container</param>
    /// <param name="calculateAlignment">if set to <c>true</c> [calculate alignment].</param>
    /// <param name="isResize">if set to <c>true</c> [is resize].</param>
    public static void SetRight(this DependencyObject uiObject, double value, bool calculateAlignment = true, bool isResize = false)
    {
        if (!(uiObject is FrameworkElement element)) return;

        if (value < 0)
            value = 0;

        var margin = element.Margin;
        var parent = element.Parent as FrameworkElement;
        var actualWidth = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
        // Uses the whole parent size, not the grid cell size.
        var availableWidth = parent == null ? 0 : double.IsNaN(parent.Width) ? parent.ActualWidth : parent.Width;

        if (actualWidth > 0 && availableWidth > 0)
        {
            if (calculateAlignment && !element.WidthIsAutoSize() && value >= availableWidth - actualWidth)
                value = availableWidth - actualWidth;
            if (calculateAlignment && element.HorizontalAlignment != HorizontalAlignment.Right)
            {
                switch (element.HorizontalAlignment)
                {
                    // A left-aligned element stores its position in the left margin; e.g. parent
                    // 300, right 100, width 50 gives left margin 150.
                    case HorizontalAlignment.Left:
                        var newLeft = Math.Max(0, availableWidth - (value + actualWidth));
                        element.Margin = new Thickness(newLeft, margin.Top, 0, margin.Bottom);
                        break;
                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.Stretch:
                        double newRight;
                        // Both margins shift together so the element moves without resizing.
                        if (element.WidthIsCenterPivoted())
                        {
                            newLeft = element.GetLeft();
                            newRight = element.GetRight();

                            var shiftBy = value - newRight;

                            newRight += shiftBy;
                            newLeft -= shiftBy;
                        }
                        else
                        {
                            newLeft = margin.Left;
                            newRight = margin.Right;

                            // Here only the right margin changes, in move and resize alike.
                            var shiftBy = value - newRight;

                            newRight += shiftBy;
                        }

                        element.Margin = new Thickness(newLeft, margin.Top, newRight, margin.Bottom);
                        break;
                }
            }
            else
            {
                // Right-aligned elements carry no left margin.
                element.Margin = new Thickness(element.HorizontalAlignment == HorizontalAlignment.Right ? 0 : margin.Left, margin.Top, value, margin.Bottom);
            }
        }
        else
        {
            element.Margin = new Thickness(element.HorizontalAlignment == HorizontalAlignment.Right ? 0 : margin.Left, margin.Top, value, margin.Bottom);
        }
    }
    /// <summary>
    /// Sets the distance between the uiObject and the top side of the parent container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The distance between top side of uiObject and top side of container</param>
    /// <param name="calculateAlignment">if set to <c>true</c> [calculate alignment].</param>
    /// <param name="isResize">if set to <c>true</c> [is resize].</param>
    public static void SetTop(this DependencyObject uiObject, double value, bool calculateAlignment = true, bool isResize = false)
    {
        if (!(uiObject is FrameworkElement element)) return;

        if (value < 0)
            value = 0;

        var margin = element.Margin;
        var parent = element.Parent as FrameworkElement;
        var actualHeight = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
        var availableHeight = parent == null ? 0 : double.IsNaN(parent.Height) ? parent.ActualHeight : parent.Height;

        // With no measured element or parent size, the value is written straight into the top
        // margin.
        if (actualHeight > 0 && availableHeight > 0)
        {
            // Keeps a fixed-height element inside the parent.
            if (calculateAlignment && !element.HeightIsAutoSize() && value >= availableHeight - actualHeight)
                value = availableHeight - actualHeight;
            if (calculateAlignment && element.VerticalAlignment != VerticalAlignment.Top)
            {
                switch (element.VerticalAlignment)
                {
                    // A bottom-aligned element stores its position in the bottom margin; e.g.
                    // parent 300, top 100, height 50 gives bottom margin 150.
                    case VerticalAlignment.Bottom:
                        var newBottom = Math.Max(0, availableHeight - (value + actualHeight));
                        element.Margin = new Thickness(margin.Left, 0, margin.Right, newBottom);
                        break;
                    case VerticalAlignment.Center:
                    case VerticalAlignment.Stretch:
                        double newTop;
                        if (element.HeightIsCenterPivoted())
                        {
                            newTop = element.GetTop();
                            newBottom = element.GetBottom();

                            var shiftBy = value - newTop;

                            newTop += shiftBy;
                            newBottom -= shiftBy;
                        }
                        else
                        {
                            newTop = margin.Top;
                            newBottom = margin.Bottom;

                            var shiftBy = value - newTop;

                            newTop += shiftBy;
                            // In a resize only the top edge moves, so the bottom margin is kept.
                            if (!isResize)
                            {
                                newBottom -= shiftBy;
                            }
                        }

                        element.Margin = new Thickness(margin.Left, newTop, margin.Right, newBottom);
                        break;
                }
            }
            else
            {
                // Top-aligned elements carry no bottom margin.
                element.Margin = new Thickness(margin.Left, value, margin.Right, element.VerticalAlignment == VerticalAlignment.Top ? 0 : margin.Bottom);
            }
        }
        else
        {
            element.Margin = new Thickness(margin.Left, value, margin.Right, element.VerticalAlignment == VerticalAlignment.Top ? 0 : margin.Bottom);
        }
    }
    /// <summary>
    /// Sets the distance between the uiObject and the bottom side of the parent container
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The distance between bottom side of uiObject and bottom side of container</param>
    /// <param name="calculateAlignment">if set to <c>true</c> [calculate alignment].</param>
    /// <param name="isResize">if set to <c>true</c> [is resize].</param>
    public static void SetBottom(this DependencyObject uiObject, double value, bool calculateAlignment = true, bool isResize = false)
    {
        if (!(uiObject is FrameworkElement element)) return;

        if (value < 0)
            value = 0;

        var margin = element.Margin;
        var parent = element.Parent as FrameworkElement;
        var actualHeight = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
        var availableHeight = parent == null ? 0 : double.IsNaN(parent.Height) ? parent.ActualHeight : parent.Height;

        if (actualHeight > 0 && availableHeight > 0)
        {
            if (calculateAlignment && !element.HeightIsAutoSize() && value >= availableHeight - actualHeight)
                value = availableHeight - actualHeight;
            if (calculateAlignment && element.VerticalAlignment != VerticalAlignment.Bottom)
            {
                switch (element.VerticalAlignment)
                {
                    // A top-aligned element stores its position in the top margin; e.g. parent
                    // 300, bottom 100, height 50 gives top 150.
                    case VerticalAlignment.Top:
                        var newTop = Math.Max(0, availableHeight - (value + actualHeight));
                        element.Margin = new Thickness(margin.Left, newTop, margin.Right, 0);
                        break;
                    case VerticalAlignment.Center:
                    case VerticalAlignment.Stretch:
                        double newBottom;
                        if (element.HeightIsCenterPivoted())
                        {
                            newTop = element.GetTop();
                            newBottom = element.GetBottom();

                            var shiftBy = value - newBottom;

                            newBottom += shiftBy;
                            newTop -= shiftBy;
                        }
                        else
                        {
                            newTop = margin.Top;
                            newBottom = margin.Bottom;

                            // Here only the bottom margin changes, in move and resize alike.
                            var shiftBy = value - newBottom;

                            newBottom += shiftBy;
                        }

                        element.Margin = new Thickness(margin.Left, newTop, margin.Right, newBottom);
                        break;
                }
            }
            else
            {
                // Bottom-aligned elements carry no top margin.
                element.Margin = new Thickness(margin.Left, element.VerticalAlignment == VerticalAlignment.Bottom ? 0 : margin.Top, margin.Right, value);
            }
        }
        else
        {
            element.Margin = new Thickness(margin.Left, element.VerticalAlignment == VerticalAlignment.Bottom ? 0 : margin.Top, margin.Right, value);
        }
    }

    /// <summary>
    /// Sets the width of uiObject
    /// Increases or decreases the left or right margin
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The value.</param>
    /// <param name="resizeLeft">if set to <c>true</c> [resize left].</param>
    public static void SetWidth(this DependencyObject uiObject, double value, bool resizeLeft = false)
    {
        if (uiObject is not FrameworkElement element) return;

        // Widths are never set below MinimumElementDimension.
        value = Math.Max(MinimumElementDimension, value);

        var margin = element.Margin;

        var oldWidth = element.GetWidth();
        var newLeft = margin.Left;
        var newRight = margin.Right;

        var difference = value - oldWidth;

        // Growing takes space from the margin on the resized side; whatever that margin cannot
        // cover is dropped from the new width. E.g. growing by 40 with a left distance of 30 sets
        // left 0 and grows only by 30.
        if (difference > 0)
        {
            if (resizeLeft)
            {
                newLeft = element.GetLeft();
                if (difference > newLeft)
                {
                    difference -= newLeft;
                    newLeft = 0;
                }
                else
                {
                    newLeft -= difference;
                    difference = 0;
                }
            }
            else
            {
                newRight = element.GetRight();
                if (difference > newRight)
                {
                    difference -= newRight;
                    newRight = 0;
                }
                else
                {
                    newRight -= difference;
                    difference = 0;
                }
            }

            if (difference > 0)
            {
                value -= difference;
            }
        }
        else if (difference < 0)
        {
            // Shrinking gives the freed space back to the margin on the resized side, so the
            // opposite edge stays put.
            if (resizeLeft)
            {
                newLeft = Math.Max(0, margin.Left - difference);
            }
            else
            {
                newRight = Math.Max(0, margin.Right - difference);
            }
        }

        // Auto-sized (stretch, no Width) elements get no explicit Width; their margins size them.
        if (!element.WidthIsAutoSize())
            element.Width = Math.Max(MinimumElementDimension, value);

        // Right-aligned elements keep their left margin 0; left-aligned keep their right margin 0.
        if (element.HorizontalAlignment == HorizontalAlignment.Right)
        {
            newLeft = 0;
        }

        // Margins are only rewritten when they actually changed, passing isResize so the opposite
        // margin is not shifted.
        if (Math.Abs(newLeft - margin.Left) > double.Epsilon)
        {
            element.SetLeft(newLeft, true, true);
        }

        if (element.HorizontalAlignment == HorizontalAlignment.Left)
        {
            newRight = 0;
        }

        if (Math.Abs(newRight - margin.Right) > double.Epsilon)
        {
            // In a horizontal stack panel the right margin is not applied, and the method stops
            // here.
            if (element.Parent is StackPanel stackPanel && stackPanel.Orientation == Orientation.Horizontal)
                return;

            element.SetRight(newRight, true, true);
        }
    }
    /// <summary>
    /// Sets the height of uiObject
    /// Increases or decreases the top or bottom margin
    /// </summary>
    /// <param name="uiObject">The ui object.</param>
    /// <param name="value">The value.</param>
    /// <param name="resizeUp">if set to <c>true</c> [resize up].</param>
    public static void SetHeight(this DependencyObject uiObject, double value, bool resizeUp = false)
    {
        if (uiObject is not FrameworkElement element) return;

        // Heights are never set below MinimumElementDimension.
        value = Math.Max(MinimumElementDimension, value);

        var margin = element.Margin;

        var oldHeight = element.GetHeight();
        var newTop = margin.Top;
        var newBottom = margin.Bottom;

        var difference = value - oldHeight;

        // Growing takes space from the margin on the resized side; the part it cannot cover is
        // dropped from the new height.
        if (difference > 0)
        {
            if (resizeUp)
            {
                newTop = element.GetTop();
                if (difference > newTop)
                {
                    difference -= newTop;
                    newTop = 0;
                }
                else
                {
                    newTop -= difference;
                    difference = 0;
                }
            }
            else
            {
                newBottom = element.GetBottom();
                if (difference > newBottom)
                {
                    difference -= newBottom;
                    newBottom = 0;
                }
                else
                {
                    newBottom -= difference;
                    difference = 0;
                }
            }

            if (difference > 0)
            {
                value -= difference;
            }
        }
        else if (difference < 0)
        {
            // Shrinking gives the freed space back to the margin on the resized side.
            if (resizeUp)
            {
                newTop = Math.Max(0, margin.Top - difference);
            }
            else
            {
                newBottom = Math.Max(0, margin.Bottom - difference);
            }
        }

        // Auto-sized elements get no explicit Height.
        if (!element.HeightIsAutoSize())
            element.Height = Math.Max(MinimumElementDimension, value);

        if (element.VerticalAlignment == VerticalAlignment.Bottom)
        {
            newTop = 0;
        }

        // Margins are only rewritten when changed, passing isResize so the opposite margin is not
        // shifted.
        if (Math.Abs(newTop - margin.Top) > double.Epsilon)
        {
            element.SetTop(newTop, true, true);
        }

        if (element.VerticalAlignment == VerticalAlignment.Top)
        {
            newBottom = 0;
        }

        if (Math.Abs(newBottom - margin.Bottom) > double.Epsilon)
        {
            // In a vertical stack panel the bottom margin is not applied, and the method stops
            // here.
            if (element.Parent is StackPanel stackPanel && stackPanel.Orientation == Orientation.Vertical)
                return;

            element.SetBottom(newBottom, true, true);
        }
    }

    /// <summary>
    /// Element aligned to the left of the parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is left aligned] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool IsLeftAligned(this FrameworkElement element) => element.HorizontalAlignment == HorizontalAlignment.Left;
    /// <summary>
    /// Element aligned to the right of the parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is right aligned] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool IsRightAligned(this FrameworkElement element) => element.HorizontalAlignment == HorizontalAlignment.Right;
    /// <summary>
    /// Element aligned to the top of the parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is top aligned] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool IsTopAligned(this FrameworkElement element) => element.VerticalAlignment == VerticalAlignment.Top;
    /// <summary>
    /// Element aligned to the bottom of the parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is bottom aligned] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool IsBottomAligned(this FrameworkElement element) => element.VerticalAlignment == VerticalAlignment.Bottom;
    /// <summary>
    /// Element size determine by parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is width automatic size] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool WidthIsAutoSize(this FrameworkElement element) => element.HorizontalAlignment == HorizontalAlignment.Stretch && double.IsNaN(element.Width);
    /// <summary>
    /// Element size determine by parent
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is height automatic size] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool HeightIsAutoSize(this FrameworkElement element) => element.VerticalAlignment == VerticalAlignment.Stretch && double.IsNaN(element.Height);
    /// <summary>
    /// Element size determine by it's width
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is width center pivoted] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool WidthIsCenterPivoted(this FrameworkElement element) => element.HorizontalAlignment == HorizontalAlignment.Center || (element.HorizontalAlignment == HorizontalAlignment.Stretch && !double.IsNaN(element.Width));
    /// <summary>
    /// Element size determine by it's height
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns><c>true</c> if [is height center pivoted] [the specified element]; otherwise, <c>false</c>.</returns>
    public static bool HeightIsCenterPivoted(this FrameworkElement element) => element.VerticalAlignment == VerticalAlignment.Center || (element.VerticalAlignment == VerticalAlignment.Stretch && !double.IsNaN(element.Height));
}
