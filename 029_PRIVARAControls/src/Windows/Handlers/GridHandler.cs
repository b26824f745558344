/*
 * Changes the row and column layout of the Grid inside a PRIVARAGrid: adding or removing
 * definitions, splitting one at a pixel position, moving the border between two neighbours and
 * switching a definition's unit. Resizing and splitting copy every definition into a
 * GridLengthWrapper list and edit the affected entries from measured ActualWidth or ActualHeight.
 * RecalculateColumnWidths or RecalculateRowHeights then turns star entries into weights
 * proportional to those pixel sizes, and the list is written back over the definitions in order.
 * Most changes end by queuing InvalidateAll, which refreshes the element and its adorners once the
 * dispatcher is idle, so the new layout and measured sizes appear only after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using PRIVARA.Controls.Form_Builder.ControlsFactory;
using PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Handlers
{
    /// <summary>
    /// Edits the inner Grid held in a PRIVARAGrid's Content. Every public method returns without
    /// changes when that content is not a Grid.
    /// </summary>
    public class GridHandler
    {
        /// <summary>
        /// Removes a row from the button grid
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="rowIndex"></param>
        public void RemoveRow(PRIVARAGrid gridAux, int rowIndex)
        {
            // A null result ends the call without changes.
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // An index outside 0..Count-1 returns without changes instead of letting RemoveAt
            // throw.
            if (rowIndex < 0 || rowIndex >= grid.RowDefinitions.Count)
            {
                return;
            }
            grid.RowDefinitions.RemoveAt(rowIndex);
            // InvalidateAll refreshes an element and the adorners on it, so the inner grid and its
            // PRIVARAGrid host are both queued for a refresh at ApplicationIdle.
            InvalidateAll(grid);
            InvalidateAll(gridAux);
        }

        /// <summary>
        /// Adds a row to the grid.
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="autoResizeGridIfNeeded">If grid is an element that can be resized, this will resize it
        /// to accommodate for the new row added.</param>
        public void AddRow(PRIVARAGrid gridAux, bool autoResizeGridIfNeeded = true, int insertAt = -1)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // With no row definitions WPF lays the grid out as one implicit row; here the internal
            // step runs twice, so the first call yields two explicit star rows, both at insertAt
            // when it is set.
            if (grid.RowDefinitions.Count == 0)
            {
                AddGridRowInternal(grid, gridAux, autoResizeGridIfNeeded, insertAt);
            }
            AddGridRowInternal(grid, gridAux, autoResizeGridIfNeeded, insertAt);
            InvalidateAll(grid);
            InvalidateAll(gridAux);
        }

        /// <summary>
        /// Inserts one 1* row at insertAt, or appends it when insertAt is -1. The host grows by 50
        /// pixels only when the grid already had rows, none of them star or auto, and resizeIfFixed
        /// is set: with two 100-pixel rows and Height unset, Height becomes ActualHeight 200 and
        /// then 250.
        /// </summary>
        private static void AddGridRowInternal(Grid grid, PRIVARAGrid gridAux, bool resizeIfFixed = true, int insertAt = -1)
        {
            // Both flags are read before the new star row is added; read afterwards, the star row
            // would always make hasContentSizeAlignment true and the host would never grow.
            bool hasOtherRows            = grid.RowDefinitions.Count > 0;
            bool hasContentSizeAlignment = grid.RowDefinitions.Any(row => row.Height.IsStar || row.Height.IsAuto);
            if (insertAt == -1)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            else
            {
                grid.RowDefinitions.Insert(insertAt, new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            if ((hasContentSizeAlignment == false) && hasOtherRows && resizeIfFixed)
            {
                // A NaN Height means the host is auto-sized; the measured ActualHeight seeds it so
                // the += below has a number to add to, since NaN + 50 stays NaN.
                if (double.IsNaN(gridAux.Height))
                {
                    gridAux.Height = gridAux.ActualHeight;
                }
                gridAux.Height += 50;
            }
        }

        /// <summary>
        /// Removes a column from the button grid
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="columnIndex"></param>
        public void RemoveColumn(PRIVARAGrid gridAux, int columnIndex)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // Same bounds rule as RemoveRow: an index outside 0..Count-1 is ignored.
            if (columnIndex < 0 || columnIndex >= grid.ColumnDefinitions.Count)
            {
                return;
            }
            grid.ColumnDefinitions.RemoveAt(columnIndex);
            InvalidateAll(grid);
            InvalidateAll(gridAux);
        }

        /// <summary>
        /// Adds a new column to the grid.
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="autoResizeGridIfNeeded">If grid is an element that can be resized, this will resize it
        /// to accommodate for the new column added.</param>
        public void AddColumn(PRIVARAGrid gridAux, bool autoResizeGridIfNeeded = true, int insertAt = -1)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // As in AddRow, an empty ColumnDefinitions gets two explicit star columns on the first
            // call.
            if (grid.ColumnDefinitions.Count == 0)
            {
                AddGridColumnInternal(grid, gridAux, autoResizeGridIfNeeded, insertAt);
            }
            AddGridColumnInternal(grid, gridAux, autoResizeGridIfNeeded, insertAt);
            InvalidateAll(grid);
            InvalidateAll(gridAux);
        }

        /// <summary>
        /// Adds a new column at the given X position. This assumes all rows are of equal height.
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="positionX"></param>
        public void AddColumnAtPixelPosition(PRIVARAGrid gridAux, double positionX)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // With no definitions, two star columns are added first; the search below reads
            // ActualWidth, which only a completed layout pass fills in.
            if (grid.ColumnDefinitions.Count == 0)
            {
                AddColumn(gridAux, true);
            }
            // Finds the column holding positionX by summing ActualWidth from the left. Example:
            // widths 100 and 200 with positionX 250: the first test is 100 >= 250 (no, currentX
            // becomes 100), the second is 300 >= 250, giving splitIndex 1, previousWidth 200 and
            // remainingSpace 150. Because the test is >=, a position exactly on a border belongs
            // to the column on its left.
            var splitIndex = -1;
            var found      = false;
            var previousWidth = 0.0;
            var remainingSpace = 0.0;
            var currentX = 0.0;

            foreach (var column in grid.ColumnDefinitions)
            {
                splitIndex++;
                if (currentX + column.ActualWidth >= positionX)
                {
                    previousWidth   = column.ActualWidth;
                    remainingSpace  = positionX - currentX;
                    found           = true;
                    break;
                }
                currentX += column.ActualWidth;
            }

            // A position beyond the total measured width leaves the existing columns unchanged.
            if (found == false)
            {
                return;
            }

            // Snapshots every column; the split column keeps the left part (150 in the example) as
            // its actual size and, if pixel-sized, as its new pixel width, while the rest keep
            // their measured width and MinWidth.
            var currentLengths = new List<GridLengthWrapper>();
            var index          = -1;

            foreach (var item in grid.ColumnDefinitions)
            {
                index++;
                if (index == splitIndex)
                {
                    if (item.Width.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(remainingSpace, GridUnitType.Pixel), remainingSpace, remainingSpace));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Width, remainingSpace, remainingSpace));
                    }
                }
                else
                {
                    currentLengths.Add(new GridLengthWrapper(item.Width, item.ActualWidth, item.MinWidth));
                }
            }

            // The new star column goes right after the split one without growing the host, and its
            // wrapper takes the right part, previousWidth - remainingSpace (200 - 150 = 50), so
            // the two parts add up to the old width. The definition is inserted first so that
            // index splitIndex + 1 exists when its Width is read.
            AddColumn(gridAux, false, splitIndex + 1);
            currentLengths.Insert(splitIndex + 1, new GridLengthWrapper(grid.ColumnDefinitions[splitIndex + 1].Width, ((previousWidth - remainingSpace)), 0));
            // Turns star entries into weights from their actual sizes; pixel entries keep the
            // widths set above.
            RecalculateColumnWidths(currentLengths, grid);

            // List entries and definitions line up because the new entry was inserted at the same
            // index as the new column. MinWidth is kept only for auto columns with a positive
            // minimum and reset to 0 for all others.
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                grid.ColumnDefinitions[i].Width = currentLengths[i].Length;
                if ((currentLengths[i].Length.GridUnitType == GridUnitType.Auto) && (currentLengths[i].MinimumLength > 0))
                {
                    grid.ColumnDefinitions[i].MinWidth = currentLengths[i].MinimumLength;
                }
                else
                {
                    grid.ColumnDefinitions[i].MinWidth = 0;
                }
            }
        }

        /// <summary>
        /// Adds a new row at the given Y position. This assumes all columns are of equal width.
        /// </summary>
        /// <param name="gridAux"></param>
        /// <param name="positionY"></param>
        public void AddRowAtPixelPosition(PRIVARAGrid gridAux, double positionY)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // Same split as AddColumnAtPixelPosition, measured down from the top with ActualHeight
            // and applied to RowDefinitions.
            if (grid.RowDefinitions.Count == 0)
            {
                AddRow(gridAux);
            }
            var splitIndex = -1;
            var found      = false;
            var previousHeight = 0.0;
            var remainingSpace = 0.0;
            var currentY = 0.0;

            foreach (var row in grid.RowDefinitions)
            {
                splitIndex++;
                if (currentY + row.ActualHeight >= positionY)
                {
                    previousHeight  = row.ActualHeight;
                    remainingSpace  = positionY - currentY;
                    found           = true;
                    break;
                }
                currentY += row.ActualHeight;
            }

            if (found == false)
            {
                return;
            }

            var currentLengths = new List<GridLengthWrapper>();
            var index          = -1;

            foreach (var item in grid.RowDefinitions)
            {
                index++;
                if (index == splitIndex)
                {
                    if (item.Height.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(remainingSpace, GridUnitType.Pixel), remainingSpace, remainingSpace));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Height, remainingSpace, remainingSpace));
                    }
                }
                else
                {
                    currentLengths.Add(new GridLengthWrapper(item.Height, item.ActualHeight, item.MinHeight));
                }
            }

            // The new star row sits below the split row without growing the host and takes
            // previousHeight - remainingSpace as its actual size.
            AddRow(gridAux, false, splitIndex + 1);
            currentLengths.Insert(splitIndex + 1, new GridLengthWrapper(grid.RowDefinitions[splitIndex + 1].Height, ((previousHeight - remainingSpace)), 0));
            RecalculateRowHeights(currentLengths, grid);

            // Writes the list back in order; only auto rows with a positive minimum keep a
            // MinHeight.
            for (var i = 0; i < grid.RowDefinitions.Count; i++)
            {
                grid.RowDefinitions[i].Height = currentLengths[i].Length;
                if ((currentLengths[i].Length.GridUnitType == GridUnitType.Auto) && (currentLengths[i].MinimumLength > 0))
                {
                    grid.RowDefinitions[i].MinHeight = currentLengths[i].MinimumLength;
                }
                else
                {
                    grid.RowDefinitions[i].MinHeight = 0;
                }
            }
        }

        /// <summary>
        /// Column twin of AddGridRowInternal: appends or inserts a 1* column and widens the host by
        /// 50 only when it already had columns, all pixel-sized, and resizeIfFixed is set.
        /// </summary>
        private static void AddGridColumnInternal(Grid grid, PRIVARAGrid gridAux, bool resizeIfFixed = true, int insertAt = -1)
        {
            var hasOtherRows = grid.ColumnDefinitions.Count > 0;
            bool hasContentSizeAlignment = grid.ColumnDefinitions.Any(column => column.Width.IsStar || column.Width.IsAuto);
            if (insertAt == -1)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            else
            {
                grid.ColumnDefinitions.Insert(insertAt, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            if ((hasContentSizeAlignment == false) && hasOtherRows && resizeIfFixed)
            {
                if (double.IsNaN(gridAux.Width))
                {
                    gridAux.Width = gridAux.ActualWidth;
                }

                gridAux.Width += 50;
            }
        }

        /// <summary>
        /// Queues the refresh on the application dispatcher at ApplicationIdle, so it runs after
        /// pending work rather than during the call. It re-arranges, re-measures and redraws the
        /// element, then does the same for each adorner on it and calls InvalidateAdorners on each
        /// GridAdorner. It needs Application.Current to be non-null.
        /// </summary>
        public static void InvalidateAll(UIElement element)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                element.InvalidateArrange();
                element.InvalidateMeasure();
                element.InvalidateVisual();
                // An element with no adorner layer above it, or no adorners on it, gets only its
                // own refresh.
                var adornerLayer = AdornerLayer.GetAdornerLayer(element);
                if (adornerLayer == null)
                {
                    return;
                }
                var adorners = adornerLayer.GetAdorners(element);
                if (adorners == null)
                {
                    return;
                }
                foreach (var adorner in adorners)
                {
                    adorner.InvalidateArrange();
                    adorner.InvalidateMeasure();
                    adorner.InvalidateVisual();
                    var gridAdorner = adorner as GridAdorner;
                    gridAdorner?.InvalidateAdorners();
                }
            }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Moves the border after columnIndex by resizeBy. The column grows by resizeBy and its
        /// right neighbour shrinks by the same amount, so the total width is kept. The neighbour's
        /// new width is clamped at 0; no other bounds or minimum checks are made.
        /// </summary>
        public void ResizeColumn(PRIVARAGrid gridAux, int columnIndex, double resizeBy)
        {
            var  grid            = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            // Example with a 300-wide grid of two star columns measured 200 and 100 and resizeBy
            // 30: the entries become 230 and 70, and RecalculateColumnWidths sets weights 230/300
            // and 70/300.
            var currentLengths = new List<GridLengthWrapper>();
            var index          = -1;
            foreach (var item in grid.ColumnDefinitions)
            {
                index++;
                if (index == columnIndex)
                {
                    // A pixel column gets its new width directly; star and auto columns keep their
                    // unit and only record the new size, which becomes a star weight or, for auto,
                    // the MinWidth applied below.
                    if (item.Width.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(item.ActualWidth + resizeBy, GridUnitType.Pixel), item.ActualWidth + resizeBy, item.ActualWidth + resizeBy));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Width, item.ActualWidth + resizeBy, item.ActualWidth + resizeBy));
                    }
                }
                else if (index == (columnIndex + 1))
                {
                    if (item.Width.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(Math.Max(item.ActualWidth - resizeBy, 0), GridUnitType.Pixel), Math.Max(item.ActualWidth - resizeBy, 0), Math.Max(item.ActualWidth - resizeBy, 0)));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Width, Math.Max(item.ActualWidth - resizeBy, 0), Math.Max(item.ActualWidth - resizeBy, 0)));
                    }
                }
                else
                {
                    // Columns away from the border keep their measured width and current MinWidth.
                    currentLengths.Add(new GridLengthWrapper(item.Width, item.ActualWidth, item.MinWidth));
                }
            }
            RecalculateColumnWidths(currentLengths, grid);
            // Applies the recomputed lengths; only auto columns with a positive minimum keep a
            // MinWidth, and all others are reset to 0.
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                grid.ColumnDefinitions[i].Width = currentLengths[i].Length;
                if ((currentLengths[i].Length.GridUnitType == GridUnitType.Auto) && (currentLengths[i].MinimumLength > 0))
                {
                    grid.ColumnDefinitions[i].MinWidth = currentLengths[i].MinimumLength;
                }
                else
                {
                    grid.ColumnDefinitions[i].MinWidth = 0;
                }
            }
            InvalidateAll(gridAux);
            InvalidateAll(grid);
        }

        /// <summary>
        /// Row form of ResizeColumn: rowIndex grows by resizeBy, the row below shrinks by the same
        /// amount but not below 0, star rows are re-weighted from the new actual heights and the
        /// list is written back over RowDefinitions.
        /// </summary>
        public void ResizeRow(PRIVARAGrid gridAux, int rowIndex, double resizeBy)
        {
            var grid = gridAux.Content.As<Grid>();
            if (grid == null)
            {
                return;
            }
            var currentLengths = new List<GridLengthWrapper>();
            var index          = -1;
            foreach (var item in grid.RowDefinitions)
            {
                index++;
                if (index == rowIndex)
                {
                    if (item.Height.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(item.ActualHeight + resizeBy, GridUnitType.Pixel), item.ActualHeight + resizeBy, item.ActualHeight + resizeBy));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Height, item.ActualHeight + resizeBy, item.ActualHeight + resizeBy));
                    }
                }
                else if (index == (rowIndex + 1))
                {
                    if (item.Height.GridUnitType == GridUnitType.Pixel)
                    {
                        currentLengths.Add(new GridLengthWrapper(new GridLength(Math.Max(item.ActualHeight - resizeBy, 0), GridUnitType.Pixel), Math.Max(item.ActualHeight - resizeBy, 0), Math.Max(item.ActualHeight - resizeBy, 0)));
                    }
                    else
                    {
                        currentLengths.Add(new GridLengthWrapper(item.Height, Math.Max(item.ActualHeight - resizeBy, 0), Math.Max(item.ActualHeight - resizeBy, 0)));
                    }
                }
                else
                {
                    currentLengths.Add(new GridLengthWrapper(item.Height, item.ActualHeight, item.MinHeight));
                }
            }
            RecalculateRowHeights(currentLengths, grid);
            for (var i = 0; i < grid.RowDefinitions.Count; i++)
            {
                grid.RowDefinitions[i].Height = currentLengths[i].Length;
                if ((currentLengths[i].Length.GridUnitType == GridUnitType.Auto) && (currentLengths[i].MinimumLength > 0))
                {
                    grid.RowDefinitions[i].MinHeight = currentLengths[i].MinimumLength;
                }
                else
                {
                    grid.RowDefinitions[i].MinHeight = 0;
                }
            }
            InvalidateAll(gridAux);
            InvalidateAll(grid);
        }

        /// <summary>
        /// Changes one entry of a caller-built wrapper list and re-weights star entries; it does
        /// not touch grid.ColumnDefinitions, so the caller must write the list back itself. Auto
        /// keeps the current actual size as its minimum, Pixel fixes the current actual size, and
        /// Star's weight of 1 is replaced by RecalculateColumnWidths whenever free width remains.
        /// </summary>
        public static void SwitchColumnWidthUnit(List<GridLengthWrapper> currentLengths, int columnToChange, GridUnitType changeToUnit, Grid grid)
        {
            switch (changeToUnit)
            {
                case GridUnitType.Auto:
                {
                    currentLengths[columnToChange].MinimumLength = currentLengths[columnToChange].ActualValue;
                    currentLengths[columnToChange].Length        = new GridLength(1, GridUnitType.Auto);
                    break;
                }
                case GridUnitType.Star:
                {
                    currentLengths[columnToChange].Length = new GridLength(1, GridUnitType.Star);
                    break;
                }
                case GridUnitType.Pixel:
                {
                    currentLengths[columnToChange].Length = new GridLength(currentLengths[columnToChange].ActualValue, GridUnitType.Pixel);
                    break;
                }
            }

            RecalculateColumnWidths(currentLengths, grid);
        }

        /// <summary>
        /// Subtracts the pixel and auto entries (summed by ActualValue) from the grid width and
        /// sets each star entry's weight to its OriginalActualValue over what is left. Example: 400
        /// wide, one 100-pixel column and two star columns measured 150 each: remaining 300, so
        /// each weight is 0.5. The invalidation calls only mark layout as dirty, so ActualWidth
        /// still holds the last completed layout.
        /// </summary>
        private static void RecalculateColumnWidths(List<GridLengthWrapper> currentLengths, Grid grid)
        {
            grid.InvalidateMeasure();
            grid.InvalidateArrange();
            var parentWidth = grid.ActualWidth;
            var totalTakenWidth = currentLengths.Where(length => length.Length.GridUnitType == GridUnitType.Pixel).Sum(length => length.ActualValue);
            var totalAutoWidth  = currentLengths.Where(length => length.Length.GridUnitType == GridUnitType.Auto) .Sum(length => length.ActualValue);
            // The space is clamped at 0. When pixel and auto columns fill the grid, star columns
            // keep their current weights.
            var remainingWidth  = Math.Max(parentWidth - totalTakenWidth - totalAutoWidth, 0);
            foreach (var length in currentLengths)
            {
                if (length.Length.GridUnitType == GridUnitType.Star && remainingWidth > 0)
                {
                    var newStarValue = length.OriginalActualValue / remainingWidth;
                    length.Length = new GridLength(newStarValue, GridUnitType.Star);
                }
            }
            InvalidateAll(grid);
        }

        /// <summary>
        /// Row twin of SwitchColumnWidthUnit; the caller must still copy the list to
        /// grid.RowDefinitions.
        /// </summary>
        public static void SwitchRowHeightUnit(List<GridLengthWrapper> currentLengths, int rowToChange, GridUnitType changeToUnit, Grid grid)
        {
            switch (changeToUnit)
            {
                case GridUnitType.Auto:
                {
                    currentLengths[rowToChange].MinimumLength = currentLengths[rowToChange].ActualValue;
                    currentLengths[rowToChange].Length        = new GridLength(1, GridUnitType.Auto);
                    break;
                }
                case GridUnitType.Star:
                {
                    currentLengths[rowToChange].Length = new GridLength(1, GridUnitType.Star);
                    break;
                }
                case GridUnitType.Pixel:
                {
                    currentLengths[rowToChange].Length = new GridLength(currentLengths[rowToChange].ActualValue, GridUnitType.Pixel);
                    break;
                }
            }

            RecalculateRowHeights(currentLengths, grid);
        }

        /// <summary>
        /// Same rule as the column form, applied to ActualHeight. Example: 300 high, one auto row
        /// measured 60 and one star row measured 240 gives remaining 240 and a star weight of 1.
        /// </summary>
        private static void RecalculateRowHeights(List<GridLengthWrapper> currentLengths, Grid grid)
        {
            grid.InvalidateMeasure();
            grid.InvalidateArrange();
            var parentHeight     = grid.ActualHeight;
            var totalTakenHeight = currentLengths.Where(length => length.Length.GridUnitType == GridUnitType.Pixel).Sum(length => length.ActualValue);
            var totalAutoHeight = currentLengths.Where(length => length.Length.GridUnitType   == GridUnitType.Auto) .Sum(length => length.ActualValue);
            var remainingHeight = Math.Max(parentHeight - totalTakenHeight - totalAutoHeight, 0);
            foreach (var length in currentLengths)
            {
                if (length.Length.GridUnitType == GridUnitType.Star && remainingHeight > 0)
                {
                    var newStarValue = length.OriginalActualValue / remainingHeight;
                    length.Length = new GridLength(newStarValue, GridUnitType.Star);
                }
            }
            InvalidateAll(grid);
        }
    }

    /// <summary>
    /// Wrapper for keeping track of the original star length value.
    /// </summary>
    public class GridLengthWrapper
    {
        /// <summary>
        /// Records the starting unit, value and actual size. Length and ActualValue may change
        /// later, while OriginalActualValue is what the recalculation methods divide to get star
        /// weights. minimumLengthForAutoSizeLengths becomes MinWidth or MinHeight only for auto
        /// entries.
        /// </summary>
        public GridLengthWrapper(GridLength length, double actualValue, double minimumLengthForAutoSizeLengths)
        {
            Length              = length;
            OriginalUnit        = length.GridUnitType;
            OriginalValue       = length.Value;
            ActualValue         = actualValue;
            OriginalActualValue = actualValue;
            MinimumLength       = minimumLengthForAutoSizeLengths;
        }

        /// <summary>
        /// Current length.
        /// </summary>
        public GridLength Length { get; set; }

        /// <summary>
        /// Original length value.
        /// </summary>
        public double OriginalValue { get; private set; }

        /// <summary>
        /// Actual length.
        /// </summary>
        public double ActualValue { get; set; }

        /// <summary>
        /// Original actual length.
        /// </summary>
        public double OriginalActualValue { get; set; }

        /// <summary>
        /// Original grid unit.
        /// </summary>
        public GridUnitType OriginalUnit { get; set; }

        /// <summary>
        /// Index of the length inside of the column or row array.
        /// </summary>
        public int LengthIndex { get; set; }

        /// <summary>
        /// For custom length handling only.
        /// </summary>
        public double MinimumLength { get; set; }
    }
}
