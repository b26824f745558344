/*
 * Runs a merge of corporate and case data from a source SQL database into a target database and
 * reports progress and results to the merge wizard UI. StartMerge resets the counters, joins the
 * dropped source scenario ids into a comma list and calls MainMerge. MainMerge closes the
 * economics engine, calls PSUMode.SetSingleUser on both databases, opens the connections, merges
 * corp data through MergeCorporateDataCls, maps source scenarios to target scenarios, merges cases
 * through MergeCaseMatchingCls, and then reopens the economics engine in its finally block. The
 * outcome flag bolCorpMergeSuccess and the static sMsg_CaseMerge, which LogError fills from the
 * static query helpers, decide the closing messages that UpdateMergeVMUI shows. Log and UI updates
 * are posted to the WPF dispatcher through a static log view model that every instance shares. The
 * remaining methods compare database versions, test connections, manage a linked server for the
 * source and make labels unique.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Common.Interfaces;
using PRIVARA.Core.Interfaces;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.Utilities;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.Merge
{
   /// <summary>
   /// One instance holds the connections, counters and outcome flags of a merge run. The message
   /// string and the log view model are static, so every instance shares them and they keep their
   /// values between runs.
   /// </summary>
   public class MergeCls : IMerge
    {
        #region Public Properties

        /// <summary>
        /// Mirrors _mergeSuccess, which StartMerge sets from the result of MainMerge and FakeMerge
        /// sets to true.
        /// </summary>
        public bool MergeSucceeded { get { return _mergeSuccess; } }
        /// <summary>
        /// StartMerge resets this to 0; no shown code raises it afterwards.
        /// </summary>
        public int CorpMerged = 0;

        #endregion Public Properties
        #region Public Variables

        public static string sMsg_CorpMerge;
        /// <summary>
        /// Static, so one value is shared by every instance. LogError overwrites it with the latest
        /// error text, MainMerge clears it when a merge step fails, and UpdateMergeVMUI compares it
        /// with "Loaded" and with the empty string to pick the final messages.
        /// </summary>
        public static string sMsg_CaseMerge;

        private bool _mergeSuccess;
        /// <summary>
        /// MainMerge sets this true before the corp merge and false when DoCorpDataMerge fails;
        /// UpdateMergeVMUI reads it to choose between the success, error and failure titles.
        /// </summary>
        private bool bolCorpMergeSuccess;

        /// <summary>
        /// These three counters are reset to 0 by StartMerge; FakeMerge fills them with fixed
        /// values instead.
        /// </summary>
        public int CasesMerged = 0;
        public int CasesSkipped = 0;
        public int CasesInserted = 0;
        public DataTable xlateCorpIdCodesDT;

        /// <summary>
        /// The names of the work tables used during the merge; MainMerge builds a work table on the
        /// source connection under the case-match name.
        /// </summary>
        public const string _mergeCaseMatchTableName = "MergeCaseMatch";
        public const string _mergeHierarcyBaseStrTableName = "MergeHierarcyBaseStr";
        public static string _caseScenarioMatchDataTableName = "CaseScenarioMatchDT";
        public int _mergeTargetDefaultScenario;
        public int _mergeSourceDefaultScenario;

        private CurrentUserClass MergeSourceCurrentUserClass;
        private CurrentCaseClass MergeSourceCurrentCaseClass;
        public MergeVM MergeViewManager;
        public CorpLinkDateClass SourceLinkedDateTable;
        public CorpLinkDateClass TargetLinkedDateTable;
        public int TargetProjProjectId;
        public int  SourceProjProjectId;

        /// <summary>
        /// MergeTargetIPhdAdo and MergeSourceIPhdAdo come from the constructor or StartMerge.
        /// objPhdAdoSource and objPhdAdoTarget are created inside MainMerge from the connection
        /// info under the labels "Source" and "Target", and MainMerge sets them to null when it
        /// closes them.
        /// </summary>
        public IPhdAdo MergeTargetIPhdAdo;
        public IPhdAdo objPhdAdoSource;
        public IPhdAdo objPhdAdoTarget;
        public IPhdAdo MergeSourceIPhdAdo;

        public const string _mergeSourceDalLabel = "MergeSourceDal";
        public const string _mergeTargetDalLabel = "MergeTargetDal";
        #endregion Public Variables

        #region Private Variables

        private PhdSqlConnStrCl _mergeSourcePhdSqlConnStrCl;
        private PhdSqlConnStrCl _mergeTargetPhdSqlConnStrCl;
		private BackgroundWorker _backgroundWorkerThread;
        private CaseEco _mergeSourceCaseEco;
        private CaseEco _mergeTargetCaseEco;
        /// <summary>
        /// Static and volatile so that the static logging helpers, which run on the worker thread
        /// and post to the UI thread, can reach the current log view. When it is null, every
        /// logging helper returns without doing anything.
        /// </summary>
        private static volatile ShowMergeLogStepViewModel _showMergeLogStepViewModel = null;
        /// <summary>
        /// DropLinkedServer() acts only while this is true. DropLinkedServer(ado, ...) sets it back
        /// to false in its finally block whether or not the drop worked, and FakeMerge sets it to
        /// false.
        /// </summary>
        public bool needToDropLinkedServer;
        public ImportCenterViewModel _viewModel;

        #endregion Private Variables

        #region Merge Methods

        public PhdSqlConnStrCl MergeSourcePhdSqlConnStrCl { get { return _mergeSourcePhdSqlConnStrCl; } }
        public PhdSqlConnStrCl MergeTargetPhdSqlConnStrCl { get { return _mergeTargetPhdSqlConnStrCl; } }
        public string xlateCorpIdCodesDTTableName = "xlateCorpIdCodesDT";
        /// <summary>
        /// Holds at most one entry per MergeTableEnum, because AddMatchingKeys replaces an existing
        /// entry instead of adding a second one.
        /// </summary>
        private List<MergeKeysData> _mergeKeyList = new List<MergeKeysData>();

        private string sourceVersion = string.Empty;
        private string targetVersion = string.Empty;
        
        public List<int> UnmatchedCaseList = new List<int>();
        /// <summary>
        /// After StartMerge this holds the source scenario ids as text separated by a comma and a
        /// space, such as "4, 7".
        /// </summary>
        public string SourceScenarioIds = "";

		#endregion Merge Methods

		#region constructors

		public MergeCls() { }

        /// <summary>
        /// Only stores the connections, worker and project ids; no merge runs until StartMerge,
        /// which overwrites the same fields.
        /// </summary>
        public MergeCls(IPhdAdo mergeTargetIPhdAdo,  IPhdAdo mergeSourceIPhdAdo,  PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl,
                           PhdSqlConnStrCl mergeTargetPhdSqlConnStrCl, BackgroundWorker backgroundWorkerThread, MergeVM mergeVM,
                           int targetProjProjectId, int sourceProjProjectId)
        {
            _mergeSourcePhdSqlConnStrCl = mergeSourcePhdSqlConnStrCl;
            _mergeTargetPhdSqlConnStrCl = mergeTargetPhdSqlConnStrCl;
            MergeTargetIPhdAdo = mergeTargetIPhdAdo;
            MergeSourceIPhdAdo = mergeSourceIPhdAdo;
            _backgroundWorkerThread = backgroundWorkerThread;
            TargetProjProjectId = targetProjProjectId;
            SourceProjProjectId = sourceProjProjectId;
        }

        /// <summary>
        /// Clamps the percentage to the range 1..100 before reporting it. For example, 0 becomes 1
        /// and 150 becomes 100.
        /// </summary>
        public void SetReportProgress(int pct)
        {
            if (pct < 1)
            {
                pct = 1;
            }
            if (pct > 100)
            {
                pct = 100;
            }
            // Without a BackgroundWorker, no progress is reported and no error is raised.
            if (_backgroundWorkerThread != null)
            {
                _backgroundWorkerThread.ReportProgress(pct);
            }
        }

        /// <summary>
        /// Entry point of a real merge. It resets the result and the counters, stores the
        /// connections and the view models, builds SourceScenarioIds, runs MainMerge and then posts
        /// the closing messages to the log view.
        /// </summary>
        public void StartMerge(IPhdAdo mergeTargetIPhdAdo, IPhdAdo mergeSourceIPhdAdo, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl,
                            PhdSqlConnStrCl mergeTargetPhdSqlConnStrCl, BackgroundWorker backgroundWorkerThread, object mergeVM, 
                            int targetProjProjectId, int sourceProjProjectId, object showMergeLogStepViewModel)
        {
            string sComma = "";    // source.scenarioIds
            _mergeSuccess = false;
            CorpMerged = 0;
            CasesMerged = 0;
            CasesSkipped = 0;
            CasesInserted = 0;

            _mergeSourcePhdSqlConnStrCl = mergeSourcePhdSqlConnStrCl;
            _mergeTargetPhdSqlConnStrCl = mergeTargetPhdSqlConnStrCl;
            MergeTargetIPhdAdo = mergeTargetIPhdAdo;
            MergeSourceIPhdAdo = mergeSourceIPhdAdo;
            MergeViewManager = (MergeVM)mergeVM;

            // Builds the id list from the scenarios dropped in the wizard. Ids 4 and 7 give "4, 7,
            // ", TrimEnd makes that "4, 7," and the Remove call drops the final comma to leave "4,
            // 7".
            for (int i = 0;  i < MergeViewManager.MergeDroppedSourceScenarioList.Count; i++)
            {
                MergeSourceFullScenarioStruc sourceScen = MergeViewManager.MergeDroppedSourceScenarioList[i];
                SourceScenarioIds = sourceScen.CorpScenarioId.ToString();
                sComma = sComma + SourceScenarioIds + ", ";
            }
            sComma = sComma.TrimEnd();
            SourceScenarioIds = sComma.Remove(sComma.Count() - 1, 1);  // get rid of the last comma

            _backgroundWorkerThread = backgroundWorkerThread;
            // The static log view is cleared before the optional cast, so a run started without a
            // log view does not write into the view of an earlier run.
            _showMergeLogStepViewModel = null;
            if (showMergeLogStepViewModel != null)
            {
                _showMergeLogStepViewModel = (ShowMergeLogStepViewModel)showMergeLogStepViewModel;
            }

            TargetProjProjectId = targetProjProjectId;
            SourceProjProjectId = sourceProjProjectId;

            // MainMerge rethrows failures as PhdDbException. In that case control leaves
            // StartMerge here, UpdateMergeVMUI is not reached and _mergeSuccess stays false.
            _mergeSuccess = MainMerge(SourceScenarioIds, TargetProjProjectId, SourceProjProjectId, mergeSourcePhdSqlConnStrCl, mergeTargetPhdSqlConnStrCl, showMergeLogStepViewModel);
            UpdateMergeVMUI();
        }

        /// <summary>
        /// Marks the merge as done with fixed counters (10 merged, 2 skipped, 2 inserted) and
        /// refreshes the log view, without opening any database.
        /// </summary>
        public void FakeMerge(BackgroundWorker backgroundWorkerThread, object mergeVM, object showMergeLogStepViewModel)
        {
            _mergeSuccess = true;
            CasesMerged = 10;
            CasesSkipped = 2;
            CasesInserted = 2;
            _showMergeLogStepViewModel = null;
            MergeViewManager = (MergeVM)mergeVM;
            _backgroundWorkerThread = backgroundWorkerThread;
            if (showMergeLogStepViewModel != null)
            {
                _showMergeLogStepViewModel = (ShowMergeLogStepViewModel)showMergeLogStepViewModel;
            }
            UpdateMergeVMUI();
            needToDropLinkedServer = false;
        }

        /// <summary>
        /// Picks the closing title and message lines from bolCorpMergeSuccess and sMsg_CaseMerge.
        /// "Loaded" or an empty message returns early with a completed title. Any other text
        /// (including null) falls through to the block below, and that block writes something only
        /// when the corp merge failed.
        /// </summary>
        private void UpdateMergeVMUI()
        {
            // By far the Best Case for the second line of the UI when the merge is all done
            if (bolCorpMergeSuccess == true)
            {
                if (sMsg_CaseMerge == "Loaded")
                {
                    UpdateDisplayTitleAndAddMessages("Merge Completed", "Corp Data Merged Successfully.", "Case Data Merged Successfully.");
                    return;
                }
                else if (sMsg_CaseMerge == string.Empty)
                {
                    UpdateDisplayTitleAndAddMessages("Merge Completed", "Corp Data Merged Successfully.", "Case Data Merged.");
                    return;
                }
            }
            else
            {
                if (sMsg_CaseMerge == "Loaded")
                {
                    UpdateDisplayTitleAndAddMessages("Merge Completed with Error", "Corp Data Merged.", "Case Data Merged.");
                    return;
                }
                else if (sMsg_CaseMerge == string.Empty)
                {
                    UpdateDisplayTitleAndAddMessages("Merge Completed with Error", "Corp Data Merged.", "Case Data Merged.");
                    return;
                }
            }

            // Case where the merge error occurred within this class - so update the display here 
            if (bolCorpMergeSuccess == false)
            {
                string merErrorMsg = (!string.IsNullOrEmpty(sMsg_CaseMerge)) ? sMsg_CaseMerge.TrimEnd() : "Merge Error";
                UpdateDisplayTitleAndAddMessages("Merge Failed", "No Data Merged.", null);
                MergeLogger(merErrorMsg);
            }
        }

        /// <summary>
        /// These accessors return the DAL labels used by CreateSourceCurrentUserAndCurrentCase and
        /// DestroyDALs.
        /// </summary>
        public string MergeSourceDalLabel()  { return _mergeSourceDalLabel; }
        public string MergeTargetDalLabel()  { return _mergeTargetDalLabel; }

        #endregion constructors

        #region Main Merge

        /// <summary>
        /// Does the heavy lifting of the Merge.
        /// </summary>
        public bool MainMerge(string SourceScenarioIds,    int TargetProjProjectId,  int SourceProjProjectId, 
                                PhdSqlConnStrCl objPhdSqlConSource, PhdSqlConnStrCl objPhdSqlConTarget, object showMergeLogStepViewModel)
        {
            // Set when this method opens either connection itself, so the finally block closes and
            // destroys only DALs that this method opened.
            bool mergeSaveFlag = false;
            bool mergeSucceeded = false;

            // Fresh DALs are created from the connection info under the labels "Source" and
            // "Target". The finally block destroys these labels, not the DALs that were passed to
            // StartMerge.
            objPhdAdoSource = phdSqlDalCl.CreatePhdSqlDal("Source", objPhdSqlConSource);
            objPhdAdoTarget = phdSqlDalCl.CreatePhdSqlDal("Target", objPhdSqlConTarget);

            CaseEco objCaseEco = null;
            int OpenCaseScenarioOnCaseSelectionCorpScenId = -1;

            try  // this is where the work begins 
            {
                // A separate MergeCls made with the parameterless constructor is handed to the
                // case merge as objMergeCls. It carries none of this instance's connections,
                // counters or view manager.
                MergeCls Mc = new MergeCls();
                MergeCorporateDataCls McorpDaCls = new MergeCorporateDataCls();
                CaseMergeCls CaseMergeClass = new CaseMergeCls(this);

                // The flag is read from the source connection info, but the backup is taken of the
                // target database described by MergeTargetPhdSqlConnStrCl. The backup runs only
                // when CreateBackup(true) succeeds.
                if (objPhdSqlConSource.BackUpBeforeMerge)
                {
                    ChangePhoenixMessage("Backing Up Target Database");
                    var backupBackground = new backupDb(MergeTargetPhdSqlConnStrCl, "", "");
                    if (backupBackground.CreateBackup(true))
                    {
                        backupBackground.doThebackup(false);
                    }
                }

                new WorkTableCl(MergeSourceIPhdAdo, MergeCls._mergeCaseMatchTableName);

                // Server, database and credential values are copied out because the Eco Open calls
                // below take them as separate strings, and the database labels are later rewritten
                // in brackets.
                string srcSrvLabel = objPhdSqlConSource.SrvLabel;
                string srcDBLabel = objPhdSqlConSource.DataBaseLabel;
                string srcUser = objPhdSqlConSource.UserName;
                string srcPass = objPhdSqlConSource.PassW;

                string trgSrvLabel = objPhdSqlConTarget.SrvLabel;
                string trgDBLabel = objPhdSqlConTarget.DataBaseLabel;
                string trgUser = objPhdSqlConTarget.UserName;
                string trgPass = objPhdSqlConTarget.PassW;

                // The current case and scenario are read before the engine is closed, because
                // CloseCase and CloseScenario need them.
                int sourceCurrentCaseId = CurrentUser.CurrentCaseId;
                int sourceCurrentScenarioId = CurrentUser.ScenarioId;
                int iIsReadOnly = 0;

                // An engine left open by the UI is closed in the order case, scenario, engine, and
                // EcoOpen is cleared so that the finally block does not close it a second time.
                if (UserUserCl.EcoOpen == true)
                {
                    CaseEco Eco = CaseEco.Instance;
                    Eco.CloseCase(sourceCurrentCaseId, sourceCurrentScenarioId, iIsReadOnly);
                    Eco.CloseScenario(sourceCurrentScenarioId);
                    Eco.Close();
                    UserUserCl.EcoOpen = false;
                }

                PSUMode.SetSingleUser(srcDBLabel);
                PSUMode.SetSingleUser(trgDBLabel);

                // A connection that is already open is left as it is and does not set
                // mergeSaveFlag.
                if (objPhdAdoSource.State != ConnectionState.Open)
                {
                    objPhdAdoSource.openConnection();
                    mergeSaveFlag = true;
                }

                if (objPhdAdoTarget.State != ConnectionState.Open)
                {
                    objPhdAdoTarget.openConnection();
                    mergeSaveFlag = true;
                } 

                // Assumed true until DoCorpDataMerge reports failure; UpdateMergeVMUI relies on
                // this value.
                bolCorpMergeSuccess = true;   // assume this

                MergeCorporateDataCls.DropTempTables(objPhdAdoTarget);

                #region MergeCorporateData

                string selConventionCmd = "select max(CorpConventionId) from Corp.Convention";
                // The highest convention id before the merge is recorded. Later, only conventions
                // created during this merge (ids above this value) can be deleted.
                int pretrgConvMaxId = objPhdAdoTarget.ExecuterScalar<int>(selConventionCmd, CommandType.Text);

                #region Open ECO
                // will get the corp data from the source and put it into the target before case merge

                // In a merge, Target and Source need to be connected to the case eco instance.
                // The eco instance is dynamically initialized so that its open and closed inside the export processing part.
                objCaseEco = CaseEco.Instance.GetDynInstance();

                // The dynamic engine instance is tied to the SOURCE database, while the shared
                // CaseEco.Instance is opened on the TARGET below. The finally block closes the
                // first and reopens the second on the user's own database.
                if (objCaseEco.Open(srcSrvLabel, srcDBLabel, CurrentUserClass.Instance.CurrentUserName, srcUser, srcPass))  // Connects to the SOURCE DB
                {
                    // open connections to the Trg Database
                    
                    if (string.IsNullOrEmpty(trgUser)) { trgUser = ""; }
                    // Null credentials are turned into empty strings before they are passed to
                    // Open.
                    if (string.IsNullOrEmpty(trgPass)) { trgPass = ""; }

                    // Connects the TARGET database 
                    if (CaseEco.Instance.Open(trgSrvLabel, trgDBLabel, CurrentUserClass.Instance.CurrentUserName, trgUser, trgPass))
                    {
                        // The database names are wrapped for use as a prefix in three-part SQL
                        // names. For example, Prod becomes "[Prod]." so that a table can be
                        // written as [Prod].schema.table.
                        srcDBLabel = "[" + srcDBLabel + "].";
                        trgDBLabel = "[" + trgDBLabel + "].";

                        // start the corp data merge here
                        AddProcessMessage("Corp Data Merge started.");

                        // Corp data must merge first: the case merge below and the scenario lookup
                        // read the source-to-target mapping that this step writes into PhdMerge
                        // tables on the target.
                        if (McorpDaCls.DoCorpDataMerge(objPhdAdoSource, objPhdAdoTarget, objPhdSqlConSource, objPhdSqlConTarget, SourceScenarioIds, 
                                                            objCaseEco, sourceCurrentScenarioId, srcDBLabel, trgDBLabel))
                        {
                            // QuerySingleValue returns -1 when there is no row or the query fails,
                            // so a target scenario id is positive only when a mapped target
                            // scenario was found. One id is read for each source scenario.
                            List<int> newTargetScenaros = new List<int>();
                            // Each entry of a list like "4, 7" is converted with Convert.ToInt32,
                            // which accepts the space left after splitting. The result is one
                            // lookup per source scenario, in the same order.
                            foreach (string sSrcScenId in SourceScenarioIds.Split(','))
                            {
                                selConventionCmd = "select CorpScenIdTrg from PhdMerge.TempMerge_CorpScenario where CorpScenIdSrc = " + Convert.ToInt32(sSrcScenId);
                                // A source scenario with no mapped row adds -1, and the reset step
                                // below skips it.
                                newTargetScenaros.Add(QuerySingleValue(objPhdAdoTarget, selConventionCmd));
                            }
                            #region Case Merge Processing

                            AddProcessMessage("Case Data Merge started.");
                            // The case merge runs only after the corp merge has succeeded; a false
                            // result marks the target transaction as failed.
                            if (MergeCaseData(objPhdAdoSource, objPhdAdoTarget, objPhdSqlConSource, objPhdSqlConTarget, McorpDaCls, Mc,
                                          SourceScenarioIds, TargetProjProjectId, SourceProjProjectId, objCaseEco, showMergeLogStepViewModel, srcDBLabel))
                            {
                                mergeSucceeded = true;
                                // Delete unused new conventions//
                                selConventionCmd = "delete co\r\n" +
                                                    "\t\t\t                        from corp.Convention co \r\n" +
								                    "\t\t\t\t\t\t\t\t\tleft join Cases.Cases cc on cc.CorpConventionId = co.CorpConventionId\r\n" +
                                    				"\t\t\t\t\t\t\t\t\twhere cc.CorpConventionId is null and co.DoNotDelete = 0 and co.CorpConventionId > " +
                                                    pretrgConvMaxId.ToString();
                                MergeCls.NonQuery(objPhdAdoTarget, selConventionCmd);

                                // but DON'T delete unused Corp.Wells, Corp.Properties, Properties.StreamMember, etc
                                // reset dependent linked fields from SPFields tables to be safe
                                foreach (int newTargetScenaro in newTargetScenaros)
                                {
                                    if (newTargetScenaro > 0)
                                    {
                                        RunStoredProcedure(objPhdAdoTarget, "PhdMerge.resetLdDepend", newTargetScenaro.ToString());
                                    }
                                }
                                
                            } 
                            else                    // MergeCaseData returned False
                            {
                                // Clearing the message makes UpdateMergeVMUI take its
                                // empty-message branch.
                                sMsg_CaseMerge = "";
                                objPhdAdoTarget.TransactionError = true;
                                mergeSucceeded = false;
                            }

                            #endregion
                            
                        }
                        else                        // DoCorpDataMerge returned False
                        {
                            // A corp failure skips the case merge entirely and makes
                            // UpdateMergeVMUI show the error titles.
                            bolCorpMergeSuccess = false;
                            sMsg_CaseMerge = "";
                            objPhdAdoTarget.TransactionError = true;
                            mergeSucceeded = false;
                        }
                    }
                    else
                    {
                        // Reached when the target engine fails to open; the corp and case merges
                        // are skipped.
                        objPhdAdoTarget.TransactionError = true;
                        mergeSucceeded = false;
                    }
                }
                #endregion Open ECO

                #endregion MergeCorporateData

                // If the source engine fails to open, this returns false without setting
                // TransactionError on either connection.
                return mergeSucceeded;
            }   // try

            catch (Exception ex)
            {
                // Any exception is shown to the user, logged with the current sMsg_CaseMerge
                // prefixed, and marked as a transaction error on both connections before it is
                // rethrown.
                mergeSucceeded = false;
                ShowErrorMsg("There was an error merging.");
                MergeLogger(sMsg_CaseMerge + "Merge aborted.  Transaction rolled back.", ex);

                objPhdAdoSource.TransactionError = true;
                objPhdAdoTarget.TransactionError = true;
              
                // Only the message text is carried into the new PhdDbException, which StartMerge
                // lets pass to its caller.
                throw new PhdDbException(ex.Message);
            }
            
            finally
            {
                #region close everything at the end

                if (OpenCaseScenarioOnCaseSelectionCorpScenId > 0)
                {
                    CaseEco.Instance.CloseScenario(OpenCaseScenarioOnCaseSelectionCorpScenId);
                }

                // EcoOpen is true here only if some code set it during the merge, because the
                // engine was closed and the flag cleared before the merge began.
                if (UserUserCl.EcoOpen == true)
                {
                    CaseEco.Instance.Close();
                    UserUserCl.EcoOpen = false;
                }

                #region close objCaseEco

                // The dynamic source engine is closed whether or not the merge succeeded.
                if (objCaseEco != null)
                {
                    objCaseEco.Close();
                }

                // Each connection is closed and its DAL destroyed only if it is still open. The
                // references are set to null so that later code cannot use a closed DAL.
                if (mergeSaveFlag)
                {
                    objPhdAdoSource.CloseReader();
                    if (objPhdAdoSource.State != ConnectionState.Closed)
                    {
                        objPhdAdoSource.closeConnection();
                        objPhdAdoSource = null;
                        phdSqlDalCl.DestroyPhdSqlDal("Source");
                    }

                    objPhdAdoTarget.CloseReader();
                    if (objPhdAdoTarget.State != ConnectionState.Closed)
                    {
                        objPhdAdoTarget.closeConnection();
                        objPhdAdoTarget = null;
                        phdSqlDalCl.DestroyPhdSqlDal("Target");
                    }
                }                

                #endregion close objCaseEco
 
                // Destroys the "Source" DAL label again, because the block above does this only
                // when mergeSaveFlag was set.
                phdSqlDalCl.DestroyPhdSqlDal("Source");
                // Resets the source database through PSUMode.SetMultiUser, using the label from
                // MergeSourcePhdSqlConnStrCl.
                PRIVARA.PhdSql.Framework.Dal.PSUMode.SetMultiUser(MergeSourcePhdSqlConnStrCl.DataBaseLabel);

                // Setup Case Eco again - All the cases in Target have been corp merged
                PRIVARA.ViewModels.Classes.Export.CaseEcoSRC = null;

                // The shared engine is reopened on the user's own server and database; integrated
                // security passes empty credentials, and SQL logins pass the default connection's
                // user name and password.
                PhdSqlConnStrCl connectionInfo = phdSqlDalCl.GetDefaultConnStr();
                bool returnBool;
                if (connectionInfo.IntegratedSecurity)
                {
                    returnBool = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName, 
                                                        CurrentUserClass.Instance.DatabaseName, 
                                                        CurrentUserClass.Instance.CurrentUserName,
                                                        "", "");
                }
                else
                {
                    returnBool = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName,
                                                        CurrentUserClass.Instance.DatabaseName,
                                                        CurrentUserClass.Instance.CurrentUserName,
                                                        connectionInfo.UserName, connectionInfo.PassW);
                }
                if (returnBool == false)
                {
                    // A failure to reopen the engine is thrown from the finally block, after every
                    // connection above has been closed.
                    throw new SystemException("Unable to restart the Economics after Merge.");
                }
                CaseEco.Instance.OpenScenario(CurrentUserClass.Instance.ScenarioId, true);

                // update the main window after the scenario is reopened
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IMainWindow mainWindow = Application.Current.MainWindow as IMainWindow;
                    if (mainWindow != null)
                        mainWindow.RefreshAfterMerge();

                }), DispatcherPriority.Send);

                #endregion close everything at the end

            }  // finally

        } // MainMerge

        #endregion Main Merge

        private bool SetSingleUserMode()
        {
            return true;
        }

        /// <summary>
        /// Drops a table when it exists, using MergeSourceIPhdAdo. Returns false if parsing or the
        /// command throws.
        /// </summary>
        public bool DropMergeHierarchyBaseStrTable(string tableAndDBName)
        {
            bool wasClosed = false;
            bool returnValue = true;
            IPhdAdo ado = MergeSourceIPhdAdo;
            try
            {
                // parse out tableName;
                int j = tableAndDBName.IndexOf('.') + 1;
                string tableName = tableAndDBName.Substring(j);
                
                // parse out dbname
                int i = tableAndDBName.IndexOf('.', j);
                string dbName = tableAndDBName.Substring(0, i);

                int k = tableAndDBName.LastIndexOf('.');
                string tableNameOnly = tableAndDBName.Substring(k + 1);

                // The existence check queries sys.all_objects under the dbName prefix for a user
                // table (type 'U') with that bare name, and only then drops it.
                string sqlText =
                    "if (exists(select * from " + dbName + ".sys.all_objects where name = '" + tableNameOnly + "' and type = 'U')) "
                        + "begin "
                    + "drop table " + tableName + "; "
                       + "end;\r\n" ;

                ado.CmdType = System.Data.CommandType.Text;
                ado.CmdText = sqlText;
                // The connection is closed in finally only when this method opened it.
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    wasClosed = true;
                }
                ado.ExecuteNonQuery();

            } // try
            catch
            {
                returnValue = false;
            }

            finally
            {
                ado.CloseReader();
                if (wasClosed && (ado.State != System.Data.ConnectionState.Closed))
                {
                    ado.closeConnection();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Registers the match-keys object for one table. A second call with the same enum replaces
        /// the first, so lookups get the latest registration.
        /// </summary>
        public void AddMatchingKeys(MergeTableEnum mergeTableEnum, object classThatImplementsIMatchKeys)
        {
            MergeKeysData mergeKeysData = new MergeKeysData();
            mergeKeysData.mergeTableEnum = mergeTableEnum;
            mergeKeysData.iMatchKeys = classThatImplementsIMatchKeys;
            int index = _mergeKeyList.FindIndex(x => x.mergeTableEnum == mergeTableEnum);
            if (index >= 0)
                _mergeKeyList[index] = mergeKeysData;
            else
                _mergeKeyList.Add(mergeKeysData);
        }

        /// <summary>
        /// Returns the object registered for the table, or null when none was added.
        /// </summary>
        public object GetIMatchKeysObject(MergeTableEnum mergeTableEnum)
        {
            int index = _mergeKeyList.FindIndex(x => x.mergeTableEnum == mergeTableEnum);
            if (index >= 0 && index < _mergeKeyList.Count)
            {
                return _mergeKeyList[index].iMatchKeys;
            }
            else
                return null;
        }

        #region Case Merge 

        /// <summary>
        /// Reads the user's wizard choices and passes them to MergeCaseMatchingCls, which performs
        /// the case matching and merging. Any exception is logged and turned into false.
        /// </summary>
        private bool MergeCaseData(IPhdAdo objPhdAdoSource, IPhdAdo objPhdAdoTarget, PhdSqlConnStrCl objPhdSqlConSource, PhdSqlConnStrCl objPhdSqlConTarget,
                                   MergeCorporateDataCls objMergeCorporateDataCls, MergeCls objMergeCls, string sSourceScenarioIds, 
                                   int iTargetProjProjectId, int iSourceProjProjectId, 
                                   CaseEco caseEcoDynInstanceSRC, object showMergeLogStepViewModel, string sSRCServerDBName)
        {
            bool returnBool = false;
            Dictionary<string, bool> mergeOverwriteOptions = new Dictionary<string, bool>();
            List <MatchCriteriaStruc> MergeMatchCriteriaList = new List<MatchCriteriaStruc>();

            try
            {
                MergeCaseMatchingCls McClsMatchingCls = new MergeCaseMatchingCls(this);
                ChangePhoenixMessage("Merge Case Matching");

                // When AddAsNewOnNoMatch is set, source cases that match nothing are passed on for
                // insertion; the overwrite options are keyed by UI resource key, as
                // GetOverwriteFlag shows.
                bool addAsNewOnNoMatch = MergeViewManager.AddAsNewOnNoMatch;
                mergeOverwriteOptions = MergeViewManager.MergeOverwriteOptions;

                // A null criteria list from the view manager is replaced with an empty list, so
                // the matcher always receives a list.
                if (MergeViewManager.MergeMatchCriteriaList != null)
                {
                    MergeMatchCriteriaList = MergeViewManager.MergeMatchCriteriaList;
                }
                MergeMatchCriteriaList.ToString();

                returnBool = McClsMatchingCls.MergeCaseData(objPhdAdoSource, objPhdAdoTarget, objPhdSqlConSource, objPhdSqlConTarget, sSRCServerDBName,
                                objMergeCls, addAsNewOnNoMatch, mergeOverwriteOptions, sSourceScenarioIds, iTargetProjProjectId,
                                iSourceProjProjectId, MergeMatchCriteriaList, caseEcoDynInstanceSRC);

                 return returnBool;
            }
            catch (Exception ex)
            {
                MergeLogger("Error in Start_MergeCaseMatching.  ", ex);
                return false;
            } 
        }

        #endregion Case Merge 

        public void ChangePhoenixMessage(string customMessage)
        {
            if (MergeViewManager != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
                {
                    return null;
                }, null);
            }
        }

        #region DAL CONSTRUCTION/DESCTRUCTION

        /// <summary>
        /// This destroys the existing SQl DALs for the merge if it exists (This is a Per USE destruction)
        /// </summary>
        public void DestroyDALs()
        {
            // Destroy SOURCE DAL (SET by construction)
            if (!string.IsNullOrEmpty(_mergeSourceDalLabel))
            {
                // The source DAL label is a non-empty constant, so this destroy call is always
                // made.
                phdSqlDalCl.DestroyPhdSqlDal(_mergeSourceDalLabel);
            }
            MergeSourceIPhdAdo = null;


            // Destory TARGET DAL (NOT SET by construction)
            if (!string.IsNullOrEmpty(_mergeTargetDalLabel) && _mergeTargetDalLabel != phdSqlDalCl.DefaultDal)
            {
                // The target DAL is destroyed only when its label differs from the shared default
                // DAL. Both references are set to null either way.
                phdSqlDalCl.DestroyPhdSqlDal(_mergeTargetDalLabel);
            }
            MergeTargetIPhdAdo = null;
        }  // DestroyDALS

        #endregion DAL CONSTRUCTION/DESCTRUCTION

        /// <summary>
        /// bool to test the connection when running a merge from a server.
        /// </summary>
        /// <param name="connectionInfo"></param>
        /// <returns></returns>
        public bool TestConnectionSuccessInst(PhdSqlConnStrCl connectionInfo)
        {
            return TestConnectionSuccess(connectionInfo);

        }  // TestConnectionSuccessInst

        /// <summary>
        /// Builds a temporary DAL under the label "TestConnDal", tries to open it, and destroys it
        /// again. The result is true only when the connection opened.
        /// </summary>
        public static bool TestConnectionSuccess(PhdSqlConnStrCl connectionInfo)
        {
            bool returnValue = true;
            IPhdAdo tempDal = phdSqlDalCl.CreatePhdSqlDal("TestConnDal", connectionInfo);
            if (!TestConnectionSuccess(tempDal))
            {
                returnValue = false;
            }
            if (tempDal != null)
            {
                phdSqlDalCl.DestroyPhdSqlDal("TestConnDal");
            }

            return returnValue;
        }  // TestConnectionSuccess

        /// <summary>
        /// Opens and closes the connection once. A failed open shows "Error connecting to SQL
        /// database." followed by the exception text, and a null DAL shows the bare message.
        /// </summary>
        public static bool TestConnectionSuccess(IPhdAdo ado)
        {
            bool returnValue = false;
            string messageBoxText = "Error connecting to SQL database.";
            if (ado != null)
            {
                bool openflag = false;
                try
                {
                    ado.openConnection();
                    openflag = true;
                }
                catch (Exception excep)
                {
                    if (excep.Message != null)
                    {
                        messageBoxText = messageBoxText + "  " + excep.Message;
                    }
                    ShowErrorMsg(messageBoxText);
                }
                finally
                {
                    // The connection is closed and true returned only when the open succeeded, so
                    // the result reflects the open call alone.
                    if (openflag)
                    {
                        ado.closeConnection();
                        returnValue = true;
                    }
                }
            }
            else
            {
                ShowErrorMsg(messageBoxText);
            }
            return returnValue;
        }  // TestConnectionSuccess


    
        #region Check and Prepare Merge

        /// <summary>
        /// Reads the version row from both databases and requires major, minor and build to match
        /// as trimmed strings; the pre-release number is read but not compared. The out parameters
        /// hide the same-named fields, which stay unchanged.
        /// </summary>
        public bool CompareDALVersions(out string sourceVersion, out string targetVersion)
        {
            sourceVersion = string.Empty;
            targetVersion = string.Empty;
            string sourceMajorVersion = string.Empty;
            string sourceMinorVersion = string.Empty;
            string sourceBuildNumber = string.Empty;
            string sourcePreReleaseNumber = string.Empty;
            string targetMajorVersion = string.Empty;
            string targetMinorVersion = string.Empty;
            string targetBuildNumber = string.Empty;
            string targetPreReleaseNumber = string.Empty;

            bool targetReadDALSuccess = false;
            bool sourceReadDALSuccess = false;
            try
            {
                targetReadDALSuccess = ReadDALVersion(MergeTargetIPhdAdo, out targetMajorVersion,
                    out targetMinorVersion, out targetBuildNumber, out targetPreReleaseNumber);
                sourceReadDALSuccess = ReadDALVersion(MergeSourceIPhdAdo, out sourceMajorVersion,
                    out sourceMinorVersion, out sourceBuildNumber, out sourcePreReleaseNumber);
            }
            catch (Exception e)
            {
                MergeLogger("Error reading database version.  Merge cancelled.", e);
                return false;
            }

            // The pieces are joined with dots for the log, such as "4.2.17"; a failed read leaves
            // empty pieces and gives "..".
            sourceVersion = sourceMajorVersion.ToString() + "." + sourceMinorVersion.ToString() + "." +
                sourceBuildNumber.ToString();
            targetVersion = targetMajorVersion.ToString() + "." + targetMinorVersion.ToString() + "." +
                targetBuildNumber.ToString();

            // A failed read on either side, or any difference, is logged with both versions and
            // cancels the merge. For example, source 4.2.17 and target 4.2.18 differ in the build
            // number.
            if (!sourceReadDALSuccess || !targetReadDALSuccess || sourceMajorVersion != targetMajorVersion ||
                sourceMinorVersion != targetMinorVersion || sourceBuildNumber != targetBuildNumber)
            {
                MergeLogger("The merge source and target database versions do not match (Source: " + sourceVersion +
                    " Target: " + targetVersion + ").  Merge cancelled.");
                return false;
            }
            return true;
        }  // CompareDALVersions

        /// <summary>
        /// ReadDALVersion
        /// Note: this function does not rely on any instance variables so that it may be used to read
        /// the source or target DALs.
        /// </summary>
        public static bool ReadDALVersion(IPhdAdo ado, out string majorVersion, out string minorVersion, out string buildNumber, out string preReleaseNumber)
        {
            bool returnValue = true;
            majorVersion = string.Empty;
            minorVersion = string.Empty;
            buildNumber = string.Empty;
            preReleaseNumber = string.Empty;

            // Parameters are cleared first because callers reuse the same DAL for other commands.
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText =
                "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n\t\t\t\tfrom dbo.PhdVersion;";

            try
            {
                // The connection is opened unconditionally and closed in finally whatever its
                // state on entry. Only the first row is read; with no row, all four values stay
                // empty and the method still returns true.
                ado.openConnection();
                ado.ExecuteReader();
                if (ado.Read())
                {
                    majorVersion = ado.GetString(0).Trim();
                    minorVersion = ado.GetString(1).Trim();
                    buildNumber = ado.GetString(2).Trim();
                    preReleaseNumber = ado.GetString(3).Trim();
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error reading sql database version.", excep);
                returnValue = false;
            }

            finally
            {
                ado.CloseReader();
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
            return returnValue;
        }  // ReadDALVersion public static


		/// <summary>
		/// Reads the id of the first scenario whose DoNotDelete is 0 (the query has no ORDER BY).
		/// True only when that id is positive; otherwise the id is reset to 0.
		/// </summary>
		private bool GetDefaultScenario(IPhdAdo ado, PhdSqlConnStrCl mergePhdSqlConnStrCl, out int defaultScenarioId)
        {
            bool returnValue = false;
            bool wasClosed = false;
            defaultScenarioId = 0;
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText =
                @"select corpscenarioid from Corp.Scenario where donotdelete=0";
            try
            {
				// The connection is closed in finally only when this method opened it.
				if (ado.getConnection().State != ConnectionState.Open)
				{
					ado.openConnection();
					wasClosed = true;
				}
				ado.ExecuteReader();
                if (ado.Read())   // returns true if it found a record,if fails will ge to catch
                {
                    defaultScenarioId = ado.GetInt32(0);   // this is the corpscenarioId
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error finding default scenario.", excep);
                returnValue = false;
            }

            finally
            {
                ado.CloseReader();
                if (wasClosed && ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }

            }

            if (defaultScenarioId > 0)
            {
                returnValue = true;
            }
            else
            {
                defaultScenarioId = 0;
                returnValue = false;
            }

            return returnValue;
        }    // GetDefaultScenario()

        /// <summary>
        /// Asks SQL Server whether a login belongs to the SETUPADMIN server role. With SQL
        /// authentication the connection's user name is passed as a parameter; with integrated
        /// security the current login is checked.
        /// </summary>
        private bool InSetUpServerAdminRole(IPhdAdo ado, PhdSqlConnStrCl mergePhdSqlConnStrCl)
        {
            bool returnValue = false;
            int? isSetUpAdmin = null;
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            if (!mergePhdSqlConnStrCl.IntegratedSecurity)
            {
                ado.AddInputParameter<string>("setupUserName", mergePhdSqlConnStrCl.UserName);
                ado.CmdText = "select IS_SRVROLEMEMBER ('SETUPADMIN', @setupUserName)";
            }
            else
            {
                ado.CmdText = "select IS_SRVROLEMEMBER ('SETUPADMIN')";
            }
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                if (ado.Read())
                {
                    isSetUpAdmin = ado.GetInt32(0);
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error determining if user in setupadmin role.", excep);
                returnValue = false;
            }
            finally
            {
                ado.CloseReader();
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

            // isSetUpAdmin stays null when no row is read or the read throws, and null counts as
            // membership, so only an explicit 0 returns false.
            if ((isSetUpAdmin == null) || (isSetUpAdmin == 1))
            {
                returnValue = true;
            }
            return returnValue;
        }  // InSetUpServerAdminRole

        /// <summary>
        /// Registers the merge source server as a linked server on the server behind ado, together
        /// with its login mapping, so that queries can reach the source by name.
        /// </summary>
        private bool CreateLinkedSQLServers(IPhdAdo ado, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl)
        {
            // Any existing link with the same name is dropped first with errors ignored, so that
            // sp_addlinkedserver does not fail on a duplicate.
            DropLinkedServer(ado, mergeSourcePhdSqlConnStrCl, true);

            bool returnValue = true;
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.AddInputParameter<string>("linkedSrvLabel", mergeSourcePhdSqlConnStrCl.SrvLabel);
            string sharedPart = "EXEC master.dbo.sp_addlinkedserver @server=@linkedSrvLabel,"
                  + "@srvproduct='SQL Server';"
                  + "EXEC master.dbo.sp_addlinkedsrvlogin "
                  + "@rmtsrvname=@linkedSrvLabel,"
                  + "@useself=";

            // Integrated security maps logins with @useself 'True'; otherwise the source user name
            // and password are passed as remote credentials through parameters.
            if (mergeSourcePhdSqlConnStrCl.IntegratedSecurity)
            {
                ado.CmdText = sharedPart + "'True';";
            }
            else
            {
                ado.AddInputParameter<string>("linkUser", mergeSourcePhdSqlConnStrCl.UserName);
                ado.AddInputParameter<string>("linkPassword", mergeSourcePhdSqlConnStrCl.PassW);
                ado.CmdText = sharedPart
                   + "'false', "
                   + "@rmtuser=@linkUser, "
                   + "@rmtpassword=@linkPassword;";
            } // else

            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                if (ado.Read())
                {
                    int result = ado.GetInt32(0);
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error creating a linked server for the merge source.", excep);
                returnValue = false;
            }
            finally
            {
                ado.CloseReader();
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
            return returnValue;
        }  // CreateLinkedSQLServers


		/// <summary>
		/// Lists the logins mapped to the linked server named like the source server. The left join
		/// yields one row even when the server has no login mapping.
		/// </summary>
		public bool GetLinkedServerInfo(IPhdAdo ado, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl, out bool isLinked, out List<string> remoteLogins)
		{
			bool returnValue = true;
			isLinked = false;
			remoteLogins = new List<string>(10);
			ado.clearParameters();
			ado.CmdType = CommandType.Text;
			string sharedPart = "select ss.name, sl.remote_name ";
			
			ado.AddInputParameter<string>("linkedSrvLabel", mergeSourcePhdSqlConnStrCl.SrvLabel);
			ado.CmdText = sharedPart + "from master.sys.servers ss LEFT JOIN master.sys.linked_logins sl on ss.server_id = sl.server_id "
							+ "where ss.name=@linkedSrvLabel;";

			try
			{
				ado.openConnection();
				ado.ExecuteReader();
				while (ado.Read())
				{
					string name = ado.GetString(0);

					// The name is compared without case, and isLinked becomes true when any row
					// matches.
					if (string.Compare(name, mergeSourcePhdSqlConnStrCl.SrvLabel, true) == 0)
					{
						isLinked = true;
						string remoteLogin = ado.GetString(1);  // can be null
						remoteLogins.Add(remoteLogin); 
					} 
				}
			}
			catch (Exception excep)
			{
				MergeLogger("Error creating a linked server for the merge source.", excep);
				returnValue = false;
			}
			finally
			{
				ado.CloseReader();
				if (ado.State != ConnectionState.Closed)
				{
					ado.closeConnection();
				}
			}
			return returnValue;
		}  // GetLinkedServerInfo

		/// <summary>
		/// Drops the source linked server through the target DAL, but only when
		/// needToDropLinkedServer is set; otherwise returns true.
		/// </summary>
		public bool DropLinkedServer()
		{
			bool returnValue = true;
			if (needToDropLinkedServer)
			{
				returnValue = DropLinkedServer(MergeTargetIPhdAdo, MergeSourcePhdSqlConnStrCl, false);
			}
			return returnValue;
		}  // DropLinkedServer

		/// <summary>
		/// Drops the login mappings and then the server entry for the source label. A return value
		/// of 1 from either procedure, or any exception, makes the result false.
		/// </summary>
		public bool DropLinkedServer(IPhdAdo ado, PhdSqlConnStrCl mergeSourcePhdSqlConnStrCl, bool ignoreError)
		{
            bool returnValue = true;
            bool wasClosed = false;

            try
            {
                ado.clearParameters();
                ado.CmdType = CommandType.Text;

                try
                {
                    if (ado.getConnection().State != ConnectionState.Open)
                    {
                        ado.openConnection();
                        wasClosed = true;
                    }

                    // Passing null as the second argument of sp_droplinkedsrvlogin removes the
                    // mapping for all local logins of that server.
                    ado.AddInputParameter<string>("linkedSrvLabel", mergeSourcePhdSqlConnStrCl.SrvLabel);
                    ado.CmdText = "EXEC master.dbo.sp_droplinkedsrvlogin @linkedSrvLabel,null;";
                    ado.ExecuteReader();

                    if (ado.Read())
                    {
                        int result = ado.GetInt32(0);
                        if (result == 1)
                        {
                            returnValue = false;
                        }
                    }
                    ado.CloseReader();

                    // Parameters are cleared and added again because the same command object is
                    // reused for the second procedure.
                    ado.clearParameters();
                    ado.AddInputParameter<string>("linkedSrvLabel", mergeSourcePhdSqlConnStrCl.SrvLabel);
                    ado.CmdText = "EXEC master.dbo.sp_dropserver @server=@linkedSrvLabel;";
                    ado.ExecuteReader();

                    if (ado.Read())
                    {
                        int result = ado.GetInt32(0);   //  result of sp_dropserver
                        if (result == 1)
                        {
                            returnValue = false;
                        }
                    }
                }
                catch (Exception excep)
                {
                    // ignoreError only suppresses the log entry; the method still returns false.
                    if (!ignoreError)
                    {
                        MergeLogger("Error dropping a linked server for the merge source.", excep);
                    }
                    returnValue = false;
                }

                finally
                {
                    // The flag is cleared even when the drop failed, so DropLinkedServer() does
                    // not retry it.
                    needToDropLinkedServer = false;
                    ado.CloseReader();
                    if (ado.State != ConnectionState.Closed)
                    {
                        if (wasClosed)
                        {
                            ado.closeConnection();
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                // Catches errors raised outside the inner try, such as from clearParameters; these
                // are logged even when ignoreError is set.
                MergeLogger("Dropping linked server failed.", excep);
            }
            return returnValue;
		}  // DropLinkedServer

        #endregion Check and Prepare Merge

        #region Messages and Logging

        /// <summary>
        /// Will show an Error message to the user
        /// in a custom MessageBox.
        /// </summary>
        /// <param name="pMsg"></param>
        public void ShowErrorMsgInst(string pMsg)
        {
            ShowErrorMsg(pMsg);
        }  // ShowErrorMsgInst

        /// <summary>
        /// Shows an error message to the user with the "Merge Error" header.
        /// </summary>
        /// <param name="message"></param>
        public static void ShowErrorMsg(string message)
        {
            // Every merge error dialog uses the "Merge Error" header.
            ShowMessage(message, "Merge Error");

        }  // ShowErrorMsg

        public static void ShowMessage(string message, string heaader)
        {
            // The dialog is posted to the UI dispatcher without waiting, so callers on the worker
            // thread continue at once.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
            {
                DialogService.Instance.ShowMessage(message, heaader, false, null, null, PrivaraMessageBoxModes.Information, null);

                return null;
            }, null);
        }
        /// <summary>
        /// Adds one line to the process messages and leaves the title unchanged.
        /// </summary>
        public static void AddProcessMessage(string message)
        {
            UpdateDisplayTitleAndAddMessages(null, message, null);
        }

        /// <summary>
        /// Posts at Render priority. A null or empty title or message is skipped, so callers can
        /// pass null to change only part of the view.
        /// </summary>
        public static void UpdateDisplayTitleAndAddMessages(string displayTitle, string message1, string message2 = null)
        {
            if (_showMergeLogStepViewModel == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (DispatcherOperationCallback)delegate
            {
                if (!string.IsNullOrEmpty(displayTitle))
                    _showMergeLogStepViewModel.MergeProcessSuccessMessage = displayTitle;

                if (!string.IsNullOrEmpty(message1))
                    _showMergeLogStepViewModel.AddMergeProccessMessage(message1);

                if (!string.IsNullOrEmpty(message2))
                    _showMergeLogStepViewModel.AddMergeProccessMessage(message2);

                return null;
            }, null);
        }

        /// <summary>
        /// Adds one per-case log entry to the merge log view; it does nothing when no log view is
        /// set.
        /// </summary>
        public static void MergeCaseLogger(string message, string caseName, int caseId = 0)
        {
            if (_showMergeLogStepViewModel == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
            {
                _showMergeLogStepViewModel.AddMergeProcessLogAction(message, caseName, caseId);

                return null;
            }, null);
        }

        /// <summary>
        /// The exception text and one level of inner exception text are read on the calling thread,
        /// before the post. Each non-empty text is added both as a process message and as a log
        /// action.
        /// </summary>
        public static void MergeLogger(string errorMessage, Exception ex = null)
        {
            if (_showMergeLogStepViewModel == null)
                return;

            string message1 = null;
            string message2 = null;
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                    message1 = ex.Message;

                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                    message2 = ex.InnerException.Message;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate
            {
                _showMergeLogStepViewModel.AddMergeProccessMessage(errorMessage);
                _showMergeLogStepViewModel.AddMergeProcessLogAction(errorMessage, null, 0);
                if (!string.IsNullOrEmpty(message1))
                {
                    _showMergeLogStepViewModel.AddMergeProccessMessage(message1);
                    _showMergeLogStepViewModel.AddMergeProcessLogAction(message1, null, 0);
                }
                if (!string.IsNullOrEmpty(message2))
                {
                    _showMergeLogStepViewModel.AddMergeProccessMessage(message2);
                    _showMergeLogStepViewModel.AddMergeProcessLogAction(message2, null, 0);
                }

                return null;
            }, null);
        }

        public void MergeLoggerInst(string errorMessage, Exception ex = null)
        {
            MergeLogger(errorMessage, ex);
        }

        #endregion Messages and Logging

        #region ECO

        /// <summary>
        /// Builds a current-user object bound to the source DAL label and covering all cases in the
        /// project. A project id of 0 is replaced with SourceProjProjectId.
        /// </summary>
        public bool CreateSourceCurrentUserAndCurrentCase()
        {
            try
            {
                bool allCasesInProject = true;
                MergeSourceCurrentUserClass = CurrentUserClass.CreateCurrentUserClass(_mergeSourceDalLabel, allCasesInProject);
                if (MergeSourceCurrentUserClass.ProjectId == 0)
                {
                    MergeSourceCurrentUserClass.ProjectId = SourceProjProjectId;
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error creating current user and case classes.", excep);
                return false;
            }
            return true;
        }  // CreateSourceCurrentUserAndCurrentCase

        public bool OpenMergeSourceCase(int projectId, int scenarioId, int caseId)
        {
            try
            {
                // The ids are stored on the source user object before the case is loaded. A false
                // result from getCase or any exception is logged with the case and scenario ids
                // and gives false.
                MergeSourceCurrentUserClass.ScenarioId = scenarioId;
                MergeSourceCurrentUserClass.ProjectId = projectId;
                MergeSourceCurrentUserClass.CurrentCaseId = caseId;
                if (!MergeSourceCurrentCaseClass.getCase(caseId, false))
                {
                    MergeLogger("Error opening merge source caseid=" + caseId.ToString() + " scenario=" + scenarioId.ToString());
                    return false;
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error opening merge source caseid=" + caseId.ToString() + " scenario=" + scenarioId.ToString(), excep);
                return false;
            }
            return true;
        }  // OpenMergeSourceCase

        public bool GetUIThreadConnectionInfo(out PhdSqlConnStrCl phdSqlConnStrCl)
        {
            return MergeCaseEcoDynStateCls.GetUIThreadConnectionInfo(out phdSqlConnStrCl);
        }  // GetUIThreadConnectionInfo

        /// <summary>
        /// Returns false with an empty string when no source engine is set or GetModelFormula
        /// throws.
        /// </summary>
        public bool GetSourceProductFormulaString(int modelPhaseConfigProductId, out string formString)
        {
            bool returnValue = false;
            formString = string.Empty;
            if (_mergeSourceCaseEco == null)
            {
                return returnValue;
            }
            try
            {
                returnValue = _mergeSourceCaseEco.GetModelFormula(modelPhaseConfigProductId, out formString);
            }
            catch
            {
                formString = string.Empty;
                returnValue = false;
            }
            return returnValue;
        }  // GetSourceProductFormulaString

        /// <summary>
        /// Validates the formula on the target engine for the given corp product. The position
        /// value from ValidateProdFormula is discarded, and any exception gives false.
        /// </summary>
        public bool CompileTargetProductFormula(int corpProductId, string formString, out CaseProductFormula prodFormStruct)
        {
            int iPosn;
            bool returnValue = false;
            prodFormStruct = new CaseProductFormula();
            if (_mergeTargetCaseEco == null)
            {
                return returnValue;
            }
            try
            {
                returnValue = _mergeTargetCaseEco.ValidateProdFormula(corpProductId, formString, out prodFormStruct, out iPosn);
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }   // CompileTargetProductFormula

        /// <summary>
        /// True only when server and database match the current user without regard to case, and
        /// the project and scenario ids match exactly.
        /// </summary>
        public bool IsStaticCaseEcoInstance(PhdSqlConnStrCl phdSqlConnStrCl, int projId, int scenarioId)
        {
            if ((CurrentUser.ServerName.ToUpper() != phdSqlConnStrCl.SrvLabel.ToUpper()) ||
                      (CurrentUser.DatabaseName.ToUpper() != phdSqlConnStrCl.DataBaseLabel.ToUpper()) ||
                      (CurrentUser.ProjectId != projId) || (CurrentUser.ScenarioId != scenarioId))
            {
                return false;
            }
            return true;
        }  // IsStaticCaseEcoInstance

        #endregion ECO

        #region unique labels

        /// <summary>
        /// True only when a [Corp].[UniqueLabel] row exists for the label, and tableFrom then holds
        /// its trimmed TableFrom value. A miss or an error returns false.
        /// </summary>
        public bool ReadUniqueLabel(IPhdAdo ado, string testLabel, out string tableFrom)
        {
            bool returnValue = false;
            tableFrom = string.Empty;
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.AddInputParameter<string>("testLabel", testLabel);
            ado.CmdText =
                "select TableFrom\r\n\t\t\t\tfrom [Corp].[UniqueLabel] where uniqueLabel = @testLabel";
            bool wasClosed = false;

            try
            {
                if (ado.getConnection().State != ConnectionState.Open)
                {
                    ado.openConnection();
                    wasClosed = true;
                }

                ado.ExecuteReader();
                if (ado.Read())
                {
                    tableFrom = ado.GetString(0).Trim();
                    returnValue = true;
                }
            }
            catch (Exception excep)
            {
                MergeLogger("Error checking unique labels.", excep);
                returnValue = false;
            }

            finally
            {
                ado.CloseReader();
                if (wasClosed && ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
            return returnValue;
        }  // ReadUniqueLabel public

        /// <summary>
        /// A missing key, or a missing view manager, throws inside the try and gives true, so
        /// overwriting is the default.
        /// </summary>
        public bool GetOverwriteFlag(string UIResourceKey)
        {
            try
            {
                return MergeViewManager.MergeOverwriteOptions[UIResourceKey];
            }
            catch
            {
                return true;
            }
        }  // GetOverwriteFlag

        /// <summary>
        /// Makes theString unique among the target records (skipping the one at
        /// uniqueTargetUpdateIndex) and free of a database unique-label conflict, adding "_1",
        /// "_2", ... and cutting the text so it fits theCompare.MaxStringLength(). False when no
        /// such value is found.
        /// </summary>
        public bool MakeUnique<T>(IMatchKeys<T> parentMergeMatchClsObj, List<T> targetList, ICompareStrucString<T> theCompare,
                                  ref string theString, T struc, int uniqueTargetUpdateIndex = -1)
        {
            // The trimmed base is cut to the compare's maximum length before the first test; null
            // counts as the empty string.
            string baseString = (theString ?? string.Empty).Trim();
            int maxLength = theCompare.MaxStringLength();
            string candidate = baseString.Length > maxLength ? baseString.Substring(0, maxLength) : baseString;

            // The first pass tests the unsuffixed text, and later passes test "_1", "_2" and so
            // on, so at most 10000 candidates are tried before false is returned.
            for (int n = 1; n <= 10000; n++)
            {
                bool inTarget = false;
                // Every target record is compared except the one at uniqueTargetUpdateIndex, which
                // lets a record keep its own value; the default of -1 skips none.
                for (int i = 0; targetList != null && i < targetList.Count && !inTarget; i++)
                {
                    inTarget = i != uniqueTargetUpdateIndex && theCompare.CompareStrucString(targetList[i], candidate) == 0;
                }

                // The candidate is written into a copy of the structure so that the database
                // conflict check sees the record as it would be saved.
                T test = struc;
                theCompare.UpdateStruc(ref test, candidate);
                if (!inTarget && !parentMergeMatchClsObj.IsDatabaseUniqueConflict(test, out _, out _))
                {
                    theString = candidate;
                    return true;
                }

                string suffix = "_" + n.ToString();
                // The base is cut so that base plus suffix fits. With a maximum of 8 and base
                // "WellName", "_1" gives "WellNa_1"; if the suffix alone is longer than the
                // maximum, the candidate is the suffix alone.
                candidate = (baseString.Length + suffix.Length > maxLength ? baseString.Substring(0, Math.Max(0, maxLength - suffix.Length)) : baseString) + suffix;
            }
            return false;
        }

        #endregion unique labels

        #region Static methods

        /// <summary>
        /// Gets a DataSet from an input SQL query.
        /// </summary>
        /// <param name="SQL"></param>
        /// <param name="iAdo"></param>
        /// <returns></returns>
        public static DataSet GetDataSet(IPhdAdo iAdo, string SQL)
        {
            DataSet ds = new DataSet();
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter();
            // The connection must be a SqlConnection; Fill opens a closed connection and closes it
            // again afterwards.
            System.Data.SqlClient.SqlCommand cmd = ((System.Data.SqlClient.SqlConnection)iAdo.getConnection()).CreateCommand();
            cmd.CommandText = SQL;
            da.SelectCommand = cmd;
            da.Fill(ds);
            return ds;
        }

        /// <summary>
        /// Finds the target label that starts with the given label plus an underscore, taking the
        /// longest and then the highest one, and returns that label with its number increased by 1.
        /// With Well_2 and Well_10 present, the result is Well_11; with none, it is Well_1.
        /// </summary>
        private static string IncrLabel(IPhdAdo iAdo, string lab, string tab)
        {  // a version of increment label in trgLabel (CorpFunc)
            string retlab = lab;
            string trimLab = lab.Trim() + "_";
            // Opening brackets and single quotes are escaped so that the label can sit inside a
            // LIKE pattern in a quoted SQL string; [_] matches a literal underscore.
            string wildLab = lab.Replace("[", "[[]").Replace("'", "''");
            try
            {
                string qstr = $"select top 1 Label from {tab} t where t.Label like '{wildLab.Trim()}[_]%' order by len(Label) desc, Label desc";
                string labelConLi = MergeCls.QuerySingleString(iAdo, qstr).Trim();
                if (!(string.IsNullOrEmpty(labelConLi)) && (labelConLi.Length > trimLab.Length))
                {
                    // A suffix that is not a number makes Parse throw; the error is logged and the
                    // unchanged label is returned.
                    int bumpInt = Int32.Parse(labelConLi.Substring(trimLab.Length)) + 1;
                    retlab = trimLab + bumpInt.ToString();
                }
                else
                {
                    retlab = trimLab + "1";
                }
            }
            catch (Exception excep)
            {
                MergeCls.LogError("Error getting new label for " + lab + " : " + excep.Message);
            }
            return retlab;
        }

        /// <summary>
        /// Keeps only the latest error text in sMsg_CaseMerge, replacing any earlier one, and
        /// UpdateMergeVMUI reads that text.
        /// </summary>
        public static void LogError(string erstr)
        {
            sMsg_CaseMerge = erstr;
        }

        /// <summary>
        /// Turns a list of objects into a data table to write to a csv file
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static System.Data.DataTable ToDataTable<T>(List<T> items)
        {
            // Uses public instance properties only; fields are left out. Columns are added by name
            // alone, so each has the DataTable default type of string.
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {
                dataTable.Columns.Add(prop.Name);
            }
            foreach (T item in items)
            {
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to data table rows
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// Writes the table through PHDWinTextFileUtility, with an empty string as the third
        /// argument.
        /// </summary>
        private static void DataTableToCSV(string tabname, DataTable dt)
        {
            PHDWinTextFileUtility.DataTableToCSV(tabname, dt, "");
        }

        /// <summary>
        /// Runs an insert and returns the identity value it created, or -1 when scope_identity is
        /// null, not positive, or the command fails.
        /// </summary>
        static private int QueryWithIdOut(IPhdAdo iAdo, string qstr)
        {
            if (iAdo.IsReaderOpen())
            {
                iAdo.CloseReader();
            }
            // The identity assignment is appended to the same batch because scope_identity only
            // sees inserts made in the current scope.
            string fullqstr = qstr + ";\r\n set @outAutoId = scope_identity(); \r\n" +
                    @"                    if (@outAutoId is null) or (@outAutoId <= 0) begin 
                    set @outAutoId = -1;
                    end ";

            int autoid = -1;
            iAdo.clearParameters();
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            try
            {
                // The output parameter is added last, so its index is Parameters.Count - 1 both
                // when executing and when reading its value.
                iAdo.AddOutputParameter<int>("@outAutoId");
                iAdo.ExecuteNonQueryOut(fullqstr, iAdo.CmdType, iAdo.Command.Parameters.Count - 1);
                autoid = (int)((System.Data.SqlClient.SqlParameter)iAdo.Command.Parameters[iAdo.Command.Parameters.Count - 1]).Value;
            }
            catch (Exception excep)
            {
                LogError("Error in QueryWithIdOut: " + excep.Message);
                LogError(qstr);
            }
            iAdo.CloseReader();
            return autoid;
        }  // QueryWithIdOut static

        /// <summary>
        /// Does nothing for a null or blank procedure name. The parameters are passed as raw text
        /// after the name.
        /// </summary>
        public static void RunStoredProcedure(IPhdAdo iAdo, string spname, string param)
        {
            if (spname == null || spname.Trim() == "") return;
            try
            {
                string qstr = "exec " + spname + " " + param;
                MergeCls.NonQuery(iAdo, qstr);
            }
            catch (Exception excep)
            {
                LogError("Error in RunStoredProcedure when trying: " + spname + Environment.NewLine + "Exception: " + excep.Message);
            }

            iAdo.CloseReader();
        }  // RunStoredProcedure static

        /// <summary>
        /// Returns default(DateTime) when there is no row or the query fails; errors go to
        /// LogError.
        /// </summary>
        private static DateTime QuerySingleDate(IPhdAdo iAdo, string qstr)
        { 
            if (iAdo.IsReaderOpen())
            {
                iAdo.CloseReader();
            }

            DateTime retval;
            retval = default(DateTime);
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                if (iAdo.Read())
                {
                    retval = iAdo.GetDateTime(0);
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QuerySingleDate when trying: " + qstr + " GET ERROR: " + excep.ExceptionInfo(true));
            }

            iAdo.CloseReader();
            return retval;
        }

        /// <summary>
        /// Returns the first column of the first row as an int, or -1 when there is no row or the
        /// query fails. MainMerge relies on -1 to skip unmapped scenarios.
        /// </summary>
        public static int QuerySingleValue(IPhdAdo iAdo, string qstr)
        {
            if (iAdo.IsReaderOpen())
            {
                iAdo.CloseReader();
            }

            int retval = -1;
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                if (iAdo.Read())
                {
                    retval = iAdo.GetInt32(0);
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QuerySingleValue when trying: " + qstr + " GET ERROR: " + excep.ExceptionInfo(true));
            }

            iAdo.CloseReader();
            return retval;
        }

        /// <summary>
        /// Returns "" when there is no row or the query fails, so callers such as IncrLabel can
        /// call Trim on the result directly.
        /// </summary>
        public static string QuerySingleString(IPhdAdo iAdo, string qstr)
        {
            if (iAdo.IsReaderOpen())
            {
                iAdo.CloseReader();
            }

            string retval = "";
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                if (iAdo.Read())
                {
                    retval = iAdo.GetString(0);
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QuerySingleString when trying: " + qstr + " GET ERROR: " + excep.ExceptionInfo(true));
            }


            iAdo.CloseReader();
            return retval;
        }  // QuerySingleString

        /// <summary>
        /// Executes a command without returning anything, opening the connection if needed. Errors
        /// are logged with LogError rather than thrown, so callers see a failure only through
        /// sMsg_CaseMerge.
        /// </summary>
        public static void NonQuery(IPhdAdo iAdo, string qstr)
        { 
            // A null or blank command returns at once, which also ends the recursive call below.
            if (qstr == null || qstr.Trim() == "") return;
            try
            {
                if (iAdo.IsReaderOpen())
                {
                    iAdo.CloseReader();
                }
                // Only when this call opens the connection does it set the timeout to 3000 seconds
                // and run the context_info statement; the recursive call finds the connection open
                // and runs that statement directly.
                if (iAdo.State == ConnectionState.Closed)
                {
                    iAdo.openConnection();

                    string contextQstr = "set context_info 0x01010101";
                    iAdo.Command.CommandTimeout = 3000;    // 50 minutes
                    NonQuery(iAdo, contextQstr);
                }

                iAdo.clearParameters();
                iAdo.ExecuteNonQuery(qstr);
            }
            catch (Exception excep)
            {
                LogError("Error in NonQuery when trying: " + qstr + Environment.NewLine + "Exception: " + excep.Message);
            }
            iAdo.CloseReader();
        }  // NonQuery

        /// <summary>
        /// Collects the int first column of every row. On an error, the rows read so far are
        /// returned and the error is logged. Unlike the single-value helpers, it does not close an
        /// open reader first.
        /// </summary>
        public static List<int> QueryToList(IPhdAdo iAdo, string qstr)
        {
            List<int> rlist = new List<int>();
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    int buf = iAdo.GetInt32(0);
                    rlist.Add(buf);
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QueryToList when trying: " + qstr+ " ERROR: "+ excep.ExceptionInfo(true));
            }
            iAdo.CloseReader(); 
            return rlist;
        }

        /// <summary>
        /// Pairs the first two int columns of each row; an error stops reading and returns the
        /// pairs collected so far.
        /// </summary>
        public static List<PairClass> QueryToPairList(IPhdAdo iAdo, string qstr)
        {
            List<PairClass> rlist = new List<PairClass>();
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    int p1 = iAdo.GetInt32(0);
                    int p2 = iAdo.GetInt32(1);
                    rlist.Add(new PairClass(p1, p2));
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QueryToPairList when trying: " + qstr + " ERROR: " + excep.ExceptionInfo(true));
            }
            iAdo.CloseReader();
            return rlist;
        }  // QueryToPairList

        /// <summary>
        /// Collects the string first column of every row; an error stops reading and returns the
        /// strings collected so far.
        /// </summary>
        public static List<string> QueryToStringList(IPhdAdo iAdo, string qstr)
        { 
            // modelled on above one for ints
            List<string> rlist = new List<string>();
            iAdo.CmdText = qstr;
            iAdo.CmdType = CommandType.Text;
            iAdo.clearParameters();
            try
            {
                iAdo.ExecuteReader();
                while (iAdo.Read())
                {
                    string buf = iAdo.GetString(0);
                    rlist.Add(buf);
                }
            }
            catch (Exception excep)
            {
                LogError("Error in QueryToStringList when trying: " + qstr + " ERROR: " + excep.ExceptionInfo(true));
            }
            iAdo.CloseReader();
            return rlist;
        }

        /// <summary>
        /// Lists the qualifier ids linked to a scenario for one qualifier type. scenid is inserted
        /// into the query as text.
        /// </summary>
        public static List<int> GetScenQualifiersByType(IPhdAdo iAdo, int qt, string scenid)
        {
            // assumes qt is corp qual type id, scenid is target scenid
            string qstr = "select CorpQualifierId from Corp.ScenarioQualifierLink where CorpQualifierTypeId = " + qt.ToString() +
                            "and CorpScenarioId = " + scenid;

            return QueryToList(iAdo, qstr);
        }

        /// <summary>
        /// Formats ids for an SQL IN clause: [3, 8] becomes "(3,8)". An empty list gives "", not
        /// "()".
        /// </summary>
        public static string ListToString(List<int> inList)
        {
            string listOfInts = "";
            if (inList.Count > 0)
            {
                foreach (int li in inList)
                {
                    if (listOfInts == "")
                    {
                        listOfInts = "(" + li.ToString();
                    }
                    else
                    {
                        listOfInts = listOfInts + "," + li.ToString();
                    }
                }
                listOfInts += ")";
            }
            return listOfInts;
        }

        #endregion Static methods

    } // class MergeCls : IMerge
} // PRIVARA.Merge
