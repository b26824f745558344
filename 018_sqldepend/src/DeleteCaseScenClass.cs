using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Data;

namespace sql_depend
{
    /* This class handles all aspects of accessing the database to get the cases to be deleted and also do the delete
     * 
     * It works with two named events, these are used to tell when an import is running and we don't want to hold on to the database
     *  the two named events are shared outside of this class and supplied in the constructor for this class
     * 
     * */

    public class DeleteCaseScenClass
    {
        public List<DeleteCaseScenStruc> deleteList;

        private EventWaitHandle importPause = null;
        private EventWaitHandle importPause_2 = null;
        private EventWaitHandle startUpDeletion = null;

        private SqlConnectionStringBuilder connStr;
        private SqlCommand cmd;
        private SqlConnection conn;

        private bool traceSw;

        public DeleteCaseScenClass(SqlConnectionStringBuilder connStr, bool traceSw, EventWaitHandle impPause, EventWaitHandle impPause_2)
        {
            this.connStr = connStr;
            this.traceSw = traceSw;
            this.importPause = impPause;
            this.importPause_2 = impPause_2;
            // Opens or creates the machine-wide manual-reset event with this fixed name, with no
            // guid suffix. Program.deleteCasesStartup opens the same name, so both refer to one
            // kernel event across instances.
            this.startUpDeletion = new EventWaitHandle(false, EventResetMode.ManualReset, "StartupDeletion");
        }

        public bool FillDeleteList()
        {
            bool retVal = false;

            Trace.WriteLineIf(this.traceSw, "Begin Fill Cases.");

            this.checkImportStatus();
            this.SetupConnection();

            this.cmd.Parameters.Clear();
            this.cmd.Parameters.AddWithValue("inDeleted", true);
            this.cmd.CommandType = System.Data.CommandType.Text;

            // top(1) returns at most one row, so deleteList never holds more than one case per
            // call. The caller therefore loops on FillDeleteList until it returns false. The
            // inDeleted parameter is not referenced by this text.
            this.cmd.CommandText = @"select top(1) cs.corpScenarioId, cs.casecaseId 
          from cases.Scenario cs 
          where cs.deleted = 1
          order by cs.corpScenarioId, cs.casecaseId;";

            if (this.deleteList == null)
            {
                this.deleteList = new List<DeleteCaseScenStruc>();
            }
            else
            {
                this.deleteList.Clear();
            }

            try
            {
                this.conn.Open();
                SqlDataReader dr = this.cmd.ExecuteReader();

                Trace.WriteLineIf(this.traceSw, "After Execute Reader.");

                // While the reader has rows to read
                while (dr.Read())
                {
                    Trace.WriteLineIf(this.traceSw, "Read was true.");

                    // Read the values
                    DeleteCaseScenStruc loadDeleteValues = new DeleteCaseScenStruc();

                    loadDeleteValues.ScenarioId = Convert.ToInt32(dr.GetInt32(0));
                    loadDeleteValues.CaseId = Convert.ToInt32(dr.GetInt32(1));

                    // Add the item to the list
                    this.deleteList.Add(loadDeleteValues);

                    Trace.WriteLineIf(this.traceSw, "Added to delete list Case Id " + loadDeleteValues.CaseId.ToString());
                }

                Trace.WriteLineIf(this.traceSw, "Read failed end of the cases to be deleted.");
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(this.traceSw, "Fill Cases threw an exception. " + ex.Message);

                throw new Exception("Unable to load deletion list.", ex);
            }
            finally
            {
                // This runs only when the connection was opened, so a failure in Open skips the
                // count check and the method returns false (after rethrowing).
                if (this.conn.State != ConnectionState.Closed)
                {
                    if (this.deleteList.Count > 0)
                    {
                        // A case id of zero or below is treated as "nothing to delete", which
                        // matches the rule that there is no case zero.
                        if (this.deleteList[0].CaseId > 0)
                        {
                            retVal = true;
                        }
                    }

                    this.conn.Close();
                }
            }

            if (retVal)
            {
                Trace.WriteLineIf(this.traceSw, "End Fill Cases, Case Id -> " + this.deleteList[0].CaseId.ToString() + ", number of cases is " + this.deleteList.Count.ToString() + "  Return Value -> " + retVal.ToString());
            }
            else
            {
                Trace.WriteLineIf(this.traceSw, "End Fill Cases, number of cases is " + this.deleteList.Count.ToString() + "  Return Value -> " + retVal.ToString());
            }


            return retVal;
        }

        public void deleteCases()
        {
            Trace.WriteLineIf(this.traceSw, "Start delete Cases.");

            this.SetupConnection();

            Trace.WriteLineIf(this.traceSw, "Delete Cases, begin delete loop.");
            // now loop through the list of sceanrio cases
            for (int cnt = 0; cnt < this.deleteList.Count; cnt++)
            {
                // The import check runs before and after each delete, so the connection is closed
                // whenever the thread blocks on an import.
                this.checkImportStatus();

                this.deleteTheCase(cnt);

                this.checkImportStatus();
            }

            Trace.WriteLineIf(this.traceSw, "End Delete Cases.");
        }

        /* This routine checks for a running import
         * if so, then this thread will wait for the complete signal */

        private void checkImportStatus()
        {
            // do we ... need to stop for mass import?
            if (this.importPause.WaitOne(0))
            {
                Trace.WriteLineIf(this.traceSw, "Import started, wait for import to complete.");

                // wait until the restore of the db is complete 
                this.importPause_2.WaitOne(-1);

                Trace.WriteLineIf(this.traceSw, "Import Completed, continue deletions.");
            }
        }

        /* This routine does the actual deletion of the case record
         * This routine sets up a transaction and then calls the stored prc to do the delete. 
         * 
         * It takes the index of the list of cases to be deleted, this routine takes the caseId contain in the deleteList and deletes the case. */

        public bool deleteTheCase(int index)
        {
            bool badTran = false;
            bool retVal = true;
            SqlTransaction tran = null;

            // reset the event handler
            this.startUpDeletion.Reset();

            this.setupParameters(index);

            // The command is shared with FillDeleteList, so the type and text must be set here
            // each time after setupParameters replaces the parameters.
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.Del_Case";

            Trace.WriteLineIf(this.traceSw, "Begin Delete Case.");

            try
            {
                this.conn.Open();

                tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                cmd.Transaction = tran;

                Trace.WriteLineIf(this.traceSw, "Connection Opened.");

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // rollback the transaction
                if (tran != null)
                {
                    tran.Rollback();
                }

                badTran = true;
                retVal = false;

                Trace.WriteLineIf(this.traceSw, "delete case threw an exception for Case Id : " + this.deleteList[index].CaseId.ToString());
                Trace.WriteLineIf(this.traceSw, "Exception " + ex.Message);

                Exception inner = ex.InnerException;

                while (inner != null)
                {
                    Trace.WriteLineIf(this.traceSw, "Exception " + inner.Message);
                    inner = inner.InnerException;
                }
            }
            finally
            {
                Trace.WriteLineIf(this.traceSw, "Case was deleted, the Case Id : " + this.deleteList[index].CaseId.ToString());

                if (!badTran)
                {
                    // This commits only when ExecuteNonQuery succeeded. On failure the transaction
                    // was already rolled back in the catch.
                    tran.Commit();
                }

                // The connection is closed on every path so that the next FillDeleteList or
                // deleteTheCase can Open it again.
                this.conn.Close();

                Trace.WriteLineIf(this.traceSw, "Connection Closed.");

                //set the event handler
                this.startUpDeletion.Set();
            }

            return retVal;
        }

        private void setupParameters(int index)
        {
            Trace.WriteLineIf(this.traceSw, "Set Parameters for case " + this.deleteList[index].CaseId.ToString());

            cmd.Parameters.Clear();
            // The project id is always passed as 1. Only the scenario and case ids come from the
            // list entry at the given index.
            cmd.Parameters.AddWithValue("inProjId", 1);
            cmd.Parameters.AddWithValue("inScenId", this.deleteList[index].ScenarioId);
            cmd.Parameters.AddWithValue("inCaseId", this.deleteList[index].CaseId);

            Trace.WriteLineIf(this.traceSw, "Parameters set.");
        }

        private void SetupConnection()
        {
            // The command and connection are created once and reused by every later call. The
            // connection string is read from connStr only at that time.
            if (this.cmd == null)
            {
                this.cmd = new System.Data.SqlClient.SqlCommand();
                this.conn = new System.Data.SqlClient.SqlConnection();
                this.conn.ConnectionString = this.connStr.ConnectionString;
                this.cmd.Connection = this.conn;
            }
        }
    }
}
