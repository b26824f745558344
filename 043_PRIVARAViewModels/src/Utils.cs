using System;
using System.Windows;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Small helpers shared by the view models: number comparisons within a tolerance and grid
    /// scrolling.
    /// </summary>
    public static class Utils
    {
        /// <summary>True when a and b differ by less than tolerance (exact equality by default).</summary>
        public static bool NumberEquals(this double a, double b, double tolerance = double.Epsilon)
        {
            return Math.Abs(a - b) < tolerance;
        }

        /// <summary>True when a is zero (within tolerance).</summary>
        public static bool NumberEqualsZero(this double a, double tolerance = double.Epsilon)
        {
            return NumberEquals(a, 0.0, tolerance);
        }

        /// <summary>The string trimmed; null stays null.</summary>
        public static string SafeTrim(string value)
        {
            return value?.Trim();
        }

        /// <summary>The first element of type T below parent in the visual tree, depth first; null when none.</summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return PRIVARA.Utilities.VisualTreeHelperExtensions.GetVisualChild<T>(parent);
        }

        /// <summary>The nearest element of type T above child (child itself included); null when none.</summary>
        public static T FindAncestor<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
            {
                child = child is Visual || child is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            }
            return child as T;
        }

        public static bool NumberNotEquals(double a, double b, double tolerance = double.Epsilon)
        {
            return !NumberEquals(a, b, tolerance);
        }

        /// <summary>Scrolls the grid so the record is shown.</summary>
        public static void ScrollRecordIntoView(this DataPresenterBase dataGrid, Record record)
        {
            if (dataGrid == null || record == null) return;
            dataGrid.BringRecordIntoView(record);
        }
    }
}
