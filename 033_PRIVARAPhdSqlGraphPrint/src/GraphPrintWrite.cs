/*
 * Buffers graphs to print in an in-memory six-column table and writes them to the server in one
 * batch through a stored procedure. AddGraph appends a row and returns the new row count. Callers
 * poll bufferFull, which turns true once the row count exceeds a break point read from the current
 * user's registry, then call Flush or setGraphs. A successful write empties the buffer, while a
 * failure leaves the rows in place and rethrows.
 */
using System.Data;
using System.Diagnostics;
using System.Threading;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.GraphPrint
{
    /// <summary>
    /// Summary description for clsGraphPrintWriteGraphLog.
    /// </summary>
    internal class GraphPrintWrite 
    {
        #region Declarations

        /// <summary>
        /// Passed to the registry read as the fallback break point.
        /// </summary>
        private static int defaultBreak = 5000;   //default value

        int writeBreakPoint;                        // set at the size of the buffer
        DataTable dt;

        #endregion

        #region Constructor

        internal GraphPrintWrite()
        {
            // The registry is read only here, so a change to the buffer size takes effect for the
            // next GraphPrintWrite built.
            PHDRegistryCurrentUser registry = new PHDRegistryCurrentUser(Phd_WinEnum.Forecasting);
            buildTable();
            registry.openKey(Phd_WinEnum.Forecasting);
            writeBreakPoint = registry.GetValue("graphPrintWriteBuffer",defaultBreak);
            registry.Close();
        }
        #endregion

        #region Interface Methods

        internal int AddGraph(int caseId, int graphId, int rptPosition, string scenLabel, string graphImage)
        {
            DataRow dr = dt.NewRow();
            dr.SetField(GraphPrintConst.ag_caseIdPos,caseId);
            // sortId is always 0 on the client side.
            dr.SetField(GraphPrintConst.ag_sortIdPos,0);
            dr.SetField(GraphPrintConst.ag_graphIdPos,graphId);
            dr.SetField(GraphPrintConst.ag_rptPositionPos,rptPosition);
            dr.SetField(GraphPrintConst.ag_rptScenarioPos,scenLabel);
            dr.SetField(GraphPrintConst.ag_graphImagePos,graphImage);
            dt.Rows.Add(dr);

            // Logs the running row count and thread id, which helps follow buffers filled from
            // different threads.
            System.Diagnostics.Trace.WriteLine(          "grpPrint AddGraph Row Count Total Rows ->" + 
                                                          dt.Rows.Count.ToString() + " Case Id " + 
                                                          caseId.ToString()+ " " + scenLabel + " Thread Id ->" +
                                                          Thread.CurrentThread.ManagedThreadId.ToString());
            return dt.Rows.Count;
        }

        internal bool bufferFull()
        {
            bool retVal = false;
            // The check is strictly greater-than, so with the default 5000 it becomes true when
            // row 5001 is added.
            if  (dt.Rows.Count > writeBreakPoint)
               retVal = true;
            return retVal;
        }

        internal void Flush(IPhdAdo ado, int rptId)
        {
            // An empty buffer makes no server call.
            if (dt.Rows.Count > 0 )
                    setGraphs(ado,rptId);
 
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Sends the whole buffer plus the report id in a single stored procedure call inside a
        /// transaction.
        /// </summary>
        internal void setGraphs(IPhdAdo ado,int rptId)
        {
            Stopwatch elapsedMs = new Stopwatch();

            ado.clearParameters();
            ado.AddInputParameter("inRptId",rptId);
            ado.AddTableParameterByType("inTable","phdGrpPrint.GraphPrintGraphsType", dt);
            ado.CmdType		= CommandType.StoredProcedure;
            ado.CmdText	    = "phdGrpPrint.SaveGraphs";

            try
            {
                elapsedMs.Start();
                ado.openConnection();
                ado.BeginTransaction();
                ado.ExecuteNonQuery();
                // Cleared only after ExecuteNonQuery returns, so rows are never lost from the
                // buffer before the server has taken them.
                dt.Rows.Clear();
            }
            catch (System.Exception ex)
            {
                // Flags the transaction as failed before rethrowing, so the finally block's
                // EndTransaction sees the error state. The new exception carries only the server
                // message text.
                ado.TransactionError = true;
                throw new System.Exception("Write for the graphs to print failed. Server Error -> " + ex.Message);
            }
            finally
            {
                // Runs on success and failure alike. The transaction is ended and the connection
                // closed only when the connection is not already closed.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                    elapsedMs.Stop();
                 }
            }


        }

        /// <summary>
        /// Column order must match the GraphPrintConst ag_*Pos indexes used by AddGraph and the
        /// server table type used by setGraphs.
        /// </summary>
        private  void buildTable()
        {
            dt = new DataTable();
            DataColumn dc = new DataColumn("caseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
   
            dc = new DataColumn("sortId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
 
            dc = new DataColumn("graphId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("rptPosition", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("scenario", System.Type.GetType("System.String"));
            dt.Columns.Add(dc);

            dc = new DataColumn("graphImage",System.Type.GetType("System.String"));
            dt.Columns.Add(dc);
 
        }
        #endregion

    }
}
