using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Writes tables to comma-separated text files.
    /// </summary>
    public static class PHDWinTextFileUtility
    {
        /// <summary>
        /// Writes dt, header row first, to fileName (".csv" added when it has no extension) in
        /// folder; an empty folder means the current directory. Values holding a comma, quote or
        /// line break are quoted.
        /// </summary>
        public static void DataTableToCSV(string fileName, DataTable dt, string folder)
        {
            if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
                fileName += ".csv";

            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));
            foreach (DataRow row in dt.Rows)
            {
                sb.AppendLine(string.Join(",", row.ItemArray.Select(v => Quote(v?.ToString() ?? string.Empty))));
            }
            File.WriteAllText(Path.Combine(folder ?? string.Empty, fileName), sb.ToString());
        }

        private static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
