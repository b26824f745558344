/*
 * Reads the case id of a DataRowView row for the active-case highlight, returning -1 when the row
 * is missing or detached or when the helper gives null.
 */
namespace PRIVARA.Behaviors
{
    using System;
    using System.Data;
    using PRIVARA.ViewModels.GridEditor;

    public class ActiveDataRowViewCaseBehavior : ActiveCaseBehavior<DataRowView>
    {
        protected override int GetCaseId(DataRowView dataItem)
        {
            if (dataItem.Row == null ||
                dataItem.Row.RowState == DataRowState.Detached)
            {
                return -1;
            }

            try
            {
                return DataGridHelper.GetCaseId(dataItem.Row) ?? -1;
            }
            catch
            {
                // If the helper throws, the columns are scanned for one named CASEID or CASE ID in
                // any letter case; a "Case Id" column holding 17 gives 17, while a first matching
                // column whose value doesn't parse ends the scan and gives -1.
                DataView dview = dataItem.DataView;

                for (int col = 0; col <= dview.Table.Columns.Count - 1; col++)
                {
                    if (dview.Table.Columns[col].ColumnName.ToUpper() == "CASEID" ||
                        dview.Table.Columns[col].ColumnName.ToUpper() == "CASE ID")
                    {
                        if (!int.TryParse(dataItem[dview.Table.Columns[col].ColumnName].ToString(), out int caseid))
                        {
                            break;
                        }

                        return caseid;
                    }
                }
            }

            return -1;
        }
    }
}
