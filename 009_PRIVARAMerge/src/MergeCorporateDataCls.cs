/*
 * Copies corporate reference data from a source database into a target database as a fixed chain
 * of steps. The source is reached through a name prefix placed in front of table names in SQL that
 * runs on the target. Each step returns a bool, and the first false logs, sets
 * MergeCls.sMsg_CaseMerge and stops the chain. Steps hand source-to-target id maps to later steps
 * through PhdMerge.TempMerge_* tables, so their order matters. Before the fiscal model merge, cash
 * templates are checked by comparing formulas through two CaseEco instances and by comparing side
 * tables. Only the templates that match go on to MergeFiscalModel.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.ViewModels;

namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        #region Merge Corporate Data

        #region Entire Phase 1 portion of Corporate Data Merge

        /// <summary>
        /// Runs steps 1 to 17 and then cleanup, in the order below: stream before product, then
        /// opening the target scenario, then the rest. sSRCServerName is used as a table-name
        /// prefix for source tables. sTRGDBName is used only in step 14. Any exception, including
        /// one rethrown by PremergeFiscalModels, lands in the catch below, which returns false.
        /// </summary>
        public bool DoCorpDataMerge(IPhdAdo objPhdAdoSource, IPhdAdo objPhdAdoTarget,
                        PhdSqlConnStrCl objPhdSqlConnStrSource, PhdSqlConnStrCl objPhdSqlConnStrTarget,
                        string sSourceScenarioIds, CaseEco caseEcoDynInstanceSRC, int iTRGScenID,
                        string sSRCServerName, string sTRGDBName)
        {
            List<int> scenIds = new List<int>();

            try
            {
                scenIds = Get_IntListFromString(sSourceScenarioIds);

                //2)Corp Stream, first: the product display rows of 1) are mapped through its stream map
                if (!MergeCorpStream(objPhdAdoTarget, sSRCServerName))
                {
                    // Each failing step is handled the same way: log it, put a short text in
                    // MergeCls.sMsg_CaseMerge for the caller, and return false, so no later step
                    // runs.
                    MergeCls.MergeLogger("MergeCorpStream: Error merging Corp Stream.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpStream()";
                    return false;
                }

                //1)Corp Product
                if (!MergeCorpProduct(objPhdAdoSource, objPhdAdoTarget, objPhdSqlConnStrSource, sSRCServerName))
                {
                    MergeCls.MergeLogger("MergeCorpProduct: Error merging Corp Product.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpProduct()";
                    return false;
                }

                #region OpenScenario
                //Open the base line scenario first. The Eco object is shared.
                if (!CaseEco.Instance.OpenScenario(iTRGScenID, true))
                {
                    // CaseEco.Instance is opened on the target scenario here because
                    // PremergeFiscalModels later reads the target-side cash formulas through this
                    // shared instance. It must therefore stay before step 10 and the premerge.
                    // This branch logs LastError but leaves sMsg_CaseMerge unchanged.
                    MergeCls.MergeLogger(CaseEco.Instance.LastError, null);
                    return false;
                }
                #endregion

                //3)Corp IdCodes
                if (!MergeCorpIdCodes(objPhdAdoTarget, sSRCServerName)) //use Contains Lookup
                {
                    MergeCls.MergeLogger("MergeCorpIdCodes: Error merging Corp IdCodes.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpIdCodes()";
                    return false;
                }

                //4)Corp Currency
                if (!MergeCorpCurrency(objPhdAdoTarget, sSRCServerName))
                {
                    MergeCls.MergeLogger("MergeCorpCurrency: Error merging Corp Currency.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpCurrency()";
                    return false;
                }

                //5)Corp FRZ
                if (!MergeCorpFRZ(objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpFRZ: Error merging Corp FRZ.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpFRZ()";
                    return false;
                }

                //This is not Phase 2 anymore!
                //6)Corp PurposeModel
                if (!MergeCorpPurposeModel(objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpPurposeModel: Error merging Corp Purpose Model.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpPurposeModel()";
                    return false;
                }

                //7)Corp ReportCategory
                if (!MergeCorpReportCategory(objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpReportCategory: Error merging Corp Report Category.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpReportCategory()";
                    return false;
                }

                //8)Corp InvestmentCategory
                if (!MergeCorpInvestmentCat(objPhdAdoSource, objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpInvestmentCat: Error merging Corp Investment Cat.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpInvestmentCat()";
                    return false;
                }

                //9)Corp ClassRsvMM
                if (!MergeCorpClassRsvMM(objPhdAdoSource, objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpClassRsvMM: Error merging Corp ClassRsvMM.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpClassRsvMM()";
                    return false;
                }

                //10)Corp.Scenario - Use & Add Contains, AreEqual Lookups
                if (!MergeCorpScenario(objPhdAdoSource, objPhdAdoTarget, sSRCServerName, objPhdSqlConnStrSource, sSourceScenarioIds)) 
                {
                    // Besides an exception, MergeCorpScenario returns false only when
                    // sSourceScenarioIds is not a single integer. For example, "12" passes but
                    // "12,13" fails.
                    MergeCls.MergeLogger("MergeCorpScenario: Error merging Corp Scenario, Label not in correct Format.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpScenario(), Label not in correct Format or Primary Label can only be Default. ";
                    return false;
                }

                int iTRGScenIDTemp = 1;
                // Opens scenario 1 on the source CaseEco instance, which PremergeFiscalModels then
                // uses to read the source cash template formulas.
                caseEcoDynInstanceSRC.OpenScenario(iTRGScenIDTemp, true);

                #region Premerge results

                // If the premerge throws, the exception is passed on and the fiscal merge does
                // not run.
                List<int> targetNotUsed = PremergeFiscalModels(objPhdAdoSource, objPhdAdoTarget, sSRCServerName, objPhdSqlConnStrSource, sSourceScenarioIds, caseEcoDynInstanceSRC);

                #endregion

                //11)Fiscal.Model
                if (!MergeFiscalModel(objPhdAdoSource, objPhdAdoTarget, caseEcoDynInstanceSRC, true, targetNotUsed))
                {
                    // targetNotUsed is the list of source template ids that passed every premerge
                    // check. It reaches the fiscal model merge as its skipTemps argument.
                    MergeCls.MergeLogger("MergeFiscalModel: Error merging Fiscal Model.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeFiscalModel()";
                    return false;
                }
                
                //12)Corp.ModelDepreciation
                if (!MergeCorpModelDepreciation(objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpModelDepreciation: Error merging Corp Model Depreciation.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpModelDepreciation()";
                    return false;
                }

                //13)Corp.PurposeInvestment
                if (!MergeCorpPurposeInvestment(objPhdAdoSource, objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpPurposeInvestment: Error merging Corp Purpose Investment.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpPurposeInvestment()";
                    return false;
                }

                //14)Remove Temp prefix from Conventions & Add PRIVARA.ContractType record
                objPhdAdoTarget.clearParameters();
                // Parameters are cleared before this so values from earlier calls are not sent.
                // Remove(Length - 1) drops the last character, so a prefix of n characters gives
                // its first n - 1. An empty string throws ArgumentOutOfRangeException and a null
                // one throws NullReferenceException, and either ends in the catch below.
                string sSRCServerNameValue = sSRCServerName.Remove((sSRCServerName.Length - 1));
                objPhdAdoTarget.AddInputParameter<string>("@inSrcDatabaseName", sSRCServerNameValue);

                var sTRGDBNameValue = sTRGDBName.Remove((sTRGDBName.Length - 1));
                objPhdAdoTarget.AddInputParameter<string>("@inDestDatabaseName", sTRGDBNameValue);
                
                // The stored procedure receives both database names and runs on the target. Its
                // result is not read, so only an exception stops the chain here.
                objPhdAdoTarget.CmdText = "phdMerge.mergeConventions";
                objPhdAdoTarget.CmdType = CommandType.StoredProcedure;
                objPhdAdoTarget.ExecuteNonQuery();

                //15)Corp.ModelPhaseConfig
                var phaseConfigMatching = new PhaseConfigMatching(objPhdSqlConnStrSource, "TempMerge_ModelPhaseConfig", "TempMerge_CorpProd", "CorpProdIdSrc", "CorpProdIdTrg");
                phaseConfigMatching.ExecutePhaseConfigMatch();

                //16)Corp.ModelDeck
                if (!MergeCorpModelDeck(objPhdAdoSource, objPhdAdoTarget, sSRCServerName)) 
                {
                    MergeCls.MergeLogger("MergeCorpModelDeck: Error merging Corp Model Deck.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpModelDeck()";
                    return false;
                }

                //17)Corp.Graphs
                if (!MergeCorpGraphs(sSRCServerName, objPhdAdoTarget)) 
                {
                    MergeCls.MergeLogger("MergeCorpGraph: Error merging Corp Graph.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpGraph()";
                    return false;
                }

                #region Merge Cleanup

                // Cleanup runs last, after every step has returned true.
                if (!MergeCorpCleanup(objPhdAdoSource, objPhdAdoTarget, sSRCServerName))
                {
                    MergeCls.MergeLogger("MergeCorpCleanup: Error.", null);
                    MergeCls.sMsg_CaseMerge = "Error in MergeCorpGraph()";
                    return false;
                }
                #endregion

                return true;

            }
            catch (Exception e)
            {
                // Only exceptions reach here, and only this path sets TransactionError on the
                // target. A step that returns false leaves the flag untouched.
                objPhdAdoTarget.TransactionError = true;
                MergeCls.sMsg_CaseMerge = "";
                // Clears the message and then replaces it with the full exception text. That text
                // is longer than the one-line messages the step branches set.
                MergeCls.sMsg_CaseMerge = "Error Merging Corporate Data." + e?.ToString();
                MergeCls.MergeLogger("DoCorpDataMerge: Error merging Corporate Data.", e);
                MergeCls.MergeLogger("Error merging Corporate Data.", e);
            }

            // Reached only after the catch, since the try block ends in return true.
            return false;
        }
        #endregion of DoCorpDataMerge

        #region Merge Corporate FRZ
        /// <summary>
        /// Copy FRZ data from Source -> Target
        /// </summary>
        private bool MergeCorpFRZ(IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                // The batch has three parts. First, source fields whose Label has no target match
                // (the right join with tcf.FieldId null) are inserted with 0 as the last column.
                // Second, TempMerge_CorpField is rebuilt as a Label-based map of target and source
                // field ids. Third, each source reservoir is inserted under its mapped target
                // field unless that field already has a reservoir with the same Label. For
                // example, source field "A" with id 7 becomes target id 12, giving map row (12,
                // 7), and source reservoir "R1" under 7 is added under 12 only if 12 has no "R1".
                string sCmdText = "insert into Corp.Fields\r\n                        select scf.Label, scf.Description, 0 from Corp.Fields tcf\r\n                        right join " + sSourceServerDBName + "Corp.Fields scf on scf.Label = tcf.Label\r\n                        where tcf.FieldId is null;\r\n\r\n                        drop table if exists PhdMerge.TempMerge_CorpField;\r\n                        create table PhdMerge.TempMerge_CorpField(TrgId int, SrcId int);\r\n\r\n                        insert into PhdMerge.TempMerge_CorpField(TrgId, SrcId)\r\n                        select tcf.FieldId as TrgId, scf.FieldId as SrcId from Corp.Fields tcf\r\n                        inner join " + sSourceServerDBName + "Corp.Fields scf on scf.Label = tcf.Label;\r\n\r\n                        insert into Corp.Reservoirs\r\n                        select tf.TrgId, scr.Label, scr.Description, 0 from " + sSourceServerDBName + "Corp.Reservoirs scr \r\n                        inner join " + sSourceServerDBName + "Corp.Fields scf on scr.FieldId = scf.FieldId \r\n                        inner join PhdMerge.TempMerge_CorpField tf on tf.SrcId = scr.FieldId\r\n                        inner join Corp.Fields tcf on tcf.FieldId = tf.TrgId\r\n                        left join Corp.Reservoirs tcr on tcr.FieldId = tf.TrgId and tcr.Label = scr.Label\r\n                        where tcr.ReservoirId is null";
                objPhdAdoTarget.ExecuteNonQuery(sCmdText);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("Error merging MergeCorpFRZ(). ", e);
            }
            return false;
        }

        #endregion  of Merge Corporate FRZ

        #region Merge Corporate PurposeModel
        /// <summary>
        /// Passes the purpose model copy to MergeCorpProductsCls.Add_CorpPurposeModel and turns any
        /// exception into a logged false.
        /// </summary>
        private bool MergeCorpPurposeModel(IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                MergeCorpProductsCls.Add_CorpPurposeModel(sSourceServerDBName, objPhdAdoTarget);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("error merging PurposeModel table.  ", e);
            }
            return false;
        }
        #endregion

        #region Merge Corporate ReportCategory
        /// <summary>
        /// Passes the report category copy to MergeCorpProductsCls.Add_CorpReportCategory and turns
        /// any exception into a logged false.
        /// </summary>
        private bool MergeCorpReportCategory(IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                MergeCorpProductsCls.Add_CorpReportCategory(sSourceServerDBName, objPhdAdoTarget);   
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("error merging CorpReportCategory table.  ", e);
            }
            return false;
        }
        #endregion

        #region Merge Corporate InvestmentCat

        /// <summary>
        /// Merge CorpInvestmentCat from source scenario's Database to the target database
        /// </summary>
        private bool MergeCorpInvestmentCat(IPhdAdo objPhdAdoSource, IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
        {
            string sCmdText = "";
            try
            {
                // Counts sysobjects rows for corp.MergeCorp_ReportCategory in the target. The
                // combined investment category and purpose investment add runs only when that
                // object exists. Add_Remaining_CorpInvstCat runs in both cases.
                sCmdText = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('[corp].[MergeCorp_ReportCategory]')";
                if (objPhdAdoTarget.ExecuterScalar<int>(sCmdText, CommandType.Text) > 0)
                {
                    MergeCorpProductsCls.Add_Corp_InvstCat_PurpInvst(sSourceServerDBName, objPhdAdoTarget);
                }
                MergeCorpProductsCls.Add_Remaining_CorpInvstCat(sSourceServerDBName, objPhdAdoSource, objPhdAdoTarget);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("Error merging MergeCorpInvestment table.  ", e);
                return false;
            }
        }

        #endregion of Merge Corporate InvestmentCat

        #region Corporate Model Depreciation
        /// <summary>
        /// Passes the model depreciation copy to MergeCorpProductsCls.Add_CorpModelDepreciation,
        /// with the same log-and-false handling as the other wrappers.
        /// </summary>
        private bool MergeCorpModelDepreciation(IPhdAdo phdAdoTrg, string sSourceServerDBName)
        {
            try
            {
                MergeCorpProductsCls.Add_CorpModelDepreciation(sSourceServerDBName, phdAdoTrg);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("Error merging ModelDepreciation table.", e);
                return false;
            }
        }
        #endregion 

        #region Merge Fiscal Model

        /// <summary>
        /// skipTemps is the list returned by PremergeFiscalModels. newModels is passed straight
        /// through to MergeFiscalModels.
        /// </summary>
        private bool MergeFiscalModel(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, CaseEco instCaseEcoSRC, bool newModels, List<int> skipTemps)
        {
            try
            {
                PRIVARA.ViewModels.Classes.Merge.MergeFiscalModels(phdAdoSource, instCaseEcoSRC, newModels, skipTemps);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("Error merging MergeFiscalModel tables.  ", e);
            }
            return false;
        }

        /// <summary>
        /// Always leaves cfDict non-null. A null eco returns false with an empty dictionary without
        /// calling anything. If GetStringForm throws, the dictionary is cleared and false is
        /// returned, so callers can read cfDict without a null check.
        /// </summary>
        public bool GetCashFormulaStrings(CaseEco eco, int modelTemplateId, out Dictionary<int,string> cfDict)
        {
            bool success = false;
            cfDict = new Dictionary<int, string>();
            if (eco == null) { return success; }
            try
            {
                success = eco.GetStringForm(modelTemplateId, out cfDict);
            }
            catch
            {
                cfDict.Clear();
                success = false;
            }
            return success;
        }
        #endregion

        #region Merge Corporate PurposeInvestment
        /// <summary>
        /// Passes the purpose investment copy to MergeCorpProductsCls.Add_CorpPurposeInvestment,
        /// with both connections, and logs and returns false on any exception.
        /// </summary>
        private bool MergeCorpPurposeInvestment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            try
            {
                MergeCorpProductsCls.Add_CorpPurposeInvestment(sSourceServerDBName, phdAdoSource, phdAdoTarget);
                return true;
            }
            catch (Exception e)
            {
                MergeCls.MergeLogger("Error merging Add_CorpPurposeInvestment table.  ", e);
            }
            return false;
        }
        #endregion

        #region Premerge Fiscal Model Checks
        // An empty list gives "(-1)", which matches no template id, so the in / not in queries
        // below stay valid when no template is left.
        private static string IdListOrNone(List<int> ids) => ids.Count > 0 ? MergeCls.ListToString(ids) : "(-1)";

        /// <summary>
        /// Builds TempMerge_ModelFiscal, which maps each source cash template with a parent to the
        /// target template of the same Label. It then removes the templates that have no match,
        /// differing formulas, differing side data, or a parent that did not survive. It returns
        /// the surviving source ids, and the map table keeps only their rows. Target formulas come
        /// from CaseEco.Instance and source formulas from ecoSrc.
        /// </summary>
        private List<int> PremergeFiscalModels(IPhdAdo phdAdoSource, IPhdAdo phdAdoTrg, string sSourceServerDBName, PhdSqlConnStrCl objPhdSqlConSource, string sSourceScenarioIds, CaseEco ecoSrc)
        {
            List<int> result = new List<int>();
            try
            {
                // No drop comes before this create, so if PhdMerge.TempMerge_ModelFiscal is still
                // there from an earlier run, the create throws. The catch below logs and rethrows
                // it. The primary key on the source id allows one target per source
                // template, which is why the insert below groups by source id and takes min().
                string sql = "create table PhdMerge.TempMerge_ModelFiscal(trgModelCashTemplateId int not null, srcModelCashTemplateId int not null primary key(srcModelCashTemplateId));";
                MergeCls.NonQuery(phdAdoTrg, sql);

                //Get list of Templates
                sql = "SELECT ModelCashTemplateId from " + sSourceServerDBName + "Model.CashTemplate where ParentId > 0";
                // Only templates with ParentId > 0 are candidates. Templates with ParentId below 1
                // are used only in the parent test further down.
                List<int> templateIds = MergeCls.QueryToList(phdAdoSource, sql);
                string idList = IdListOrNone(templateIds);

                //Get Target TemplateIds
                sql = "insert into PhdMerge.TempMerge_ModelFiscal " +                
                    " select min(mct.ModelCashTemplateId),smct.ModelCashTemplateId from " +
                    sSourceServerDBName + "Model.CashTemplate smct inner join Model.CashTemplate mct " +
                    "on mct.Label = smct.Label where smct.ModelCashTemplateId in " + idList + " group by smct.ModelCashTemplateId";
                // When several target templates share a source template's Label, min() keeps the
                // lowest target id. For example, source 5 labelled "X" and targets 10 and 14
                // labelled "X" give the single row (10, 5), which the primary key requires.
                MergeCls.NonQuery(phdAdoTrg, sql);

                //Temp template list
                List<int> tempList = new List<int>();

                //loop through each template to compare data
                foreach (int templ in templateIds)
                {

                    bool equal = false;
                    //get source target template id
                    sql = "select trgModelCashTemplateId from PhdMerge.TempMerge_ModelFiscal where srcModelCashTemplateId = " + templ.ToString();
                    // A negative result is treated as "no target template with this Label". Such a
                    // template is set aside without any formula comparison.
                    int trgTemplId = MergeCls.QuerySingleValue(phdAdoTrg, sql);

                    if (templ > 0 && trgTemplId < 0)
                    {
                        //add to list and continue
                        tempList.Add(templ);
                        continue;
                    }

                    #region Formulas
                    // dict holds the target formulas with trimmed values. If reading them fails,
                    // dict stays empty.
                    Dictionary<int, string> targetCashTemplateFormulas;
                    Dictionary<int, string> dict = new Dictionary<int, string>();
                    Dictionary<int, string> dict2;

                    //Put database side formulas in Dictionary for further comparison
                    if (GetCashFormulaStrings(CaseEco.Instance, trgTemplId, out targetCashTemplateFormulas))
                    {
                        foreach (KeyValuePair<int, string> kv in targetCashTemplateFormulas)
                        {
                            dict.Add(kv.Key, kv.Value.Trim());
                        }
                    }

                    //Get all cashtemplate formulas for source template
                    if (GetCashFormulaStrings(ecoSrc, templ, out dict2) && dict2.Count == dict.Count)
                    {
                        // equal starts true only when the source formulas were read and both sides
                        // have the same number of entries. Two successfully read empty sets
                        // therefore count as equal. Each source key is a source product id and is
                        // translated through TempMerge_CorpProd to the target id. The pair (target
                        // id, trimmed formula) must then be present in dict exactly. For example,
                        // source {3: "a+b "} with the map 3→8 matches target {8: "a+b"}.
                        equal = true;  

                        foreach (KeyValuePair<int,string> kv in dict2)
                        {                            
                            kv.ToString();

                            //Get operand from corpprodidlookup
                            sql = "select CorpProdIdTrg from PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + kv.Key.ToString();
                            int operand = MergeCls.QuerySingleValue(phdAdoTrg, sql);
                            KeyValuePair<int, string> kv2 = new KeyValuePair<int, string>(operand, kv.Value.Trim());

                            //Check end result for matching
                            if (!dict.Contains(kv2))
                            {
                                equal = false;
                                break;
                            }
                        }
                    }

                    // Unequal templates are collected in tempList rather than removed here,
                    // because templateIds is being enumerated by the foreach.
                    if (!equal)
                    {
                        //add to list. Will be removed from target used list later
                        tempList.Add(templ);
                        continue;
                        //end formula checks
                    }
                     #endregion
                }

                //remove all temp, not defined in this scenario or mismatching templates from list
                foreach (int temp in tempList)
                {
                    // Each id appears once in templateIds because it came from a primary key
                    // column, so Remove drops the only occurrence.
                    templateIds.Remove(temp);
                }

                //Get new list
                idList = IdListOrNone(templateIds);

                //Remove temp ids from mapping list
                sql = "delete from PhdMerge.TempMerge_ModelFiscal where srcModelCashTemplateId not in " + idList;
                // Map rows for the rejected templates are deleted before CompareFiscSideData runs,
                // because those side checks read only the rows left in TempMerge_ModelFiscal.
                MergeCls.NonQuery(phdAdoTrg, sql);

                //Run other checks not in bulk
                tempList = CompareFiscSideData(phdAdoTrg, sSourceServerDBName);
                foreach (int temp in tempList)
                {
                    templateIds.Remove(temp);
                }

                //Cleanup list & mapping from target based on comparison
                idList = IdListOrNone(templateIds);
                // Runs on the source connection. It keeps a template only if its parent is still
                // in the list or its parent is a top-level template (ParentId < 1). For example,
                // if template 4 with a top-level parent was rejected, its child 5 (ParentId 4)
                // drops out here as well.
                sql = "select ModelCashTemplateId from Model.CashTemplate where ModelCashTemplateId in " + idList + " and(ParentId in" + idList + " or ParentId in (select ModelCashTemplateId from Model.CashTemplate  where ParentId < 1))";
                templateIds = MergeCls.QueryToList(phdAdoSource, sql);

                //Remove temp ids from mapping list
                idList = IdListOrNone(templateIds);
                // Brings the map table in line with the final list, so MergeFiscalModel and later
                // steps see only the accepted pairs.
                sql = "delete from PhdMerge.TempMerge_ModelFiscal where srcModelCashTemplateId not in " + idList;
                MergeCls.NonQuery(phdAdoTrg, sql);

                //create copy of list
                result = templateIds.Copy();
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows, so DoCorpDataMerge's catch sets TransactionError
                // and returns false. The fiscal merge then never runs.
                MergeCls.LogError("Error in PremergeFiscalModels: " + ex.Message);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns source template ids from TempMerge_ModelFiscal whose balance pools, tranche
        /// segments or statistical variable deck segments differ from those of their mapped target
        /// template. Each id is listed once. Comparison goes from source to target only, so extra
        /// rows that exist only in the target are not flagged.
        /// </summary>
        private List<int> CompareFiscSideData(IPhdAdo phdAdoTrg, string sSourceServerDBName)
        {
            #region Overview
            //check threshold - value, mmpv - cv
            //run after formula comparison. sourceformula to db formula
            #endregion

            //List to compare templates by
            List<int> deleteList = new List<int>();

            #region Balance Pool Comparisons
            //compare balance pool info for matching cashtemplates
            string sql = "select distinct(mm.srcModelCashTemplateId) from PhdMerge.TempMerge_ModelFiscal mm " +
                "inner join " + sSourceServerDBName + "Model.BalancePool sbp on sbp.ModelCashTemplateId = mm.srcModelCashTemplateId " +
                "left outer join Model.BalancePool tbp on tbp.ModelCashTemplateId = MM.trgModelCashTemplateId AND tbp.Label = sbp.Label " +
                "where ISNULL(tbp.MonthsPerPeriod,-1) != sbp.MonthsPerPeriod " +
                "or ISNULL(tbp.NumberOfPeriods,-1) != sbp.NumberOfPeriods";

            // Pools are matched by Label under the mapped target template. A missing target pool
            // reads as -1 through ISNULL, so any source MonthsPerPeriod or NumberOfPeriods other
            // than -1 counts as a difference.
            List<int> tempList = MergeCls.QueryToList(phdAdoTrg, sql);

            foreach (int temp in tempList)
            {
                if (!deleteList.Contains(temp))
                {
                    deleteList.Add(temp);
                }
            }
            #endregion

            #region Tranche Comparisons
            //Compare Tranche information
            sql = "select distinct(mm.srcModelCashTemplateId) from PhdMerge.TempMerge_ModelFiscal mm " +
                "inner join " + sSourceServerDBName + "Model.Tranche ss on ss.ModelCashTemplateId = mm.srcModelCashTemplateId " +
                "inner join " + sSourceServerDBName + "Model.TrancheSegment sts on sts.ModelTrancheId = ss.ModelTrancheId " +
                "left outer join Model.Tranche tt on tt.ModelCashTemplateId = MM.trgModelCashTemplateId " +
                "AND tt.Label = ss.Label left outer join Model.TrancheSegment tts on tts.ModelTrancheId = tt.ModelTrancheId and tts.Sequence = sts.Sequence " +
                "where ISNULL(tts.Threshold,-1) != sts.Threshold or round(ISNULL(tts.Value,-1),8) <> round(sts.Value,8)";

            // Tranches are matched by Label and their segments by Sequence. Values are compared
            // after rounding to 8 decimal places, so 0.123456789 and 0.123456791 both become
            // 0.12345679 and are treated as equal.
            tempList = MergeCls.QueryToList(phdAdoTrg, sql);

            foreach (int temp in tempList)
            {
                if (!deleteList.Contains(temp))
                {
                    deleteList.Add(temp);
                }
            }
            #endregion

            #region Statistical Variables Comparison
            sql = "select distinct(mm.srcModelCashTemplateId) from PhdMerge.TempMerge_ModelFiscal mm " +
                "inner join " + sSourceServerDBName + "Cases.MM_TemplateStatVar ss on ss.ModelCashTemplateId = mm.srcModelCashTemplateId " +
                "inner join " + sSourceServerDBName + "Corp.StaticVariable ssv on ssv.CorpStaticVariableId = ss.CorpStaticVariableId " +
                "inner join " + sSourceServerDBName + "Model.DeckSegment sts on sts.ModelDeckId = ss.ModelDeckId " +
                "left outer join Cases.MM_TemplateStatVar tt on tt.ModelCashTemplateId = MM.trgModelCashTemplateId " +
                "inner join Corp.StaticVariable tsv on tsv.CorpStaticVariableId = tt.CorpStaticVariableId and tsv.Label = ssv.Label " +
                "inner join Model.DeckSegment tts on tts.ModelDeckId = tt.ModelDeckId and tts.Sequence = sts.Sequence " +
                "where round(ISNULL(tts.SegmentValue,-1),8) <> round(sts.SegmentValue,8)";

            // The inner joins on the target static variable and the target deck segment keep only
            // pairs where the target has a same-Label static variable and a same-Sequence segment.
            // Only those pairs have their SegmentValue compared, again rounded to 8 decimals.
            tempList = MergeCls.QueryToList(phdAdoTrg, sql);

            foreach (int temp in tempList)
            {
                if (!deleteList.Contains(temp))
                {
                    deleteList.Add(temp);
                }
            }
            #endregion

            // The union of the three result sets, with duplicates skipped through the Contains
            // checks.
            return deleteList;
        }
        #endregion

        #region Merge Corporate Scenario
        /// <summary>
        /// Sets up the qualifier map and then either adds the source scenario to the target or maps
        /// it onto an existing target scenario with the same Label. The result is recorded in
        /// TempMerge_CorpScenario.
        /// </summary>
        private bool MergeCorpScenario(IPhdAdo phdAdoSource, IPhdAdo phdAdoTrg, string sSourceServerDBName, PhdSqlConnStrCl objPhdSqlConSource, string sSourceScenarioIds)
        {
            try
            {
                #region 10.1)Add Temp QualifierId Lookup Table
                // Runs before the qualifier map below is built, with the same prefix and scenario
                // id string.
                Add_CorpMergeQualifier(sSourceServerDBName, phdAdoTrg, sSourceScenarioIds);
                #endregion

                #region 10.2)Create Temp QualifierId Lookup Table (Copy from real table)
                string sCmdText = "DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpQualifier;" +
                "\r\n                    CREATE TABLE PhdMerge.TempMerge_CorpQualifier" +
                "\r\n                    (   SrcQualifierId int not null," +
                "\r\n                        TrgQualifierId int not null PRIMARY KEY(SrcQualifierId)" +
                "\r\n                    );" +
                "\r\n                    INSERT INTO PhdMerge.TempMerge_CorpQualifier(SrcQualifierId, TrgQualifierId)" +
                "\r\n                    SELECT scq.CorpQualifierId AS SrcQualifierId, tcq.CorpQualifierId AS TrgQualifierId" +
                "\r\n                    FROM " + sSourceServerDBName + "Corp.Qualifier scq" +
                "\r\n                    INNER JOIN Corp.Qualifier tcq" +
                "\r\n                    ON scq.Label = tcq.Label; ";
                // The map is rebuilt by Label on every call. Because of the primary key on
                // SrcQualifierId, a source Label that matches two target qualifiers makes the
                // insert fail. The step then ends in the catch with false.
                phdAdoTrg.ExecuteNonQuery(sCmdText);
                #endregion

                #region 10.3)Merge the Data

                int iSourceScenarioId;
                // The scenario id is placed directly into the SQL below, so only a value that
                // parses as a single integer is accepted.
                if (!int.TryParse(sSourceScenarioIds, out iSourceScenarioId))
                {
                    MergeCls.MergeLogger("Error merging MergeCorpScenario table. Invalid source scenario id.", null);
                    return false;
                }

                // Labels are compared after removing "(Default)" and trimming, so "Base (Default)"
                // and "Base" are the same scenario. If no target scenario has that label, the
                // batch inserts one, takes its id from SCOPE_IDENTITY, and copies qualifier links
                // through the qualifier map. Links without a map row are left out. It then records
                // a map row with IsNewScenLblAdded = 1, copies the Hurdles, and updates the
                // existing ScenarioSettings rows of matching target scenarios from the source
                // settings. Otherwise it only records a map row with flag 0 pointing to the
                // existing scenario.
                sCmdText = "DECLARE @trgScenarioId int; " +
                            "\r\n DECLARE @trgScenarioLabel nchar(60);" +
                            "\r\n DECLARE @inScenarioId int = " + iSourceScenarioId.ToString() +
                            "\r\n SELECT @trgScenarioLabel = LTRIM(RTRIM(REPLACE(scs.Label, '(Default)', '')))" +
                            "\r\n FROM " + sSourceServerDBName + "Corp.Scenario scs" +
                            "\r\n WHERE scs.CorpScenarioId = @inScenarioId" +
                            "\r\n DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpScenario;" +
                            "\r\n CREATE TABLE PhdMerge.TempMerge_CorpScenario (CorpScenIdSrc int, CorpScenIdTrg int, IsNewScenLblAdded int);" +
                            "\r\n IF NOT EXISTS (SELECT cs.CorpScenarioId FROM Corp.Scenario cs " +
                            "   INNER JOIN " + sSourceServerDBName + "Corp.Scenario scs ON LTRIM(RTRIM(REPLACE(cs.Label, '(Default)', ''))) = @trgScenarioLabel AND scs.CorpScenarioId = @inScenarioId)" +
                            "   BEGIN " +
                            "       INSERT Corp.Scenario (Label, Abbr, DoNotDelete)" +
                            "       SELECT @trgScenarioLabel, scs.Abbr, 0" +
                            "       FROM " + sSourceServerDBName + "Corp.Scenario scs" +
                            "       WHERE NOT EXISTS (SELECT CorpScenarioId FROM Corp.Scenario cs WHERE LTRIM(RTRIM(REPLACE(cs.Label, '(Default)', ''))) = @trgScenarioLabel) " +
							"\r\n	AND scs.CorpScenarioId = @inScenarioId" +
                            "\r\n       SET @trgScenarioId = SCOPE_IDENTITY() " +
                            "\r\n       INSERT INTO Corp.ScenarioQualifierLink (CorpScenarioId, CorpQualifierTypeId, QualifierSequence, CorpQualifierId)" +
                            "\r\n       SELECT @trgScenarioId, scsql.CorpQualifierTypeId, scsql.QualifierSequence, tcq.TrgQualifierId" +
                            "\r\n       FROM  " + sSourceServerDBName + "Corp.ScenarioQualifierLink scsql" +
                            "\r\n       INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON scsql.CorpQualifierId = tcq.SrcQualifierId " +
                            " AND scsql.CorpScenarioId = @inScenarioId" +


                            "\r\n       INSERT INTO PhdMerge.TempMerge_CorpScenario (CorpScenIdSrc, CorpScenIdTrg, IsNewScenLblAdded)" +
                            "\r\n       SELECT @inScenarioId, cs.CorpScenarioId, 1" +
                            "\r\n       FROM Corp.Scenario cs" +
                            "\r\n       INNER JOIN " + sSourceServerDBName + "Corp.Scenario scs ON LTRIM(RTRIM(REPLACE(cs.Label, '(Default)', ''))) = @trgScenarioLabel AND scs.CorpScenarioId = @inScenarioId" +

                            "\r\n       --03/16/2023 Adding Hurdles for the new Corp Scenario " +
                            "     \r\n INSERT Corp.Hurdles(ScenarioId,HurdleTypeId,Value) " +
	                        "\r\n SELECT @trgScenarioId, SCH.HurdleTypeId, SCH.Value FROM " + sSourceServerDBName + "Corp.Hurdles SCH " +
                            "\r\n WHERE SCH.ScenarioId = @inScenarioId " +

                            "\r\n       --09/26/2023 Updating Corp.ScenarioSettings at the end" +
                            "\r\n       UPDATE css" +
                            "\r\n       SET css.ReportDate=scss.ReportDate, css.ReportingPeriod=scss.ReportingPeriod, css.StartOfPeriod=scss.StartOfPeriod, css.MaxEcoYears=scss.MaxEcoYears, " +
                            "\r\n            css.PrimaryDiscount=scss.PrimaryDiscount, css.DiscountDate=scss.DiscountDate, css.DiscountingMethod=scss.DiscountingMethod, " +
                            "\r\n            css.DiscountsPerYear=scss.DiscountsPerYear, css.CashAccrual=scss.CashAccrual, css.ScenarioNotes=scss.ScenarioNotes, css.ReportNotes=scss.ReportNotes, " +
                            "\r\n            css.InflationModelId=scss.InflationModelId" +
                            "\r\n        FROM Corp.ScenarioSettings css" +
                            "\r\n        INNER JOIN Corp.Scenario cs ON css.CorpScenarioId = cs.CorpScenarioId" +
                            "\r\n        INNER JOIN " + sSourceServerDBName + "Corp.Scenario scs ON @trgScenarioLabel = LTRIM(RTRIM(REPLACE(cs.Label, '(Default)', '')))" +
                            "\r\n        INNER JOIN " + sSourceServerDBName + "Corp.ScenarioSettings scss ON scs.CorpScenarioId = scss.CorpScenarioId" +
							"\r\n		WHERE scss.CorpScenarioId = @inScenarioId " +
                            "\r\n		    " +
                            "   END " +
                            "\r\n ELSE " +
                            "\r\n   INSERT INTO PhdMerge.TempMerge_CorpScenario (CorpScenIdSrc, CorpScenIdTrg, IsNewScenLblAdded)" +
                            "\r\n   SELECT @inScenarioId, cs.CorpScenarioId, 0" +
                            "\r\n   FROM Corp.Scenario cs" +
                            "\r\n   INNER JOIN " + sSourceServerDBName + "Corp.Scenario scs ON LTRIM(RTRIM(REPLACE(cs.Label, '(Default)', ''))) = @trgScenarioLabel AND scs.CorpScenarioId = @inScenarioId;";

                // The whole batch runs as one command on the target. A SQL error inside it
                // surfaces as an exception and the step returns false.
                phdAdoTrg.ExecuteNonQuery(sCmdText);

                #endregion 10.3 Merge the Data

                return true;
            }
            catch (Exception e)
            {
                // The full exception text goes into the log message, and the exception itself is
                // passed as well.
                MergeCls.MergeLogger("Error merging MergeCorpScenario table." + e?.ToString(), e);
            }
            return false;
        }
        #endregion

        #endregion of Merge Corporate Data
    }
}
