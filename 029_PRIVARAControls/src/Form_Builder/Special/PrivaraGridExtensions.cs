/*
 * Adds two attached string properties that rebuild a Grid's column or row definitions from a
 * comma-separated list. Each change clears the existing definitions and adds one per entry, after
 * trimming and lower-casing it. An entry ending in "*" becomes a star weight, with a bare "*"
 * weighing 1. "auto" becomes Auto, and anything else is read as pixels. Setting either property on
 * anything but a Grid has no effect, and the row handler mirrors the column handler step for step.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.Form_Builder.Special
{
    public class PrivaraGridExtensions : Grid
    {

        #region ColumnWidths Attached Property
        /// <summary>
        /// A default value never raises the changed callback, so a grid that does not set this
        /// property keeps its own column definitions.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthsProperty =
        DependencyProperty.RegisterAttached(
            name: "ColumnWidths",
            propertyType: typeof(string),
            ownerType: typeof(PrivaraGridExtensions),
            defaultMetadata: new PropertyMetadata(defaultValue: "*", propertyChangedCallback: new PropertyChangedCallback(ColumnWidthsPropertyChanged))
        );

        /// <summary>
        /// Example: "2*, Auto, 120" gives three columns: Star 2, Auto and 120 pixels.
        /// </summary>
        private static void ColumnWidthsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Get the grid
            Grid grid = d as Grid;
            if (grid == null) return;
            // Clearing first makes the list replace, not extend, any columns declared in XAML.
            grid.ColumnDefinitions.Clear();

            // Split keeps empty entries, so "*,,*" yields three equal star columns and an empty
            // string yields one.
            foreach (string col in e.NewValue.ToString().Split(','))
            {
                string value = col.Trim().ToLower();

                //Catch Nulls and convert to *
                if (string.IsNullOrEmpty(value))
                    value = "*";

                if (value.EndsWith("*"))
                {
                    //Account for empty, which indicates a star of 1
                    var s = value.Replace("*", string.Empty);
                    if (string.IsNullOrEmpty(s))
                        s = "1";

                    // "0.5*" strips to "0.5" and gives a star weight of 0.5.
                    double width = double.Parse(s);
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(width, GridUnitType.Star) });
                    continue;
                }

                if (value == "auto")
                {
                    // The value 1 is what GridLength.Auto itself carries; Auto sizing ignores it.
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                    continue;
                }

                // Any other entry must parse as a number, or double.Parse throws FormatException.
                // Surrounding spaces are trimmed first, so an entry like " auto" matches above.
                var pixel = double.Parse(value);
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(pixel, GridUnitType.Pixel) });

            }

            return;
        }

        #region Getter/Setter for the attached property

        /// <summary>
        /// This getter and setter pair lets XAML write the property on a Grid; both cast and store
        /// the raw string.
        /// </summary>
        public static string GetColumnWidths(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnWidthsProperty);
        }

        public static void SetColumnWidths(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnWidthsProperty, value);
        }
        #endregion
        #endregion

        #region RowHeights Attached Property
        public static readonly DependencyProperty RowHeightsProperty =
        DependencyProperty.RegisterAttached(
            name: "RowHeights",
            propertyType: typeof(string),
            ownerType: typeof(PrivaraGridExtensions),
            defaultMetadata: new PropertyMetadata(defaultValue: "*", propertyChangedCallback: new PropertyChangedCallback(RowHeightsPropertyChanged))
        );

        /// <summary>
        /// Example: "auto,*" gives a header row sized to its content and a second row that fills
        /// the remaining height.
        /// </summary>
        private static void RowHeightsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Get the grid
            Grid grid = d as Grid;
            if (grid == null) return;
            grid.RowDefinitions.Clear();

            foreach (string col in e.NewValue.ToString().Split(','))
            {
                string value = col.Trim().ToLower();

                //Catch Nulls and convert to *
                if (string.IsNullOrEmpty(value))
                    value = "*";

                // Star rows follow the same rule as star columns, so "3*" gives a height weight of
                // 3.
                if (value.EndsWith("*"))
                {
                    //Account for empty, which indicates a star of 1
                    var s = value.Replace("*", string.Empty);
                    if (string.IsNullOrEmpty(s))
                        s = "1";

                    double height = double.Parse(s);
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height, GridUnitType.Star) });
                    continue;
                }

                if (value == "auto")
                {
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    continue;
                }

                // Example: "40" gives a fixed row 40 pixels high.
                var pixel = double.Parse(value);
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(pixel, GridUnitType.Pixel) });

            }

            return;
        }

        #region Getter/Setter for the attached property

        public static string GetRowHeights(DependencyObject obj)
        {
            return (string)obj.GetValue(RowHeightsProperty);
        }

        public static void SetRowHeights(DependencyObject obj, string value)
        {
            obj.SetValue(RowHeightsProperty, value);
        }
        #endregion
        #endregion
    }
}
