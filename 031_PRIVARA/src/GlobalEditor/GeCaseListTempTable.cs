using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// Class to create a Global Edit Temporary Case List.
    /// Uses a working table to store the projects and cases.
    /// This class takes a global edit manager and populates a table for
    /// the database processing to update the cases.
    /// </summary>
    internal class GeCaseListTempTable
    {
        /// <summary>
        /// Column positions in the bulk-insert DataTable; they must match the column order built in
        /// createDataTable.
        /// </summary>
        const int ListProjIdPos = 0;
        const int ListScenIdPos = 1;
        const int ListCaseIdPos = 2;

        /// <summary>
        /// The current user id is appended to this prefix, so each user gets their own working
        /// table.
        /// </summary>
        internal const string defaultTableName = "GlbEdit.CaseList_";
        private string ListTableName;

        WorkTableCl workTable;
        IPhdAdo ado;
        GlbEditCaseList Cases;

        private CurrentUserClass currentUser = CurrentUserClass.Instance;

        public DataView EditorCaseList
        {
            get { return Cases.CaseListTable.DefaultView; }
        }

        public int NumberOfCases
        {
            get 
            {
                if (Cases == null) return 0;
                return Cases.NumberOfCases; 
            }
        }

        public string TableName
        {
            get { return ListTableName; }
        }

        internal GeCaseListTempTable(IPhdAdo ado, GlbEditCaseList cList)
        {
            this.ado = ado;
            Cases = cList;
        }

        /// <summary>
        /// Uses the Cases member to create a bulk insert and pass it along to the Sp
        /// </summary>
        public string CreateCaseList()
        {
            // createDataTable must run before CreateTable, because it sets ListTableName and
            // builds workTable, which CreateTable uses.
            DataTable caseTable = createDataTable();
            CreateTable();

            // Bulk insert ------------------------------
            fillDataTable(ref caseTable);
            // Rows are inserted by column position, so the DataTable columns and the work table
            // columns must be added in the same order.
            ado.bulkInsert(ListTableName, caseTable, false);
            return ListTableName;
            // ------------------------------------------
        }

        private DataTable createDataTable()
        {
            // The name is the same for every call by one user, so a second list for that user
            // reuses the same table name.
            ListTableName = defaultTableName + currentUser.CurrentUserId.ToString();
            // The work table is built once, on first use, and keeps the table name from that first
            // call.
            if (workTable == null)
            {
                workTable = new WorkTableCl(ado, ListTableName);
            }
            DataTable table = new DataTable("CaseList");
            DataColumn column;

            // In this order
            column = new DataColumn("ProjectId", Type.GetType("System.Int32"));
            table.Columns.Add(column);
            column = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
            table.Columns.Add(column);
            column = new DataColumn("CaseId", Type.GetType("System.Int32"));
            table.Columns.Add(column);

            // In this order
            workTable.AddColumn("ProjectId", "int", true);
            workTable.AddColumn("CorpScenarioId", "int", true);
            workTable.AddColumn("CaseId", "int", true);

            return table;
        }

        private void fillDataTable(ref DataTable dt)
        {
            // Only the first column of each case row is read, as the case id; projectId and
            // scenarioId are taken from the current user and repeated on every row.
            DataTable caseTbl = Cases.CaseListTable;
            DataRow Row;
            int projectId = currentUser.ProjectId;
            int scenarioId = currentUser.ScenarioId;

            // With zero cases no rows are added, and the bulk insert still runs with an empty
            // table.
            for (int i = 0; i < Cases.NumberOfCases; i++)
            {
                Row = dt.NewRow();
                Row.SetField<Int32>(ListProjIdPos, projectId);
                Row.SetField<Int32>(ListScenIdPos, scenarioId);
                Row.SetField<Int32>(ListCaseIdPos, caseTbl.Rows[i].Field<Int32>(0));
                dt.Rows.Add(Row);
            }
        }

        /// <summary>
        /// Creates the case list table. 
        /// Uses "try" to throw an exception if exception occurs.
        /// </summary>
        private void CreateTable()
        {
            try
            {
                workTable.CreateTable();
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Unable to create temporary table for the Global Edit.", e);
            }
        }

        internal void DropCaseList()
        {
            // This throws if CreateCaseList has never run, since workTable is only set there.
            workTable.DropTable();
        }
    }
}
