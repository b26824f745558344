/*
 * Defines an attached double property that, once set on a grid ColumnDefinition, sets that
 * column's width in pixels through a change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace VisualQueryBuilder.Windows
{
    public static class Attachments
    {
        public static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.RegisterAttached(
                "ColumnWidth",
                typeof(double),
                typeof(Attachments),
                new PropertyMetadata(OnColumnWidthChanged));

        public static void SetColumnWidth(DependencyObject o, double value)
        {
            o.SetValue(ColumnWidthProperty, value);
        }

        public static double GetColumnWidth(DependencyObject o)
        {
            return (double)o.GetValue(ColumnWidthProperty);
        }

        private static void OnColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the property is only set on a ColumnDefinition; on any other object
            // it throws InvalidCastException.
            var column = (ColumnDefinition)d;
            // The new double becomes a pixel-unit GridLength, so a value of 150 gives a fixed
            // 150-pixel column.
            column.Width = new GridLength((double)e.NewValue);
        }

    }
}
