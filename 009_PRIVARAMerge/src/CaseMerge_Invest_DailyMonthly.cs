/*
 * Copies per-case investments, daily history, monthly production and prior history from a source
 * database into the target database during a case merge. Each method builds T-SQL that reads
 * source tables through the sSourceServerDBName prefix. It maps source ids to target ids through
 * the PhdMerge tables TempMerge_CaseSrcTrgId for cases, TempMergeCorp_CorpProd for products and
 * TempMerge_CorpQualifier for qualifiers, so those tables must be filled before any method here
 * runs. The IsNewCaseAdded flag separates cases the merge created from existing target cases, and
 * the caller's flags choose which group is rewritten. The Add_ methods return false on failure
 * after storing the error text in the static MergeCls.sMsg_CaseMerge and logging it;
 * ExecCaseInvestments throws instead and leaves reporting to its caller.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Holds only the MergeCls given to the constructor; the methods share no other state and send
    /// all their SQL through the target IPhdAdo they receive.
    /// </summary>
    public class CaseMerge_Invest_DailyMonthly
    {
        /// <summary>
        /// Set once by the constructor; the methods report errors through MergeCls static members,
        /// not through this instance.
        /// </summary>
        MergeCls _mergeCls;
        public CaseMerge_Invest_DailyMonthly(MergeCls mergeCls)
        {
            this._mergeCls = mergeCls;
        }

        #region public methods

        /// <summary>
        /// This method will insert source database Investment to target database Investment
        /// </summary>      
        public bool Add_TRG_CaseInvestment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSRCScenarioId, string sTRGScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs)
        {
            // Passed to ExecCaseInvestments. When it is 0, existing cases keep their target
            // investments and only new cases are copied.
            int isDel_ExistInvest = 1;
            try
            {
                // Cleared first so a message left by an earlier merge step does not remain after a
                // successful run.
                MergeCls.sMsg_CaseMerge = "";
                if (bAddorSkipNewCases == true)
                {
                    bool bInvestSel;
                    // TryGetValue keeps a missing Investments key from throwing on this path: a
                    // missing key and a false value both give 0.
                    isDel_ExistInvest = (dictSelectedUserCaseAttbs.TryGetValue(UIResources.Investments, out bInvestSel) && bInvestSel) ? 1 : 0;
                    // The [0, 0] cell is parsed as a count; Convert.ToInt32 gives 0 for a null
                    // string and throws FormatException for non-numeric text, which the catch
                    // below turns into a false result.
                    if (Convert.ToInt32(s2DArr_NEWTmpCaseIDs[0, 0]) > 0)
                    {
                        // With new cases enabled, the investments block runs once if either count
                        // is positive. Existing cases' investments are replaced only when the
                        // Investments attribute is selected.
                        this.ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, isDel_ExistInvest);
                    }
                    else if (Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                    {
                        // Example: 0 new and 3 existing cases with Investments unselected gives
                        // isDel_ExistInvest 0, so the delete is skipped and the cursor copies rows
                        // for new cases only.
                        this.ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, isDel_ExistInvest);
                    }
                }
                else
                {
                    // This path uses the indexer, so a missing Investments key throws
                    // KeyNotFoundException and the method returns false; isDel_ExistInvest keeps
                    // its initial 1 here.
                    if (dictSelectedUserCaseAttbs[UIResources.Investments] == true && Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                    {
                        this.ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, isDel_ExistInvest);
                    }
                }
                // Also returned when neither count is positive and no SQL was sent.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // Concatenating ex gives its full text, including the inner SQL error wrapped by
                // ExecCaseInvestments.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseInvestment()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseInvestment().", ex);
            }
            // Reached only through the catch block.
            return false;
        }
        /// <summary>
        /// This method deletes the target investments of existing cases and copies the source investments to the target
        /// </summary>
        public void ExecCaseInvestments(IPhdAdo phdAdoTarget, string sSRCServerDBName, string sSRCScenarioId, string sTRGScenarioId, int isDel_ExistInvest)
        {
            string sSQL = "";
            try
            {
                // The scenario ids go through Convert.ToInt32, so only integers reach the SQL.
                // sSRCServerDBName is inserted as text and must already end with the separator, as
                // in "SrcDb.dbo.". The delete removes target investments only for existing cases
                // (IsNewCaseAdded = 0) whose source case has an Investments-qualified investment
                // in the source scenario. The cursor then copies each source investment one at a
                // time. It inserts that investment's LinkDate first, so SCOPE_IDENTITY() gives the
                // new CorpLinkDateId for the investment row. If the LinkDate insert matches no
                // row, the id is left NULL. When isDel_ExistInvest is 0, the delete is skipped
                // and the cursor takes only new cases; otherwise both new and existing cases
                // receive rows.
                sSQL = @"DECLARE @srcCsInvestId int DECLARE @trgCorpLnkDtId int 
DECLARE @srcCorpScenId int DECLARE @trgCorpScenId int Set @srcCorpScenId = " + Convert.ToInt32(sSRCScenarioId) + " Set @trgCorpScenId = " + Convert.ToInt32(sTRGScenarioId) + @" 
Delete trgCasInvest FROM Cases.Investment trgCasInvest inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON trgCasInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdTrg  AND tmpCaseIDs.IsNewCaseAdded = 0 AND " + isDel_ExistInvest + @" = 1 inner join " + sSRCServerDBName + @"Cases.Investment srcCaseInvest ON srcCaseInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink srcCorpScenQualLnk ON srcCaseInvest.CorpQualifierId = srcCorpScenQualLnk.CorpQualifierId AND srcCorpScenQualLnk.CorpScenarioId = @srcCorpScenId inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON srcCorpScenQualLnk.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId AND srcCorpQualType.Label = 'Investments' 
DECLARE db_cursor CURSOR FOR SELECT srcCasInvest.CaseInvestmentId FROM " + sSRCServerDBName + @"Cases.Investment srcCasInvest inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON srcCasInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc AND (tmpCaseIDs.IsNewCaseAdded = 1 OR " + isDel_ExistInvest + @" = 1) inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink srcCorpScenQualLnk ON srcCasInvest.CorpQualifierId = srcCorpScenQualLnk.CorpQualifierId inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON srcCorpScenQualLnk.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId where srcCorpQualType.Label = 'Investments' AND srcCorpScenQualLnk.CorpScenarioId = @srcCorpScenId OPEN db_cursor 
FETCH NEXT FROM db_cursor INTO @srcCsInvestId 
WHILE @@FETCH_STATUS = 0 
BEGIN 
Insert into Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) Select tmpCaseIDs.CaseCaseIdTrg, srcCorpLnkDt.LinkDate, srcCorpLnkDt.LinkTime, srcCorpLnkDt.LinkType,srcCorpLnkDt.Offset, tmpCorpProdIDs.CorpProdIdTrg, srcCorpLnkDt.LinkSegment, srcCorpLnkDt.CumVal, srcCorpLnkDt.TypeOf FROM " + sSRCServerDBName + @"Corp.LinkDate srcCorpLnkDt 
Inner Join " + sSRCServerDBName + @"Cases.Investment srcCasInvest ON srcCorpLnkDt.LinkDateId = srcCasInvest.CorplinkdateId AND srcCasInvest.CaseInvestmentId = @srcCsInvestId 
Inner Join PhdMerge.TempMergeCorp_CorpProd tmpCorpProdIDs ON srcCorpLnkDt.ProductId = tmpCorpProdIDs.CorpProdIdSrc 
inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON srcCorpLnkDt.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc set @trgCorpLnkDtId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() ELSE NULL END 
INSERT INTO Cases.Investment(CaseCaseId, CorpQualifierId, DepreciationCatId, CorpLinkDateId, Label,EcoIndicators, InService, InTangibleValue, TangibleValue, Sequence, InvestmentMultiplier) Select tmpCaseIDs.CaseCaseIdTrg,tmpCorpQualIDs.TrgQualifierId,srcCasInvest.DepreciationCatId,@trgCorpLnkDtId,srcCasInvest.Label,srcCasInvest.EcoIndicators,srcCasInvest.InService,srcCasInvest.InTangibleValue, srcCasInvest.TangibleValue,srcCasInvest.Sequence, srcCasInvest.InvestmentMultiplier 
FROM " + sSRCServerDBName + @"Cases.Investment srcCasInvest 
inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON srcCasInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc AND srcCasInvest.CaseInvestmentId = @srcCsInvestId 
inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink srcCorpScenQualLnk ON srcCasInvest.CorpQualifierId = srcCorpScenQualLnk.CorpQualifierId inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON srcCorpScenQualLnk.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId AND srcCorpScenQualLnk.CorpScenarioId = @srcCorpScenId AND srcCorpQualType.Label = 'Investments' 
inner join PhdMerge.TempMerge_CorpQualifier tmpCorpQualIDs ON tmpCorpQualIDs.SrcQualifierId = srcCorpScenQualLnk.CorpQualifierId
FETCH NEXT FROM db_cursor INTO @srcCsInvestId 
END CLOSE db_cursor 
DEALLOCATE db_cursor;";

                // The delete, the cursor and the per-investment inserts go to the target as one
                // batch; source tables are reached only through the sSRCServerDBName prefix, so
                // the target connection must be able to read them.
                phdAdoTarget.ExecuteNonQuery(sSQL);
            }
            catch (Exception ex)
            {
                // Keeps the SQL error as the inner exception; Add_TRG_CaseInvestment catches this,
                // so its callers see false instead of an exception.
                throw new Exception("Error in ExecCaseInvestments().", ex);
            }
        }

        /// <summary>
        /// This method will insert source database DailyHistory to target database DailyHistory
        /// </summary>      
        public bool Add_TRG_CaseDailyHistory(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                string sSQL;
                // New cases get daily history only when bAddorSkipNewCases is true; deleting their
                // target rows first means running this step again does not add duplicates.
                if (bAddorSkipNewCases == true)
                {
                    // The INSERT has no column list, so it relies on the column order of
                    // Cases.DailyHistory: target case id, target product id, a constant 0, then
                    // day and value. Source rows whose case or product has no mapping row are
                    // dropped by the inner joins.
                    sSQL = @" DELETE cdh from cases.DailyHistory cdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cdh.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1;

                            INSERT INTO Cases.DailyHistory SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionDay, ProductionValue
                            FROM " + sSourceServerDBName + @"Cases.DailyHistory scdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scdh.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1 
                            INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scdh.ProductId = tp.CorpProdIdSrc;";
                    // Both statements go in one ExecuteNonQuery call.
                    phdAdo.ExecuteNonQuery(sSQL);
                }
                // Existing cases are rewritten under the MonthlyHistory selection; the indexer
                // throws when that key is absent, and the catch turns it into false.
                if (dictSelectedUserCaseAttbs[UIResources.MonthlyHistory] == true)
                {
                    // Same delete-then-insert, filtered on IsNewCaseAdded = 0. Example:
                    // bAddorSkipNewCases false with MonthlyHistory true runs only this block, so
                    // new cases get no daily history.
                    sSQL = @" DELETE cdh from cases.DailyHistory cdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cdh.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0;

                            INSERT INTO Cases.DailyHistory SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionDay, ProductionValue
                            FROM " + sSourceServerDBName + @"Cases.DailyHistory scdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scdh.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0 
                            INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scdh.ProductId = tp.CorpProdIdSrc;";
                    phdAdo.ExecuteNonQuery(sSQL);
                }
                // True even when neither block ran.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseDailyHistory()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseDailyHistory().", ex);
            }
            return false;
        }

        public bool Add_TRG_CaseMonthlyProduction(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sSRCScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                // The flags become integer variables so one delete and one insert cover both case
                // groups. Example: bAddorSkipNewCases true and MonthlyHistory false give
                // @addNewCases 1 and @overwriteExisting 0; the delete matches nothing and the
                // insert copies only new cases. In the delete, the case-type branch of the
                // scenario join uses no tcs column, so it needs only a non-empty
                // TempMergeCorp_Scenario. Only source cases of type 0, 1 or 8 are copied, and only
                // their CorpScenarioId 0 rows. A non-integer sSRCScenarioId throws before any SQL
                // is sent.
                string sSQL = $@"
                    SET CONTEXT_INFO 0x01010101; 
                    DECLARE @addNewCases int = {(bAddorSkipNewCases ? 1 : 0)}
                    DECLARE @overwriteExisting int = {(dictSelectedUserCaseAttbs[UIResources.MonthlyHistory] ? 1 : 0)}
                    DECLARE @inScenId int = {Convert.ToInt32(sSRCScenarioId)}

                    -- Delete all monthly production records for:
                    --  1) Standard cases that are being overwritten
                    --  2) All group cases in the target scenario
                    DELETE cmp from Cases.MonthlyProduction cmp
                    INNER JOIN Cases.Cases cc ON cc.CaseCaseId = cmp.CaseCaseId
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON (cmp.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0 AND @overwriteExisting = 1)
                    INNER JOIN PhdMerge.TempMergeCorp_Scenario tcs ON (cc.CaseType IN (0, 1, 8) AND cmp.CorpScenarioId = 0) 
                        OR (cmp.CorpScenarioId = tcs.CorpScenIdTrg AND tcs.CorpScenIdSrc = @inScenId);

                    -- Only merge monthly production for standard cases
                    -- Group cases need to be recompiled after the merge separately.
                    INSERT INTO Cases.MonthlyProduction
                    SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionMonth, ProductionAmount
                    FROM {sSourceServerDBName}Cases.MonthlyProduction scmp
                    INNER JOIN {sSourceServerDBName}Cases.Cases scc ON scc.CaseCaseId = scmp.CaseCaseId AND scc.CaseType IN (0, 1, 8)
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scmp.CaseCaseId = t.CaseCaseIdSrc AND scmp.CorpScenarioId = 0
	                    AND ((t.IsNewCaseAdded = 1 AND @addNewCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON scmp.CorpProductId = tp.CorpProdIdSrc;
                    ";

                // All values are written into the text and the batch takes no parameters, so the
                // parameter list is cleared before sending.
                phdAdo.clearParameters();
                phdAdo.ExecuteNonQuery(sSQL);
                // True also when the delete and insert touched no rows.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The stored message carries the full exception text.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseMonthlyProduction()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseMonthlyProduction().", ex);
            }
            return false;
        }

        /// <summary>
        /// This method will insert source database PriorHistory to target database PriorHistory
        /// </summary>      
        public bool Add_TRG_CasePriorHisotry(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                string sSQL;
                if (bAddorSkipNewCases == true)
                {
                    // Unlike the daily and monthly methods, the delete and insert here are sent as
                    // separate ExecuteNonQuery calls.
                    sSQL = "DELETE cph from cases.PriorHistory cph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cph.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1";
                    phdAdo.ExecuteNonQuery(sSQL);

                    // Column order is PriorValue, target case id, target product id, with no
                    // constant column; source rows without a product mapping are dropped by the
                    // inner join.
                    sSQL = "INSERT INTO Cases.PriorHistory SELECT scph.PriorValue, t.CaseCaseIdTrg, tp.CorpProdIdTrg FROM " + sSourceServerDBName + "Cases.PriorHistory scph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scph.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1 INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scph.CorpProductId = tp.CorpProdIdSrc";
                    phdAdo.ExecuteNonQuery(sSQL);
                }
                // Existing cases are again keyed on MonthlyHistory, and a missing key throws into
                // the catch.
                if (dictSelectedUserCaseAttbs[UIResources.MonthlyHistory] == true)
                {
                    // Clears prior history only on existing target cases before their source rows
                    // are copied.
                    sSQL = "DELETE cph from cases.PriorHistory cph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cph.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0";
                    phdAdo.ExecuteNonQuery(sSQL);

                    sSQL = "INSERT INTO Cases.PriorHistory SELECT scph.PriorValue, t.CaseCaseIdTrg, tp.CorpProdIdTrg FROM " + sSourceServerDBName + "Cases.PriorHistory scph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scph.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0 INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp on scph.CorpProductId = tp.CorpProdIdSrc";
                    phdAdo.ExecuteNonQuery(sSQL);
                }

                // True even when neither block ran.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The stored message carries the full exception text.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CasePriorHisotry()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CasePriorHisotry().", ex);
            }
            return false;
        }
        #endregion
    }
}
