using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Adorners
{
    /// <summary>
    ///     Helper for computing Grid column/row index and column/row span values.
    /// </summary>
    public class DesignSurfaceHelper
  {
    #region ADD NEW MEMBERS HERE

    /// <summary>
    /// Updates the position of a <see cref="FrameworkElement"/> based on the column and/or row span of a <see cref="Grid"/> control.
    /// </summary>
    /// <param name="element">The element to be updated.</param>
    public static void PrepareGridElementForRespan(FrameworkElement element)
    {
      // Moves the element to row 0 and column 0 and spans all rows and columns, offsetting its
      // position by the sizes of the rows and columns it was in. Example: row 2 with row heights
      // 30 and 40 adds 70 to its top.
      if (element == null) return;

      var parentObject = element.Parent;

      var parentGrid = parentObject.As<Grid>();
      if (parentGrid == null) return;

      if (parentGrid.RowDefinitions.Any())
      {
        var index = Grid.GetRow(element);
        if (index > 0)
        {
          var offsetFor = parentGrid.RowDefinitions.Take(index).Sum(r => r.ActualHeight);
          element.SetTop(element.GetTop() + offsetFor);
        }

        Grid.SetRow(element, 0);
        Grid.SetRowSpan(element, parentGrid.RowDefinitions.Count);
      }

      if (parentGrid.ColumnDefinitions.Any())
      {
        var index = Grid.GetColumn(element);
        if (index > 0)
        {
          var offsetFor = parentGrid.ColumnDefinitions.Take(index).Sum(r => r.ActualWidth);
          // The column offset is added to the left, as the row offset is added to the top.
          element.SetLeft(element.GetLeft() + offsetFor);
        }
        Grid.SetColumn(element, 0);
        Grid.SetColumnSpan(element, parentGrid.ColumnDefinitions.Count);
      }
    }

    /// <summary>
    /// Gets the width of the currently spanned column set.
    /// </summary>
    /// <param name="grid">The grid over which the column set extends.</param>
    /// <param name="columnIndex">The starting index of the column set.</param>
    /// <param name="columnSpan">The column span.</param>
    public static double GetCurrentTotalSpannedColumnWidth(Grid grid, int columnIndex, int columnSpan)
    {
      // A span below 1 is treated as a single column. Columns past the grid's end add 0.
      if (columnSpan < 1)
        columnSpan = 1;

      var ret = 0d;
      for (var i = 0; i < columnSpan; i++)
      {
        ret += GetColumnWidth(grid, columnIndex + i);
      }

      return ret;
    }
    /// <summary>
    /// Gets the width of a specified column on a <see cref="Grid"/>.
    /// </summary>
    /// <param name="grid">The Grid to be evaluated.</param>
    /// <param name="columnIndex">The column to retrieve the width for.</param>
    public static double GetColumnWidth(Grid grid, int columnIndex)
    {
      // A null grid or an out-of-range index gives 0 rather than throwing. Actual width is 0
      // before the grid has been laid out.
      if (grid == null) return 0;

      if (columnIndex >= grid.ColumnDefinitions.Count)
        return 0;

      if (columnIndex < 0)
        return 0;

      return grid.ColumnDefinitions[columnIndex].ActualWidth;
    }

    //these are same aas the grid tehy're for the row based
    public static double GetCurrentTotalSpannedRowHeights(Grid grid, int rowIndex, int rowSpan)
    {
      // Row version of the column total: a span below 1 counts as one row, and rows past the end
      // add 0.
      if (rowSpan < 1)
        rowSpan = 1;

      var ret = 0d;
      for (var i = 0; i < rowSpan; i++)
      {
        ret += GetRowHeight(grid, rowIndex + i);
      }

      return ret;
    }

    /// <summary>
    /// Returns 0 for a null grid or an out-of-range row; otherwise the laid-out height.
    /// </summary>
    public static double GetRowHeight(Grid grid, int rowIndex)
    {
      if (grid == null) return 0;

      if (rowIndex >= grid.RowDefinitions.Count)
        return 0;

      if (rowIndex < 0)
        return 0;

      return grid.RowDefinitions[rowIndex].ActualHeight;
    }

    #endregion
  }
}
