using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// A work table in the case database holding the case list's columns for a CSV report
    /// export: case id, case name, scenario, report sort id and the sort's columns. The export
    /// joins it to the report's output table (csvJoin) and adds its columns (csvSelectCols).
    /// </summary>
    public class CaseListClCsvOut
    {
        /// <summary>
        /// The first sort column of the case list, after its fixed columns.
        /// </summary>
        private const int listStart = 8;
        private const int firstListColumn = 4;
        private WorkTableCl workTable;
        private string databaseName;
        private List<string> listColumns;

        public DataTable caseListTable;
        public StringBuilder csvJoin;
        public List<TableMetaDataStruct> csvSelectCols;

        public string TableName { get; private set; }
        public string SchemaName { get; private set; }

        public DataTable CasesTable
        {
            get { return workTable.workTable; }
        }

        public CaseListClCsvOut(string tableName, string schemaName, DataTable caseListTable, string databaseName)
        {
            TableName = tableName;
            SchemaName = schemaName;
            this.caseListTable = caseListTable;
            this.databaseName = databaseName;
            workTable = new WorkTableCl(tableName, schemaName);
        }

        /// <summary>
        /// Creates the work table from the case list's columns and the join and select list of
        /// the export. A single scenario export also fills the rows.
        /// </summary>
        public void CsvOutSetup(bool multiScenario)
        {
            int notStop = caseListTable.Columns.IndexOf(CaseListConst.caseBlindIdLabel);

            listColumns = new List<string>();
            csvSelectCols = new List<TableMetaDataStruct>();
            workTable.AddColumn("[Case Id]", "int", false);
            workTable.AddNullableColumn("[Case Name]", "nvarchar", -1);
            workTable.AddNullableColumn("[Scenario]", "nvarchar", -1);
            workTable.AddNullableColumn("[SortId]", "int");
            csvSelectCols.Add(new TableMetaDataStruct { ColumnName = CaseListConst.caseNameLabel, DataType = "nvarchar" });
            if (multiScenario)
                csvSelectCols.Add(new TableMetaDataStruct { ColumnName = "[Scenario]", DataType = "nvarchar" });

            for (int i = listStart; i < notStop; i++)
            {
                string name = caseListTable.Columns[i].ColumnName;
                if (name.Contains(CaseListConst.caseNameLabel))
                    continue;
                listColumns.Add(name);
                workTable.AddNullableColumn("[" + name + "]", "nvarchar", -1);
                csvSelectCols.Add(new TableMetaDataStruct { ColumnName = "[" + name + "]", DataType = "nvarchar" });
            }
            if (!multiScenario)
                workTable.AddPkColumn("[Case Id]");
            workTable.CreateTable();

            csvJoin = new StringBuilder(" inner join [" + databaseName + "]." + SchemaName + "." + TableName +
                " csv on csv.[Case Id] = #rptTableCol# inner join PhdRpt.ReportCaseList_#rptId# rcl on rcl.ReportRunCaseId = #rptTableCol# ");

            if (!multiScenario)
                fillDataTable();
        }

        /// <summary>
        /// Copies the case list's rows, as text, into CasesTable.
        /// </summary>
        public void fillDataTable(string scenName = "")
        {
            int caseNameCol = caseListTable.Columns.IndexOf(CaseListConst.caseNameLabel);

            foreach (DataRow row in caseListTable.Rows)
            {
                DataRow newRow = CasesTable.NewRow();
                newRow[0] = row.Field<int>(CaseListConst.CaseCaseIdPos);
                newRow[1] = Convert.ToString(row[caseNameCol]).Trim();
                newRow[2] = scenName;
                for (int i = 0; i < listColumns.Count; i++)
                    newRow[firstListColumn + i] = Convert.ToString(row[listColumns[i]]);
                CasesTable.Rows.Add(newRow);
            }
        }

        public void DropTable()
        {
            workTable.DropTable();
        }
    }
}
