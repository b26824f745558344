using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    /// <summary>
    /// This class will have case matching functions   
    /// </summary>
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// This function will update the scenario at TRG with values of PRMS table from Source Project
        /// </summary>
        /// <param name="phdAdoSource">An instance of source database for reading content from Source Database</param>
        /// <param name="phdAdo">An instance of Target Database for creating project and adding wells to the project</param>
        /// <param name="sSourceServerDBName">Source Server database name</param>
        /// <param name="sSourceScenarioId">Source scenario id</param>
        /// <param name="sTRGScenarioId">Target Scenario id</param>
        /// <param name="bAddorSkipNewCases">To get the flag if new cases needs to be added or existing cases needs to be updated only</param>
        /// <param name="dictSelectedUserCaseAttbs">User selected Case distinct properties list</param>
        /// <param name="s2DArr_ALLTmpCaseIDs">Case tag value from 2D array</param>
        /// <returns>Returns true for successful not false</returns>
        public bool Add_TRG_PRMS(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sSourceScenarioId, string sTRGScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string[,] s2DArr_ALLTmpCaseIDs)
        {
            try
            {
                // The MERGE keys on target case id and qualifier id. The inner joins drop any
                // source rating whose case, classification, category, subcategory or qualifier has
                // no row in its PhdMerge.TempMerge_ mapping table, so only fully mapped ratings
                // reach the target. @overwriteExisting comes from the user's PRMS selection and
                // controls updates to existing rows. @addNewCases controls inserts. If both are 0,
                // the statement changes nothing. sSourceServerDBName is pasted directly in front
                // of the schema name, so it must carry its own trailing separator (for example
                // "SrcDb." gives "SrcDb.Cases.PRMSQualifier"). An empty name reads the table from
                // the target database instead. Convert.ToInt32 throws FormatException on a
                // non-numeric scenario id; the catch below turns that into a false return. The
                // session context key UpdatePRMS is set to the source scenario id on this
                // connection before the MERGE runs, in the same batch.
                string sSQL = (@"SET nocount ON
                             SET CONTEXT_INFO 0x01010101;

                             DECLARE @overwriteExisting int = " + (dictSelectedUserCaseAttbs[UIResources.PRMS] ? "1" : "0") + @"
                             DECLARE @inScenId int = " + Convert.ToInt32(sSourceScenarioId) + @"
                             DECLARE @addNewCases int = " + (bAddorSkipNewCases ? "1" : "0") + @"
                             DECLARE @inTRGCorpScenId int =  " + Convert.ToInt32(sTRGScenarioId) + @"   

                             exec sys.sp_set_session_context N'UpdatePRMS', @inScenId;
                             MERGE Cases.PRMSQualifier AS target USING
                                    (SELECT cst.CaseCaseIdTrg, tq.TrgQualifierId, tcl.TrgClassSortNum, trcl.TrgCatSortNum, privara.TrgSubCatSortNum
                                    FROM " + sSourceServerDBName + @"Cases.PRMSQualifier scpq
                                           INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId cst ON cst.CaseCaseIdSrc = scpq.CaseId
                                           INNER JOIN PhdMerge.TempMerge_Classification tcl ON tcl.SrcClassSortNum = scpq.ClassSortNumber
                                           INNER JOIN PhdMerge.TempMerge_Category trcl ON trcl.SrcCatSortNum = scpq.RsvClassSortNumber
                                           INNER JOIN PhdMerge.TempMerge_Subcategory privara ON privara.SrcSubCatSortNum = scpq.RsvCatSortNumber
                                           INNER JOIN PhdMerge.TempMerge_CorpQualifier tq ON scpq.QualifierId = tq.SrcQualifierId)
                                    source (TrgCaseId, QualifierId, ClassificationSortNumber, RsvClassSortNumber, RsvCatSortNumber)
                                    ON source.TrgCaseId <> 0 AND source.TrgCaseId = Target.CaseId AND source.QualifierId = target.QualifierId

                                    WHEN MATCHED AND @overwriteExisting = 1 THEN
                                           UPDATE SET classSortNumber = source.ClassificationSortNumber,
                                                  RsvClassSortNumber = source.RsvClassSortNumber, RsvCatSortNumber = source.RsvCatSortNumber
                                    WHEN NOT MATCHED AND @addNewCases = 1 AND source.TrgCaseId <> 0 THEN
                                    INSERT (CaseId, QualifierId, ClassSortNumber, RsvClassSortNumber, RsvcatSortNumber)
                                    VALUES (source.TrgCaseId, source.QualifierId, source.ClassificationSortNumber, source.RsvClassSortNumber, source.RsvcatSortNumber);");

                phdAdo.ExecuteNonQuery(sSQL);

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and recorded in the shared status message, and the method
                // returns false instead of throwing.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_PRMS()." + ex.ToString();
                MergeCls.MergeLogger("Error in Add_TRG_PRMS().", ex);
            }

            return false;
        }

        /// <summary>
        /// This function will add/update the scenario at TRG with Group Cases, Incremental Cases and 
        /// Recompletion Cases from Source Project
        /// </summary>
        /// <param name="phdAdoSource">An instance of source database for reading content from Source Database</param>
        /// <param name="phdAdo">An instance of Target Database for creating project and adding wells to the project</param>
        /// <param name="sSourceServerDBName">Source Server database name</param>
        /// <param name="bAddorSkipNewCases">To get the flag if new cases needs to be added or existing cases needs to be updated only</param>
        /// <param name="dictSelectedUserCaseAttbs">Dictionary variable to have Case properties which has been selected by user</param>
        /// <param name="TargetProjProjectId">Target Project Id</param>
        /// <param name="SourceProjProjectId">Source Project Id</param>
        /// <param name="sSourceCorpScenId">Source Scenario Id</param>
        /// <param name="sTargetCorpScenId">Target Scenario Id</param>
        /// <param name="s2DArr_AllCaseCases">variable to contain Case Tags from 2D array</param>
        /// <returns>Returns true for successful not false</returns>
        public bool AddUpdateTRG_GroupCaseRecompIncrementalValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, int TargetProjProjectId, int SourceProjProjectId, string sSourceCorpScenId, string sTargetCorpScenId, string[,] s2DArr_AllCaseCases)
        {
            List<string> LISTrecipCaseids = new List<string>();
            List<string> LISTincrCaseids = new List<string>();
            // columnId is never changed here, so Add_TRGIncrementalPropertiesValues_New always
            // receives 0.
            int columnId = 0;

            try
            {
                DataTable dt3 = new DataTable();
                MergeCls.sMsg_CaseMerge = "";

                // The child merges run only when the first cell of the array parses to a positive
                // integer. A non-numeric cell throws FormatException, and an empty array throws
                // IndexOutOfRangeException. Both are caught below and the method returns false.
                if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0)
                {
                    // Group cases are merged first, then incrementals, then their properties, then
                    // recompletions. Each status assignment replaces the previous one.
                    // AddUpdateTRG_GroupCaseValues throws on failure, and the catch below
                    // overwrites the status with the error text and skips the remaining steps.
                    AddUpdateTRG_GroupCaseValues(phdAdoSource, phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    MergeCls.sMsg_CaseMerge = "Group Cases Data Merged.";

                    Add_TRGIncrementalsCaseValues(phdAdoSource, phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    MergeCls.sMsg_CaseMerge = "Incrementals Cases Data Merged.";

                    Add_TRGIncrementalPropertiesValues_New(phdAdoSource, phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, bAddorSkipNewCases, TargetProjProjectId, SourceProjProjectId, columnId, dictSelectedUserCaseAttbs);
                    MergeCls.sMsg_CaseMerge = "Incrementals Cases Properties Data Merged.";

                    Add_TRG_RecompletionCaseValues(phdAdoSource, phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    MergeCls.sMsg_CaseMerge = "Recompletion Cases Data Merged.";
                }

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_GroupCaseRecompIncrementalValues()." + ex.ToString();
            }

            return false;
        }

        /// <summary>
        /// This function will loop through all group cases & table(GroupCase,CaseProperty). Insert/update the 
        /// table(GroupCase, CaseProperty) for each group case from source project to target project.
        /// </summary>
        /// <param name="phdAdoSource">An instance of source database for reading content from Source Database</param>
        /// <param name="phdAdo">An instance of Target Database for creating project and adding wells to the project</param>
        /// <param name="sSourceServerDBName">Source Server database name</param>
        /// <param name="s2DArr_CaseIDsAll">Variable to contain all Cases Tags from 2D Array</param>
        /// <param name="sSourceCorpScenId">Source Scenario Id </param>
        /// <param name="sTargetCorpScenId">Target Scenario Id</param>
        /// <param name="iTargetProjProjectId">Target Project Id</param>
        /// <param name="iSourceProjProjectId">Source Project Id</param>
        /// <returns>Returns true for successful not false</returns>
        public bool AddUpdateTRG_GroupCaseValues_New(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            try
            {
                #region Merge With SP From EcoPhd
                // This is the single-batch form of the group rebuild. It walks every link-level-2
                // parent group of the source scenario with ProjectId 1 that has a mapped target
                // case id. For each parent it deletes
                // the target group, upserts its case properties, inserts the base case, and then
                // adds each mapped child. The delete has to run before the inserts so that
                // children from an earlier run are not added twice. If
                // corp.getLinkedGroupsScenarioId returns a positive id, that id is used only to
                // find the current parent's children; @inSRCCorpScenId itself is not changed, so
                // the CaseProperty lookup and later parents still use the source scenario.
                // @inTRGChildCaseId is reset to 0
                // before each lookup, because a SELECT that finds no row leaves the variable
                // holding the previous child's id. With the reset, an unmapped child is skipped
                // instead of being inserted as the previous child again.
                string strPrecedinggCmdTxt = @"DECLARE @inSRCCorpScenId int =  " + Convert.ToInt32(sSourceCorpScenId) + @" 
                        DECLARE @inTRGCorpScenId int =  " + Convert.ToInt32(sTargetCorpScenId) + @"   
                        DECLARE @inTRGCaseId  int 
                        DECLARE @sConstGroupTypeId int = 7--For GRP Cases 
                        DECLARE @SRCParentGrpCaseID int 
                        DECLARE @SRCChildCaseId int 
                        DECLARE @TRGParentGrpCaseID int 
                        DECLARE @SRCChildGrpCaseID int 
                        DECLARE @TRGChildGrpCaseID int 
                        DECLARE @inSumPlot tinyint 
                        DECLARE @inVolumeInterest tinyint 
                        DECLARE @inVolumeGather tinyint 
                        DECLARE @inIncludeTestData bit 
                        DECLARE @inDebugMode bit 
                        DECLARE @inEconomicLife tinyint 
                        DECLARE @inCaseLife tinyint 
                        DECLARE @inNormalizeOn tinyint 
                        DECLARE @inBeginNormalization tinyint 
                        DECLARE @inUseBlendedOwnership bit 
                        DECLARE @inCasesCanDieBeforeTheGEL bit 
                        DECLARE @inSumDaily bit 
                        DECLARE @inChildCaseId int 
                        DECLARE @inSRCChildCaseId int 
                        DECLARE @inTRGChildCaseId int 
                        DECLARE @inBOEAllocations bit 
                        DECLARE @inFromMerge bit 
                        DECLARE @inoutAutoId int 
                        DECLARE @idNode hierarchyid 
                        DECLARE @replaceScenarioId int 
                        DECLARE @inParentLevel int 
                        SET @inParentLevel = 2 
                        SET nocount on; 
                        --SP Groups.ReadParentCases 
                        declare Cursor_ParentID CURSOR FOR 
                        select lg.CaseId from " + sSourceServerDBName + @"groups.LinksGroups lg 
                        inner join PhdMerge.TempMerge_CaseSrcTrgId pm ON pm.CaseCaseIdSrc = lg.CaseId 
                        where lg.LinkLevel = 2 and lg.ProjectId = 1 and lg.CorpScenarioId = @inSRCCorpScenId
                        OPEN Cursor_ParentID
                        FETCH NEXT FROM Cursor_ParentID INTO @SRCParentGrpCaseID 
                         WHILE @@FETCH_STATUS = 0 
                         BEGIN 
                                EXEC @SRCChildGrpCaseID = " + sSourceServerDBName + @"Groups.GetChildOneLevel @inSRCCorpScenId, @SRCParentGrpCaseID, 2 
                                Select @TRGParentGrpCaseID = CaseCaseIdTrg from PhdMerge.TempMerge_CaseSrcTrgId Where CaseCaseIdSrc = @SRCParentGrpCaseID 
                                --SP Groups.DeleteGroup 
                                EXEC Groups.DeleteGroup @inTRGCorpScenId, @TRGParentGrpCaseID, 1 
                                --SP Groups.Upsert_CaseProperty 
                                SELECT @inTRGCaseId = TmpCC.CaseCaseIdTrg, @inSumPlot = SumPlot, @inVolumeInterest = VolumeInterest, 
                                @inVolumeGather = VolumeGather,@inIncludeTestData = IncludeTestData,@inEconomicLife = EconomicLife, 
                                @inCaseLife = CaseLife, @inDebugMode = DebugMode,@inNormalizeOn = NormalizeOn,@inBeginNormalization = BeginNormalization, 
                                @inUseBlendedOwnership = UseBlendedOwnership,@inCasesCanDieBeforeTheGEL = CasesCanDieBeforeTheGEL, 
                                @inSumDaily = SumDaily,@inBOEAllocations = BOEAllocations, @inFromMerge = 1, @inoutAutoId = -1 
                                FROM " + sSourceServerDBName + @"Groups.CaseProperty GCP 
                                Inner Join " + sSourceServerDBName + @"Cases.Cases CC ON CC.CaseCaseId = GCP.CaseId 
                                Inner Join PhdMerge.TempMerge_CaseSrcTrgId TmpCC ON TmpCC.CaseCaseIdSrc = GCP.CaseId 
                                where GCP.CorpScenarioId = @inSRCCorpScenId AND GCP.CaseId = @SRCParentGrpCaseID 
                                Order By GCP.CorpScenarioId, GCP.CaseId 
                                IF @@ROWCOUNT > 0 
                                EXEC Groups.Upsert_CaseProperty @inTRGCorpScenId, @TRGParentGrpCaseID, @inSumPlot, @inVolumeInterest, 
                                @inVolumeGather, @inIncludeTestData, @inEconomicLife, @inCaseLife, @inDebugMode, 
                                @inNormalizeOn, @inBeginNormalization, @inUseBlendedOwnership, @inCasesCanDieBeforeTheGEL, 
                                @inSumDaily, @inBOEAllocations, @inFromMerge, @inoutAutoId 
                                --Groups.Ins_BaseCase 
                                EXEC Groups.Ins_BaseCase 1,@inTRGCorpScenId, @TRGParentGrpCaseID 
                                --Groups.GetChildOneLevel 
                                select @replaceScenarioId =   " + sSourceServerDBName + @"corp.getLinkedGroupsScenarioId(@inSRCCorpScenId); 
                                if ((@replaceScenarioId is null) or (@replaceScenarioId <= 0)) begin 
                                set @replaceScenarioId = @inSRCCorpScenId; 
                                end 
                                -- find the row for the scenario and the case 
                                select @idNode = cgl.LinkNode 
                                from     " + sSourceServerDBName + @"groups.LinksGroups cgl 
                                where (cgl.CorpScenarioId = @replaceScenarioId) and 
                                (cgl.caseid = @SRCParentGrpCaseID and 
                                cgl.linkLevel = @inParentLevel); 
                                DECLARE Cursor_SRCChildID  CURSOR FOR 
                                select distinct cgl.CaseId from  " + sSourceServerDBName + @"groups.LinksGroups cgl  where(cgl.LinkNode.GetAncestor(1) = @idNode) 
                                order by cgl.caseId; 
                                OPEN Cursor_SRCChildID 
                                FETCH NEXT FROM Cursor_SRCChildID INTO @SRCChildCaseId 
                                WHILE @@FETCH_STATUS = 0 
                                BEGIN 
                                    SET @inTRGChildCaseId = 0 
                                    Select @inTRGChildCaseId = CaseCaseIdTrg from PhdMerge.TempMerge_CaseSrcTrgId Where CaseCaseIdSrc = @SRCChildCaseId 
                                    ----SP Groups.Ins_ChildCaseFromMerge 
                                    PRINT @inTRGChildCaseId 
                                    if (@inTRGChildCaseId != 0) 
                                    Begin 
                                        EXEC Groups.Ins_ChildCaseFromMerge 1,@inTRGCorpScenId,@TRGParentGrpCaseID, @inTRGChildCaseId 
                                    End 
                                    FETCH NEXT FROM Cursor_SRCChildID into @SRCChildCaseId 
                                    END 
                                    CLOSE Cursor_SRCChildID 
                                    DEALLOCATE Cursor_SRCChildID 
                                    FETCH NEXT FROM Cursor_ParentID into @SRCParentGrpCaseID 
                                    END 
                                    CLOSE Cursor_ParentID 
                                    DEALLOCATE Cursor_ParentID";
                #endregion
                // The whole batch is sent in one call on the target connection. Any SQL error is
                // rethrown wrapped, after the status message has been set.
                phdAdo.ExecuteNonQuery(strPrecedinggCmdTxt);
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_GroupCaseValues_New()." + ex.ToString();
                throw new Exception("Error in AddUpdateTRG_GroupCaseValues_New().", ex);
            }
        }

        /// <summary>
        /// This function will loop through all group cases & table(GroupCase,CaseProperty). Insert/update the 
        /// table(GroupCase, CaseProperty) for each group case from source project to target project.
        /// </summary>
        /// <param name="phdAdoSource">An instance of source database for reading content from Source Database</param>
        /// <param name="phdAdo">An instance of Target Database for creating project and adding wells to the project</param>
        /// <param name="sSourceServerDBName">Source Server database name</param>
        /// <param name="s2DArr_CaseIDsAll">Variable to contain all Cases Tags from 2D Array</param>
        /// <param name="sSourceCorpScenId">Source Scenario Id </param>
        /// <param name="sTargetCorpScenId">Target Scenario Id</param>
        /// <param name="iTargetProjProjectId">Target Project Id</param>
        /// <param name="iSourceProjProjectId">Source Project Id</param>
        /// <returns>Returns true for successful not false</returns>
        public bool AddUpdateTRG_GroupCaseValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            try
            {
                List<string> LISTrecipCaseids = new List<string>();
                List<string> LISTincrCaseids = new List<string>();
                string sCaseGroupSQL = "", sChildGroupCaseid = "", strCaseId = "", strCaseId1 = "";
                int iPCounter = 0;

                sCaseGroupSQL = "";
                DataTable dt = new DataTable();

                #region 'Select Parent and Child Cases'
                // Parent group ids are read from the source scenario through
                // Groups.ReadParentCases. When no parents are found, only the subcategory copy
                // runs.
                phdAdoSource.clearParameters();
                phdAdoSource.AddInputParameter("inScenId", sSourceCorpScenId);
                phdAdoSource.CmdText = "Groups.ReadParentCases";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();

                while (phdAdoSource.Read())
                {
                    LISTrecipCaseids.Add(phdAdoSource.GetInt32(0).ToString());
                }

                if (LISTrecipCaseids.Count > 0)
                {
                    for (iPCounter = 0; iPCounter < LISTrecipCaseids.Count; iPCounter++)
                    {
                        //Read Child, using Source ID
                        strCaseId = LISTrecipCaseids[iPCounter].ToString();
                        strCaseId1 = "";
                        // An empty lookup result means the source case has no target id in the
                        // array. Such a parent is not expanded to its children.
                        strCaseId1 = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strCaseId, s2DArr_CaseIDsAll);
                        if (!string.IsNullOrEmpty(strCaseId1))
                        {
                            phdAdoSource.clearParameters();
                            phdAdoSource.AddInputParameter("inScenId", sSourceCorpScenId);
                            phdAdoSource.AddInputParameter("inCaseId", strCaseId);
                            phdAdoSource.CmdText = "Groups.GetChildOneLevel";
                            phdAdoSource.CmdType = CommandType.StoredProcedure;
                            phdAdoSource.ExecuteReader();
                            while (phdAdoSource.Read())
                            {
                                LISTincrCaseids.Add(phdAdoSource.GetInt32(0).ToString());
                            }
                        }
                    }

                    // Every source parent is looked up and its target group is deleted before any
                    // group is rebuilt. inSkipError "1" is passed on each call.
                    for (iPCounter = 0; iPCounter < LISTrecipCaseids.Count; iPCounter++)
                    {
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter("inScenId", sTargetCorpScenId);
                        strCaseId = LISTrecipCaseids[iPCounter];
                        strCaseId1 = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strCaseId, s2DArr_CaseIDsAll);
                        phdAdo.AddInputParameter("inCaseId", strCaseId1);
                        phdAdo.AddInputParameter("inSkipError", "1");
                        phdAdo.CmdText = "Groups.DeleteGroup";
                        phdAdo.CmdType = CommandType.StoredProcedure;
                        phdAdo.ExecuteNonQuery();
                    }
                    #endregion

                    #region Read From Case Property Table, supposed to be Parent
                    string sChildIds = MergeCorporateDataCls.Get_StrwithCommafromList(LISTincrCaseids);
                    string sLISTrecipCaseids = MergeCorporateDataCls.Get_StrwithCommafromList(LISTrecipCaseids);
                    DataTable dt1 = new DataTable();

                    // All case-property rows of the source scenario are loaded at once, ordered by
                    // scenario and case. Rows whose case has no mapped target id are skipped in
                    // the loop.
                    sCaseGroupSQL = @"SELECT ProjectId,CorpScenarioId,CaseId,SumPlot,VolumeInterest,VolumeGather,IncludeTestData,EconomicLife,CaseLife,DebugMode,NormalizeOn,BeginNormalization,UseBlendedOwnership,CasesCanDieBeforeTheGEL,SumDaily,BoeAllocations FROM " + sSourceServerDBName + @"Groups.CaseProperty GCP Inner Join Cases.Cases CC ON CC.CaseCaseId = GCP.CaseId where CorpScenarioId = " + Convert.ToInt32(sSourceCorpScenId) + " Order By CorpScenarioId, CaseId";
                    dt1 = phdAdoSource.LoadDataTable(sCaseGroupSQL, "Groups.CaseProperty");
                    if (dt1.Rows.Count > 0)
                    {
                        int columnParentId = 0;
                        foreach (DataRow dr in dt1.Rows)
                        {
                            // columnParentId is the row index and is advanced at the bottom for
                            // every row, including skipped ones. It therefore stays equal to the
                            // foreach position, so row 3 is always read with index 3.
                            strCaseId = dt1.Rows[columnParentId][2].ToString();
                            strCaseId1 = "";
                            strCaseId1 = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strCaseId, s2DArr_CaseIDsAll);
                            if (!string.IsNullOrEmpty(strCaseId1))
                            {
                                string
                                    sSumPlot = dt1.Rows[columnParentId][3].ToString().TrimEnd(),
                                    sVolumeInterest = dt1.Rows[columnParentId][4].ToString().TrimEnd(),
                                    sVolumeGather = dt1.Rows[columnParentId][5].ToString().TrimEnd(),
                                    sIncludeTestData = dt1.Rows[columnParentId][6].ToString().TrimEnd(),
                                    sEconomicLife = dt1.Rows[columnParentId][7].ToString().TrimEnd(),
                                    sCaseLife = dt1.Rows[columnParentId][8].ToString().TrimEnd(),
                                    sDebugMode = dt1.Rows[columnParentId][9].ToString().TrimEnd(),
                                    sNormalizeOn = dt1.Rows[columnParentId][10].ToString().TrimEnd(),
                                    sBeginNormalization = dt1.Rows[columnParentId][11].ToString().TrimEnd(),
                                    sUseBlendedOwnership = dt1.Rows[columnParentId][12].ToString().TrimEnd(),
                                    sCasesCanDieBeforeTheGEL = dt1.Rows[columnParentId][13].ToString().TrimEnd(),
                                    sSumDaily = dt1.Rows[columnParentId][14].ToString().TrimEnd(),
                                    sBoeAllocations = dt1.Rows[columnParentId][15].ToString().TrimEnd();

                                phdAdo.clearParameters();
                                phdAdo.AddInputParameter("inCorpScenarioId", Convert.ToInt32(sTargetCorpScenId));
                                phdAdo.AddInputParameter("inCaseId", Convert.ToInt32(strCaseId1));
                                // The tinyint columns are converted with Convert.ToInt32. A DBNull
                                // value arrives as "" and throws FormatException. That exception
                                // is rethrown wrapped from the catch below, which aborts the rest
                                // of the parents.
                                phdAdo.AddInputParameter("inSumPlot", Convert.ToInt32(sSumPlot));
                                phdAdo.AddInputParameter("inVolumeInterest", Convert.ToInt32(sVolumeInterest));
                                phdAdo.AddInputParameter("inVolumeGather", Convert.ToInt32(sVolumeGather));
                            
                                // A bit column read through ToString comes back as "True" or
                                // "False". Only "false" in any case maps to 0. Any other text,
                                // including the empty string from a DBNull value, maps to 1. For
                                // example, "False" becomes 0, while "True" and "" both become 1.
                                if (sIncludeTestData.ToLower().TrimEnd() == "false")
                                    sIncludeTestData = "0";
                                else
                                    sIncludeTestData = "1";
                                phdAdo.AddInputParameter("inIncludeTestData", Convert.ToInt32(sIncludeTestData));

                                phdAdo.AddInputParameter("inEconomicLife", Convert.ToInt32(sEconomicLife));
                                phdAdo.AddInputParameter("inCaseLife", Convert.ToInt32(sCaseLife));
                                if (sDebugMode.ToLower().TrimEnd() == "false")
                                    sDebugMode = "0";
                                else
                                    sDebugMode = "1";
                                phdAdo.AddInputParameter("inDebugMode", Convert.ToInt32(sDebugMode));

                                phdAdo.AddInputParameter("inNormalizeOn", Convert.ToInt32(sNormalizeOn));
                                phdAdo.AddInputParameter("inBeginNormalization", Convert.ToInt32(sBeginNormalization));
                                if (sUseBlendedOwnership.ToLower().TrimEnd() == "false")
                                    sUseBlendedOwnership = "0";
                                else
                                    sUseBlendedOwnership = "1";
                                phdAdo.AddInputParameter("inUseBlendedOwnership", Convert.ToInt32(sUseBlendedOwnership));

                                if (sCasesCanDieBeforeTheGEL.ToLower().TrimEnd() == "false")
                                    sCasesCanDieBeforeTheGEL = "0";
                                else
                                    sCasesCanDieBeforeTheGEL = "1";
                                phdAdo.AddInputParameter("inCasesCanDieBeforeTheGEL", Convert.ToInt32(sCasesCanDieBeforeTheGEL));

                                if (sSumDaily.ToLower().TrimEnd() == "false")
                                    sSumDaily = "0";
                                else
                                    sSumDaily = "1";
                                phdAdo.AddInputParameter("inSumDaily", Convert.ToInt32(sSumDaily));

                                if (sBoeAllocations.ToLower().TrimEnd() == "false")
                                    sBoeAllocations = "0";
                                else
                                    sBoeAllocations = "1";
                                phdAdo.AddInputParameter("inBOEAllocations", Convert.ToInt32(sBoeAllocations));

                                // inFromMerge is always true from this path.
                                phdAdo.AddInputParameter("inFromMerge", true);

                                // outAutoId is sent as the input value -1.
                                phdAdo.AddInputParameter("outAutoId", "-1");

                                phdAdo.CmdText = "Groups.Upsert_CaseProperty";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();

                                // The base case is inserted only after its properties have been
                                // upserted. It uses project id 1 and the mapped target case id.
                                phdAdo.clearParameters();
                                phdAdo.AddInputParameter("@inProjectId", "1");
                                phdAdo.AddInputParameter("@inScenId", sTargetCorpScenId);
                                phdAdo.AddInputParameter("@inCaseId", strCaseId1);
                                phdAdo.CmdText = "Groups.Ins_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();

                                // The children are read again from the source for this parent. A
                                // child with no mapped target id is not inserted.
                                phdAdoSource.clearParameters();
                                phdAdoSource.AddInputParameter("@inScenId", sSourceCorpScenId);
                                phdAdoSource.AddInputParameter("@inCaseId", strCaseId);
                                phdAdoSource.CmdText = "Groups.GetChildOneLevel";
                                phdAdoSource.CmdType = CommandType.StoredProcedure;
                                phdAdoSource.ExecuteReader();

                                while (phdAdoSource.Read())
                                {
                                    // Parameters are cleared and re-added for every child, because
                                    // each ExecuteNonQuery call consumes the current parameter
                                    // set.
                                    phdAdo.clearParameters();
                                    phdAdo.AddInputParameter("@inProjId", "1");
                                    phdAdo.AddInputParameter("@inScenId", sTargetCorpScenId);
                                    phdAdo.AddInputParameter("@inBaseCaseId", strCaseId1);
                                    sChildGroupCaseid = phdAdoSource.GetInt32(0).ToString();
                                    string sChildGroupCaseid1 = "";
                                    sChildGroupCaseid1 = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sChildGroupCaseid, s2DArr_CaseIDsAll);
                                    if (!string.IsNullOrEmpty(sChildGroupCaseid1))
                                    {
                                        phdAdo.AddInputParameter("@inChildCaseId", sChildGroupCaseid1);
                                        phdAdo.CmdText = "Groups.Ins_ChildCaseFromMerge";
                                        phdAdo.CmdType = CommandType.StoredProcedure;
                                        phdAdo.ExecuteNonQuery();
                                    }
                                }
                            }
                            columnParentId++;
                        }
                    }
                    #endregion
                }

                // The source scenario id is passed here, because UpdateAGUSubcategory looks up the
                // target scenario itself through TempMerge_CorpScenario.
                int iTargetScenId = Convert.ToInt32(sSourceCorpScenId);
                return UpdateAGUSubcategory(phdAdo, sSourceServerDBName, iTargetScenId);
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_GroupCaseValues()." + ex.ToString();
                throw new Exception("Error in AddUpdateTRG_GroupCaseValues().", ex);
            }
        }

        /// <summary>
        /// This function will replace the AGU subcategory rows of the target scenario
        /// with the AGU subcategory rows of the source scenario
        /// </summary>
        /// <param name="phdAdo">An instance of database for loading AGU subacategory objects for trg scenario</param>
        /// <param name="sSourceServerDBName"> Source database server name, vaiable use to read source table</param>
        /// <param name="scenarioId"> scenario id of the source project, used to find the source rows and the matching target scenario</param>
        /// <returns>Returns true for successful not false</returns>
        private bool UpdateAGUSubcategory(IPhdAdo phdAdo, string sSourceServerDBName, int scenarioId)
        {
            // The delete and the insert run as one batch. The delete only removes target rows
            // whose case is a mapped target case and whose scenario is the target mapped from
            // @inScenId. Rows for unmapped cases are left in place. The insert copies source rows
            // of @inScenId whose case, scenario and subcategory all have mappings. A row with an
            // unmapped subcategory is dropped, not copied with its old number. The INSERT has no
            // column list, so it depends on Groups.AGUSubCategory having exactly the columns
            // scenario, case, IsOn, subcategory sort number, in that order.
            string sql = @"
                declare @inScenId int =" + scenarioId.ToString() + @"

                delete agu
                from Groups.AGUSubCategory agu
                inner join PhdMerge.TempMerge_CaseSrcTrgId tcc on tcc.CaseCaseIdTrg = agu.CaseId
                inner join PhdMerge.TempMerge_CorpScenario tcs on tcs.CorpScenIdTrg = agu.ScenarioId and tcs.CorpScenIdSrc = @inScenId;

                insert into Groups.AGUSubCategory
                select tcs.CorpScenIdTrg, tcc.CaseCaseIdTrg, agu.IsOn, tsc.TrgSubCatSortNum
                from " + sSourceServerDBName + @"Groups.AGUSubCategory agu
                inner join PhdMerge.TempMerge_CaseSrcTrgId tcc on tcc.CaseCaseIdSrc = agu.CaseId and agu.ScenarioId = @inScenId
                inner join PhdMerge.TempMerge_CorpScenario tcs on tcs.CorpScenIdSrc = agu.ScenarioId
                inner join PhdMerge.TempMerge_Subcategory tsc on tsc.SrcSubCatSortNum = agu.SubCatSortNumber
            ";
            // Parameters left over from earlier stored procedure calls are cleared before the
            // plain SQL text runs.
            phdAdo.clearParameters();
            phdAdo.ExecuteNonQuery(sql);

            return true;
        }
    }
}
