using System;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Small helpers shared by the view models: number comparisons within a tolerance and grid
    /// scrolling.
    /// </summary>
    public static class Utils
    {
        /// <summary>True when a and b differ by less than tolerance (exact equality by default).</summary>
        public static bool NumberEquals(double a, double b, double tolerance = double.Epsilon)
        {
            return Math.Abs(a - b) < tolerance;
        }

        public static bool NumberNotEquals(double a, double b, double tolerance = double.Epsilon)
        {
            return !NumberEquals(a, b, tolerance);
        }

        /// <summary>Scrolls the grid so the record is shown.</summary>
        public static void ScrollRecordIntoView(DataPresenterBase dataGrid, Record record)
        {
            if (dataGrid == null || record == null) return;
            dataGrid.BringRecordIntoView(record);
        }
    }
}
