using System;
using System.Collections.Generic;
using System.Data;


namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    // RptGrpDataTable holds a Data Table, adapter 
    // and stuff.
    class RptGrpDataTableList
    {
        internal List<RptGrpDataTable> DataTables;

        internal RptGrpDataTableList() 
		{
            DataTables = new List<RptGrpDataTable>();
        }

        /// <summary>
        /// Empties every table's rows and then drops every table from the list.
        /// </summary>
        internal void Clear()
        {
            ClearTables();
            DataTables.Clear();
        }

        // Use this when just the data tables need to be cleared, and no change is needed to the list of DataTables.
        internal void ClearTables()
        {
            // Empties the rows but keeps each table's columns and the list entries.
            for (int ndx=0; ndx < DataTables.Count;ndx ++)
                DataTables[ndx].dt.Rows.Clear();
        }

        // Creates a new DataTable.
        // Assigns ReportGroupID, and empty dataTable with 4 columns
        // the 4 columns are:
        //  ReportGroupId - int 32, System.Int32
        //  ReportGroupName - string, System.String
        //  CaseId - int32, System.Int32
        //  Name - string, System.String
        // The table's name is the passed in label.
        internal void AddDataTable(int rptGrpId, string label)
        {
            DataColumn col;
            RptGrpDataTable rgTable = new RptGrpDataTable(rptGrpId, label);
            col = new DataColumn(ReportGroupUiConst.ReportGroupIdColLbl, Type.GetType("System.Int32"));
            rgTable.dt.Columns.Add(col);
            col = new DataColumn(ReportGroupUiConst.ReportGroupLabelColLbl, Type.GetType("System.String"));
            rgTable.dt.Columns.Add(col);
            col = new DataColumn(ReportGroupUiConst.CaseIdColLbl, Type.GetType("System.Int32"));
            rgTable.dt.Columns.Add(col);
            col = new DataColumn(ReportGroupUiConst.CaseNameColLbl, Type.GetType("System.String"));
            rgTable.dt.Columns.Add(col);
            DataTables.Add(rgTable);
        }
    }
}
