/*
 * Collects a header of column names and a list of string rows, then renders them as CSV text
 * lines. Callers add columns and rows, check HasColumns or HasData, and call ToCSV. Clear empties
 * both lists, while ClearRows keeps the header.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.ViewModels
{
    public class MergeExcelCls
    {
        public MergeExcelCls()
        {
            ColumnNames = new List<string>();
            RowList = new List<List<string>>();
        }

        public void Clear()
        {
            ColumnNames.Clear();
            RowList.Clear();
        }

        public bool HasData
        {
            get
            {
                return RowList.Any();
            }
        }
        public bool HasColumns
        {
            get
            {
                return ColumnNames.Any();
            }
        }
        /// <summary>
        /// Rows are not checked against ColumnNames, so a row may have more or fewer cells than
        /// there are columns.
        /// </summary>
        public List<List<string>> RowList { get; private set; }
        public List<string> ColumnNames { get; private set; }

        public void AddColumnName(string colName)
        {
            ColumnNames.Add(colName);
        }
        public void AddRow(List<string> row)
        {
            RowList.Add(row);
        }
        public void ClearRows()
        {
            RowList.Clear();
        }
        /// <summary>
        /// Returns one string per line, header first, with each field wrapped in double quotes and
        /// joined by commas. Header names are inserted as given. With no columns, the first line is
        /// an empty string.
        /// </summary>
        public List<string> ToCSV()
        {
            var lines = new List<string>();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ColumnNames.Count; i++)
            {
                if (i > 0)
                    sb.Append(",");
                sb.Append("\"" + ColumnNames[i] + "\"");
            }
            lines.Add(sb.ToString());

            for (int iRow = 0; iRow < RowList.Count; iRow++)
            {
                // The one builder is reused for every line, so it is cleared before each row.
                sb.Clear();
                for (int iCol = 0; iCol < RowList[iRow].Count; iCol++)
                {
                    if (iCol > 0)
                        sb.Append(",");
                    string val = RowList[iRow][iCol];
                    // Commas are replaced with semicolons, which changes the data. Embedded double
                    // quotes are doubled, and a null value throws here.
                    if (val.Contains(","))
                    {
                        val = val.Replace(",", ";");
                    }
                    // A cell holding say "hi" becomes "say ""hi""" once wrapped below.
                    val = val.Replace("\"", "\"\"");
                    sb.Append("\"" + val + "\"");
                }
                lines.Add(sb.ToString());
            }
            return lines;
        }
    }
}
