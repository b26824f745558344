/*
 * Copies case data from a source database into a target during a merge: parent-child case links,
 * daily and monthly production history, prior history, ownership with its link dates and adjuncts,
 * and investments. Most methods build T-SQL batches that read source tables through the
 * sSourceServerDBName prefix. These batches map ids through the PhdMerge temp tables
 * (TempMerge_CaseSrcTrgId, TempMerge_CorpProd, TempMerge_CorpQualifier, TempMerge_CorpScenario),
 * which must already be filled before they run. The IsNewCaseAdded flag splits the work: rows with
 * 1 are copied when new cases are added, and rows with 0 only when the user chose to overwrite
 * that attribute on existing cases. The link method instead walks source links row by row and
 * rebuilds them on the target with stored procedures.
 */
namespace PRIVARA.Merge
{
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.Resources.Properties;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>The class merge case matching cls.</summary>
    public partial class MergeCaseMatchingCls
    {
        /// <summary>Data Adds Case_RecompletionValues cases at Target from Source</summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdo">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="s2DArr_CaseIDsAll">Case Ids at target</param>
        /// <param name="sSourceCorpScenId">Source scenario id</param>
        /// <param name="sTargetCorpScenId">Target scenario id</param>
        /// <param name="iTargetProjProjectId">Target Prj id</param>
        /// <param name="iSourceProjProjectId">Prj projectid</param>
        /// <returns>true if success</returns>
        public bool Add_TRG_RecompletionCaseValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            // Source case ids that head group type 7 links, filled from Cases.getAllParentsLinks.
            // An empty list skips all link work, and the method still returns true.
            List<string> lst_SourceCaseIDs = new List<string>();

            int i, j;

            string sSqlText;

            string sSourceCaseId = "";
            string sTargetCaseId = "";
            string sLinksQry = "";
            string sTRGParentCaseId = "";
            string sPairIndex = "";
            string sSRCParentCaseId = "";
            string sCheckTmpPK = "";
            // Reallocated for each base case below. Cell [0,0] is reused as the pair count, so
            // column 0 of row 0 never holds pair data.
            string[,] s2DArr_Source = null;

            try
            {
                // Group type used in every link call and query here; the region below labels group
                // type 7 as parent-child links. It is kept as a string because the queries are
                // built by concatenation.
                sCheckTmpPK = "7";
                sSqlText = "";

                #region Get Source All ParentChild Links (GroupTypeId = 7)

                // Get Parent Links from Source
                phdAdoSource.clearParameters();
                phdAdoSource.AddInputParameter("inGroupTypeId", sCheckTmpPK);
                phdAdoSource.AddInputParameter("inScenId", sSourceCorpScenId);
                phdAdoSource.CmdText = "Cases.getAllParentsLinks";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();
                while (phdAdoSource.Read())
                {
                    // The first column, read as an int, becomes the string key looked up in
                    // s2DArr_CaseIDsAll below.
                    lst_SourceCaseIDs.Add(phdAdoSource.GetInt32(0).ToString());
                }
                #endregion
                // This first allocation only holds when no base case maps to the target; otherwise
                // each base case replaces it with an array sized to its own pairs.
                s2DArr_Source = new string[lst_SourceCaseIDs.Count, 3];
                if (lst_SourceCaseIDs.Count > 0)
                {
                    #region Set Contextinfo values to delete cases from target to generate new recompletionVal for the case.
                    // LinksIns_GroupType and then LinksIns_Scenario run once, before the per-case
                    // loop, and in this order, with the same group type and the target scenario.
                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                    phdAdo.CmdText = "dbo.LinksIns_GroupType";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                    phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                    phdAdo.CmdText = "dbo.LinksIns_Scenario";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    #endregion

                    // Each source id is treated as a base case. It is mapped to a target id, its
                    // link row is ensured, its target children are cleared, and its source
                    // descendants are then replayed under it.
                    for (i = 0; i < lst_SourceCaseIDs.Count; i++)
                    {
                        // The parameters inGroupType, inScenId and inCaseId are added before the
                        // empty check, so LinksIns_BaseCase below reuses them without clearing.
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);

                        sSourceCaseId = lst_SourceCaseIDs[i];
                        // Maps the source id to its target id through s2DArr_CaseIDsAll. An empty
                        // result means the case has no target counterpart, and the whole base case
                        // is skipped.
                        sTargetCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                        phdAdo.AddInputParameter("inCaseId", sTargetCaseId);
                        if (!string.IsNullOrEmpty(sTargetCaseId))
                        {
                            sLinksQry = "";
                            // Existence check: the query yields GroupType when the target case
                            // already has a row for this group and scenario. An empty result leads
                            // to LinksIns_BaseCase. Ids are inlined into the text, so they must be
                            // numeric strings.
                            sLinksQry = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + sCheckTmpPK + " AND CorpScenarioId = " +
                                                                        sTargetCorpScenId + " AND CaseId = " + sTargetCaseId + "";
                            sLinksQry = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinksQry).ToString();

                            #region Insert NEW Base Case in links

                            if (string.IsNullOrEmpty(sLinksQry))
                            {
                                phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();
                            }
                            #endregion

                            #region Delete all children for cases,  so we can reorder or reinsert them to links from source

                            // The delete procedure takes inGrpType rather than inGroupType, so the
                            // parameters are cleared and added again. Clearing children first lets
                            // the replay below rebuild them in source order instead of adding to
                            // old links.
                            phdAdo.clearParameters();
                            phdAdo.AddInputParameter("inGrpType", sCheckTmpPK);
                            phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                            phdAdo.AddInputParameter("inCaseId", sTargetCaseId);

                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                            phdAdo.CmdType = CommandType.StoredProcedure;
                            phdAdo.ExecuteNonQuery();
                            #endregion


                            sSRCParentCaseId = "";
                            j = 0;
                            #region Querry Source all children for the current base case
                            // Finds the base case's node with dbo.LinksGetNodeCase, then returns
                            // every descendant at LinkLevel 3 or deeper, except the base case
                            // itself. Each descendant is joined to its direct parent, one
                            // LinkLevel up. Ordering by the hierarchyid LinkNode gives depth-first
                            // order, so a parent's row comes before its children's rows. The first
                            // selected column is the parent CaseId and the second is the child
                            // CaseId.
                            string sQry = $@"declare @wLinkNode hierarchyid; declare @inGroupTypeId int = {sCheckTmpPK}; declare @inScenId int = {sSourceCorpScenId}; declare @incaseid int = {sSourceCaseId}; set @wLinkNode = dbo.LinksGetNodeCase(@inGroupTypeId, @inScenId,@incaseid); select  par.CaseId, lcg.CaseId from Cases.LinksCaseGroup lcg inner join Cases.LinksCaseGroup par on lcg.LinkNode.IsDescendantOf(par.LinkNode) = 1 and par.LinkLevel = lcg.LinkLevel -1  where lcg.LinkNode.IsDescendantOf(@wLinkNode) = 1 and lcg.LinkLevel >= 3 and lcg.CaseId <> @incaseid order by lcg.LinkNode;";
                            List<PairClass> l = MergeCls.QueryToPairList(phdAdoSource, sQry);
                            // Rows are allocated from the larger of the count held in
                            // s2DArr_CaseIDsAll[0, 0] and the number of returned pairs, so every
                            // pair has a row.
                            s2DArr_Source = new string[Math.Max(l.Count, Convert.ToInt32(s2DArr_CaseIDsAll[0, 0])), 3];
                            #endregion
                            // Columns 1 and 2 receive id1 and id2 of each pair, and cell [0,0] is
                            // overwritten on each pass with j+1, so it ends as the pair count.
                            // Example: pairs (10,11) and (11,12) give row 0 = ["2","10","11"] and
                            // row 1 = [null,"11","12"].
                            foreach (PairClass item in l)
                            {
                                s2DArr_Source[0, 0] = (j + 1).ToString();
                                s2DArr_Source[j, 1] = item.id1.ToString();
                                s2DArr_Source[j, 2] = item.id2.ToString();
                                j++;
                            }
                            // With no pairs, [0,0] stays null, Convert.ToInt32 of a null string
                            // returns 0, and the loop body never runs.
                            j = 0;
                            for (; j < Convert.ToInt32(s2DArr_Source[0, 0]); j++)
                            {
                                sTargetCaseId = "";
                                // Column 1, the row's parent, is mapped to the target first. A
                                // parent with no target mapping makes the row be skipped.
                                sSourceCaseId = s2DArr_Source[j, 1];
                                sTargetCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                if (!string.IsNullOrEmpty(sTargetCaseId))
                                {
                                    sLinksQry = "";
                                    sLinksQry = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + sCheckTmpPK + " AND CorpScenarioId = " +
                                                                        sTargetCorpScenId + " AND CaseId = " + sTargetCaseId + "";
                                    sLinksQry = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinksQry).ToString();

                                    #region Base case is not there in target, delete all children and insert new as base
                                    if (string.IsNullOrEmpty(sLinksQry))
                                    {

                                        phdAdo.clearParameters();
                                        phdAdo.AddInputParameter("inGrpType", sCheckTmpPK);
                                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                        phdAdo.AddInputParameter("inCaseId", sTargetCaseId);

                                        phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                        phdAdo.ExecuteNonQuery();

                                        // Uses the previous pair's parent, which is correct
                                        // because rows are in depth-first order. The first row
                                        // uses its own parent.
                                        sSourceCaseId = s2DArr_Source[Math.Max(j - 1, 0), 1];
                                        // sTargetCaseId is replaced here, so LinksIns_BaseCase
                                        // receives the mapping of the earlier row's column 1, not
                                        // the current parent's own mapping unless j is 0.
                                        sTargetCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);

                                        phdAdo.clearParameters();
                                        phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                        phdAdo.AddInputParameter("inCaseId", sTargetCaseId);
                                        phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                        phdAdo.ExecuteNonQuery();
                                        sLinksQry = "";

                                    }
                                    #endregion
                                    else
                                    {
                                        if (Convert.ToInt32(s2DArr_Source[0, 0]) >= j)
                                        {
                                            #region Querry parent of the current child case
                                            // sSRCParentCaseId receives the target id mapped from
                                            // column 2, which is the row's child case. sPairIndex
                                            // keeps the source id of that child for the Offset
                                            // query.
                                            sPairIndex = s2DArr_Source[j, 2];
                                            sSRCParentCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sPairIndex, s2DArr_CaseIDsAll);
                                            #endregion
                                            if (!string.IsNullOrEmpty(sSRCParentCaseId))
                                            {
                                                sTRGParentCaseId = sLinksQry = "";
                                                sLinksQry = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + sCheckTmpPK + " AND CorpScenarioId = " +
                                                                                sTargetCorpScenId + " AND CaseId = " + sSRCParentCaseId + "";
                                                // Checks whether that child already has a link row
                                                // in the target group and scenario.
                                                sLinksQry = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinksQry).ToString();

                                                // The child's Offset is read from the source link
                                                // table using its source id. It is passed unchanged
                                                // as inOffset to LinksIns_ChildCase in both branches
                                                // below.
                                                sSqlText = "Select Offset from  " + sSourceServerDBName + "Cases.LinksCaseGroup where GroupType = " + sCheckTmpPK + " AND CorpScenarioId = " +
                                                                            sSourceCorpScenId + " AND CaseId = " + sPairIndex;
                                                sSqlText = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSqlText).ToString();

                                                // The child has no link row yet, so its target
                                                // children are cleared and it is inserted under the
                                                // current row's parent, whose column 1 is mapped
                                                // again. Example: row ("10","11") with targets 110
                                                // and 111, where 111 is unlinked, gives
                                                // Links_DeleteChildrenFromCase on 111 and then
                                                // LinksIns_ChildCase with inBaseCaseId 110 and
                                                // inChildCaseId 111.
                                                if (string.IsNullOrEmpty(sLinksQry))
                                                {
                                                    #region Add New links entry for the Querried Child Case
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter("inGrpType", sCheckTmpPK);
                                                    phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter("inCaseId", sSRCParentCaseId);

                                                    phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                                    phdAdo.CmdType = CommandType.StoredProcedure;
                                                    phdAdo.ExecuteNonQuery();

                                                    sSourceCaseId = sSourceCaseId = sTargetCaseId = "";
                                                    sSourceCaseId = s2DArr_Source[j, 1];
                                                    sTargetCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                    if (!string.IsNullOrEmpty(sTargetCaseId))
                                                    {
                                                        phdAdo.clearParameters();
                                                        phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                                                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                        phdAdo.AddInputParameter("inBaseCaseId", sTargetCaseId);
                                                        phdAdo.AddInputParameter("inChildCaseId", sSRCParentCaseId);
                                                        phdAdo.AddInputParameter("inOffset", sSqlText);

                                                        phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                                        phdAdo.ExecuteNonQuery();
                                                    }
                                                    #endregion
                                                }
                                                else
                                                {
                                                    #region INSERT/ Link up to parent case and make it base case
                                                    // The child is already linked, so it is linked again
                                                    // under the target of the previous row's column 2,
                                                    // the child of the preceding pair, with the same
                                                    // offset. The test uses sTargetCaseId, which still
                                                    // holds the current row's parent mapping from above.
                                                    if (!string.IsNullOrEmpty(sTargetCaseId))
                                                    {
                                                        sSourceCaseId = s2DArr_Source[(j - 1), 2];
                                                        sTargetCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                        if (!string.IsNullOrEmpty(sTargetCaseId))
                                                        {
                                                            phdAdo.clearParameters();
                                                            phdAdo.AddInputParameter("inGroupType", sCheckTmpPK);
                                                            phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                            phdAdo.AddInputParameter("inBaseCaseId", sTargetCaseId);
                                                            phdAdo.AddInputParameter("inChildCaseId", sSRCParentCaseId);
                                                            phdAdo.AddInputParameter("inOffset", sSqlText);

                                                            phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                                            phdAdo.ExecuteNonQuery();
                                                        }
                                                    }
                                                    #endregion
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Also reached when no source links exist or when no base case maps to a target
                // id.
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, a failure is rethrown wrapped in a new exception,
                // so callers get an exception rather than false. sMsg_CaseMerge keeps the full
                // exception text.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_RecompletionCaseValues()." + ex;
                throw new Exception("Error in Add_TRG_RecompletionCaseValues().", ex);
            }
        }
        /// <summary>Data Adds case cases at Target from Source</summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdo">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="bAddorSkipNewCases">if true add new</param>
        /// <param name="dictSelectedUserCaseAttbs">The dict_selected user case attbs</param>
        /// <returns>true if success</returns>
        public bool Add_TRG_CaseDailyHistory(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            string sSqlText;

            try
            {
                // For cases flagged IsNewCaseAdded = 1, target daily history is deleted and then
                // re-inserted in one batch from source rows of scenario 0. Case and product ids
                // are mapped through the temp tables, and a literal 0 fills the third column.
                // Source rows whose product has no TempMerge_CorpProd row are dropped by the inner
                // join.
                if (bAddorSkipNewCases)
                {
                    sSqlText = "DELETE cdh from cases.DailyHistory cdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cdh.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1;" +
                        "INSERT INTO Cases.DailyHistory SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionDay, ProductionValue FROM " + sSourceServerDBName + "Cases.DailyHistory scdh " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scdh.CaseId = t.CaseCaseIdSrc AND scdh.CorpScenarioId = 0 AND t.IsNewCaseAdded = 1 " +
                        "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scdh.ProductId = tp.CorpProdIdSrc;";
                    phdAdo.ExecuteNonQuery(sSqlText);
                }
                // Existing cases (IsNewCaseAdded = 0) are replaced only under the MonthlyHistory
                // choice, the same key that gates monthly and prior history. A missing key throws
                // KeyNotFoundException, which is caught below, and the method returns false.
                if (dictSelectedUserCaseAttbs[UIResources.MonthlyHistory])
                {
                    sSqlText = "DELETE cdh from cases.DailyHistory cdh INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cdh.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0;" +
                      "INSERT INTO Cases.DailyHistory SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionDay, ProductionValue FROM " + sSourceServerDBName + "Cases.DailyHistory scdh " +
                      "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scdh.CaseId = t.CaseCaseIdSrc AND scdh.CorpScenarioId = 0 AND t.IsNewCaseAdded = 0 " +
                      "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scdh.ProductId = tp.CorpProdIdSrc;";
                    phdAdo.ExecuteNonQuery(sSqlText);
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseDailyHistory()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseDailyHistory().", ex);
            }
            // Reached only through the catch block, after the error is logged.
            return false;
        }

        /// <summary>
        /// Case_MonthlyProdValuesIns
        /// </summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdo">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="sSRCScenarioId">Source scenario id</param>
        /// <param name="bAddorSkipNewCases">if true add new cases, else skip</param>
        /// <param name="dictSelectedUserCaseAttbs">The selected user case attributes</param>
        /// <returns>true is success</returns>
        public bool Add_TRG_CaseMonthlyProduction(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sSRCScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                // Both choices go into one batch as 1 or 0 variables, so a single delete and
                // insert covers new and existing cases. Example: bAddorSkipNewCases true and
                // MonthlyHistory false give @addNewCases 1 and @overwriteExisting 0. The delete
                // then matches nothing, because its join requires @overwriteExisting = 1, and the
                // insert copies only rows for new cases. sSRCScenarioId is inlined into a DECLARE,
                // so it must be a number.
                string sSqlText = $@"
                    SET CONTEXT_INFO 0x01010101;
                    DECLARE @addNewCases int = {(bAddorSkipNewCases ? 1 : 0)}
                    DECLARE @overwriteExisting int = {(dictSelectedUserCaseAttbs[UIResources.MonthlyHistory] ? 1 : 0)}
                    DECLARE @inScenId int = {sSRCScenarioId}

                    -- Delete all monthly production records for:
                    --  1) Standard cases that are being overwritten
                    --  2) All group cases in the target scenario
                    DELETE cmp from Cases.MonthlyProduction cmp
                    INNER JOIN Cases.Cases cc ON cc.CaseCaseId = cmp.CaseCaseId
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON (cmp.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0 AND @overwriteExisting = 1)
                    INNER JOIN PhdMerge.TempMerge_CorpScenario tcs ON (cc.CaseType IN (0, 1, 8) AND cmp.CorpScenarioId = 0) 
                        OR (cmp.CorpScenarioId = tcs.CorpScenIdTrg AND tcs.CorpScenIdSrc = @inScenId);

                    -- Only merge monthly production for standard cases
                    -- Group cases need to be recompiled after the merge separately.
                    INSERT INTO Cases.MonthlyProduction
                    SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, 0, ProductionMonth, ProductionAmount
                    FROM {sSourceServerDBName}Cases.MonthlyProduction scmp
                    INNER JOIN {sSourceServerDBName}Cases.Cases scc ON scc.CaseCaseId = scmp.CaseCaseId AND scc.CaseType IN (0, 1, 8)
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scmp.CaseCaseId = t.CaseCaseIdSrc AND scmp.CorpScenarioId = 0
	                    AND ((t.IsNewCaseAdded = 1 AND @addNewCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON scmp.CorpProductId = tp.CorpProdIdSrc;
                    ";

                // In the delete's scenario join, rows of case types 0, 1 and 8 in scenario 0 match
                // whenever TempMerge_CorpScenario has any row. Rows of any case type match when
                // their scenario is the target mapped from @inScenId. The insert writes only case
                // types 0, 1 and 8, with a literal 0 in the third column. Parameters are cleared
                // because the batch carries its values inline.
                phdAdo.clearParameters();
                phdAdo.ExecuteNonQuery(sSqlText);
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseMonthlyProduction()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseMonthlyProduction().", ex);
            }
            return false;
        }

        /// <summary>Data Adds case ownership cases at Target from Source</summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdo">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="sSourceScenarioIds">The s source scenario ids.</param>
        /// <param name="bAddorSkipNewCases">if true add new</param>
        /// <param name="dictSelectedUserCaseAttbs">The dict_selected user case attbs</param>
        /// <returns>true if success</returns>
        public bool Add_TRG_CaseOwnership(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sSourceScenarioIds, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            string sSqlText;

            try
            {

                // Drops and recreates the ownership id map on every call, so it holds only the
                // pairs from this call, keyed on the source ownership id. The same batch also
                // inserts a row mapping -1 to -1 into TempMerge_CorpProd.
                sSqlText = @"DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpOwnership;
                    CREATE TABLE PhdMerge.TempMerge_CorpOwnership (OwnershipIdSrc int, OwnershipIdTrg int, IsNewOwnershipAdded int PRIMARY KEY(OwnershipIdSrc));
                    INSERT INTO PhdMerge.TempMerge_CorpProd (CorpProdIdSrc, CorpProdIdTrg, IsNewCorpProdIdAdded) VALUES(-1, -1, 0);";

                phdAdo.ExecuteNonQuery(sSqlText);

                // Execute New cases querry
                if (bAddorSkipNewCases)
                {
                    ExecCaseOwnership(phdAdo, sSourceServerDBName, sSourceScenarioIds, 1);
                }
                if (dictSelectedUserCaseAttbs[UIResources.Ownership])
                {
                    ExecCaseOwnership(phdAdo, sSourceServerDBName, sSourceScenarioIds, 0);
                }
                return true;

            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseOwnership()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseOwnership().", ex);
            }
            return false;
        }
        /// <summary>The exec case ownership</summary>
        /// <param name="phdAdo">The phd ado</param>
        /// <param name="sSourceServerDBName">The source server database name</param>
        /// <param name="sSourceScenarioIds">The Source scenario Ids to be be copied</param>
        /// <param name="newCasesAdded">The new cases added</param>
        public void ExecCaseOwnership(IPhdAdo phdAdo, string sSourceServerDBName, string sSourceScenarioIds, int newCasesAdded)
        {
            string sSqlText;
            // For each source ownership row, the steps run in a fixed order. First its LinkDate is
            // copied, then the ownership is inserted pointing to that new LinkDate id, then its
            // adjunct rows are inserted pointing to the new ownership id. Each step reads
            // SCOPE_IDENTITY from the insert just before it, so reordering the steps or adding
            // inserts between them would link rows to the wrong ids. The delete first removes
            // target ownership only for qualifiers that are linked as Ownership qualifiers to the
            // chosen source scenarios. If the LinkDate or ownership insert matches no rows, its id
            // is set to NULL, and no adjunct or map row is written for a NULL ownership id.
            // sSourceScenarioIds goes straight into an IN
            // list, so it has to be a comma-separated list of ids.
            sSqlText = "DECLARE @trgOwnId int; " +
                "DECLARE @srcOwnId int; " +
                "DECLARE @trgLinkDateId int; " +
                "SET CONTEXT_INFO 0x01010101; " +
                // We need to delete all Ownerships of the target scenarios qualifiers to ensure True Cases and IHS coexist. 
                "DELETE co FROM Cases.Ownership co INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON co.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " + newCasesAdded + " INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON co.CorpQualifierId = tcq.TrgQualifierId INNER JOIN " + sSourceServerDBName + "Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = tcq.SrcQualifierId and scsql.CorpScenarioId in (" + sSourceScenarioIds + ") INNER JOIN " + sSourceServerDBName + "Corp.QualifierType cqt ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId AND cqt.Label = N'Ownership' " +
                // Iterate through each ownership records
                "DECLARE ownCursor CURSOR FOR SELECT DISTINCT sco.CaseOwnershipId FROM " + sSourceServerDBName + "Cases.Ownership sco INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + newCasesAdded + " INNER JOIN " + sSourceServerDBName + "Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = sco.CorpQualifierId and scsql.CorpScenarioId in (" + sSourceScenarioIds + ") INNER JOIN " + sSourceServerDBName + "Corp.QualifierType cqt ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId AND cqt.Label = N'Ownership' " +
                "OPEN ownCursor " +
                "FETCH NEXT FROM ownCursor INTO @srcOwnId " +
                "WHILE @@FETCH_STATUS = 0 " +
                "BEGIN " +
                // Copy the Ownership's LinkDate to the target scenario
                "INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) SELECT 0, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf FROM " + sSourceServerDBName + "Corp.LinkDate slk INNER JOIN " + sSourceServerDBName + "Cases.Ownership sco ON sco.CorpLinkDateId = slk.LinkDateId AND sco.CaseOwnershipId = @srcOwnId INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + newCasesAdded + " INNER JOIN PhdMerge.TempMerge_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc; " +
                "SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END; " +
                /* Insert the cases ownership */
                "INSERT INTO Cases.Ownership(CaseCaseId, CorpQualifierId, Sequence, ReversionType, InitialBalance, WI, RI, NRI, NPI, DiscountRate, InterestRate, IncludeInvestments, ReversionValue, InterestType, CorpProductId, ORRI, NPIAdjNetVolume, Action, CorpLinkDateId) SELECT t.CaseCaseIdTrg, tcq.TrgQualifierId, Sequence, ReversionType, InitialBalance, WI, RI, NRI, NPI, DiscountRate, InterestRate, IncludeInvestments, ReversionValue, InterestType, tcp.CorpProdIdTrg, ORRI, NPIAdjNetVolume, Action, @trgLinkDateId FROM " + sSourceServerDBName + "Cases.Ownership sco INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc AND sco.CaseOwnershipId = @srcOwnId AND t.IsNewCaseAdded = " + newCasesAdded + " INNER JOIN PhdMerge.TempMerge_CorpProd tcp ON sco.CorpProductId = tcp.CorpProdIdSrc INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON sco.CorpQualifierId = tcq.SrcQualifierId; " +
                "SET @trgOwnId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END; " +
                // Copy the adjunct to the target scenario
                "IF @trgOwnId IS NOT NULL BEGIN INSERT INTO Cases.AdjOwnership(CaseOwnershipId, CorpProductId, RI, ORRI, NRI, WI) SELECT @trgOwnId, tcp.CorpProdIdTrg, scoa.RI, scoa.ORRI, scoa.NRI, scoa.WI FROM " + sSourceServerDBName + "Cases.AdjOwnership scoa INNER JOIN PhdMerge.TempMerge_CorpProd tcp ON scoa.CorpProductId = tcp.CorpProdIdSrc AND scoa.CaseOwnershipId = @srcOwnId; " +
                // We also need to add the source ownership/target ownership ids to a temp table for the revenue UA patterns to reestablish links in the target.
                "INSERT INTO PhdMerge.TempMerge_CorpOwnership(OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded) VALUES(@srcOwnId, @trgOwnId, 1); END " +
                // Next Ownership
                "FETCH NEXT FROM ownCursor INTO @srcOwnId END CLOSE ownCursor; " +
                "DEALLOCATE ownCursor; ";
            // Runs the delete and the cursor loop as one command, and an exception from it reaches
            // the caller, where Add_TRG_CaseOwnership logs it and returns false. Map rows always
            // carry IsNewOwnershipAdded 1, whichever pass writes them. LinkDate copies are written
            // with CaseCaseId 0, and the cursor's DISTINCT means each source ownership is copied
            // at most once per pass. sSourceServerDBName is prefixed directly to schema names, so
            // it must already end in the separator the SQL expects.
            phdAdo.ExecuteNonQuery(sSqlText);
        }
        /// <summary>Data Adds case PriorHistory cases at Target from Source</summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdo">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="bAddorSkipNewCases">if true return</param>
        /// <param name="dictSelectedUserCaseAttbs">The dict_selected user case attbs</param>
        /// <returns>true</returns>
        public bool Add_TRG_CasePriorHisotry(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                // Follows the same split as daily history, but as separate delete and insert
                // commands. The insert lists no target columns, so its select order (PriorValue,
                // then case id, then product id) must match the table's column order.
                if (bAddorSkipNewCases)
                {
                    string sSqlText = "DELETE cph from cases.PriorHistory cph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cph.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1";
                    phdAdo.ExecuteNonQuery(sSqlText);
                    sSqlText = "INSERT INTO Cases.PriorHistory SELECT scph.PriorValue, t.CaseCaseIdTrg, tp.CorpProdIdTrg " +
                        "FROM " + sSourceServerDBName + "Cases.PriorHistory scph " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scph.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1 " +
                        "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scph.CorpProductId = tp.CorpProdIdSrc";
                    phdAdo.ExecuteNonQuery(sSqlText);
                }
                // Existing cases are governed by the MonthlyHistory choice, not by a separate
                // prior-history key.
                if (dictSelectedUserCaseAttbs[UIResources.MonthlyHistory])
                {
                    string sSqlText = "DELETE cph from cases.PriorHistory cph INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cph.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0";
                    phdAdo.ExecuteNonQuery(sSqlText);
                    sSqlText = "INSERT INTO Cases.PriorHistory SELECT scph.PriorValue, t.CaseCaseIdTrg, tp.CorpProdIdTrg " +
                        "FROM " + sSourceServerDBName + "Cases.PriorHistory scph " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on scph.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 0 " +
                        "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scph.CorpProductId = tp.CorpProdIdSrc";
                    phdAdo.ExecuteNonQuery(sSqlText);
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CasePriorHisotry()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CasePriorHisotry().", ex);
            }
            return false;
        }
        /// <summary>Data Adds case Investment cases at Target from Source</summary>
        /// <param name="phdAdoSource">Source</param>
        /// <param name="phdAdoTarget">Destination</param>
        /// <param name="sSourceServerDBName">Source server Database name</param>
        /// <param name="sSRCScenarioId">Source Cenario id</param>
        /// <param name="sTRGScenarioId">Target Scenario id</param>
        /// <param name="bAddorSkipNewCases">if true add new</param>
        /// <param name="dictSelectedUserCaseAttbs">user selected case attributes ids</param>
        /// <param name="s2DArr_NEWTmpCaseIDs">New Tmp Case ids at target</param>
        /// <param name="s2DArr_EXISTTmpCaseIDs">Existing Tmp Case ids at target</param>
        /// <returns>true if success</returns>
        public bool Add_TRG_CaseInvestment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSRCScenarioId, string sTRGScenarioId, bool bAddorSkipNewCases,
            Dictionary<string, bool> dictSelectedUserCaseAttbs, string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs)
        {
            try
            {
                // Sets the session context key 'Case Investment' to the target scenario id on the
                // target connection before ExecCaseInvestments runs on that same connection.
                // sTRGScenarioId is inlined, so it must be numeric.
                string wSqlText = "exec sys.sp_set_session_context N'Case Investment'," + sTRGScenarioId + "";
                MergeCls.NonQuery(phdAdoTarget, wSqlText);
                MergeCls.sMsg_CaseMerge = "";

                if (bAddorSkipNewCases)
                {
                    // Cell [0, 0] of each case-id array holds its row count. New cases are copied
                    // whenever there are any. Existing cases are replaced only when Investments
                    // is chosen, using 1 or 0 depending on that choice.
                    if (Convert.ToInt32(s2DArr_NEWTmpCaseIDs[0, 0]) > 0)
                    {
                        ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, dictSelectedUserCaseAttbs[UIResources.Investments] ? 1 : 0);
                    }
                    else if (Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                    {
                        if (dictSelectedUserCaseAttbs[UIResources.Investments] == true)
                        {
                            ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, 1);
                        }
                        else
                        {
                            ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, 0);
                        }
                    }
                }
                else
                {
                    // Without adding new cases, investments are copied only when chosen and
                    // existing cases are present. Examples: adding new cases with 3 new rows and
                    // Investments off gives one call with 0. Adding with 0 new rows, 5 existing
                    // rows and Investments on gives a call with 1. Not adding, with 5 existing
                    // rows and Investments off, makes no call. When new rows exist, the existing
                    // count is not checked.
                    if (dictSelectedUserCaseAttbs[UIResources.Investments] == true && Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                    {
                        ExecCaseInvestments(phdAdoTarget, sSourceServerDBName, sSRCScenarioId, sTRGScenarioId, 1);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseInvestment()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseInvestment().", ex);
            }
            return false;
        }
    }
}
