/*
 * Saves and restores the sizes of the grid rows or columns on either side of a
 * PersistentGridSplitter. Both public entry points find the splitter's parent Grid and call
 * GetSplitterInfo to learn the resize axis and the two neighbouring indexes, then stop if either
 * index falls outside the row or column collection. Reading turns each affected definition into a
 * key such as "ColumnDefinition-2" plus a size string, and wraps the pairs into settings records
 * through DataService. Applying parses those keys back, keeps only this provider's records for the
 * same two indexes, and assigns the converted GridLength. One shared instance is created lazily
 * through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.Controls.Persistence
{
    /// <summary>
    /// Persists the pixel width information of PersistentGridSplitter.
    /// </summary>
    public class GridSplitterPersistenceProvider : ElementPersistenceProvider
    {
        #region Fields
        /// <summary>
        /// Joins the definition kind and its index in a setting key, as in "RowDefinition-3"; the
        /// Set methods split on it to read the key back.
        /// </summary>
        private const char SettingSplitChar = '-';
        private const string SettingRowName = "RowDefinition";
        private const string SettingColumnName = "ColumnDefinition";
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static GridSplitterPersistenceProvider _instance;
        #endregion

        #region Properties
        public static GridSplitterPersistenceProvider Instance => _instance ?? (_instance = new GridSplitterPersistenceProvider());
        public override Type ElementType => typeof(PersistentGridSplitter);
        public override string ElementId => "GridSplitter";
        public override bool LoadGlobalEventHandler => false;
        #endregion

        #region Methods
        /// <summary>
        /// Applies the settings of this type of persistence provider to the specified wpf control.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="settings"></param>
        public override void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings)
        {
            // Elements of any other type are ignored, and nothing is changed.
            if (!(element is PersistentGridSplitter wpfControl)) return;
            // The splitter must be a direct child of a Grid, because its Grid.Column or Grid.Row
            // only has meaning against that grid's definitions.
            var grid = wpfControl.Parent as Grid;
            if (grid == null) return;
            // If the axis cannot be determined, GetSplitterInfo returns false with both indexes at
            // -1, and the range check below rejects them.
            var isWidth = GetSplitterInfo(wpfControl, grid, out var beforeIndex, out var afterIndex);
            var count = isWidth ? grid.ColumnDefinitions.Count : grid.RowDefinitions.Count;
            // Example: a column splitter in column 3 with CurrentAndNext gives 3 and 4; in a grid
            // with 4 columns, index 4 is out of range, so no sizes are applied.
            if (beforeIndex < 0 || afterIndex < 0 || beforeIndex >= count || afterIndex >= count) return;
            if (isWidth)
                SetGridColumnWidths(grid, beforeIndex, afterIndex, settings);
            else
                SetGridRowHeights(grid, beforeIndex, afterIndex, settings);
        }

        /// <summary>
        /// Creates a persistent record of the wpf control's settings.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public override List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element)
        {
            // Unsupported elements give null rather than an empty list; callers see the same null
            // for every early exit.
            if (!(element is PersistentGridSplitter wpfControl)) return null;
            var grid = wpfControl.Parent as Grid;
            if (grid == null) return null;
            var isWidth = GetSplitterInfo(wpfControl, grid, out var beforeIndex, out var afterIndex);
            var count = isWidth ? grid.ColumnDefinitions.Count : grid.RowDefinitions.Count;
            if (beforeIndex < 0 || afterIndex < 0 || beforeIndex >= count || afterIndex >= count) return null;
            List<KeyValuePair<string, string>> data = null;
            if (isWidth)
                data = GetGridColumnWidths(grid, beforeIndex, afterIndex);
            else
                data = GetGridRowHeights(grid, beforeIndex, afterIndex);
            // A null or empty result means there is nothing to store for this splitter.
            if (data == null || !data.Any()) return null;
            var settings = new List<PersistenceSettingsStruc>();
            foreach (var kvp in data)
            {
                // Each record is tagged with ProviderId, which the Set methods later filter on.
                settings.Add(DataService.CreateSettingsStruc(kvp.Key, kvp.Value, ProviderId));
            }
            return settings;
        }

        /// <summary>
        /// Produces at most two entries, one for each of beforeIndex and afterIndex, in ascending
        /// row order.
        /// </summary>
        private List<KeyValuePair<string, string>> GetGridRowHeights(Grid wpfGrid, int beforeIndex, int afterIndex)
        {
            var data = new List<KeyValuePair<string, string>>();
            string value = "";
            var converter = new GridLengthConverter();
            for (var i = 0; i < wpfGrid.RowDefinitions.Count; i++)
            {
                if (i == beforeIndex || i == afterIndex)
                {
                    var row = wpfGrid.RowDefinitions[i];
                    var key = $"{SettingRowName}{SettingSplitChar}{i}";
                    switch (row.Height.GridUnitType)
                    {
                        // Auto and pixel rows store the rendered ActualHeight as a plain invariant
                        // number such as "150.5". GridLengthConverter reads that back as a pixel
                        // length, so a row that was Auto is restored as a fixed height.
                        case GridUnitType.Auto:
                        case GridUnitType.Pixel:
                            value = row.ActualHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        // Star rows keep their proportional form, for example "2*", so the
                        // relative sizing survives a restore.
                        case GridUnitType.Star:
                            value = converter.ConvertToInvariantString(row.Height);
                            break;
                    }
                    data.Add(new KeyValuePair<string, string>(key, value));
                }
            }
            return data;
        }
        /// <summary>
        /// Same as GetGridRowHeights but for columns, with keys of the form "ColumnDefinition-i".
        /// </summary>
        private List<KeyValuePair<string, string>> GetGridColumnWidths(Grid wpfGrid, int beforeIndex, int afterIndex)
        {
            var data = new List<KeyValuePair<string, string>>();
            string value = "";
            var converter = new GridLengthConverter();
            for (var i = 0; i < wpfGrid.ColumnDefinitions.Count; i++)
            {
                if (i == beforeIndex || i == afterIndex)
                {
                    var col = wpfGrid.ColumnDefinitions[i];
                    var key = $"{SettingColumnName}{SettingSplitChar}{i}";
                    switch (col.Width.GridUnitType)
                    {
                        case GridUnitType.Auto:
                        case GridUnitType.Pixel:
                            // As with rows, Auto and pixel columns are saved as their rendered
                            // width and come back as fixed pixel widths.
                            value = col.ActualWidth.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case GridUnitType.Star:
                            value = converter.ConvertToInvariantString(col.Width);
                            break;
                    }
                    data.Add(new KeyValuePair<string, string>(key, value));
                }
            }
            return data;
        }

        /// <summary>
        /// Applies saved heights only to the two rows next to this splitter. Records for other
        /// rows, other providers or malformed keys are skipped without error.
        /// </summary>
        private void SetGridRowHeights(Grid wpfGrid, int beforeIndex, int afterIndex, IEnumerable<PersistenceSettingsStruc> settings)
        {
            var converter = new GridLengthConverter();
            // The settings passed in can hold records of several providers, so only those tagged
            // with this ProviderId are considered.
            var ss = settings.Where(s => s.ProviderType == ProviderId);
            foreach (var v in ss)
            {
                // Example: "RowDefinition-2" gives ["RowDefinition", "2"]. A key of any other
                // shape fails the checks below and is skipped.
                var pair = v.PropertyInfo.Split(new[] {SettingSplitChar}, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length != 2) continue;
                if (pair[0] != SettingRowName) continue;
                if (!int.TryParse(pair[1], out var rowIndex)) continue;
                if (rowIndex < 0 || rowIndex >= wpfGrid.RowDefinitions.Count) continue;
                // Rows that this splitter does not resize are left alone even if a record for them
                // exists.
                if (rowIndex != beforeIndex && rowIndex != afterIndex) continue;
                // The converter turns "150.5" into a pixel GridLength and "2*" into a star
                // GridLength.
                var val = converter.ConvertFromInvariantString(v.Value);
                if (!(val is GridLength gl)) continue;
                var rd = wpfGrid.RowDefinitions[rowIndex];
                // The cases cover all three GridUnitType values, so the saved length replaces the
                // current one whatever its unit.
                switch (rd.Height.GridUnitType)
                {
                    case GridUnitType.Auto:
                    case GridUnitType.Star:
                    case GridUnitType.Pixel:
                        rd.Height = gl;
                        break;
                }
            }
        }
        /// <summary>
        /// Column counterpart of SetGridRowHeights, matching keys that start with
        /// "ColumnDefinition".
        /// </summary>
        private void SetGridColumnWidths(Grid wpfGrid, int beforeIndex, int afterIndex, IEnumerable<PersistenceSettingsStruc> settings)
        {
            var converter = new GridLengthConverter();
            var ss = settings.Where(s => s.ProviderType == ProviderId);
            foreach (var v in ss)
            {
                var pair = v.PropertyInfo.Split(new[] {SettingSplitChar}, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length != 2) continue;
                if (pair[0] != SettingColumnName) continue;
                if (!int.TryParse(pair[1], out var colIndex)) continue;
                if (colIndex < 0 || colIndex >= wpfGrid.ColumnDefinitions.Count) continue;
                if (colIndex != beforeIndex && colIndex != afterIndex) continue;
                var val = converter.ConvertFromInvariantString(v.Value);
                if (!(val is GridLength gl)) continue;
                var cd = wpfGrid.ColumnDefinitions[colIndex];
                switch (cd.Width.GridUnitType)
                {
                    case GridUnitType.Auto:
                    case GridUnitType.Star:
                    case GridUnitType.Pixel:
                        cd.Width = gl;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the grid elements before and after the specified grid splitter.
        /// </summary>
        /// <param name="splitter"></param>
        /// <param name="parentGrid"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns>True if resizing columns; false if resizing rows or if the direction cannot be determined.</returns>
        private bool GetSplitterInfo(GridSplitter splitter, Grid parentGrid, out int beforeIndex, out int afterIndex)
        {
            // These -1 defaults stay in place whenever the axis cannot be determined.
            beforeIndex = -1; afterIndex = -1;
            bool? isWidth = null;
            // An explicit ResizeDirection decides the axis directly; only the Auto direction falls
            // through to the heuristics below.
            switch (splitter.ResizeDirection)
            {
                case GridResizeDirection.Columns: isWidth = true; break;
                case GridResizeDirection.Rows: isWidth = false; break;
                default:
                    // NaN means the size was never set. An explicit Width below 14 marks a column
                    // splitter, and Width is tested before Height, so a splitter with both set
                    // small counts as a column splitter.
                    if (!double.IsNaN(splitter.Width) && splitter.Width < 14) isWidth = true;
                    else if (!double.IsNaN(splitter.Height) && splitter.Height < 14) isWidth = false;
                    else
                    {
                        // Fallback: if the splitter's own column has an absolute (pixel) width, it
                        // is treated as a column splitter.
                        if (parentGrid.ColumnDefinitions.Any())
                        {
                            var index = Grid.GetColumn(splitter);
                            if (index >= 0 && index < parentGrid.ColumnDefinitions.Count)
                            {
                                if (parentGrid.ColumnDefinitions[index].Width.IsAbsolute)
                                    isWidth = true;
                            }
                        }
                        // The row is only checked when the column test gave no answer.
                        if (isWidth == null && parentGrid.RowDefinitions.Any())
                        {
                            var index = Grid.GetRow(splitter);
                            if (index >= 0 && index < parentGrid.RowDefinitions.Count)
                            {
                                if (parentGrid.RowDefinitions[index].Height.IsAbsolute)
                                    isWidth = false;
                            }
                        }
                    }
                    break;
            }
            if (isWidth == null) return false;
            // The splitter's own column or row is the anchor from which the neighbour indexes are
            // derived.
            var index1 = isWidth.Value ? Grid.GetColumn(splitter) : Grid.GetRow(splitter);
            switch (splitter.ResizeBehavior)
            {
                // Right or Bottom alignment gives the current and next index, Left or Top gives
                // the previous and current, and any other alignment gives previous and next.
                // Example: a Left-aligned splitter in column 2 gives 1 and 2.
                case GridResizeBehavior.BasedOnAlignment:
                    if (isWidth.Value)
                    {
                        if (splitter.HorizontalAlignment == HorizontalAlignment.Right)
                        { beforeIndex = index1; afterIndex = index1 + 1; }
                        else if (splitter.HorizontalAlignment == HorizontalAlignment.Left)
                        { beforeIndex = index1 - 1; afterIndex = index1; }
                        else { beforeIndex = index1 - 1; afterIndex = index1 + 1; }
                    }
                    else
                    {
                        if (splitter.VerticalAlignment == VerticalAlignment.Bottom)
                        { beforeIndex = index1; afterIndex = index1 + 1; }
                        else if (splitter.VerticalAlignment == VerticalAlignment.Top)
                        { beforeIndex = index1 - 1; afterIndex = index1; }
                        else { beforeIndex = index1 - 1; afterIndex = index1 + 1; }
                    }
                    break;
                // Example: a splitter in row 4 gives 4 and 5.
                case GridResizeBehavior.CurrentAndNext:
                    beforeIndex = index1; afterIndex = index1 + 1;
                    break;
                // A splitter in index 0 gives -1 here, which the callers' range check rejects.
                case GridResizeBehavior.PreviousAndCurrent:
                    beforeIndex = index1 - 1; afterIndex = index1;
                    break;
                // This skips the splitter's own index, so the row or column that holds the
                // splitter is neither saved nor restored.
                case GridResizeBehavior.PreviousAndNext:
                    beforeIndex = index1 - 1; afterIndex = index1 + 1;
                    break;
            }
            // Returns true for columns and false for rows; the indexes are already set by the
            // switch above.
            return isWidth.Value;
        }
        #endregion
    }
}
