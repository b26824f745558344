/*
 * Builds SQL CASE expressions that substitute a placeholder for null or empty column values, and
 * separately replaces placeholder text in a result table's ActualValue column.
 */
using System;
using System.Linq;
using System.Data;

namespace PRIVARA.PhdSql.CaseList
{
    static class formatUnknown
    {
        public static string formatForUnknown (string tableAlias, string sortColumn, string dataType, string displayCol = "")
        {
            string retString;
            string ndString = ""; // null or date string.
            string useColumn;

            // useColumn should not be null or empty
            useColumn = tableAlias + "." + sortColumn;

            // dataType is matched against .NET type names. For alias c, column Name, type
            // System.String and no displayCol, the result is: case when ((c.Name = '') or (c.Name
            // is null)) then 'Unknown Name' else c.Name end.
            switch (dataType)
            {
                case "System.String":
                    {
                        // When displayCol is given, it replaces the column name in the placeholder
                        // text; all names go into the SQL text as given, with no quoting.
                        if (displayCol != string.Empty)
                        {
                            ndString = "case when ((" + useColumn + " = '') or (" + useColumn + " is null)) then 'Unknown " + displayCol + "' else " + useColumn + " end ";
                        }
                        else
                        {
                            ndString = "case when ((" + useColumn + " = '') or (" + useColumn + " is null)) then 'Unknown " + sortColumn + "' else " + useColumn + " end ";
                        }
                        break;
                    }
                case "System.DateTime":
                    {
                        // Dates keep null, so this expression returns the column's own value.
                        ndString = "case when (" + useColumn + " is null) then null else " + useColumn + " end ";
                        break;
                    }
                default:
                    {
                        // Any other type maps null to 0.
                        ndString = "case when (" + useColumn + " is null) then 0 else " + useColumn + " end ";
                        break;
                    }
            }

            retString = ndString;
            return retString;
        }

        // can't use "".  
        // "" confuses SSRS. I can't get the sql to use a parameter so I am replacing
        // the values in the dataTable.

        // used on Criteria Report
        public static void removeUnknown(ref DataTable dt)
        {
            int col = dt.Columns.IndexOf("ActualValue");

            // Any ActualValue that contains Unknown anywhere, not only as the placeholder prefix,
            // is replaced by a literal two-quote string.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i].Field<string>(col).Contains("Unknown"))
                {
                    dt.Rows[i].SetField<string>(col, "''");
                }
            }
        }
    }
}
