/*
 * Copies incremental-group (group type 8) case links and incremental property rows from a source
 * corporate scenario into a target scenario during a case merge. Source case ids become target ids
 * either through the in-memory id table passed as s2DArr_CaseIDsAll or through
 * PhdMerge.TempMerge_CaseSrcTrgId, which the SQL batches read on the target side. Both link
 * methods first register the group type and the target scenario in the link tree. They then
 * rebuild each source parent and its descendants as base or child cases: the first method does
 * this call by call through IPhdAdo, the second as one T-SQL batch with nested cursors. The
 * properties method upserts rows with a single MERGE, and every scenario or case id pasted into
 * SQL text passes through ToSqlInt first.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls 
    {
        //==========================================================================================================
        //Incremental X-mart table selections - Add SQL Script (All look at case)
        public bool Add_TRGIncrementalsCaseValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, 
            string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            // Returns true once the parents have been processed and never returns false, so
            // failures surface only as exceptions. Parent ids read from the source are kept as
            // strings to match the string lookups into s2DArr_CaseIDsAll.
            List<string> list_ParentsLinksAll = new List<string>();
            int iCount, iCount1;
            string sLinks_Sql; 
            string sGroupType;   //Group 3, 4, 8 => For Selected Scenarios
            string sCaseId;
            string sTRGCaseId2;
            // Holds the descendant pairs of one parent and is rebuilt for each parent in the loop
            // below.
            string[,] sa0_ParentLinks2;
            string sTRGCaseId;
            
            try
            {
                sLinks_Sql = "";
                sGroupType = "8"; // grouptype 3=1099, 4=k1, 8=Incremental
                
                //GetOriginal ParentCaseId from Aux Parent Links

                phdAdoSource.clearParameters();
                // The procedure is called with the source scenario, not the target one, because
                // the parents must come from the source link tree.
                phdAdoSource.AddInputParameter("inGroupTypeId", sGroupType);
                phdAdoSource.AddInputParameter("inScenId", sSourceCorpScenId);                
                phdAdoSource.CmdText = "Cases.getAllParentsLinks";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();

                while (phdAdoSource.Read())
                {
                    // The first column of each row is read as an Int32, so it must be an integer
                    // case id. An empty result skips all target work and the method still returns
                    // true.
                    list_ParentsLinksAll.Add(phdAdoSource.GetInt32(0).ToString());
                }    

                //GetTRG links cases
                if (list_ParentsLinksAll.Count > 0)
                {
                    // The group type and the target scenario are registered once, before the
                    // parent loop, because every later link call passes both of them.
                    phdAdo.clearParameters();

                    //1 Insert GroupType
                    phdAdo.AddInputParameter("inGroupType", sGroupType);
                    phdAdo.CmdText = "dbo.LinksIns_GroupType";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    // Parameters are cleared between procedures because LinksIns_GroupType takes
                    // only inGroupType, while LinksIns_Scenario also takes inScenId.
                    phdAdo.clearParameters();

                    phdAdo.AddInputParameter("inGroupType", sGroupType);
                    phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);

                    //2 Insert Scenario
                    phdAdo.CmdText = "dbo.LinksIns_Scenario";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    // Each pass maps one source parent to its target id, makes sure it is a base
                    // case, and clears its target children. It then rebuilds those children from
                    // the source descendants.
                    for (iCount = 0; iCount < list_ParentsLinksAll.Count; iCount++)
                    {
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter("inGroupType", sGroupType);
                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);

                        sCaseId = list_ParentsLinksAll[iCount];

                        // Case Id is of a Parent Node
                        sTRGCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseId, s2DArr_CaseIDsAll);

                        // inCaseId is added even when no mapping was found; an empty or null
                        // target id skips the parent, and the next pass clears the parameters
                        // again.
                        phdAdo.AddInputParameter("inCaseId", sTRGCaseId);

                        //>>>> 3 Section 
                        if (!string.IsNullOrEmpty(sTRGCaseId))
                        {                            
                            // A null or empty GroupType result means the target case is not yet in
                            // the group 8 link table for the target scenario; for example, target
                            // scenario 12 and case 340 give a query ending in CorpScenarioId = 12
                            // AND CaseId = 340.
                            sLinks_Sql = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + 
                                sGroupType + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sTRGCaseId);

                            // LinksIns_BaseCase runs with the inGroupType, inScenId and inCaseId
                            // parameters added before the lookup, so the order of these steps
                            // matters.
                            if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinks_Sql).ToString()))
                            {
                                //>>>>3
                                phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();
                            }

                            // The existing children of the target parent are removed before the
                            // rebuild, so the children found below replace them rather than adding
                            // to them. This procedure names its group parameter inGrpType, unlike
                            // the insert procedures.
                            phdAdo.clearParameters();

                            phdAdo.AddInputParameter("inGrpType", sGroupType);
                            phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                            phdAdo.AddInputParameter("inCaseId", sTRGCaseId);
                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                            phdAdo.CmdType = CommandType.StoredProcedure;
                            phdAdo.ExecuteNonQuery();

                            //getAllDescendants - Get Child links for each Parent  
                            string sGetDescendantsNodes = @"declare @wLinkNode hierarchyid; declare @inGroupTypeId int = " + sGroupType + "; declare @inScenId int = " + ToSqlInt(sSourceCorpScenId) + "; declare @incaseid int = " + ToSqlInt(sCaseId) +
                                       "; set @wLinkNode = dbo.LinksGetNodeCase(@inGroupTypeId, @inScenId,@incaseid); " +
                                       "select  par.CaseId, lcg.CaseId from Cases.LinksCaseGroup lcg inner join Cases.LinksCaseGroup par on lcg.LinkNode.IsDescendantOf(par.LinkNode) = 1 and par.LinkLevel = lcg.LinkLevel -1 " +
                                       " where lcg.LinkNode.IsDescendantOf(@wLinkNode) = 1 and lcg.LinkLevel >= 3 and lcg.CaseId <> @incaseid order by lcg.LinkNode;";

                            // QueryToPairList runs on phdAdoSource, so the pairs hold source ids
                            // and still need mapping.
                            List<PairClass> pairList = MergeCls.QueryToPairList(phdAdoSource, sGetDescendantsNodes);

                            // The row count comes from the value held in s2DArr_CaseIDsAll[0,0].
                            // Cell [0,0] then holds the pair count, column 1 the parent id and
                            // column 2 the child id, so row 0 carries both the count and the first
                            // pair.
                            sa0_ParentLinks2 = new string[Convert.ToInt32(s2DArr_CaseIDsAll[0,0]), 3];
                            
                                iCount1 = 0;

                                foreach (var pair in pairList)
                                {                                    
                                    // The count is rewritten for every pair, so it ends equal to
                                    // the number of pairs: with three pairs, [0,0] ends as "3" and
                                    // rows 0 to 2 hold them. With no pairs, [0,0] stays null, and
                                    // Convert.ToInt32 of a null string gives 0, so the loop below
                                    // does not run.
                                    sa0_ParentLinks2[0, 0] = (iCount1 + 1).ToString();
                                    sa0_ParentLinks2[iCount1, 1] = pair.id1.ToString();
                                    sa0_ParentLinks2[iCount1, 2] = pair.id2.ToString();

                                    iCount1 = iCount1 + 1;
                                }

                            iCount1 = 0;

                            // The pairs are in LinkNode order, which for hierarchyid is
                            // depth-first, so a node is handled before its own descendants.
                            for (; iCount1 < Convert.ToInt32(sa0_ParentLinks2[0, 0]); iCount1++)
                            {
                                //Process a child ANY DEPTH
                                sTRGCaseId = string.Empty;
                                // Column 1 is the pair's parent. It is mapped to a target id, and
                                // a pair whose parent has no target id is skipped.
                                sCaseId = sa0_ParentLinks2[iCount1, 1];

                                //Change sCaseId (Linked Child SrcID to Linked Child TrgID)
                                sTRGCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseId, s2DArr_CaseIDsAll);

                                if (!string.IsNullOrEmpty(sTRGCaseId))
                                {
                                    sLinks_Sql = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + sGroupType + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sTRGCaseId);

                                    // A null or empty result means the mapped parent is not yet
                                    // linked in the target scenario.
                                    if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinks_Sql).ToString()))
                                    {
                                        // In that case the unlinked target case is cleared of
                                        // children before a base case is added.
                                        phdAdo.clearParameters();
                                        phdAdo.AddInputParameter("inGrpType", sGroupType);
                                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                        phdAdo.AddInputParameter("inCaseId", sTRGCaseId);
                                        phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                        phdAdo.ExecuteNonQuery();

                                        //<<<<1
                                        //Here we use TrgId since it is the linked Trg Case, not the source case, not the scenario, but the case.
                                        sCaseId = sa0_ParentLinks2[iCount1 - 1, 1];
                                        // The base case added here is the mapped parent of the
                                        // previous pair (row iCount1 - 1), not the current one.
                                        sTRGCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseId, s2DArr_CaseIDsAll);

                                        phdAdo.clearParameters();
                                        phdAdo.AddInputParameter("inGroupType", sGroupType);
                                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                        phdAdo.AddInputParameter("inCaseId", sTRGCaseId);

                                        phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                        phdAdo.ExecuteNonQuery();
                                    }
                                    else if (Convert.ToInt32(sa0_ParentLinks2[0, 0]) >= iCount1)
                                    {
                                        //LINK
                                        //CHILD CONNECT TO PARENT
                                        sTRGCaseId2 = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sa0_ParentLinks2[iCount1, 2], s2DArr_CaseIDsAll);

                                        //>>>>4
                                        if (!string.IsNullOrEmpty(sTRGCaseId2))
                                        {
                                            // Reached only when the pair's parent is already
                                            // linked and its child (column 2) has a target id. The
                                            // else-if test, count >= iCount1, always holds inside
                                            // the loop because iCount1 stays below the count
                                            // there.
                                            sLinks_Sql = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + sGroupType + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sTRGCaseId2);

                                            //NOT CONNECTED TO YET
                                            if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sLinks_Sql).ToString()))
                                            {
                                                // A child that is not yet linked is cleared of
                                                // children and then attached with offset 0 under the
                                                // mapped parent of this same pair.
                                                phdAdo.clearParameters();
                                                phdAdo.AddInputParameter("inGrpType", sGroupType);
                                                phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                phdAdo.AddInputParameter("inCaseId", sTRGCaseId2);
                                                phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                                phdAdo.CmdType = CommandType.StoredProcedure;
                                                phdAdo.ExecuteNonQuery();

                                                sTRGCaseId = string.Empty;
                                                sCaseId = sa0_ParentLinks2[iCount1, 1];
                                                sTRGCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseId, s2DArr_CaseIDsAll);

                                                if (!string.IsNullOrEmpty(sTRGCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter("inGroupType", sGroupType);
                                                    phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter("inBaseCaseId", sTRGCaseId);
                                                    // LinksIns_ChildCase takes the parent and the child
                                                    // under inBaseCaseId and inChildCaseId, not the
                                                    // inCaseId name used by the other procedures.
                                                    phdAdo.AddInputParameter("inChildCaseId", sTRGCaseId2);
                                                    phdAdo.AddInputParameter("inOffset", "0");
                                                    phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                    phdAdo.CmdType = CommandType.StoredProcedure;
                                                    phdAdo.ExecuteNonQuery();
                                                }
                                            }
                                            else
                                            {
                                                // Child Exist 
                                                sCaseId = sa0_ParentLinks2[iCount1 - 1, 2];
                                                // When the child is already linked, the base for the
                                                // new child link is the mapped child id of the
                                                // previous pair (row iCount1 - 1), not this pair's
                                                // parent.
                                                sTRGCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseId, s2DArr_CaseIDsAll);

                                                if (!string.IsNullOrEmpty(sTRGCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter("inGroupType", sGroupType);
                                                    phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter("inBaseCaseId", sTRGCaseId);
                                                    phdAdo.AddInputParameter("inChildCaseId", sTRGCaseId2);
                                                    phdAdo.AddInputParameter("inOffset", "0");
                                                    phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                    phdAdo.CmdType = CommandType.StoredProcedure;
                                                    phdAdo.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                    }
                                }
                            }    
                        }                    
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = string.Empty;
                // The full exception text is stored in MergeCls.sMsg_CaseMerge before the wrapped
                // exception is thrown, so callers can read the message as well as catch the
                // exception.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRGIncrementalsCaseValues()." + ex;
                throw new Exception("Error in Add_TRGIncrementalsCaseValues().", ex);
            }
        }

        /// <summary>
        /// Does the same link rebuild as one T-SQL batch on the target connection. It maps ids
        /// through PhdMerge.TempMerge_CaseSrcTrgId rather than s2DArr_CaseIDsAll and reads the
        /// source tree through the sSourceServerDBName prefix.
        /// </summary>
        public bool Add_TRGIncrementalsCaseValues_New(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName,
           string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId,
           Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // The batch runs LinksIns_GroupType and LinksIns_Scenario for group 8 and the target
            // scenario, then opens a cursor over the distinct source case ids at link level 3
            // (@maxLinkLevel) in the source scenario. Each mapping variable is set to 0 before its
            // SELECT, because a SELECT that finds no row leaves a T-SQL variable unchanged; 0
            // therefore means unmapped, and that case is skipped.
            try
            {
                // sSourceServerDBName is pasted directly in front of schema names, so it must be
                // empty or end with a separator: "SrcDb." yields SrcDb.Cases.LinksCaseGroup.
                // Unprefixed names resolve in the target connection's database. A mapped parent is
                // added as a base case and cleared of children. A second cursor then walks its
                // source descendants at level 3 or deeper in LinkNode order, and is closed and
                // deallocated after each parent so its DECLARE can run again.
                string sSqlLinksCmdText = "DECLARE @inSRCCorpScenId int =  " + ToSqlInt(sSourceCorpScenId) + " \r\n " +
                          "DECLARE @inTRGCorpScenId int =  " + ToSqlInt(sTargetCorpScenId) + "   \r\n " +
                          "DECLARE @sSelValNewExist int  = 0 "+
                          "DECLARE @maxLinkLevel int = 3 --As per SP\r\n" +
                          "DECLARE @inCorpScenarioId int\r\n" +
                          "DECLARE @inTRGCaseId  int\r\n" +
                          "DECLARE @sConstGroupTypeId int = 8 --For Incrementals\r\n" +
                          "DECLARE @TRGParentGrpCaseID int\r\n" +
                          "DECLARE @SRCParentGrpCaseID int\r\n" +
                          "DECLARE @SRCChildGrpCaseID int\r\n" +
                          "DECLARE @TRGChildGrpCaseID int\r\n" +
                          "DECLARE @TRGGroupType int\r\n" +
                          "DECLARE @SRCLnkCsGrpId int\r\n" +
                          "DECLARE @TRGLnkCsGrpId int\r\n" +
                          "DECLARE @inSRCCsLnkCaseGroup int\r\n" +
                          "DECLARE @inTRGCsLnkCaseGroup int\r\n" +
                          "\r\n--2 LinksIns_GroupType\r\n\t\t"+
                          "EXEC dbo.LinksIns_GroupType @sConstGroupTypeId\r\n" +                         
                          "--3 LinksIns_Scenario\r\n\t\t"+
                          "EXEC @SRCChildGrpCaseID = dbo.LinksIns_Scenario @sConstGroupTypeId, @inTRGCorpScenId\r\n" +
                        "\r\ndeclare Cursor_ParentID CURSOR FOR \r\n"+ 
                        "select distinct cgl.CaseId from " + sSourceServerDBName + "Cases.LinksCaseGroup cgl where cgl.GroupType = @sConstGroupTypeId and \r\n"+
                        "cgl.CorpScenarioId = @inSRCCorpScenId and cgl.LinkLevel = @maxLinkLevel order by cgl.caseId\r\n"+ 
                        "OPEN Cursor_ParentID\r\n"+ 
                        "FETCH NEXT FROM Cursor_ParentID INTO @SRCParentGrpCaseID\r\n"+ 
                        "WHILE @@FETCH_STATUS = 0\r\n"+ 
                        "BEGIN \r\n\t" +
                            "--GET TRG Parent Grp CaseID\r\n\t" +
                            "PRINT @SRCParentGrpCaseID\r\n\t" +
                            "SET @TRGParentGrpCaseID = 0\r\n \t" +
                            "Select @TRGParentGrpCaseID = CaseCaseIdTrg from PhdMerge.TempMerge_CaseSrcTrgId Where CaseCaseIdSrc = @SRCParentGrpCaseID\r\n\t" +
                        "if (@TRGParentGrpCaseID != 0) \r\n" +
                        "Begin \r\n\t\t"+
                            "PRINT 'TRG' PRINT @TRGParentGrpCaseID" +
                             "                               \r\n"+                             
                            "                                                  "+
                            "----4 LinksIns_BaseCase\r\n\t\t" +
                            "EXEC dbo.LinksIns_BaseCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGParentGrpCaseID\r\n"+                             
                            "----5 Links_DeleteChildrenFromCase\t\r\n\t\t"+                             
                            "EXEC dbo.Links_DeleteChildrenFromCase @sConstGroupTypeId, @inTRGCorpScenId,@TRGParentGrpCaseID\r\n"+ 
                            "----6 Cases.getAllDescendants\r\n" +
                                "declare @wLinkNode hierarchyid   \r\n"+
                                "set @wLinkNode = "+ sSourceServerDBName + "dbo.LinksGetNodeCase(@sConstGroupTypeId, @inSRCCorpScenId, @SRCParentGrpCaseID)\r\n"+
                                "DECLARE Cursor_SRCLnkCsGrp CURSOR FOR \r\n"+ 
                                "Select lcg.CaseId from "+ sSourceServerDBName + "Cases.LinksCaseGroup lcg "+ 
                                " where lcg.LinkNode.IsDescendantOf(@wLinkNode) = 1 \r\n"+
                                "and lcg.LinkLevel >= 3 and lcg.CaseId <> @SRCParentGrpCaseID order by lcg.LinkNode\r\n"+ 
	                                    "OPEN Cursor_SRCLnkCsGrp\r\n"+ 
	                                    "FETCH NEXT FROM Cursor_SRCLnkCsGrp INTO @SRCLnkCsGrpId\r\n"+ 
	                                    "WHILE @@FETCH_STATUS = 0\r\n"+ 
	                                    "BEGIN \r\n\t\t"+
		                                "SET @TRGLnkCsGrpId = 0\r\n\t\t"+
		                                "Select @TRGLnkCsGrpId = CaseCaseIdTrg from PhdMerge.TempMerge_CaseSrcTrgId Where CaseCaseIdSrc = @SRCLnkCsGrpId\r\n"+                               
		                                "if (@TRGLnkCsGrpId != 0) \r\n\t\t"+
		                                "Begin \r\n\t\t"+
                                        "    --PRINT @TRGLnkCsGrpId\r\n\t\t" +	                            
		                                "    SET @TRGGroupType = 0\r\n\t\t"+
		                                "    Select @TRGGroupType = GroupType from Cases.LinksCaseGroup where GroupType = @sConstGroupTypeId \r\n\t\t"+
		                                "    AND CorpScenarioId = @inTRGCorpScenId AND CaseId = @TRGLnkCsGrpId\r\n\t\t"+                                   
		                                        "if(@TRGGroupType != 0)\r\n\t\t" +
		                                        "Begin\r\n\t\t\t" +
			                                    "--SP dbo.Links_DeleteChildrenFromCase \r\n\t\t\t" +
			                                    "EXEC dbo.Links_DeleteChildrenFromCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGLnkCsGrpId\r\n\t\t\t" +
			                                    "--SP dbo.LinksIns_BaseCase\r\n\t\t\t" +
			                                    "--PRINT 'IF LinksIns_BaseCase' \r\n\t\t\t" +
			                                    "EXEC @SRCChildGrpCaseID = dbo.LinksIns_BaseCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGLnkCsGrpId\r\n\t\t" +
		                                        "End\r\n\t\t" +                                        
		                               "Else\r\n\t\t"+
		                               "Begin\r\n" +                                       
                                           "SET @TRGGroupType = 0\r\n\t\t\t" +
			                               "Select @TRGChildGrpCaseID = CaseCaseIdTrg from PhdMerge.TempMerge_CaseSrcTrgId Where CaseCaseIdSrc = @SRCChildGrpCaseID\r\n\t\t\t" +
			                               "Select @TRGGroupType= GroupType from Cases.LinksCaseGroup "+
			                               "where GroupType = @sConstGroupTypeId \r\n\t\t"+
			                               "AND CorpScenarioId = @inTRGCorpScenId AND CaseId = @TRGLnkCsGrpId\r\n\t\t\t" +
			                               "if(@TRGGroupType = 0)\r\n\t\t\t\t" +
				                              "Begin\r\n\t\t\t\t\t" +
					                          "--Links_DeleteChildrenFromCase\r\n\t\t\t\t\t" +
					                          "EXEC dbo.Links_DeleteChildrenFromCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGChildGrpCaseID\r\n\t\t\t\t\t" +
					                          "--LinksIns_ChildCase\r\n\t\t\t\t\t" +
					                          "PRINT 'ELSE LinksIns_ChildCase' \r\n\t\t\t\t\t" +
					                          "EXEC dbo.LinksIns_ChildCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGParentGrpCaseID,@TRGChildGrpCaseID,0\r\n\t\t\t\t" +
				                            "End\r\n\t\t\t\t" +
				                            "Else\t\t\t\t\t\r\n\t\t\t"+
				                            "Begin\r\n\t\t\t\t\t" +
					                            "--SP dbo.LinksIns_ChildCase\r\n\t\t\t\t\t" +
					                            "PRINT 'LinksIns_ChildCase' \r\n\t\t\t\t\t" +
					                            "EXEC dbo.LinksIns_ChildCase @sConstGroupTypeId, @inTRGCorpScenId, @TRGParentGrpCaseID,@TRGChildGrpCaseID,0\r\n\t\t\t\t" +
				                            "End\r\n\t\t\t" +
			                            "End\t\t\r\n\t\t"+			
		                            "END\r\n\t\t" +
		                            "FETCH NEXT FROM Cursor_SRCLnkCsGrp into @SRCLnkCsGrpId \r\n" +
		                "END \r\n" +
		                "CLOSE Cursor_SRCLnkCsGrp \r\n" +
		                "DEALLOCATE Cursor_SRCLnkCsGrp\r\n" +		                
                    "END" +
                    "\r\n"+                         
                "FETCH NEXT FROM Cursor_ParentID into @SRCParentGrpCaseID \r\n" +
                "END\r\n" +
                "CLOSE Cursor_ParentID \r\n" +
                "DEALLOCATE Cursor_ParentID" ;               

                // A mapped descendant already linked in the target is cleared of children and
                // re-added as a base case. One not yet linked is attached with offset 0 directly
                // under the level-3 target parent, using @TRGChildGrpCaseID mapped from
                // @SRCChildGrpCaseID. That variable holds the return value of the most recent EXEC
                // assigned to it (LinksIns_Scenario or LinksIns_BaseCase). Its repeated GroupType
                // lookup finds the same missing row, so the branch that clears children first is
                // taken.
                phdAdo.ExecuteNonQuery(sSqlLinksCmdText);

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = string.Empty;                
                MergeCls.sMsg_CaseMerge = "Error in Add_TRGIncrementalsCaseValues_New()." + ex;
                throw new Exception("Error in Add_TRGIncrementalsCaseValues_New().", ex);
            }
        }

        /// <summary>
        /// Upserts the source scenario's incremental property rows for mapped cases into the target
        /// Cases.IncrementalProperties with one MERGE, run on phdAdoTRG.
        /// </summary>
        public bool Add_TRGIncrementalPropertiesValues_New(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, string[,] s2DArr_CaseIDsSel,
            string sSourceCorpScenId, string sCorpTrgScenId, Boolean bAddorSkipNewCases, int iTargetProjProjectId, 
            int iSourceProjProjectId, int iConstGroupTypeId, 
            Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // dictSelectedUserCaseAttbs must contain the UIResources.Incrementals key; otherwise
            // the Dictionary indexer throws KeyNotFoundException, which the catch below wraps like
            // any SQL error.
            try
            {
                // Source rows are joined to the case id map, and the target scenario id comes from
                // the PhdMerge.TempMerge_CorpScenario row for the source scenario; a second such
                // row would duplicate every source row. Rows whose case maps to 0 never match and
                // are never inserted. For example, with overwrite 0 and addNewCases 1, an existing
                // target row stays unchanged while an unmatched mapped case is inserted.
                string sSqlTrgDBCmdText = "\r\n" +
                    "DECLARE @overwriteExisting int = "+(dictSelectedUserCaseAttbs[UIResources.Incrementals] ? "1" : "0")+"\r\n"+
                    "DECLARE @addNewCases int = " + (bAddorSkipNewCases ? "1" : "0") + "\r\n"+
                    "DECLARE @inScenId int =  " + ToSqlInt(sSourceCorpScenId) + "   \r\n"+
                    "                  \r\n"+
                    "MERGE Cases.IncrementalProperties AS TARGET USING\r\n" +
                    "(SELECT scip.GroupType, cs.CorpScenIdTrg, tc.CaseCaseIdSrc, tc.CaseCaseIdTrg, scip.FiscalModels, scip.DailyData, scip.Investments,\r\n"+
                    "scip.MonthlyHistory, scip.Ownership, scip.ProjectionsAll, scip.EcoOptions, scip.GeneralInfo, scip.TestData, \r\n"+
                    "scip.Revenue, scip.Expenses, scip.Shrinkage\r\n"+
                    "FROM " + sSourceServerDBName + "Cases.IncrementalProperties scip\r\n"+
                    "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc ON scip.CaseId = tc.CaseCaseIdSrc \r\n"+
                    "INNER JOIN PhdMerge.TempMerge_CorpScenario cs on cs.CorpScenIdSrc = @inScenId where scip.CorpScenarioId = @inScenId)\r\n"+
                    "AS SOURCE(GroupType, CorpScenarioId, CaseIdSrc, CaseIdTrg, FiscalModels, DailyData, Investments,\r\n"+
                    "MonthlyHistory,Ownership,ProjectionsAll,EcoOptions,GeneralInfo,TestData,Revenue,Expenses,Shrinkage) \t  \r\n"+
                    "ON SOURCE.CaseIdTrg <> 0 AND SOURCE.CaseIdTrg = TARGET.CaseId and SOURCE.CorpScenarioId = TARGET.CorpScenarioId \r\n"+
	                "  \r\n"+                    
                    "WHEN MATCHED AND @overwriteExisting = 1 THEN\r\n"+
                    "UPDATE SET GroupType = SOURCE.GroupType, CorpScenarioId =  SOURCE.CorpScenarioId, CaseId = SOURCE.CaseIdTrg,"+
                        "FiscalModels = SOURCE.FiscalModels,\r\n" +
                    "DailyData = SOURCE.DailyData, Investments = SOURCE.Investments,"+ 
                    "MonthlyHistory = SOURCE.MonthlyHistory, Ownership = SOURCE.Ownership, \r\n"+
                    "ProjectionsAll = SOURCE.ProjectionsAll,EcoOptions = SOURCE.EcoOptions," +
                    "GeneralInfo = SOURCE.GeneralInfo, TestData = SOURCE.TestData, Revenue = SOURCE.Revenue, \r\n"+
                    "Expenses = SOURCE.Expenses, Shrinkage = SOURCE.Shrinkage\r\n"+
	                "  \r\n"+
                    "WHEN NOT MATCHED AND @addNewCases = 1 AND SOURCE.CaseIdTrg <> 0 THEN      \r\n"+
                    "INSERT (GroupType, CorpScenarioId, CaseId, FiscalModels, DailyData, Investments,\r\n"+
                    "MonthlyHistory, Ownership, ProjectionsAll,EcoOptions, GeneralInfo, TestData, Revenue, Expenses, Shrinkage)\r\n"+
                    "VALUES (SOURCE.GroupType, SOURCE.CorpScenarioId, SOURCE.CaseIdTrg, SOURCE.FiscalModels, SOURCE.DailyData, SOURCE.Investments,\r\n"+
                    "SOURCE.MonthlyHistory, SOURCE.Ownership, SOURCE.ProjectionsAll, SOURCE.EcoOptions, SOURCE.GeneralInfo, SOURCE.TestData, \r\n"+
                    "SOURCE.Revenue, SOURCE.Expenses, SOURCE.Shrinkage); \r\n"+
                "";

                // Parameters are cleared before the text command runs, because the batch declares
                // its own variables and takes none.
                phdAdoTRG.clearParameters();
                phdAdoTRG.ExecuteNonQuery(sSqlTrgDBCmdText);                

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = string.Empty;
                MergeCls.sMsg_CaseMerge = "Error in Add_TRGIncrementalPropertiesValues_New()." + ex;
                throw new Exception("Error in Add_TRGIncrementalPropertiesValues_New().", ex);
            }
        }

        /// <summary>
        /// Returns the canonical integer text of sValue, so only an integer literal reaches the SQL
        /// text. NumberStyles.Integer allows surrounding spaces and a leading sign: " 42 " becomes
        /// "42" and "-7" stays "-7". "4.5" or "1,000" throws FormatException, a value outside the
        /// Int32 range throws OverflowException, and null throws ArgumentNullException.
        /// </summary>
        private static string ToSqlInt(string sValue)
        {
            return int.Parse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        //==========================================================================================================
    }
}
