/*
 * This keeps the non-excluded rows and columns of the attached Grid from shrinking below a
 * fraction of the grid's current size. On each SizeChanged, the new width or height is multiplied
 * by MinimumPercentage. The result becomes the MinWidth or MinHeight of the definitions that
 * Direction selects. Definitions whose Name appears in the comma-separated ExcludedNames are left
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors
{
    public class GridPanelSplitBehavior : Behavior<Grid>
    {
        #region Attached Behavior Properties
        /// <summary>
        /// This is a fraction, not a percent: 0.25 means a quarter of the grid's size. The default
        /// of 0 sets every affected minimum to 0.
        /// </summary>
        public static readonly DependencyProperty MinimumPercentageProperty = 
            DependencyProperty.Register("MinimumPercentage", typeof (double), typeof (GridPanelSplitBehavior), new PropertyMetadata(0d));

        /// <summary>
        /// Columns or Rows limits updates to that axis. Both, the default, updates the two axes.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
           DependencyProperty.Register("Direction", typeof(ResizeDirection), typeof(GridPanelSplitBehavior), new PropertyMetadata(ResizeDirection.Both));

        public static readonly DependencyProperty ExcludedNamesProperty = 
            DependencyProperty.Register("ExcludedNames", typeof (string), typeof (GridPanelSplitBehavior), new PropertyMetadata(OnExcludedNamesChanged));
        #endregion
        private const string ExclusionDelimiter = ",";
        /// <summary>
        /// This holds the names parsed from ExcludedNames by OnExcludedNamesChanged, so a resize
        /// does not split the string again. It starts empty, which excludes nothing.
        /// </summary>
        private IList<string> _excludedNames = new List<string>();

        public double MinimumPercentage
        {
            get { return (double) GetValue(MinimumPercentageProperty); }
            set { SetValue(MinimumPercentageProperty, value); }
        }

        public ResizeDirection Direction
        {
            get { return (ResizeDirection) GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        private static void OnExcludedNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as GridPanelSplitBehavior;

            if (behavior == null)
                return;

            var value = e.NewValue as string;

            // Example: " left,,right " splits into " left" and "right ", and trimming gives "left"
            // and "right". Empty pieces are dropped before trimming. A null or whitespace-only
            // value resets the list to empty.
            behavior._excludedNames = !string.IsNullOrWhiteSpace(value) ? value.Split(new []{ExclusionDelimiter}, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList() : new List<string>();
        }

        public string ExcludedNames
        {
            get{ return (string) GetValue(ExcludedNamesProperty);}
            set{SetValue(ExcludedNamesProperty, value);}
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Minimums are set only in response to size changes. A new MinimumPercentage,
            // Direction or ExcludedNames takes effect at the next resize.
            AssociatedObject.SizeChanged += AssociatedObjectSizeChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SizeChanged -= AssociatedObjectSizeChanged;
        }

        private void AssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Direction == ResizeDirection.Columns || Direction == ResizeDirection.Both)
            {
                // For example, an 800-pixel-wide grid with MinimumPercentage 0.2 gives every
                // included column MinWidth 160.
                SetColumns(e.NewSize.Width*MinimumPercentage);
            }

            if (Direction == ResizeDirection.Rows || Direction == ResizeDirection.Both)
            {
                SetRows(e.NewSize.Height*MinimumPercentage);
            }
        }

        private void SetRows(double newHeight)
        {
            // Name matching uses List.Contains with default string equality, so it is exact and
            // case-sensitive.
            foreach (RowDefinition row in AssociatedObject.RowDefinitions.Where(row => !_excludedNames.Contains(row.Name)))
            {
                row.MinHeight = newHeight;
            }
        }

        private void SetColumns(double newWidth)
        {
            foreach (var column in AssociatedObject.ColumnDefinitions.Where(column => !_excludedNames.Contains(column.Name)))
            {
                column.MinWidth = newWidth;
            }
        }
    }
}
