/*
 * Merges case data for each selected source corporate scenario into the mapped target scenario.
 * The constructor builds case match keys and registers them with the shared MergeCls under
 * MergeTableEnum.CaseCases. MergeCaseData loops over the sorted source scenario ids. For each one
 * it finds the target scenario through PhdMerge.TempMerge_CorpScenario, opens the source scenario
 * in the CaseEco engine and merges general case info first. It then loads new, existing and all
 * source/target case id pairs from PhdMerge.TempMerge_CaseSrcTrgId and hands them to the later
 * per-table steps. The static helpers copy rows with SQL that joins the source database to the
 * PhdMerge temp mapping tables, and they report through the shared static MergeCls.sMsg_CaseMerge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Utilities;
using PRIVARA.Constants;
using PRIVARA.ViewModels.MergeWizard;
using PRIVARA.Resources.Properties;
using System.Data.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// Merge coordinator passed to the constructor; the same instance receives the case match
        /// keys.
        /// </summary>
        MergeCls _mergeCls;
        /// <summary>
        /// Match keys for Cases.Cases, built from the coordinator and registered with it in the
        /// constructor.
        /// </summary>
        CaseMatchKeysClass _caseMatchKeysClass;
        /// <summary>
        /// Builds the case match keys from mergeCls and registers them before storing mergeCls, so
        /// the coordinator already holds the CaseCases keys once construction finishes.
        /// </summary>
        public MergeCaseMatchingCls(MergeCls mergeCls)
        {
            // Get Unique Case Identifying Attribute.
            _caseMatchKeysClass = new CaseMatchKeysClass(mergeCls);
            // Registration is keyed by MergeTableEnum.CaseCases, so whatever the coordinator does
            // with matching keys for that table uses this instance.
            mergeCls.AddMatchingKeys(MergeTableEnum.CaseCases, _caseMatchKeysClass);
            _mergeCls = mergeCls;
        }

        /// <summary>
        /// merge the case Attributes
        /// </summary>
        public bool MergeCaseData(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, PhdSqlConnStrCl objPhdSqlConSource, PhdSqlConnStrCl objPhdSqlConTarget,
            string sSourceServerDBName, MergeCls objMergeCls,bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string sSourceScenarioIds, 
            int iTargetProjProjectId, int iSourceProjProjectId, List<MatchCriteriaStruc> matchCriteriaGInfoIDCodeList, CaseEco caseEcoDynInstanceSRC)
        {
            // Id of the source scenario currently open in caseEcoDynInstanceSRC; -1 means none is
            // open. It is declared outside the try so its value survives across loop iterations.
            int iCorpSrcScenName = -1;
            try
            {
                #region variable(s)
                // Set from the target scenario lookup on each iteration.
                int iTRGActiveModelDeck = 0;
                // The three arrays start as one-row placeholders and are replaced on every
                // iteration by the results of the TempMerge_CaseSrcTrgId queries.
                string[,] s2DArr_NEWTmpCaseIDs = new string[1, 2];
                string[,] s2DArr_EXISTTmpCaseIDs = new string[1, 2];
                string[,] s2DArr_ALLTmpCaseIDs = new string[1, 3];

                int iTrgCorpScenId = 0;

                // Turns sSourceScenarioIds into a list of scenario id strings; each entry must
                // parse as an int, or Convert.ToInt32 below throws and the outer catch returns
                // false.
                List<string> sListSrcScenarioId = MergeCorporateDataCls.Get_ListFromString(sSourceScenarioIds);
                // Clears the shared status message so text from an earlier merge does not carry
                // into this one.
                MergeCls.sMsg_CaseMerge = "";
                #endregion
                // The sort compares strings rather than numbers, so "10" is processed before "9".
                sListSrcScenarioId.Sort();

                // sSourceServerDBName is prepended directly to schema-qualified names such as
                // "Corp.Scenario", so it has to carry its own trailing separator.
                string sSrc_CorpScenId = "", sCorpSrcScenName = "", sTRGCorpScenId = "", sSQlQuery;

                // Each iteration runs the full case merge for one source scenario. Step failures
                // inside the loop mostly just flag phdAdoTarget.TransactionError and move on to
                // the next step.
                for (int loopCorpScctr = 0; loopCorpScctr < sListSrcScenarioId.Count; loopCorpScctr++)
                {
                    sSrc_CorpScenId = sListSrcScenarioId[loopCorpScctr];
                    // Despite its name, this holds the source scenario id as an int; it drives the
                    // mapping lookup and the open and close calls on the source eco engine.
                    iTrgCorpScenId = Convert.ToInt32(sSrc_CorpScenId);

                    // Reads the source scenario's Label only for progress and log messages.
                    sCorpSrcScenName = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdoTarget, "Label", sSourceServerDBName + "Corp.Scenario", "CorpScenarioId", sSrc_CorpScenId, "Source");

                    // Maps the source scenario id to the target scenario id through the temp
                    // mapping table built earlier in the merge; for example, a row with
                    // CorpScenIdSrc 7 and CorpScenIdTrg 12 yields "12".
                    sSQlQuery = "Select CorpScenIdTrg FROM PhdMerge.TempMerge_CorpScenario where CorpScenIdSrc = " + iTrgCorpScenId;
                    sTRGCorpScenId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, sSQlQuery).ToString();
                    iTRGActiveModelDeck = Convert.ToInt32(sTRGCorpScenId);

                    // Progress messages use the source scenario label, not its id.
                    MergeCls.AddProcessMessage("Started Merging Case Data for " + sCorpSrcScenName + " Corp Scenario");
                    //Open Source Scenario
                    if (iCorpSrcScenName != -1)
                    {
                        // Closes the scenario recorded as open, so that at most one source
                        // scenario is open in the engine when the next one is opened.
                        caseEcoDynInstanceSRC.CloseScenario(iCorpSrcScenName);
                        iCorpSrcScenName = -1;
                    }
                    // Both connections are reopened if needed before any step runs; earlier steps
                    // or iterations may have left them closed.
                    if (phdAdoSource.State != ConnectionState.Open)
                    {
                        phdAdoSource.openConnection();
                    }
                    if (phdAdoTarget.State != ConnectionState.Open)
                    {
                        phdAdoTarget.openConnection();
                    }
                    // If the source scenario cannot be opened, the per-case TempMergeCase temp
                    // tables are dropped, the target is flagged with a transaction error and the
                    // whole merge returns false without processing later scenarios.
                    if (!caseEcoDynInstanceSRC.OpenScenario(iTrgCorpScenId, false))
                    {
                        MergeCls.MergeLogger("Error in Case Data Merge for " + sCorpSrcScenName + " Corp Scenario", null);
                        MergeCorporateDataCls.DropAll_TempTable(phdAdoTarget, "PhdMerge", "TempMergeCase");
                        phdAdoTarget.TransactionError = true;
                        MergeCls.sMsg_CaseMerge = "";
                        return false;
                    }
                    // Remembers the open scenario so the next iteration closes it before opening
                    // another.
                    iCorpSrcScenName = Convert.ToInt32(iTrgCorpScenId);

                    // General case info is merged before anything else, and the steps after it
                    // read their case id pairs from PhdMerge.TempMerge_CaseSrcTrgId. A failure
                    // here is one of the two step failures in the loop that stop the merge with
                    // false.
                    if (AddUpdateTRG_CaseCasesValues(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases, dictSelectedUserCaseAttbs, sSrc_CorpScenId, sTRGCorpScenId, iTargetProjProjectId, iSourceProjProjectId, matchCriteriaGInfoIDCodeList))
                    {

                    }
                    else
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_CaseCasesValues: Error merging Case Cases.", null);
                        phdAdoTarget.TransactionError = true;
                        return false;
                    }
                    MergeCls.AddProcessMessage("Case general info merged.");

                    // New cases are the rows with IsNewCaseAdded = 1. Rows with CaseCaseIdSrc = 0
                    // are excluded from all three sets.
                    sSQlQuery = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded" +
                                "  FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 1";
                    s2DArr_NEWTmpCaseIDs = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQlQuery, phdAdoTarget, "PhdMerge.TempMerge_CaseSrcTrgId");

                    // Existing cases are the pairs with IsNewCaseAdded = 0, meaning source cases
                    // matched to target cases that were already there.
                    sSQlQuery = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded" +
                                "  FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 0";
                    s2DArr_EXISTTmpCaseIDs = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQlQuery, phdAdoTarget, "PhdMerge.TempMerge_CaseSrcTrgId");

                    // The combined set holds both new and existing pairs and is passed to the
                    // steps that handle both kinds in one pass.
                    sSQlQuery = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded" +
                                "  FROM PhdMerge.TempMerge_CaseSrcTrgId where CaseCaseIdSrc <> 0";
                    s2DArr_ALLTmpCaseIDs = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQlQuery, phdAdoTarget, "PhdMerge.TempMerge_CaseSrcTrgId");

                    // From here on, a failed step logs its error and sets TransactionError but
                    // does not stop the loop, so the later steps still run for this scenario.
                    if (!Add_TRG_PRMS(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, sTRGCorpScenId,
                                bAddorSkipNewCases, dictSelectedUserCaseAttbs, s2DArr_ALLTmpCaseIDs))
                    {
                        MergeCls.MergeLogger("Add_TRG_PRMS: Error merging Case PRMS.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    else
                    {
                        MergeCls.AddProcessMessage("Case PRMS merged.");
                    }

                    if (!AddUpdateTRG_Cases_MultipliersVolume(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                          sSrc_CorpScenId, sTRGCorpScenId))
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_Cases_MultipliersVolume: Error merging volume multipliers.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    else
                    {
                        MergeCls.AddProcessMessage("Case eco options merged.");
                    }

                    //Cases_Wellbore, Cases_Completion, Cases_CompletionInterval
                    if (!AddUpdateTRG_Cases_Wellbore_Completion(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                       dictSelectedUserCaseAttbs, sSrc_CorpScenId, sTRGCorpScenId, s2DArr_ALLTmpCaseIDs))
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_CasesWellbore: Error merging Cases Wellbore.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    else
                    {
                        MergeCls.AddProcessMessage("Case wellbore/completion data merged.");
                    }


                    if (!AddUpdateTRG_GroupCaseRecompIncrementalValues(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                      dictSelectedUserCaseAttbs, iTargetProjProjectId, iSourceProjProjectId,
                                                      sSrc_CorpScenId, sTRGCorpScenId, s2DArr_ALLTmpCaseIDs))
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_GroupCaseRecompIncremValues: Error merging Group Case Recomp Incremental.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    else
                    {
                        MergeCls.AddProcessMessage("Group cases, recompletions, and incrementals merged.");
                    }


                    // Unlike the other steps, a false result here is neither logged nor flagged as
                    // a transaction error; the progress message is simply not added.
                    if (MergeCaseScenarioReport(phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases, dictSelectedUserCaseAttbs, sSrc_CorpScenId))
                    {
                        MergeCls.AddProcessMessage("Case scenario report merged.");
                    }

                    //CaseIdFiscalModels
                    if (AddUpdateTRG_CaseIdFiscalModels(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                            dictSelectedUserCaseAttbs, sSrc_CorpScenId, sTRGCorpScenId, s2DArr_NEWTmpCaseIDs, s2DArr_EXISTTmpCaseIDs))
                    {
                        MergeCls.AddProcessMessage("Case fiscal models merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_CaseIdFiscalModels: Error merging Case Fiscal Models.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    if (AddUpdateTRG_CaseIdCodeEntryValues(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                                              dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case ID codes merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_CaseIdCodeEntryValues: Error merging Case CaseId Code Entry.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    if (AddUpdateTRG_CaseGravityValues(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                                                  dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case Gravity merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("AddUpdateTRG_CaseGravityValues: Error merging Case Gravity entries.", null);
                        phdAdoTarget.TransactionError= true;
                    }

                    

                    // Start Monthly History
                    if (Add_TRG_CaseDailyHistory(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case daily history merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseDailyHistory: Error merging Case Daily History.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    // Prior history is merged only after monthly production succeeds. If monthly
                    // production fails, prior history is skipped and only the monthly production
                    // error is logged.
                    if (Add_TRG_CaseMonthlyProduction(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                    {
                        if (Add_TRG_CasePriorHisotry(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                        {
                            MergeCls.AddProcessMessage("Case monthly production history merged.");
                        }
                        else
                        {
                            MergeCls.MergeLogger("Add_TRG_CasePriorHisotry: Error merging Case Prior History.", null);
                            phdAdoTarget.TransactionError = true;
                        }
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseMonthlyProduction: Error merging Monthly Production.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    

                    if (Add_TRG_CaseOwnership(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case ownership data merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseOwnership: Error merging Case Ownership.", null);
                        phdAdoTarget.TransactionError = true;
                    }

                    if (Add_TRG_CaseInvestment(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, sTRGCorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs, s2DArr_NEWTmpCaseIDs, s2DArr_EXISTTmpCaseIDs))
                    {
                        MergeCls.AddProcessMessage("Case investment data merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseInvestment: Error merging Case Investment.", null);
                        phdAdoTarget.TransactionError = true;
                    }

                    // The deck message below is added whether or not this step succeeded.
                    if (!Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs, s2DArr_NEWTmpCaseIDs, s2DArr_EXISTTmpCaseIDs))
                    {
                        MergeCls.MergeLogger("Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck: Error merging Case ProdStream ProdStreamDeck.", null);
                        phdAdoTarget.TransactionError = true;
                    }
                    MergeCls.AddProcessMessage("Case decks (prices, expenses, shrinkage) merged.");

                    // THIS WILL ADD THE CASE OVERRIDES
                    if (Add_TRG_CaseOverrideStaticVar(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, sTRGCorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case static variable overrides merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseOverrideStaticVar: Error merging Case Override StaticVar.", null);
                        phdAdoTarget.TransactionError = true;
                    }

                    if (Add_TRG_CaseProjections(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, sTRGCorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs, s2DArr_ALLTmpCaseIDs))
                    {
                        MergeCls.AddProcessMessage("Case product projections merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseProjections: Error merging Case Projections.", null);
                        phdAdoTarget.TransactionError = true;
                    }

                    if (Add_TRG_CaseGraph(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrc_CorpScenId, sTRGCorpScenId, bAddorSkipNewCases, dictSelectedUserCaseAttbs))
                    {
                        MergeCls.AddProcessMessage("Case graph data merged.");
                    }
                    else
                    {
                        MergeCls.MergeLogger("Add_TRG_CaseGraph: Error merging Case CaseGraph.", null);
                        phdAdoTarget.TransactionError = true;
                    }

                    // The scenario is closed once all steps for it have run. iCorpSrcScenName
                    // still holds its id, so the next iteration calls CloseScenario on it again
                    // before opening the next one.
                    caseEcoDynInstanceSRC.CloseScenario(iTrgCorpScenId);
                    //Force to reset EclEco Status for All CasesType(Direct/Group)
                    sSQlQuery = @"DELETE cmp from Cases.MonthlyProduction cmp
                                        INNER JOIN Cases.Cases cc ON cc.CaseCaseId = cmp.CaseCaseId AND cc.CaseType <> 1
                                        INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON cmp.CorpScenarioId = tcs.CorpScenIdTrg AND tcs.CorpScenIdSrc = " + sSrc_CorpScenId;
                    
                    // clearParameters runs before each ad hoc statement so that parameters left on
                    // the shared command by earlier steps are not sent with it.
                    phdAdoTarget.clearParameters();phdAdoTarget.ExecuteNonQuery(sSQlQuery);

                    // Sets EcoStatus to -1 on every Cases.EclEcoStatus row of the mapped target
                    // scenario, covering all cases in it and not just merged ones.
                    sSQlQuery = @"UPDATE Cases.EclEcoStatus
                                        SET EcoStatus = -1 
                                        FROM Cases.EclEcoStatus es 
                                        INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON es.CorpScenarioId = tcs.CorpScenIdTrg AND tcs.CorpScenIdSrc = " + sSrc_CorpScenId;

                    phdAdoTarget.clearParameters();phdAdoTarget.ExecuteNonQuery(sSQlQuery);

                    // Per-scenario TempMergeCase temp tables are dropped at the end of each
                    // iteration, so the next scenario starts without them.
                    MergeCorporateDataCls.DropAll_TempTable(phdAdoTarget, "PhdMerge", "TempMergeCase");

                    MergeCls.AddProcessMessage("Case Data for " + sCorpSrcScenName + " scenario merged");
                }

                //Update QualifierWd field to Case Table field in TRG
                phdAdoTarget.clearParameters();
                // The qualifier stored procedure runs once, after all scenarios are merged, and
                // not once per scenario.
                phdAdoTarget.CmdText = "QualWd.merge_QualifierWd";
                phdAdoTarget.CmdType = CommandType.StoredProcedure;
                phdAdoTarget.ExecuteNonQuery();
                MergeCls.AddProcessMessage("Qualifiers updated.");
            }
            catch (Exception ex)
            {
                // Any exception in the loop or in the stored procedure call flags both
                // connections, clears the shared message and returns false; in that case the temp
                // table cleanup below is skipped.
                phdAdoSource.TransactionError = true;
                phdAdoTarget.TransactionError = true;
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.MergeLogger("Error in Merge Case Data.", ex);
                return false;
            }

            // Merge temp tables are dropped only on the success path.
            MergeCorporateDataCls.DropTempTables(phdAdoTarget);
            return true;
        }

        #region AddUpdateTRG_CaseIdFiscalModels
        /// <summary>
        /// Copies case fiscal model links for new and existing cases separately, passing "New" or
        /// "Existing" to Add_TRG_CaseFiscalModels. Only an exception makes it return false; the
        /// result of Add_TRG_CaseFiscalModels is not checked.
        /// </summary>
        public static bool AddUpdateTRG_CaseIdFiscalModels(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName,
                                    bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs,
                                    string sSourceScenarioId, string sTRGScenarioId, string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs)
        {
            // Returns true without doing anything when fiscal model links were not selected. The
            // key must be in the dictionary; because this lookup sits outside the try, a missing
            // key throws to the caller, and MergeCaseData's outer catch turns that into a false
            // result.
            if (!dictSelectedUserCaseAttbs[PRIVARA.Resources.Properties.UIResources.Fiscalmodellinks]) return true;
            try
            {
                // Element [0,0] is parsed as an int and a positive value is taken to mean the set
                // has rows; Convert.ToInt32 turns a null string into 0, so a null first cell skips
                // the set.
                if (Convert.ToInt32(s2DArr_NEWTmpCaseIDs[0, 0]) > 0)
                {
                    Add_TRG_CaseFiscalModels(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                dictSelectedUserCaseAttbs, sSourceScenarioId, sTRGScenarioId, s2DArr_NEWTmpCaseIDs, "New");
                }
                // Existing cases are processed after new ones, using the same call with the
                // existing-pair array.
                if (Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                {
                    Add_TRG_CaseFiscalModels(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                dictSelectedUserCaseAttbs, sSourceScenarioId, sTRGScenarioId, s2DArr_EXISTTmpCaseIDs, "Existing");
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_CaseIdFiscalModels()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_CaseIdFiscalModels().", ex);
                return false;
            }
        }
        #endregion AddUpdateTRG_CaseIdFiscalModels

        #region AddUpdateTRG_Cases_Wellbore_Completion
        /// <summary>
        /// Merges wellbore and completion values first and then completion test history, in that
        /// order. The two calls' results are not checked, so only an exception makes this return
        /// false.
        /// </summary>
        public static bool AddUpdateTRG_Cases_Wellbore_Completion(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName,
                                                           bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs,
                                                           string sCorpSrcScenId, string sTRGScenarioId, string[,] s2DArr_ALLTmpCaseIDs)
        {
            try
            {
                AddUpdateTRG_CasesWellboreCompletion_Values(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                               dictSelectedUserCaseAttbs, sCorpSrcScenId, sTRGScenarioId, s2DArr_ALLTmpCaseIDs);

                AddUpdateTRG_Cases_WBCompletion_TestHistory(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                             dictSelectedUserCaseAttbs, sCorpSrcScenId, sTRGScenarioId);

                // Overwrites the shared status message, so only the text from the latest step
                // survives.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_Cases_Wellbore_Completion()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_Cases_Wellbore_Completion().", ex);
            }
            return false;
        }
        #endregion AddUpdateTRG_Cases_Wellbore_Completion

        #region AddUpdateTRG_Cases_MultipliersVolume
        /// <summary>
        /// Thin wrapper that turns an exception from the volume multiplier merge into a false
        /// result and a log entry; otherwise it reports success.
        /// </summary>
        public static bool AddUpdateTRG_Cases_MultipliersVolume(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName,
                                                                       bool bAddorSkipNewCases,  
                                                                      string sCorpSrcScenId, string sTRGScenarioId)
        {
            try
            {
                AddUpdateTRG_Cases_MultipliersVolume_Values(phdAdoSource, phdAdoTarget, sSourceServerDBName, bAddorSkipNewCases,
                                                               sCorpSrcScenId, sTRGScenarioId);
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_Cases_MultipliersVolume_Values()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_Cases_MultipliersVolume_Values().", ex);
                return false;
            }
        }
        #endregion AddUpdateTRG_Cases_MultipliersVolume

        #region AddUpdateTRG_CaseIdCodeEntryValues
        /// <summary>
        /// Rebuilds Cases.IdCodeEntry for merged cases and then fills in missing entries. phdAdo is
        /// the target connection, and source rows are read through the sSourceServerDBName prefix.
        /// </summary>
        public static bool AddUpdateTRG_CaseIdCodeEntryValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName,
                        bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                string sql;

                // New cases (IsNewCaseAdded = 1) get their entries replaced only when
                // bAddorSkipNewCases is true. The delete and insert run as one batch. The CorpId
                // join maps source id codes to target codes, and source entries whose code has no
                // mapping row are dropped.
                if (bAddorSkipNewCases == true)
                {
                    // Get all the new Cases
                    sql = @"DELETE cide FROM Cases.IdCodeEntry cide INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cide.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1;
                        INSERT INTO Cases.IdCodeEntry(CaseCaseId, CorpIdCodeId, StringValue, DoubleValue, DateValue)
                        SELECT t.CaseCaseIdTrg, tid.CorpIdCodeTrg, StringValue, DoubleValue, DateValue FROM " + sSourceServerDBName + @"Cases.IdCodeEntry scide 
                                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scide.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1
                                        INNER JOIN PhdMerge.TempMerge_CorpId tid ON scide.CorpIdCodeId = tid.CorpIdCodeSrc;";
                    phdAdo.ExecuteNonQuery(sql);
                }

                // Entries for existing matched cases are replaced only when general info was
                // selected; otherwise their current target entries stay as they are.
                if (dictSelectedUserCaseAttbs[PRIVARA.Resources.Properties.UIResources.GeneralInfo])
                {
                    sql = @"DELETE cide FROM Cases.IdCodeEntry cide INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cide.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0;
                        INSERT INTO Cases.IdCodeEntry(CaseCaseId, CorpIdCodeId, StringValue, DoubleValue, DateValue)
                        SELECT t.CaseCaseIdTrg, tid.CorpIdCodeTrg, StringValue, DoubleValue, DateValue FROM " + sSourceServerDBName + @"Cases.IdCodeEntry scide 
                                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scide.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0
                                        INNER JOIN PhdMerge.TempMerge_CorpId tid ON scide.CorpIdCodeId = tid.CorpIdCodeSrc;";
                    phdAdo.ExecuteNonQuery(sql);
                }
                // Inserts an all-NULL entry for every pair of target case and corp id code that
                // has no entry yet. This covers every case in the target, not only merged ones.
                // For example, 3 cases and 4 codes give 12 pairs; if 10 already exist, 2 rows are
                // inserted.
                sql = @"insert into cases.IdCodeEntry (CaseCaseId, CorpIdCodeId, DateValue, DoubleValue, StringValue)
                    select cc.casecaseId, cid.corpIdCodeId, NULL, NULL, NULL
                    from cases.cases cc 
                    cross join corp.IdCodes cid
                    left join cases.IdCodeEntry cide on cc.CaseCaseId = cide.CaseCaseId and cid.CorpIdCodeId = cide.CorpIdCodeId
                    where cide.CaseIdCodeEntryId is null";
                phdAdo.ExecuteNonQuery(sql);
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_CaseIdCodeEntryValues()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_CaseIdCodeEntryValues().", ex);
                return false;
            }
        }
        #endregion AddUpdateTRG_CaseIdCodeEntryValues

        #region CaseGravityValues
        /// <summary>
        /// Copies per-product gravity values from source cases to their target cases. Unlike id
        /// codes, it does not fill in missing rows afterwards.
        /// </summary>
        public static bool AddUpdateTRG_CaseGravityValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName,
                               bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                // Gravities of new cases are replaced only when bAddorSkipNewCases is true. Source
                // product ids are mapped through TempMerge_CorpProd, and only target products with
                // TypeOf = 1 are kept, so gravities for other product types are not copied.
                if (bAddorSkipNewCases == true)
                {
                    string sql = @"DELETE cg FROM Cases.Gravity cg INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cg.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1;
                        INSERT INTO Cases.Gravity(CaseCaseId, CorpProductId, Gravity)
                        SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, scg.Gravity FROM " + sSourceServerDBName + @"Cases.Gravity scg 
                                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scg.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1
                                        INNER JOIN PhdMerge.TempMerge_CorpProd tp on scg.CorpProductId = tp.CorpProdIdSrc
										inner join corp.product cp on cp.CorpProductId = tp.CorpProdIdTrg and cp.TypeOf = 1;";
                    phdAdo.ExecuteNonQuery(sql);
                }
                // Gravities of existing cases are replaced when the monthly history attribute is
                // selected; there is no separate gravity selection.
                if (dictSelectedUserCaseAttbs[PRIVARA.Resources.Properties.UIResources.MonthlyHistory])
                {
                    string sql = @"DELETE cg FROM Cases.Gravity cg INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cg.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0;
                        INSERT INTO Cases.Gravity(CaseCaseId, CorpProductId, Gravity)
                        SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, scg.Gravity FROM " + sSourceServerDBName + @"Cases.Gravity scg 
                                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scg.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0
                                        INNER JOIN PhdMerge.TempMerge_CorpProd tp on scg.CorpProductId = tp.CorpProdIdSrc
										inner join corp.product cp on cp.CorpProductId = tp.CorpProdIdTrg and cp.TypeOf = 1;";
                    phdAdo.ExecuteNonQuery(sql);
                }
                // Reached only when no statement threw, whichever branches ran.
                MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_CaseGravityValues()." + ex;
                MergeCls.MergeLogger("Error in AddUpdateTRG_CaseGravityValues().", ex);
            }
            return false;
        }
        #endregion
    }
}
