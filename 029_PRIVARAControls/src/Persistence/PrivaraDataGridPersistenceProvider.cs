/*
 * Saves and restores column widths of a PrivaraDataGrid built on the WPF DataGrid.
 * ReadSettingsFromControl emits one setting for each non-star, resizable column, keyed as
 * "Column,index,header", with the rendered width written in the invariant culture.
 * ApplySettingsToControl resolves each key back to a column through ReadPropertyNameString and
 * assigns the parsed width as a pixel length. The attach and detach methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Controls.Persistence
{
    public class PrivaraDataGridPersistenceProvider : ElementPersistenceProvider
    {
        private const string ColumnId = "Column";

        private static PrivaraDataGridPersistenceProvider _instance;

        public static PrivaraDataGridPersistenceProvider Instance => _instance ?? (_instance = new PrivaraDataGridPersistenceProvider());

        public override Type ElementType => typeof(PrivaraDataGrid);

        public override string ElementId => "DataGrid";

        public override void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings)
        {
            if (element is not PrivaraDataGrid dataGrid)
            {
                return;
            }

            // Only settings tagged with this provider's ProviderId are used.
            foreach (PersistenceSettingsStruc setting in settings.Where(s => s.ProviderType == ProviderId))
            {
                DataGridColumn column = ReadPropertyNameString(setting.PropertyInfo, dataGrid);

                // Settings whose key no longer matches a column, or whose column cannot be
                // resized, are skipped.
                if (column != null && (column.CanBeResized() || column.CanUserResize))
                {
                    // Parsing with the invariant culture mirrors the write in
                    // ReadSettingsFromControl, so "87.5" reads back the same under any current
                    // culture; the width is applied whether or not the column is now star-sized.
                    if (double.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double width))
                    {
                        column.Width = new DataGridLength(width);
                    }
                }
            }
        }

        public override List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element)
        {
            if (element is not PrivaraDataGrid dataGrid)
            {
                return null;
            }

            List<PersistenceSettingsStruc> settings = new List<PersistenceSettingsStruc>();

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                DataGridColumn column = dataGrid.Columns[i];
            
                // Star columns are skipped because their size is proportional; ActualWidth is
                // stored, not the declared width.
                if (!column.Width.IsStar && (column.CanBeResized() || column.CanUserResize))
                {
                    // A null or empty header becomes "-", which matches any column on restore;
                    // e.g. the third column headed Name gives "Column,2,Name".
                    string columnKey = column.Header == null || string.IsNullOrEmpty(column.Header.ToString()) ? "-" : column.Header.ToString();
                    string propertyInfo = $"{ColumnId},{i},{columnKey}";

                    settings.Add(DataService.CreateSettingsStruc(propertyInfo, column.ActualWidth.ToString(CultureInfo.InvariantCulture), ProviderId));
                }
            }

            return settings;
        }

        public override void AttachEvents(DependencyObject element)
        {
        }

        public override void DetachEvents(DependencyObject element)
        {
        }

        /// <summary>
        /// Requires exactly three comma-separated tokens with the Column tag and an integer index;
        /// headers containing commas give more tokens and never resolve. An out-of-range index
        /// returns null, and a stored header other than "-" must equal the column header's text.
        /// </summary>
        private DataGridColumn ReadPropertyNameString(string propertyName, PrivaraDataGrid dataGrid)
        {
            if (string.IsNullOrEmpty(propertyName) || dataGrid == null || !dataGrid.Columns.Any())
            {
                return null;
            }

            if (!propertyName.Contains(','))
            {
                return null;
            }

            string[] columnParts = propertyName.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (columnParts.Length != 3 || columnParts[0] != ColumnId)
            {
                return null;
            }

            string columnIndexString = columnParts[1];
            string columnName = columnParts[2];

            if (!int.TryParse(columnIndexString, out int columnIndex))
            {
                return null;
            }

            DataGridColumn column = null;

            if (columnIndex >= 0 && columnIndex < dataGrid.Columns.Count)
            {
                column = dataGrid.Columns[columnIndex];

                if (columnName != "-")
                {
                    if (column.Header == null || column.Header.ToString() != columnName)
                    {
                        return null;
                    }
                }
            }

            return column;
        }
    }
}
