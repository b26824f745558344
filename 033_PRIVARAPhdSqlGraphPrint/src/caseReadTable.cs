/*
 * Builds an in-memory table of case and graph ids from rows streamed through the injected IPhdAdo.
 * loadReadTable creates the table's columns, calls ExecuteReader on the ado, then copies each row
 * it reads into the table. The ado object holds the reader state shared across ExecuteReader, Read
 * and GetInt32.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.GraphPrint
{
    class caseReadTable
    {
        IPhdAdo ado;
        internal caseReadTable(IPhdAdo ado)
        {
            this.ado = ado;
        }
        internal DataTable loadReadTable()
        {
            DataTable readTable = null;
            buildReadTable(ref readTable);
            if (readTable != null)
            {
                ado.ExecuteReader();
                readRows(ref readTable);
                return readTable;
            }
            return null;
        }
        private void readRows(ref DataTable dt)
        {
            while (ado.Read())
            {
                DataRow dr = fillTableRow(dt);
                dt.Rows.Add(dr);
            }
        }
        private DataRow fillTableRow(DataTable dt)
        {
            DataRow dr = dt.NewRow();
            // The same position constant indexes both the table column and the reader field, so
            // the table's column order must match the query's column order.
            dr[GraphPrintConst.rt_caseIdPos] = ado.GetInt32(GraphPrintConst.rt_caseIdPos);
            dr[GraphPrintConst.rt_graphIdPos] = ado.GetInt32(GraphPrintConst.rt_graphIdPos);
            return dr;
        }
        private void buildReadTable(ref DataTable dt)
        {
            if (dt == null)
            {
                dt = new DataTable();
                DataColumn dc = new DataColumn("caseId", System.Type.GetType("System.Int32"));
                dt.Columns.Add(dc);
                dc = new DataColumn("graphId", System.Type.GetType("System.Int32"));
                dt.Columns.Add(dc);
                // fillTableRow never fills baseCaseId, so it stays null in every row.
                dc = new DataColumn("baseCaseId", System.Type.GetType("System.Int32"));
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);
            }
            else
            {
                // An existing table keeps its columns and only loses its rows.
                dt.Rows.Clear();
            }
        }
    }
}
