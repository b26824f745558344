/*
 * Reloads the current case's qualifier ids and related state through stored procedures, and holds
 * the case-lock, linked-scenario, graph-info, copy/clear and daily-production helpers of the
 * current case. Several database methods follow one pattern on the phdAdo and PhdAdo helpers:
 * clear the parameters, add inputs and outputs in the order the procedure expects, set the
 * command, and open the connection only if it is not already open, closing it afterwards only in
 * that case. resetQualifiers first reads the user's selected qualifier ids, then the ids that hold
 * data, defaulting missing ones to 1 and passing them to CaseInvestment and caseProductStreamCl.
 * LockCase checks control of the case and, when it is not granted, leaves the case read-only and
 * signals a background worker to poll until progress 1 reports control and a gainedReadWrite event
 * fires. Daily production members mostly pass straight through to CaseDaily, with writes
 * serialised by a lock and wrapped in a transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Framework.Dal;

 
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    //Contains all data for the Current Case of the currently logged in user.
    public partial class CurrentCaseClass
    {
        /// <summary>
        /// Refreshes the user's selected qualifier ids and the qualifier ids that hold data for the
        /// given scenario, using two stored procedure calls on the same command. Any failure,
        /// including a null output from the first call (the direct int casts cannot take DBNull),
        /// surfaces as one wrapped exception.
        /// </summary>
        public  void resetQualifiers(int scenId)
        {
            // True only when this method opened the connection, so a connection an outer caller
            // opened, possibly inside a transaction, is left open for it.
            Boolean closeConn = false;

            this.CaseInvestment.updateHasDataA = false;
            // Parameters must be added in this order because the reads below index cmd.Parameters
            // by position: inScenId at 0 and outPrjId through outPRMSId at 1 to 8.
            PhdAdo.clearParameters();
            PhdAdo.AddInputParameter("inScenId", scenId);
            PhdAdo.AddOutputParameter<int>("outPrjId");
            PhdAdo.AddOutputParameter<int>("outPricesId");
            PhdAdo.AddOutputParameter<int>("outExpensesId");
            PhdAdo.AddOutputParameter<int>("outOwnerId");
            PhdAdo.AddOutputParameter<int>("outShrinkageId");
            PhdAdo.AddOutputParameter<int>("outInvestmentId");
            PhdAdo.AddOutputParameter<int>("outFmId");
            PhdAdo.AddOutputParameter<int>("outPRMSId");
            try
            {
                if (PhdAdo.State != ConnectionState.Open)
                {
                    PhdAdo.openConnection();
                    closeConn = true;
                }

                PhdAdo.CmdType = CommandType.StoredProcedure;
                PhdAdo.CmdText = "QualWd.UpdateUserQualifiers";
                PhdAdo.ExecuteNonQuery();

                // The concrete SqlCommand is needed to read the output parameter values after
                // execution.
                SqlCommand cmd = (SqlCommand)PhdAdo.Command;

                // Index 1 is outPrjId and index 8 is outPRMSId, matching the order of the
                // AddOutputParameter calls above.
                this.currentUser.ProjectionQualifierId = (int)cmd.Parameters[1].Value;
                this.currentUser.PricesQualiferId = (int)cmd.Parameters[2].Value;
                this.currentUser.ExpensesQualiferId = (int)cmd.Parameters[3].Value;
                this.currentUser.OwnershipQualifierId = (int)cmd.Parameters[4].Value;
                this.currentUser.ShrinkageQualifierId = (int)cmd.Parameters[5].Value;
                this.currentUser.InvestmentQualifierId = (int)cmd.Parameters[6].Value;
                // CaseInvestment keeps its own copy of the investment qualifier the user is on, so
                // it is set here alongside currentUser.
                CaseInvestment.QualifierUserIsOn = this.currentUser.InvestmentQualifierId;
                this.currentUser.FiscalModelsQualifierId = (int)cmd.Parameters[7].Value;
                this.currentUser.PRMSQualifierId = (int)cmd.Parameters[8].Value;

                // The second call rebuilds the parameter list: index 0 is inScenId, 1 is inCaseId,
                // and the outputs run from outInvestmentId at 2 to outPRMSId at 9, in a different
                // order from the first call.
                PhdAdo.clearParameters();
                PhdAdo.AddInputParameter("inScenId", scenId);
                PhdAdo.AddInputParameter("inCaseId", this.CaseCaseId);
                PhdAdo.AddOutputParameter<int>("outInvestmentId");
                PhdAdo.AddOutputParameter<int>("outOwnerId");
                PhdAdo.AddOutputParameter<int>("outProjectionId");
                PhdAdo.AddOutputParameter<int>("outPricesId");
                PhdAdo.AddOutputParameter<int>("outExpensesId");
                PhdAdo.AddOutputParameter<int>("outShrinkageId");
                PhdAdo.AddOutputParameter<int>("outFmId");
                PhdAdo.AddOutputParameter<int>("outPRMSId");

                PhdAdo.CmdType = CommandType.StoredProcedure;
                PhdAdo.CmdText = "QualWd.ReadWithData";
                PhdAdo.ExecuteNonQuery();

                cmd = (SqlCommand)PhdAdo.Command;

                
                // A null output falls back to qualifier 1; e.g. DBNull at index 2 gives
                // InvestmentQualWd = 1, which CaseInvestment.QualifierThatHasData then copies.
                if (cmd.Parameters[2].Value == System.DBNull.Value)
                {
                    InvestmentQualWd = 1;

                }
                else
                {
                    InvestmentQualWd = (int)cmd.Parameters[2].Value;
                }

                CaseInvestment.QualifierThatHasData = InvestmentQualWd;

               if (cmd.Parameters[3].Value == System.DBNull.Value)
               {
                   OwnerQualWd = 1;

               }
               else
               {
                   OwnerQualWd = (int)cmd.Parameters[3].Value;
               }

               // caseProductStreamCl is created on demand, on the same helper, so the projection,
               // price and expense ids below have somewhere to go.
               if (this.caseProductStreamCl == null)
               {
                   caseProductStreamCl = new PRIVARA.PhdSql.Tables.CurrentCase.CaseProductStreamCl(PhdAdo);
               }

               if (cmd.Parameters[4].Value == System.DBNull.Value)
               {
                   caseProductStreamCl.ProjectionQualWd = 1;

               }
               else
               {
                   caseProductStreamCl.ProjectionQualWd = (int)cmd.Parameters[4].Value;
               }

               if (cmd.Parameters[5].Value == System.DBNull.Value)
               {
                   caseProductStreamCl.PricesQualWd = 1;
               }
               else
               {
                   caseProductStreamCl.PricesQualWd = (int)cmd.Parameters[5].Value;
               }

               if (cmd.Parameters[6].Value == System.DBNull.Value)
               {
                   caseProductStreamCl.ExpensesQualWd = 1;
               }
               else
               {
                   caseProductStreamCl.ExpensesQualWd = (int)cmd.Parameters[6].Value;
               }

               // The case stream's own shrinkageQualWd is updated only when a value comes back,
               // and receives that value before the clamp below.
               if (cmd.Parameters[7].Value == System.DBNull.Value)
               {
                   ShrinkageQualWd = 1;

               }
               else
               {
                   ShrinkageQualWd = (int)cmd.Parameters[7].Value;
                   caseProductStreamCl.shrinkageQualWd = ShrinkageQualWd;
               }

               // Zero or negative ids are raised to 1, so ShrinkageQualWd is at least 1 from here
               // on; PRMSQualWd gets the same treatment below, while the other ids keep whatever
               // the database returned.
               if (ShrinkageQualWd <= 0)
               {
                   ShrinkageQualWd = 1;
               }

               if (cmd.Parameters[8].Value == System.DBNull.Value)
               {
                   fiscalModelsQualId = 1;

               }
               else
               {
                   fiscalModelsQualId = (int)cmd.Parameters[8].Value;
               }

               if (cmd.Parameters[9].Value == System.DBNull.Value)
               {
                   PRMSQualWd = 1;

               }
               else
               {
                   PRMSQualWd = (int)cmd.Parameters[9].Value;
               }

               if (PRMSQualWd <= 0)
               {
                   PRMSQualWd = 1;
               }


               return;


            }
            catch (Exception ex)
            {
                // Wraps a failure from either call so callers see one scenario-level message, with
                // the cause kept as InnerException.
                throw new Exception("Unable to load Qualifiers for the selected Scenario.", ex);
            }
            finally
            {
                // Closes only a connection this method opened and that is not already closed.
                if (closeConn && PhdAdo.State != ConnectionState.Closed)
                {
                    PhdAdo.closeConnection();
                }
            }
        }


        //Sets qualWithData values to a single value be default.  A new method so it only needs to be called
        //from one place.
        public void setQualifierWithData()
        {
            // Starts at 1 so every field below still gets 1 when the query returns no rows or
            // fails.
            int qualWithData = 1;
            phdAdo.clearParameters();
            phdAdo.CmdType = System.Data.CommandType.Text;
            // Only the first row read is used if several qualifiers carry DoNotDelete = 1, in
            // whatever order the server returns them.
            phdAdo.CmdText = "select q.CorpQualifierId from corp.Qualifier q where q.DoNotDelete = 1;";

            try
            {
                // Opens unconditionally, unlike the methods that check State first, and always
                // closes in finally.
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                if (phdAdo.Read())
                {
                    qualWithData = phdAdo.GetInt32(0);
                }
            }
            finally
            {
                // The assignments sit in finally so they run even when opening or reading throws;
                // the fields then hold 1 and the exception still propagates afterwards.
                phdAdo.closeConnection();

                InvestmentQualWd = qualWithData;
                CaseInvestment.QualifierThatHasData= qualWithData;

                OwnerQualWd = qualWithData;

                // Same on-demand creation as in resetQualifiers, here on phdAdo.
                if (this.caseProductStreamCl == null)
                {
                    caseProductStreamCl = new PRIVARA.PhdSql.Tables.CurrentCase.CaseProductStreamCl(phdAdo);
                }
                caseProductStreamCl.ProjectionQualWd = qualWithData;
                caseProductStreamCl.ProjectionQualWd = qualWithData;
                caseProductStreamCl.PricesQualWd = qualWithData;
                caseProductStreamCl.PricesQualWd = qualWithData;
                caseProductStreamCl.ExpensesQualWd = qualWithData;
                ShrinkageQualWd = qualWithData;
                caseProductStreamCl.shrinkageQualWd = ShrinkageQualWd;
                PRMSQualWd = qualWithData;
                
            }
        }

        public void reloadPRMSByScenario()
        {
            
        }

        //Reloads the PRMS values based on scenario
        public void reloadPRMSByScenarioSb()
        {

            bool closeConn = false;

            phdAdo.clearParameters();
            // Scenario and case come from currentUser rather than from this object's case id.
            phdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter("incaseId", currentUser.CurrentCaseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Cases.reloadPrmsByScenario";

            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    PhdAdo.openConnection();
                    closeConn = true;
                }


                phdAdo.ExecuteReader();
                // Only the first row is read; with no row the general info is left unchanged.
                if (phdAdo.Read())
                {
                    CaseCasesStruc u;
                    // Requires CaseGenInfo.WorkList to hold at least one entry; an empty list
                    // throws and is rewrapped below. Six columns are copied in order:
                    // classification sort number and label, reserve class sort number and label,
                    // reserve category sort number and label, with labels trimmed.
                    u = this.CaseGenInfo.WorkList[0];
                    u.ClassSortNumber = phdAdo.GetInt32(0);//Classification Number
                    u.ClassificationLabel = phdAdo.GetString(1).Trim();//reservesclass.description
                    u.RsvClassSortNumber =	(phdAdo.GetInt32(2));
                    u.RsvClassLabel =	(phdAdo.GetString(3).Trim());
                    u.RsvCatSortNumber =	(phdAdo.GetInt32(4));
                    u.RsvCatLabel =	(phdAdo.GetString(5).Trim());

                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to reload the PRMS values.", ex);
            }
            finally
            {
                if (closeConn)
                {
                    PhdAdo.closeConnection();
                }
            }


        }
        
       


        /// <summary>
        /// Marks the formula as changed and hands it, with its list, to the shared
        /// ModelCashTemplateClass instance; newFormula goes by ref so that call can change it, and
        /// its result is returned.
        /// </summary>
        public ModelCashFormulaStruc AddCashFormula(int templateId, ref ModelCashFormulaStruc newFormula, phdBaseListCl<ModelCashFormulaStruc> FormulaList)
        {
            ModelCashTemplateClass cashTemplate = ModelCashTemplateClass.ModelCashTemplateClassInstance;
            ModelCashFormulaStruc returnFormula = new ModelCashFormulaStruc();
            newFormula.Status = PRIVARA.Common.RecordStatus.Change;
            return cashTemplate.UpdateCashFormula(ref newFormula, FormulaList);



        }

        /// <summary>
        /// Same path as AddCashFormula but with status Delete, and the result of UpdateCashFormula
        /// is discarded.
        /// </summary>
        public void DeleteCashFormula(int templateId, ref ModelCashFormulaStruc newFormula, phdBaseListCl<ModelCashFormulaStruc> FormulaList)
        {
            ModelCashTemplateClass cashTemplate = ModelCashTemplateClass.ModelCashTemplateClassInstance;
            newFormula.Status = PRIVARA.Common.RecordStatus.Delete;

            cashTemplate.UpdateCashFormula(ref newFormula, FormulaList);

        }

      

        /// <summary>
        /// Decides whether this session may edit the current case, setting readWrite and starting
        /// or stopping the lock poller.
        /// </summary>
        private void LockCase()
        {

            // Registry.GetValue returns null when the key is missing and the default 1 when the
            // key exists without CaseLockOn, so the check is skipped only for an explicit 0 or
            // when fromGlobalEditor is set.
            Object CaseLock = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHD", "CaseLockOn", 1);

            if  (((CaseLock != null) && ((int)CaseLock == 0)) || fromGlobalEditor)
            {
                readWrite = true;
                return;
            }

            // outHasControl is added last, so Parameters.Count-1 below points at it.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inUserId", currentUser.CurrentUserId);
            phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
            phdAdo.AddInputParameter("inGuid", TableIdCl.AppId);
            phdAdo.AddOutputParameter<int>("outHasControl");
        
            try {
               
                    // A result of 0 leaves the case read-only and starts polling for control; any
                    // other value gives read-write and stops polling.
                    if (phdAdo.ExecuteNonQueryOut("PhdUser.CheckLoggedInUser", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count-1) == 0)
                    {
                        readWrite = false;
                        startPolling();
                    }
                    else
                    {
                        readWrite = true;
                        endPolling();
                    }
                
            } catch (Exception ex) {
                // The rethrow flattens the error into one message built from the outer and inner
                // messages.
                throw new Exception(ex.Message +" "+ (ex.InnerException != null ? ex.InnerException.Message : ""));
            }
        }

      
        private void startPolling()
        {
            // caseLockCl is pointed at the current case before caseRWLockPause is set, so the
            // poller starts with the right case id.
            this.caseLockCl.caseId = this.CaseCaseId;
            caseRWLockDelay.Reset();
            caseRWLockPause.Set();
        }
        private void endPolling()
        {

            // Both handles are reset, undoing the Set that startPolling makes on caseRWLockPause.
            caseRWLockPause.Reset();

            caseRWLockDelay.Reset();
        }

        //{ BackgroundWorker Staff
        private void StartPoll(object sender, System.ComponentModel.DoWorkEventArgs args) {
            // Runs on the worker thread; the worker is passed on so CaseLockPolling can report
            // progress and see cancellation.
            BackgroundWorker worker = sender as BackgroundWorker;

            caseLockCl.CaseLockPolling(worker);
        }

        //fires when the check is complete
        private void PollCompleted(object sender, System.ComponentModel.ProgressChangedEventArgs args) {

            // ProgressChanged is raised through the worker's synchronization context, so this runs
            // on the starting thread when it has one, such as a UI thread. Only a progress value
            // of 1 is acted on: it sets readWrite and fires gainedReadWrite with the case id;
            // other values are ignored.
            PRIVARA.EventManager.PhdEventArgs<System.Int32> ev = new PRIVARA.EventManager.PhdEventArgs<System.Int32>("Current Case", this.CaseCaseId);
            if (args.ProgressPercentage == 1) {
                readWrite = true;
                evMgr.Fire<PhdEventArgs<int>>("gainedReadWrite", this, ev);
            }
        }

        private void CreateBackgroundWorker() {
            // WorkerReportsProgress must be true for ReportProgress to be allowed, which is how
            // PollCompleted is reached; WorkerSupportsCancellation allows CancelAsync to stop the
            // poll.
            bgWorker = new System.ComponentModel.BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(StartPoll);
            bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(PollCompleted);
        }
        //} BackGroundWorker end

        private void PollEnded()
        {

            // Same outcome as progress 1 in PollCompleted, but unconditional and fired with
            // EventArgs as the type argument.
            PRIVARA.EventManager.PhdEventArgs<int> ev = new PRIVARA.EventManager.PhdEventArgs<int>("Current Case", CaseCaseId);
            readWrite = true;
            evMgr.Fire<EventArgs>("gainedReadWrite", this, ev);
        }

        public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<GraphProductInfoStruc> GraphProductInfoList {
            // Exposes graphProductInfoClass.WorkList, the list that ReadProductInfo adds to and
            // updateGraphProductInfo rewrites.
            get { return this.graphProductInfoClass.WorkList; }
            
        }

        /// <summary>
        /// Keyed by scenario, case, product and qualifier through ProjectionChangedStruct, so each
        /// combination has its own segment list.
        /// </summary>
        public System.Collections.Generic.SortedList<ProjectionChangedStruct, phdBaseListCl<GraphSegmentInfoStruc>> GraphSegmentInfoLists {
            get { return graphSegmentInfoLists; }
        }

        public int FindSegmentInfoListIndex(int ScenId, int CaseId, int ProdId, int qualId) {           
            // Builds the key from the four ids and defers to the struct overload.
            ProjectionChangedStruct pcStruc = new ProjectionChangedStruct(ScenId, CaseId, ProdId, qualId);
            return FindSegmentInfoListIndex(pcStruc);
        }
        public int FindSegmentInfoListIndex(ProjectionChangedStruct pcStruc) {          
            // SortedList.Keys.IndexOf searches with the list's comparer and returns -1 when the
            // key is absent.
            return graphSegmentInfoLists.Keys.IndexOf(pcStruc);           
        }
        public phdBaseListCl<GraphSegmentInfoStruc> FindGraphSegmentInfoList(ProjectionChangedStruct pcStruc) {
            phdBaseListCl<GraphSegmentInfoStruc> returnVal;
            int index = FindSegmentInfoListIndex(pcStruc);

            // A missing key yields a new empty list that is not stored in graphSegmentInfoLists,
            // so adding to it does not register it under that key.
            if (index >= 0) {
                returnVal = graphSegmentInfoLists.Values[index];
            } else {
                returnVal = new phdBaseListCl<GraphSegmentInfoStruc>();
            }

            return returnVal;
        }

     

        /// <summary>
        /// Loads product and stream rows for graphs and adds each one not already in
        /// GraphProductInfoList; existing entries are kept, not replaced.
        /// </summary>
        public void ReadProductInfo(int scenId, int caseId)
        {
            GraphProductInfoStruc prodInfo = new GraphProductInfoStruc();
            Boolean closeConn = false;

            // For an incremental projection the caseId argument is ignored and this case's own id
            // is used.
            if (ProjectionIsIncremental)
            {
                caseId = CaseCaseId;
            }

            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inScenId", scenId);
            phdAdo.AddInputParameter("inCaseId", caseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "PhdGrp.readProductInfo";

            try
            {
                
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    closeConn = true;
                }

                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                {
                    // prodInfo is one variable reused for every row, each field overwritten before
                    // the add.
                    prodInfo.CorpScenarioId = phdAdo.GetInt32(0);
                    prodInfo.CaseCaseId = phdAdo.GetInt32(1);
                    prodInfo.QualifierId = phdAdo.GetInt32(2);
                    prodInfo.CorpProductId = phdAdo.GetInt32(3);
                    prodInfo.ProdType = (GraphProdTypeEnum)phdAdo.GetInt32(4);
                    prodInfo.CorpStreamCategoryId = phdAdo.GetInt32(5);
                    prodInfo.CorpStreamId = phdAdo.GetInt32(6);
                    prodInfo.StreamInterest = (Stream_InterestEnum)phdAdo.GetInt32(7);
                    prodInfo.ZoneId = 0;//In prep for Zone Phase II, but not yet read in.

                    // A negative BinarySearch result is taken to mean the entry is absent, so a
                    // row matching an existing entry is skipped.
                    if ((GraphProductInfoList.BinarySearch(prodInfo) < 0))
                    {
                        GraphProductInfoList.AddFromRead(prodInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load the Graph Product Information.", ex);
            }
            finally
            {
                if (closeConn)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        
        /// <summary>
        /// Refreshes every graph product entry from in-memory data, after resetting
        /// currentProjQualId to 0.
        /// </summary>
        private void updateGraphProductInfo()
        {
            this.currentProjQualId = 0;

            for (int projectionChanged = 0; projectionChanged < this.GraphProductInfoList.Count; projectionChanged++)
            {
                GraphProductInfoStruc newGraphProductInfo = GraphProductInfoList[projectionChanged];

                // Each entry is taken out, filled by ref, then stored back at the same index so
                // the updated value lands in the list.
                fillStrucFromMemory( ref newGraphProductInfo);

                GraphProductInfoList[projectionChanged] = newGraphProductInfo;

            }


        }

       
        /// <summary>
        /// The scenario counts as linked only when the parent id is positive and differs from its
        /// own id; e.g. scenario 7 with parent 3 gives true, while parent 7, 0 or -1 gives false.
        /// </summary>
        public bool IsLinkedScenario()
        {
            Boolean blnRetVal = false;
            int parentId = -1;

            phdAdo.clearParameters();
            // The return value parameter is added before the input and seeded with -1.
            phdAdo.AddReturnValue("@parentId", parentId);
            phdAdo.AddInputParameter("inChildScenId", currentUser.ScenarioId);

            try 
            {
                phdAdo.openConnection();

                parentId = phdAdo.callScalar<int>("corp.getParentScenarioId");

                if ((parentId > 0) && parentId != this.currentUser.ScenarioId)
                {
                    blnRetVal = true;
                }

            } 
            catch (Exception ex)
            {
                throw new Exception("Attempt to read Linked Scenarios failed.", ex);
            } 
            finally
            {
                phdAdo.closeConnection();
            }

            return blnRetVal;
        }
        /// <summary>
        /// Counts as linked through groups when Corp.getLinkedGroupsScenarioId returns any positive
        /// id.
        /// </summary>
        public Boolean	IsLinkedGrpScenario()
        {
            Boolean blnRetVal = false;
            int	parentId;

            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inChildId", currentUser.ScenarioId);

            try
            {
                parentId = phdAdo.callScalar<int>("Corp.getLinkedGroupsScenarioId");

                if (parentId > 0)
                {
                    blnRetVal = true;
                }

             
            }
            catch (Exception  ex)
            {
                throw new Exception("Attempt to read Linked Scenarios failed.", ex);
            }
            finally
            {
                phdAdo.closeConnection();
            }

            return blnRetVal;       
        }
        public Boolean	IsLinkedIncrScenario()
        {
            Boolean blnRetVal = false;
            
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inChildId", currentUser.ScenarioId);

            try
            {
                

                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.CmdText = "corp.getLinkedIncrScenarioId_a";
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                // No row, or a first column of 0 or less, returns false; only a positive first
                // column marks the scenario as linked for increments.
                if  ( (phdAdo.Read()) && phdAdo.GetInt32(0) > 0)
                    {
                        blnRetVal = true;
                    }

                
            }
            catch (Exception ex)
            {
                throw new Exception("Attempt to read Linked Scenarios failed.", ex);
            }
            finally
            {
                phdAdo.closeConnection();
            }

            return blnRetVal;
        }

        //Function to call PhdRpt.DeleteReportControlById
        //Currently it's being used to delete the Injection temporary tables.  However, it will delete any report temp table.
        public void deleteRptTables(int rptId)
        {

            phdAdo.clearParameters();
            // The single id is passed as text under inRptIds.
            phdAdo.AddInputParameter("inRptIds", rptId.ToString());
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "phdReports.PhdRpt.DeleteReportControlByIds";

            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The new exception carries only the server message text, not the original
                // exception as its cause.
                throw new Exception("Attempt to delete the report table failed. Server Error -> " + ex.Message);
            }
            finally
            {
                if (PhdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Dispatches on the lower-cased typeLabel, and a label not listed does nothing. Prices,
        /// expenses and shrinkage go to caseProductStreamCl, while projections use the current
        /// user's scenario and case with the source qualifier id.
        /// </summary>
        public void copyQualifier(PRIVARA.PhdSql.Tables.Base.qualifierStatusBarStruc struc)
        {

            switch (struc.typeLabel.ToLower()) {
                case "investments":
                    copyInvestments(struc);
                    break;
                case "ownership":
                    copyOwnership(struc);
                    break;
                case "prms":
                    copyPRMS(struc);
                    break;
                case "prices":
                    caseProductStreamCl.copyPrices(struc);
                    break;
                case "expenses":
                    caseProductStreamCl.copyExpenses(struc);
                    break;
                case "shrinkage":
                    caseProductStreamCl.copyShrinkage(struc);
                    break;
                case "projections":
                    copyGraphQualifier(CurrentUserClass.Instance.ScenarioId, struc.QualifierId, CurrentUserClass.Instance.CurrentCaseId);
                    break;
                case "fiscal models":
                    copyFiscalModels(struc);
                    break;
                
            }
        }
        private void copyInvestments(PRIVARA.PhdSql.Tables.Base.qualifierStatusBarStruc struc) 
        {
            // Undoes a clearPrimary flag set by clearPrimayQualifier before the source qualifier's
            // rows are read and then copied; the same order holds for ownership.
            this.CaseInvestment.clearPrimary = false;
            this.CaseInvestment.readInvestmentByQualifier(struc);
            this.CaseInvestment.copyQualifier();
        }
        private void copyOwnership(PRIVARA.PhdSql.Tables.Base.qualifierStatusBarStruc struc) 
        {
            this.caseOwnership.clearPrimary = false;
            this.caseOwnership.readCaseOwnership(struc);
            this.caseOwnership.copyQualifier();           
            
        }
        private void copyFiscalModels(PRIVARA.PhdSql.Tables.Base.qualifierStatusBarStruc struc) 
        {
            // Existing templates are marked for deletion first, then the source qualifier's
            // templates are loaded and its override variables copied, with copyFromSb flagging the
            // copy.
            this.CaseCashTemplates.markForDeletion();
            this.caseCashTemplates.CaseLoadCaseTemplatesAlternate(struc.QualifierId, this.phdAdo);
            this.caseOverRides.copyCaseOverVariables(CurrentUserClass.Instance.ScenarioId, CurrentUserClass.Instance.CurrentCaseId, struc.QualifierId);
            this.caseOverRides.copyFromSb = true;
        }
        /// <summary>
        /// Marks the chosen qualifier type's data for deletion and sets its clear flag; labels are
        /// matched lower-cased and an unknown label changes nothing.
        /// </summary>
        public void clearPrimayQualifier(PRIVARA.PhdSql.Tables.Base.qualifierStatusBarStruc struc) 
        {
            //this is getting close to being the shotgun approach, no?
            switch (struc.typeLabel.ToLower()) 
            {
                case "investments":
                    this.CaseInvestment.markListDeleted();
                    this.CaseInvestment.clearPrimary = true;
                    break;

                case "ownership":
                    this.caseOwnership.markListDeleted();
                    this.caseOwnership.clearPrimary = true;                  
                    break;

                case "prms":
                    this.loadPrmsForClear();
                    this.clearPRMS = true;                   
                    break;

                case "prices":
                    this.caseProductStreamCl.markPricesDeleted();
                    this.caseProductStreamCl.clearPricesPrimary = true;                    
                    break;

                case "expenses":
                    this.caseProductStreamCl.markExpensesDeleted();
                    this.caseProductStreamCl.clearExpensesPrimary = true;
                    break;

                case "shrinkage":
                    this.caseProductStreamCl.markShrinkageDeleted();
                    this.caseProductStreamCl.clearShrinkagePrimary = true;
                    break;

                case "projections":
                    // Projection rows for the qualifier are marked deleted, then the in-memory
                    // product, ribbon and forecast lists are emptied.
                    this.markProjectionsDeleted( struc.QualifierId );
                    this.caseProducts.productsList.Clear();
                    this.ribbonProducts.WorkList.Clear();
                    this.forecastProducts.WorkList.Clear();
                    this.clearProjectionsPrimary = true;
                    break;

                case "fiscal models":
                    // Here the fiscal model data is only emptied in memory: the shared fiscal
                    // model list, the case templates and the static override variables.
                    this.clearFiscalModelsPrimary = true;
                    FiscalModelsClass.FiscalModelsClassInstance.clearFiscalModelsList();
                    this.CaseCashTemplates.cashTemplateList.Clear();
                    this.caseOverRides.staticVariables.Clear();
                    break;
            }
       
        }



        public bool FindNearestDailyDate(System.DateTime d, out int ndx)
        {
            // The bool result and ndx come straight from CaseDaily.FindNearestDate.
            return CaseDaily.FindNearestDate(d, out ndx);
        }

        public int DoesDailyDateExist(System.DateTime d) {
            return CaseDaily.DoesDateExist(d);
        }

        public List<ProductionColumns> DailyDataDisplayList {
            get { return CaseDaily.DisplayList; }
        }
        public int DailyHistoryPageSize {
            get { return CaseDaily.PageSize; }
            set {
                // Zero or negative falls back to ProductionPageSize.DailyHistory; e.g. 0 gives the
                // default, 25 gives 25.
                if (value <= 0) {
                    CaseDaily.PageSize = ProductionPageSize.DailyHistory;
                } else {
                    CaseDaily.PageSize = value;
                }
            }
        }
        public int DailyHistoryTotalRows {
            get { return CaseDaily.HistoryTotalRows; }
        }
        public DateTime DailyHistoryStartDate {
            get { return CaseDaily.HistoryStartDate; }
        }
        public DateTime DailyHistoryEndDate {
            get { return CaseDaily.HistoryEndDate; }
        }
        public int NumberDaysDaily { get; set; }
        public DataTable DailyHistoryTable {
            get { return CaseDaily.productionTable; }
        }


        /// <summary>
        /// Writes daily production, returning without work when there is no CaseDaily or daily
        /// history is incremental.
        /// </summary>
        public void writeDailyProduction() {
            int baseCaseId = 0;
            bool closeConn = false;
            if (CaseDaily == null) {
                return;
            }
            if (DailyHistoryIsIncremental) {
                return;
            }
            // When general info is incremental the rows are written under the base case id from
            // the incremental properties instead of this case's id.
            if (GenInfoIsIncremental) {
                baseCaseId = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.GeneralInfo).baseCaseId;
            }
            // lockObj serialises callers that share it, so two threads cannot interleave their
            // writes on the helper.
            lock (lockObj) {
                try {

                    // A transaction is begun only when this method opens the connection; with an
                    // already open connection the writes join whatever the caller has in progress,
                    // and the caller ends it.
                    if (phdAdo.State != ConnectionState.Open) {
                        phdAdo.openConnection();
                        phdAdo.BeginTransaction();
                        closeConn = true;
                    }

                    // baseCaseId stays 0 unless general info is incremental, so a positive value
                    // means writing to the base case.
                    if (baseCaseId > 0) {
                        CaseDaily.setAll(phdAdo, baseCaseId);
                    } else {
                        CaseDaily.setAll(phdAdo, CaseCaseId);
                    }
                } catch (Exception ex) {
                    // TransactionError is set before finally calls EndTransaction, so
                    // EndTransaction sees the failure.
                    this.phdAdo.TransactionError = true;
                    throw new Exception("Unable to update Daily Production.", ex);
                } finally {
                    if (closeConn) {
                        phdAdo.EndTransaction();
                        if (phdAdo.State != ConnectionState.Closed) {
                            phdAdo.closeConnection();
                        }
                    }
                }
            }

        }
        public DataRow DailyNewRow(DateTime d) {
            return CaseDaily.NewRow(d);
        }
        public void SetDailyProductValue(int index, string colLabel, DateTime newValue) {
            CaseDaily.SetProductValue(index, colLabel, newValue);
        }
        public virtual void SetDailyProductValue(int index, string colLabel, Double newValue) {
            CaseDaily.SetProductValue(index, colLabel, newValue, false);
        }
        public void InsertDailyProductValue(int index, string colLabel, double newValue) {
            CaseDaily.InsertProductValue(index, colLabel, newValue);
        }
        public void DeleteDailyProduct(int rowIndex, string colLabel) {
            CaseDaily.deleteProduct(rowIndex, colLabel);
        }

        public DataTable GetDailyHistory(int numberRows = 0, bool forceClear = false) {
            // Uses the convention of the first general info row and the configuration of the first
            // phase entry, so both lists must be non-empty; numberRows and forceClear pass
            // straight to getProduction, and the filled table is returned.
            int	corpConvId = this.CaseGenInfo.WorkList[0].CorpConventionId;
            int	corpProdConfId = this.PhaseConfigurationList[0].ModelPhaseConfigurationId;

            CaseDaily.getProduction(this.CaseCaseId, corpConvId, corpProdConfId, numberRows, forceClear);
            return this.DailyHistoryTable;
        }

        public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CaseDailyProductionStruc> GetDailyProductionGraph(int corpProductId, int numDays) {
            // Realigns CaseDaily with the user's current case when its id is unset or differs,
            // before reading.
            if (this.CaseDaily.CaseCaseId <= 0 || this.CaseDaily.CaseCaseId != currentUser.CurrentCaseId) {
                this.CaseDaily.CaseCaseId = currentUser.CurrentCaseId;
            }


            SortedList<CaseKeyProductionStruc, phdBaseListCl<CaseDailyProductionStruc>> parent =
                    this.CaseDaily.getProductionGraph(this.PhdAdo, corpProductId, numDays);

            phdBaseListCl<CaseDailyProductionStruc> returnList;

            // Only the first list of the sorted result is returned; a null or empty result gives a
            // new empty list.
            if (parent != null && parent.Count > 0) {
                returnList = parent.Values[0];
            } else {
                returnList = new phdBaseListCl<CaseDailyProductionStruc>();
            }

            return returnList;
        }
    }
}
