/*
 * Copies the case-group structure of one corporate scenario from a source database into a target
 * database, turning source case ids into target ids through a lookup array whose cell [0,0] holds
 * its row count. The entry method finds the target scenario by the source scenario's label. It
 * then runs four steps in a fixed order on the same two connections: group cases with their
 * properties and one level of children, incremental links, incremental properties as one bulk
 * insert, and recompletion links. Each step overwrites the shared static status text
 * MergeCls.sMsg_CaseMerge when it finishes. Each step also sets that text and rethrows a wrapped
 * exception on error, so the entry method can record the failure and return false.
 */
using System;
using System.Linq;
using PRIVARA.Constants;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using System.Collections.Generic;
using System.Globalization;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Holds the merge object passed in. The public methods take both connections, the scenario ids
    /// and the case lookup array as arguments rather than reading them from fields.
    /// </summary>
    class CaseMerge_GroupCaseRecompIncremental
    {
        MergeCls _mergeCls;

        /// <summary>
        /// Stores the given merge object as it is, without any null check.
        /// </summary>
        public CaseMerge_GroupCaseRecompIncremental(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }
        
        /// <summary>
        /// Runs the whole group, incremental and recompletion merge for one scenario. It returns
        /// true when every step finishes, and also when the case array reports no cases. It returns
        /// false when any step throws, and the error text is then left in MergeCls.sMsg_CaseMerge.
        /// Reads from the source use the source scenario id, and writes to the target use the
        /// target scenario id resolved below.
        /// </summary>
        public bool AddUpdateTRG_GroupCaseRecompIncrementalValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo,string sSourceServerDBName, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, int TargetProjProjectId, int SourceProjProjectId,string sSourceCorpScenId,string sTargetScenarioId, string[,] s2DArr_AllCaseCases)
        {
            // The try also covers the scenario lookups, so a failure there also ends as false with
            // the error text in the status.
            try { 
                // Reads the Label of the source scenario, found by its id.
                string sSourceCorpScenLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label", " Corp.Scenario", "CorpScenarioId", sSourceCorpScenId, "Source");
                // Turns the label into a Unicode SQL literal by doubling single quotes and
                // wrapping it in N'...'. For example, Q1 'base' becomes N'Q1 ''base'''. A null
                // label gives N'' because ?. yields null and string concatenation treats null as
                // empty.
                sSourceCorpScenLabel = "N'" + sSourceCorpScenLabel?.Replace("'", "''") + "'";
                // Finds the target scenario by the quoted label rather than by id, so the two
                // databases do not need matching scenario ids. The id found here is used for every
                // target write in the four steps.
                string sTargetCorpScenId = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpScenarioId", "Corp.Scenario", "Label", sSourceCorpScenLabel, "");
                // Clears the status before any step runs, so after a run with no cases it stays
                // empty.
                MergeCls.sMsg_CaseMerge = "";
                // Cell [0,0] of the case array holds its row count. With zero or less, nothing is
                // merged and the method still returns true. Text that is not a number throws
                // FormatException here, which the catch turns into a false result.
                if (Convert.ToInt32(s2DArr_AllCaseCases[0, 0]) > 0)
                {

                    // The boolean results of the steps are not checked here; a failing step is
                    // noticed only through the exception it rethrows.
                    AddUpdateTRG_GroupCaseValues(phdAdoSource, phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    // Each status line overwrites the one before, so after a full success only the
                    // recompletion message remains.
                    MergeCls.sMsg_CaseMerge = "Group Cases Data Merged.";
                    // Add Incremental Cases
                    Add_TRGIncrementalsCaseValues(phdAdoSource,phdAdo,sSourceServerDBName,s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    MergeCls.sMsg_CaseMerge = "Incrementals Cases Data Merged.";
                    // Recomp Incrmental Properties
                    Add_TRGIncrementalPropertiesValues(phdAdoSource,phdAdo,sSourceServerDBName, s2DArr_AllCaseCases,sSourceCorpScenId, sTargetCorpScenId, bAddorSkipNewCases);
                    MergeCls.sMsg_CaseMerge = "Incrementals Cases Properties Data Merged.";
                    // Add Recomp Cases
                    Add_TRG_RecompletionCaseValues(phdAdoSource,phdAdo, sSourceServerDBName, s2DArr_AllCaseCases, sSourceCorpScenId, sTargetCorpScenId, TargetProjProjectId, SourceProjProjectId);
                    MergeCls.sMsg_CaseMerge = "Recompletion Cases Data Merged.";
                }
                return true;
            }
            catch (Exception ex)
            {
                // Each step has already written its own error text and thrown a wrapper. This line
                // replaces that text with this method's name plus the full exception text, whose
                // inner exception still names the step that failed. The exception is not rethrown.
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_GroupCaseRecompIncrementalValues()." + ex;
                return false;
            }
        }
        // Add Group Case and Properties
        public bool AddUpdateTRG_GroupCaseValues(IPhdAdo phdAdoSource,IPhdAdo phdAdo, string sSourceServerDBName,string[,] s2DArr_CaseIDsAll,string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            // Rebuilds the target groups for the source scenario's parent cases. It reads the
            // source parents and deletes each matching target group. Then, for each source
            // property row whose case maps to a target id, it upserts the properties, inserts the
            // case as a base case and links its mapped one-level children. It returns true on
            // completion. On error it sets the status and rethrows a wrapped exception. This list
            // holds the source parent case ids as text.
            List<string> lst_AllCaseIDsSel = new List<string>();
            try
            {
                string sSQLCmd = "";

                // Remove existing Group cases for Target Scenrio
                phdAdoSource.clearParameters();
                // Reads the parent cases of the source scenario. Column 0 of each result row is
                // taken as the case id.
                phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                phdAdoSource.CmdText = "Groups.ReadParentCases";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();
                while (phdAdoSource.Read())
                {
                    // Ids are read with GetInt32, so the list holds only integer text. This
                    // matters because the list is later pasted into an SQL IN clause.
                    lst_AllCaseIDsSel.Add(phdAdoSource.GetInt32(0).ToString());
                }
                // Collects source child ids one level below each parent that maps to a target
                // case. The ids stay source ids.
                List<string> lstChild = new List<string>();
                // When the source has no parent cases, nothing is deleted or written, and the
                // method returns true.
                if (lst_AllCaseIDsSel.Count > 0)
                {
                    for (int iParent_i = 0; iParent_i < lst_AllCaseIDsSel.Count; iParent_i++)
                    {
                        string sSourceGroupCaseId = lst_AllCaseIDsSel[iParent_i].ToString();
                        string sTargerGroupCaseId = "";
                        // A parent with no target id gets no children collected in this loop.
                        sTargerGroupCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceGroupCaseId, s2DArr_CaseIDsAll);
                        if (!string.IsNullOrEmpty(sTargerGroupCaseId))
                        {
                            phdAdoSource.clearParameters();
                            phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                            phdAdoSource.AddInputParameter<string>("inCaseId", sSourceGroupCaseId);
                            phdAdoSource.CmdText = "Groups.GetChildOneLevel";
                            phdAdoSource.CmdType = CommandType.StoredProcedure;
                            phdAdoSource.ExecuteReader();
                            while (phdAdoSource.Read())
                            {
                                lstChild.Add(phdAdoSource.GetInt32(0).ToString());
                            }
                        }
                    }
                    // The delete pass runs for every source parent before any insert. The
                    // properties and child links written below then land on cleared groups instead
                    // of being added to the old links. The target id is looked up again here for
                    // each parent.
                    for (int iParent_i = 0; iParent_i < lst_AllCaseIDsSel.Count; iParent_i++)
                    {
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                        string sSourceCaseId = lst_AllCaseIDsSel[iParent_i];
                        string sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                        phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                        phdAdo.AddInputParameter<string>("inSkipError", "1"); //Here using DeleteGroup instead of DeleteTrgCaseRecompIncremental .it needs case 
                        phdAdo.CmdText = "Groups.DeleteGroup";
                        phdAdo.CmdType = CommandType.StoredProcedure;
                        phdAdo.ExecuteNonQuery();
                    }
                    // Builds a joined text of the collected child ids, which are still source ids.
                    string sTargetChildrenCaseIds = MergeCorporateDataCls.Get_StrwithCommafromList(lstChild);
                    // Builds the parent id text used in the IN clause below. It is never empty
                    // here because of the Count check above.
                    string sTargetParentCaseIds = MergeCorporateDataCls.Get_StrwithCommafromList(lst_AllCaseIDsSel);
                    DataTable tbl_Source_CaseProperty = new DataTable();
                    // Reads properties only for the parent cases, in scenario and case order.
                    // sSourceServerDBName is put in front of the table name so the query reads the
                    // source database's table, and the scenario id goes through ToSqlInt first.
                    sSQLCmd = "SELECT ProjectId,CorpScenarioId,CaseId,SumPlot,VolumeInterest,VolumeGather,IncludeTestData,EconomicLife,CaseLife,DebugMode,NormalizeOn,BeginNormalization,UseBlendedOwnership,CasesCanDieBeforeTheGEL FROM " + sSourceServerDBName + "Groups.CaseProperty where CorpScenarioId = " + ToSqlInt(sSourceCorpScenId) + " AND CaseId in(" + sTargetParentCaseIds + ") Order By CorpScenarioId, CaseId";
                    tbl_Source_CaseProperty = phdAdoSource.LoadDataTable(sSQLCmd, "Groups.CaseProperty");
                    // With no property rows, the method returns true after the deletes above, and
                    // no group is re-created.
                    if (tbl_Source_CaseProperty.Rows.Count > 0)
                    {
                        // iRow advances in step with the foreach, so it indexes the same row as
                        // dr. Columns are read by position in the SELECT order (2 is CaseId, 3 to
                        // 13 are the properties). Changing the SELECT list means changing these
                        // indexes too.
                        int iRow = 0;
                        foreach (DataRow dr in tbl_Source_CaseProperty.Rows)
                        {
                            string sSourceCaseId = tbl_Source_CaseProperty.Rows[iRow][2].ToString();
                            string sCaseId = "";
                            sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                            // A case with no target id is skipped entirely. iRow still advances at
                            // the end of the loop, so the index stays aligned.
                            if (!string.IsNullOrEmpty(sCaseId))
                            {
                                // Each value is read as trimmed text; a NULL column becomes an
                                // empty string.
                                string sSumPlot = tbl_Source_CaseProperty.Rows[iRow][3].ToString().TrimEnd();
                                string sVolumeInterest = tbl_Source_CaseProperty.Rows[iRow][4].ToString().TrimEnd();
                                string sVolumeGather = tbl_Source_CaseProperty.Rows[iRow][5].ToString().TrimEnd();
                                string sIncludeTestData = tbl_Source_CaseProperty.Rows[iRow][6].ToString().TrimEnd();
                                string sEconomicLife = tbl_Source_CaseProperty.Rows[iRow][7].ToString().TrimEnd();
                                string sCaseLife = tbl_Source_CaseProperty.Rows[iRow][8].ToString().TrimEnd();
                                string sDebugMode = tbl_Source_CaseProperty.Rows[iRow][9].ToString().TrimEnd();
                                string sNormalizeOn = tbl_Source_CaseProperty.Rows[iRow][10].ToString().TrimEnd();
                                string sBeginNormalization = tbl_Source_CaseProperty.Rows[iRow][11].ToString().TrimEnd();
                                string sUseBlendedOwnership = tbl_Source_CaseProperty.Rows[iRow][12].ToString().TrimEnd();
                                string sCasesCanDieBeforeTheGEL = tbl_Source_CaseProperty.Rows[iRow][13].ToString().TrimEnd();

                                phdAdo.clearParameters();
                                // Convert.ToInt32 throws FormatException on empty or non-integer
                                // text, for example a NULL SumPlot. The catch then ends the whole
                                // method, so later rows are not written.
                                phdAdo.AddInputParameter<int>("inCorpScenarioId", Convert.ToInt32(sTargetCorpScenId));
                                phdAdo.AddInputParameter<int>("inCaseId", Convert.ToInt32(sCaseId));
                                phdAdo.AddInputParameter<int>("inSumPlot", Convert.ToInt32(sSumPlot));
                                phdAdo.AddInputParameter<int>("inVolumeInterest", Convert.ToInt32(sVolumeInterest));
                                phdAdo.AddInputParameter<int>("inVolumeGather", Convert.ToInt32(sVolumeGather));
                                // A boolean column's ToString gives "True" or "False". Only text
                                // that reads "false" in lower case becomes 0; anything else
                                // becomes 1, including the empty text of a NULL. For example,
                                // "False" gives 0 and "" gives 1.
                                if (sIncludeTestData.ToLower().TrimEnd() == "false")
                                {
                                    sIncludeTestData = "0";
                                }
                                else { sIncludeTestData = "1"; }
                                phdAdo.AddInputParameter<int>("inIncludeTestData", Convert.ToInt32(sIncludeTestData));
                                phdAdo.AddInputParameter<int>("inEconomicLife", Convert.ToInt32(sEconomicLife));
                                phdAdo.AddInputParameter<int>("inCaseLife", Convert.ToInt32(sCaseLife));
                                if (sDebugMode.ToLower().TrimEnd() == "false")
                                {
                                    sDebugMode = "0";
                                }
                                else { sDebugMode = "1"; }
                                phdAdo.AddInputParameter<int>("inDebugMode", Convert.ToInt32(sDebugMode));
                                // NormalizeOn and BeginNormalization go straight to
                                // Convert.ToInt32, without the false/1 mapping used for the four
                                // flag columns.
                                phdAdo.AddInputParameter<int>("inNormalizeOn", Convert.ToInt32(sNormalizeOn));
                                phdAdo.AddInputParameter<int>("inBeginNormalization", Convert.ToInt32(sBeginNormalization));
                                if (sUseBlendedOwnership.ToLower().TrimEnd() == "false")
                                {
                                    sUseBlendedOwnership = "0";
                                }
                                else { sUseBlendedOwnership = "1"; }
                                phdAdo.AddInputParameter<int>("inUseBlendedOwnership", Convert.ToInt32(sUseBlendedOwnership));
                                if (sCasesCanDieBeforeTheGEL.ToLower().TrimEnd() == "false")
                                {
                                    sCasesCanDieBeforeTheGEL = "0";
                                }
                                else { sCasesCanDieBeforeTheGEL = "1"; }
                                phdAdo.AddInputParameter<int>("inCasesCanDieBeforeTheGEL", Convert.ToInt32(sCasesCanDieBeforeTheGEL));
                                // Marks the upsert as coming from a merge. outAutoId is added as
                                // an input with the value -1, and no result is read back from it
                                // here.
                                phdAdo.AddInputParameter<bool>("inFromMerge", true);
                                phdAdo.AddInputParameter<string>("outAutoId", "-1");
                                phdAdo.CmdText = "Groups.Upsert_CaseProperty";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();
                                //If Parent Group Case changed to Base Case then need to delete Children from DB
                                phdAdo.clearParameters();
                                // The project id is passed as the fixed text "1", both here and in
                                // the child inserts below. The project id arguments of this method
                                // are not used for it.
                                phdAdo.AddInputParameter<string>("@inProjectId", "1");
                                phdAdo.AddInputParameter<string>("@inScenId", sTargetCorpScenId);
                                phdAdo.AddInputParameter<string>("@inCaseId", sCaseId);
                                // Runs after the properties upsert and before the child inserts,
                                // so the children below are attached to a case that is already set
                                // up as a base case.
                                phdAdo.CmdText = "Groups.Ins_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();

                                // Reads only the direct children of this source case from the
                                // source database.
                                phdAdoSource.clearParameters();
                                phdAdoSource.AddInputParameter<string>("@inScenId", sSourceCorpScenId);
                                phdAdoSource.AddInputParameter<string>("@inCaseId", sSourceCaseId);
                                phdAdoSource.CmdText = "Groups.GetChildOneLevel";
                                phdAdoSource.CmdType = CommandType.StoredProcedure;
                                phdAdoSource.ExecuteReader();
                                string sSourceChildCaseId = "";
                                string sTargetChildCaseId = "";
                                // The parameter set is cleared and rebuilt for each child, because
                                // phdAdo is shared with the calls above. A child with no target id
                                // is skipped, so the target group receives only children that were
                                // merged into the target.
                                while (phdAdoSource.Read())
                                {
                                        phdAdo.clearParameters();
                                        phdAdo.AddInputParameter<string>("@inProjId", "1");
                                        phdAdo.AddInputParameter<string>("@inScenId", sTargetCorpScenId);
                                        phdAdo.AddInputParameter<string>("@inBaseCaseId", sCaseId);
                                        sSourceChildCaseId = phdAdoSource.GetInt32(0).ToString();
                                        sTargetChildCaseId = "";
                                        sTargetChildCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceChildCaseId, s2DArr_CaseIDsAll);
                                        if (!string.IsNullOrEmpty(sTargetChildCaseId))
                                        {
                                            phdAdo.AddInputParameter<string>("@inChildCaseId", sTargetChildCaseId);
                                            phdAdo.CmdText = "Groups.Ins_ChildCaseFromMerge";
                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                            phdAdo.ExecuteNonQuery();
                                        }
                                }
                            }
                            // Advances for every row, including rows skipped for having no target
                            // id.
                            iRow++;



                        }



                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                // Records the error with its full text, then rethrows it wrapped so the entry
                // method can report the failing step.
                MergeCls.sMsg_CaseMerge = "Error in AddUpdateTRG_GroupCaseValues()." + ex; ;
                throw new Exception("Error in AddUpdateTRG_GroupCaseValues().", ex);
            }
        }
        // Incremental Case Leveling
        public bool Add_TRGIncrementalsCaseValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo,string sSourceServerDBName, string[,] s2DArr_CaseIDsAll,string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId , int iSourceProjProjectId)
        {
            // Rebuilds the links of group type "8" in the target. For each top-level source parent
            // with a target id, it makes sure the parent has a link row, clears its children,
            // reads all its source descendants and links them as a chain. The first descendant
            // goes under the parent, and each later one under the descendant before it, in the
            // order the procedure returns them. For example, parent P with descendants A, B, C
            // gives the links P→A, A→B, B→C (as target ids, offset 0). The method returns true on
            // completion; errors are wrapped and rethrown.
            try
            {
                string sSQLCmd = "";

                // This group type id is used for every read and write in this method.
                string sGropType = "8"; //Incremental
                List<string> lIncrementalCaseIds = new List<string>();
                phdAdoSource.clearParameters();
                phdAdoSource.AddInputParameter<string>("inGroupTypeId", sGropType);
                phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                phdAdoSource.CmdText = "Cases.getAllParentsLinks";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();
                while (phdAdoSource.Read())
                {
                    // Collects the source parent ids of this group type as integer text.
                    lIncrementalCaseIds.Add(phdAdoSource.GetInt32(0).ToString());
                }
                // With no such parents, nothing is written, not even the group type and scenario
                // registrations below.
                if (lIncrementalCaseIds.Count > 0)
                {
                    // Runs once per call, before any case is linked. The next call does the same
                    // for the scenario, using the target scenario id.
                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                    phdAdo.CmdText = "dbo.LinksIns_GroupType";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                    phdAdo.CmdText = "dbo.LinksIns_Scenario";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    for (int iParent_i = 0; iParent_i < lIncrementalCaseIds.Count; iParent_i++)
                    {
                        // The parameters are loaded before the mapping check, so the base-case
                        // insert below can run with them as they are. With an empty target id,
                        // nothing is executed and the next parent clears them.
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                        phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                        string sSourceCaseId = lIncrementalCaseIds[iParent_i];
                        string sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                        phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                        if (!string.IsNullOrEmpty(sCaseId))
                        {
                            // The existence check returns an empty string when the target has no
                            // link row for this group type, scenario and case. Only in that case
                            // is the parent inserted as a base case.
                            sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId);
                            if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString()))
                            {
                                phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();
                            }
                            // Clears the target parent's existing children, whether or not the row
                            // existed before, so the chain is rebuilt from nothing.
                            phdAdo.clearParameters();
                            phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                            phdAdo.CmdType = CommandType.StoredProcedure;
                            phdAdo.ExecuteNonQuery();
                            phdAdoSource.clearParameters();
                            phdAdoSource.AddInputParameter<string>("inGroupTypeId", sGropType);
                            phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                            phdAdoSource.AddInputParameter<string>("inCaseId", sSourceCaseId);
                            // Reads all descendants, not only direct children, of the source
                            // parent.
                            phdAdoSource.CmdText = "Cases.getAllDescendants";
                            phdAdoSource.CmdType = CommandType.StoredProcedure;
                            phdAdoSource.ExecuteReader();
                            int icnt_Row = 0;
                            // The buffer is sized from the case count in cell [0,0] of the lookup
                            // array. Column 1 holds the parent source id, column 2 holds the
                            // descendant source id, and column 0 is used only in row 0, to hold
                            // the row count.
                            string[,] arrayTemp = new string[Convert.ToInt32(s2DArr_CaseIDsAll[0, 0]), 3];

                            while (phdAdoSource.Read())
                            {
                                // Rewrites row 0's count on every read, so after the loop it holds
                                // the total. Three descendants write "1", "2", "3" and leave "3".
                                arrayTemp[0,0] = (icnt_Row + 1).ToString();
                                arrayTemp[icnt_Row, 1] = sSourceCaseId; //Parent CaseId
                                arrayTemp[icnt_Row, 2] = phdAdoSource.GetValue(0).ToString(); //Child CaseId
                                icnt_Row++;
                            }
                            // With no descendants the cell stays null, and Convert.ToInt32(null)
                            // returns 0, so the relinking loop is skipped.
                            if (Convert.ToInt32(arrayTemp[0, 0]) > 0)
                            {
                                for (int icnt_Temp = 0; icnt_Temp < Convert.ToInt32(arrayTemp[0, 0]); icnt_Temp++)
                                {
                                    sCaseId = "";
                                    // Column 1 holds the same parent on every row, so this lookup
                                    // gives the same target parent on each pass.
                                    sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                    sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                    if (!string.IsNullOrEmpty(sCaseId))
                                    {
                                        // Checks again whether the target parent has a link row
                                        // for this group type.
                                        sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId);
                                        if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString()))
                                        {
                                            // When the parent has no link row, its children are
                                            // cleared and it is inserted as a base case. The
                                            // descendant of this row is not linked on this pass.
                                            phdAdo.clearParameters();
                                            phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                            phdAdo.ExecuteNonQuery();
                                            sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                            sCaseId =  MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                            phdAdo.clearParameters();
                                            phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                                            phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                            phdAdo.ExecuteNonQuery();
                                        }
                                        else if (Convert.ToInt32(arrayTemp[0, 0]) >= icnt_Temp)
                                        {
                                            // Switches to this row's descendant, gets its target
                                            // id and checks whether it already has its own link
                                            // row.
                                            sSourceCaseId = arrayTemp[icnt_Temp, 2]; //Child CaseId
                                            string sOffSet = "0";
                                            string sCaseId_Child = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                            sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId_Child);
                                            if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString()))
                                            {
                                                // When the descendant is not yet linked, any
                                                // children it has in the target are cleared before
                                                // it is attached.
                                                phdAdo.clearParameters();
                                                phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                                                phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                phdAdo.AddInputParameter<string>("inCaseId", sCaseId_Child);
                                                phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                                phdAdo.CmdType = CommandType.StoredProcedure;
                                                phdAdo.ExecuteNonQuery();
                                                sSourceCaseId = "";
                                                // The link target is the parent for row 0 and the
                                                // previous row's descendant otherwise. This is what
                                                // turns the rows into a chain. The offset is "0" in
                                                // both cases.
                                                if (icnt_Temp == 0)
                                                {
                                                    sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                                    sOffSet = "0";
                                                }
                                                else
                                                {
                                                    sSourceCaseId = arrayTemp[icnt_Temp - 1, 2]; //OffSchild CaseId
                                                    sOffSet = "0";
                                                }
                                                sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                // When the chosen link target has no target id, this
                                                // descendant is not linked. Later rows still try to
                                                // link to their own predecessors.
                                                if (!string.IsNullOrEmpty(sCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter<string>("inBaseCaseId", sCaseId);
                                                    phdAdo.AddInputParameter<string>("inChildCaseId", sCaseId_Child);
                                                    phdAdo.AddInputParameter<string>("inOffset", sOffSet);
                                                    phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                    phdAdo.CmdType = CommandType.StoredProcedure;
                                                    phdAdo.ExecuteNonQuery();
                                                }
                                            }
                                            else
                                            {
                                                // When the child is already linked, its existing
                                                // children are left as they are, and it is attached
                                                // again to the previous row's child, or to the parent for row 0.
                                                sSourceCaseId = icnt_Temp == 0 ? arrayTemp[icnt_Temp, 1] : arrayTemp[icnt_Temp - 1, 2]; //OffSchild CaseId
                                                // Finds the same link target as in the branch above,
                                                // without first clearing the descendant's children.
                                                sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                if (!string.IsNullOrEmpty(sCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter<string>("inBaseCaseId", sCaseId);
                                                    phdAdo.AddInputParameter<string>("inChildCaseId", sCaseId_Child);
                                                    phdAdo.AddInputParameter<string>("inOffset", sOffSet);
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
                // Returned only when every parent has been processed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Records the error with its full text and rethrows it wrapped, which ends the
                // entry method's run.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRGIncrementalsCaseValues()." + ex; ;
                throw new Exception("Error in Add_TRGIncrementalsCaseValues().", ex);
            }
        }
        // Incremental Properties
        public bool Add_TRGIncrementalPropertiesValues(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, string[,] s2DArr_CaseIDsSel, string sCorpSrcScenId, string sCorpTrgScenId, bool bAddorSkipNewCases)
        {
            // Copies the source scenario's Cases.IncrementalProperties rows into the target with
            // one bulk insert. Each row's group type id is translated through its label, its case
            // id is mapped to a target id, and its flag columns are turned into 0 or 1. Rows whose
            // case has no target id are dropped. Rows of every group type in the scenario are
            // read, not only incremental ones.
            try
            {
                // The case count from cell [0,0]; with zero or less, nothing is read or written.
                int iCases_Count = Convert.ToInt32(s2DArr_CaseIDsSel[0, 0]);
                if (iCases_Count > 0)
                {
                    // Reads all property rows of the source scenario. Columns 0 to 14 are read
                    // below by these positions.
                    string sSQLCmd = "SELECT GroupType,CorpScenarioId,CaseId,FiscalModels,DailyData,Investments,MonthlyHistory,Ownership,ProjectionsAll,EcoOptions,GeneralInfo,TestData,Revenue,Expenses,Shrinkage FROM  " + sSourceServerDBName + "Cases.IncrementalProperties Where CorpScenarioId = " + ToSqlInt(sCorpSrcScenId);
                    string sGroupType = "", sTrgGroupType = "", sSelGroupTypeLabel = "";
                    string sChildCaseId = "";
                    string sFiscalModels = "", sDailyData = "", sInvestments = "", sMonthlyHistory = "", sOwnership = "", sProjectionsAll = "", sEcoOptions = "", sGeneralInfo = "", sTestData = "", sRevenue = "", sExpenses = "", sShrinkage = "";
                    DataTable tblIncrementalProperties_Sel = new DataTable();
                    tblIncrementalProperties_Sel = phdAdoSRC.LoadDataTable(sSQLCmd, "Cases.IncrementalProperties");
                    if (tblIncrementalProperties_Sel.Rows.Count > 0)
                    {
                        // i advances in step with the foreach and indexes the same row as dr.
                        int i = 0;
                        // The staging table's columns follow the SELECT order, and all are int.
                        // The string values added below are converted to int when each row is
                        // added.
                        DataTable dtTarget = new DataTable();
                        dtTarget.Columns.Add("GroupType", typeof(int));
                        dtTarget.Columns.Add("CorpScenarioId", typeof(int));
                        dtTarget.Columns.Add("CaseId", typeof(int));
                        dtTarget.Columns.Add("FiscalModels", typeof(int));
                        dtTarget.Columns.Add("DailyData", typeof(int));
                        dtTarget.Columns.Add("Investments", typeof(int));
                        dtTarget.Columns.Add("MonthlyHistory", typeof(int));
                        dtTarget.Columns.Add("Ownership", typeof(int));
                        dtTarget.Columns.Add("ProjectionsAll ", typeof(int));
                        dtTarget.Columns.Add("EcoOptions", typeof(int));
                        dtTarget.Columns.Add("GeneralInfo", typeof(int));
                        dtTarget.Columns.Add("TestData", typeof(int));
                        dtTarget.Columns.Add("Revenue", typeof(int));
                        dtTarget.Columns.Add("Expenses", typeof(int));
                        dtTarget.Columns.Add("Shrinkage", typeof(int));
                        foreach (DataRow dr in tblIncrementalProperties_Sel.Rows)
                        {

                            sSelGroupTypeLabel = "";
                            // Translates the group type in three steps: source id to source label,
                            // label to a quoted N'...' literal with doubled quotes, and literal to
                            // the target GroupTypeId. This lets the type ids differ between the
                            // two databases.
                            sGroupType = tblIncrementalProperties_Sel.Rows[i][0].ToString().TrimEnd();
                            sSQLCmd = "Select Label from " + sSourceServerDBName + " Cases.LinksGroupTypes where GroupTypeId = " + ToSqlInt(sGroupType);
                            sSelGroupTypeLabel = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSRC, sSQLCmd);
                            sSelGroupTypeLabel = "N'" + sSelGroupTypeLabel.TrimEnd().Replace("'", "''") + "'";
                            sSQLCmd = "Select GroupTypeId from Cases.LinksGroupTypes where Label  = " + sSelGroupTypeLabel;
                            sTrgGroupType = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTRG, sSQLCmd);
                            // Maps column 2 (CaseId) to its target id; an empty result drops the
                            // row below.
                            sChildCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(tblIncrementalProperties_Sel.Rows[i][2].ToString().TrimEnd(), s2DArr_CaseIDsSel);
                            sFiscalModels = tblIncrementalProperties_Sel.Rows[i][3].ToString().TrimEnd();
                            // For these flags, only text reading "true" in lower case becomes 1,
                            // and anything else becomes 0. So a NULL gives 0 here, while the
                            // group-case flags turn a NULL into 1.
                            if (sFiscalModels.ToLower() == "true") { sFiscalModels = "1"; } else { sFiscalModels = "0"; }
                            sDailyData = tblIncrementalProperties_Sel.Rows[i][4].ToString().TrimEnd();
                            if (sDailyData.ToLower() == "true") { sDailyData = "1"; } else { sDailyData = "0"; }
                            sInvestments = tblIncrementalProperties_Sel.Rows[i][5].ToString().TrimEnd();
                            if (sInvestments.ToLower() == "true") { sInvestments = "1"; } else { sInvestments = "0"; }
                            sMonthlyHistory = tblIncrementalProperties_Sel.Rows[i][6].ToString().TrimEnd();
                            if (sMonthlyHistory.ToLower() == "true") { sMonthlyHistory = "1"; } else { sMonthlyHistory = "0"; }
                            sOwnership = tblIncrementalProperties_Sel.Rows[i][7].ToString().TrimEnd();
                            if (sOwnership.ToLower() == "true") { sOwnership = "1"; } else { sOwnership = "0"; }
                            sProjectionsAll = tblIncrementalProperties_Sel.Rows[i][8].ToString().TrimEnd();
                            if (sProjectionsAll.ToLower() == "true") { sProjectionsAll = "1"; } else { sProjectionsAll = "0"; }
                            sEcoOptions = tblIncrementalProperties_Sel.Rows[i][9].ToString().TrimEnd();
                            if (sEcoOptions.ToLower() == "true") { sEcoOptions = "1"; } else { sEcoOptions = "0"; }
                            sGeneralInfo = tblIncrementalProperties_Sel.Rows[i][10].ToString().TrimEnd();
                            if (sGeneralInfo.ToLower() == "true") { sGeneralInfo = "1"; } else { sGeneralInfo = "0"; }
                            sTestData = tblIncrementalProperties_Sel.Rows[i][11].ToString().TrimEnd();
                            if (sTestData.ToLower() == "true") { sTestData = "1"; } else { sTestData = "0"; }
                            sRevenue = tblIncrementalProperties_Sel.Rows[i][12].ToString().TrimEnd();
                            if (sRevenue.ToLower() == "true") { sRevenue = "1"; } else { sRevenue = "0"; }
                            sExpenses = tblIncrementalProperties_Sel.Rows[i][13].ToString().TrimEnd();
                            if (sExpenses.ToLower() == "true") { sExpenses = "1"; } else { sExpenses = "0"; }
                            sShrinkage = tblIncrementalProperties_Sel.Rows[i][14].ToString().TrimEnd();
                            if (sShrinkage.ToLower() == "true") { sShrinkage = "1"; } else { sShrinkage = "0"; }
                            // Only rows with a target case id go into the staging table; the flag
                            // values worked out above are simply discarded for the others.
                            if (!string.IsNullOrEmpty(sChildCaseId))
                            {
                                dtTarget.Rows.Add(sTrgGroupType, sCorpTrgScenId, sChildCaseId, sFiscalModels, sDailyData, sInvestments, sMonthlyHistory, sOwnership, sProjectionsAll, sEcoOptions, sGeneralInfo, sTestData, sRevenue, sExpenses, sShrinkage);
                            }
                            i = i + 1;
                        }
                        // The bulk insert runs once, for all collected rows, and is skipped when
                        // no row was kept.
                        if (dtTarget.Rows.Count > 0)
                        {
                            phdAdoTRG.bulkInsert("Cases.IncrementalProperties", dtTarget, false);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "Error in Add_TRGIncrementalPropertiesValues()." + ex;
                throw new Exception("Error in Add_TRGIncrementalPropertiesValues().", ex);
            }
        }
        // Recompletion Case Leveling
        public bool Add_TRG_RecompletionCaseValues(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string[,] s2DArr_CaseIDsAll, string sSourceCorpScenId, string sTargetCorpScenId, int iTargetProjProjectId, int iSourceProjProjectId)
        {
            // Rebuilds the links of group type "7" in the target, chaining each source parent's
            // descendants in the same way as the incremental step. The difference is that each
            // link copies the descendant's Offset from the source link row instead of using 0.
            // sIsExistingRecord holds the text of the latest existence check, where an empty value
            // means no row.
            string sIsExistingRecord = "";
            try
            {
                string sSQLCmd = "";

                // This group type id is used for every read and write in this method.
                string sGropType = "7"; //Revenue 
                List<string> lRevenueCase = new List<string>();
                
                phdAdoSource.clearParameters();
                phdAdoSource.AddInputParameter<string>("inGroupTypeId", sGropType);
                phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                phdAdoSource.CmdText = "Cases.getAllParentsLinks";
                phdAdoSource.CmdType = CommandType.StoredProcedure;
                phdAdoSource.ExecuteReader();
                while (phdAdoSource.Read())
                {
                    // Collects the source parent ids of this group type as integer text.
                    lRevenueCase.Add(phdAdoSource.GetInt32(0).ToString());

                }

                // With no such parents, nothing is written, not even the group type and scenario
                // registrations.
                if (lRevenueCase.Count > 0)
                {
                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                    phdAdo.CmdText = "dbo.LinksIns_GroupType";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                    phdAdo.CmdText = "dbo.LinksIns_Scenario";
                    phdAdo.CmdType = CommandType.StoredProcedure;
                    phdAdo.ExecuteNonQuery();

                    for (int iParent_i = 0; iParent_i < lRevenueCase.Count; iParent_i++)
                    {
                        // As in the incremental step, the parameters are loaded before the mapping
                        // check, so the base-case insert can run with them unchanged.
                        phdAdo.clearParameters();
                        phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                        phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                        string sSourceCaseId = lRevenueCase[iParent_i];
                        string sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                        phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                        if (!string.IsNullOrEmpty(sCaseId))
                        {
                            sIsExistingRecord = "";
                            sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId);
                            sIsExistingRecord = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString();
                            // The base case is inserted only when the existence check found no
                            // link row for the parent.
                            if (string.IsNullOrEmpty(sIsExistingRecord))
                            {
                                phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                phdAdo.CmdType = CommandType.StoredProcedure;
                                phdAdo.ExecuteNonQuery();

                            }
                            // Clears the target parent's existing children in every case, so the
                            // chain below starts from nothing.
                            phdAdo.clearParameters();
                            phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                            phdAdo.CmdType = CommandType.StoredProcedure;
                            phdAdo.ExecuteNonQuery();
                            // The offset stays empty until it is read for a descendant in the
                            // branch below.
                            string sOffset = "";
                            phdAdoSource.clearParameters();
                            phdAdoSource.AddInputParameter<string>("inGroupTypeId", sGropType);
                            phdAdoSource.AddInputParameter<string>("inScenId", sSourceCorpScenId);
                            phdAdoSource.AddInputParameter<string>("inCaseId", sSourceCaseId);
                            // Reads all descendants of the source parent for this group type.
                            phdAdoSource.CmdText = "Cases.getAllDescendants";
                            phdAdoSource.CmdType = CommandType.StoredProcedure;
                            phdAdoSource.ExecuteReader();
                            int icnt_Row = 0;
                            // The same buffer layout as in the incremental step: column 1 holds
                            // the parent, column 2 the descendant, and cell [0,0] the row count.
                            string[,] arrayTemp = new string[Convert.ToInt32(s2DArr_CaseIDsAll[0, 0]), 3];
                            while (phdAdoSource.Read())
                            {
                                // After the loop, row 0's count cell holds the number of
                                // descendants read.
                                arrayTemp[0,0] = (icnt_Row + 1).ToString();
                                arrayTemp[icnt_Row, 1] = sSourceCaseId; //Parent CaseId
                                arrayTemp[icnt_Row, 2] = phdAdoSource.GetValue(0).ToString(); //Child CaseId
                                icnt_Row++;
                            }
                            // With no descendants, the cell stays null and converts to 0, so the
                            // loop is skipped.
                            if (Convert.ToInt32(arrayTemp[0, 0]) > 0)
                            {
                                for (int icnt_Temp = 0; icnt_Temp < Convert.ToInt32(arrayTemp[0, 0]); icnt_Temp++)
                                {
                                    sCaseId = "";
                                    // Column 1 holds the same parent on every row.
                                    sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                    sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                    if (!string.IsNullOrEmpty(sCaseId))
                                    {
                                        sIsExistingRecord = "";
                                        sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId);
                                        sIsExistingRecord = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString();
                                        // When the parent has no link row, its children are
                                        // cleared and it is inserted as a base case. This row's
                                        // descendant is not linked on this pass.
                                        if (string.IsNullOrEmpty(sIsExistingRecord))
                                        {
                                            phdAdo.clearParameters();
                                            phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                                            phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                            phdAdo.ExecuteNonQuery();

                                            sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                            sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                            phdAdo.clearParameters();
                                            phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                            phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                            phdAdo.AddInputParameter<string>("inCaseId", sCaseId);
                                            phdAdo.CmdText = "dbo.LinksIns_BaseCase";
                                            phdAdo.CmdType = CommandType.StoredProcedure;
                                            phdAdo.ExecuteNonQuery();
                                            sIsExistingRecord = "";
                                        }
                                        else if (Convert.ToInt32(arrayTemp[0, 0]) >= icnt_Temp)
                                        {
                                            // From here on, sSourceCaseId is the descendant's
                                            // source id, which the offset query below relies on.
                                            sSourceCaseId = arrayTemp[icnt_Temp, 2]; //Child CaseId
                                            string sCaseId_Child = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                            sIsExistingRecord = sOffset = "";
                                            sSQLCmd = "Select GroupType from Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sTargetCorpScenId) + " AND CaseId = " + ToSqlInt(sCaseId_Child);
                                            sIsExistingRecord = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLCmd).ToString();
                                            // Reads the Offset of the descendant's link row in the
                                            // source scenario. When there is no such row, the
                                            // empty result is passed on as the offset text.
                                            sSQLCmd = "Select Offset from  " + sSourceServerDBName + "Cases.LinksCaseGroup where GroupType = " + ToSqlInt(sGropType) + " AND CorpScenarioId = " + ToSqlInt(sSourceCorpScenId) + " AND CaseId = " + ToSqlInt(sSourceCaseId);
                                            sOffset = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSQLCmd).ToString();

                                            // When the descendant is not yet linked in the target,
                                            // its target children are cleared before it is
                                            // attached.
                                            if (string.IsNullOrEmpty(sIsExistingRecord))
                                            {
                                                phdAdo.clearParameters();
                                                phdAdo.AddInputParameter<string>("inGrpType", sGropType);
                                                phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                phdAdo.AddInputParameter<string>("inCaseId", sCaseId_Child);
                                                phdAdo.CmdText = "dbo.Links_DeleteChildrenFromCase";
                                                phdAdo.CmdType = CommandType.StoredProcedure;
                                                phdAdo.ExecuteNonQuery();
                                                sSourceCaseId = "";
                                                sCaseId = "";
                                                // The link target is the parent for row 0 and the
                                                // previous row's descendant otherwise, which makes
                                                // the chain.
                                                if (icnt_Temp == 0)
                                                {
                                                    sSourceCaseId = arrayTemp[icnt_Temp, 1]; //Parent CaseId
                                                }
                                                else
                                                {
                                                    sSourceCaseId = arrayTemp[icnt_Temp - 1, 2]; //OffSchild CaseId
                                                }
                                                sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                // When the link target has no target id, this
                                                // descendant is not linked.
                                                if (!string.IsNullOrEmpty(sCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter<string>("inBaseCaseId", sCaseId);
                                                    phdAdo.AddInputParameter<string>("inChildCaseId", sCaseId_Child);
                                                    phdAdo.AddInputParameter<string>("inOffset", sOffset);
                                                    phdAdo.CmdText = "dbo.LinksIns_ChildCase";
                                                    phdAdo.CmdType = CommandType.StoredProcedure;
                                                    phdAdo.ExecuteNonQuery();
                                                }
                                            }
                                            else
                                            {
                                                // When the child is already linked, it is attached
                                                // again to the previous row's child (the parent for row 0), with the copied
                                                // offset, and its own children are left in place.
                                                sSourceCaseId = icnt_Temp == 0 ? arrayTemp[icnt_Temp, 1] : arrayTemp[icnt_Temp - 1, 2]; //OffSchild CaseId
                                                // Finds the same link target as in the branch above,
                                                // without clearing the descendant's children.
                                                sCaseId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sSourceCaseId, s2DArr_CaseIDsAll);
                                                if (!string.IsNullOrEmpty(sCaseId))
                                                {
                                                    phdAdo.clearParameters();
                                                    phdAdo.AddInputParameter<string>("inGroupType", sGropType);
                                                    phdAdo.AddInputParameter<string>("inScenId", sTargetCorpScenId);
                                                    phdAdo.AddInputParameter<string>("inBaseCaseId", sCaseId);
                                                    phdAdo.AddInputParameter<string>("inChildCaseId", sCaseId_Child);
                                                    phdAdo.AddInputParameter<string>("inOffset", sOffset);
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
                // Returned only when every parent has been processed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Records the error with its full text and rethrows it wrapped for the entry
                // method.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_RecompletionCaseValues()." + ex;
                throw new Exception("Error in Add_TRG_RecompletionCaseValues().", ex);
            }
        }

        // Writes an id as an integer literal for a SQL statement; empty ids stay empty.
        private static string ToSqlInt(string sValue)
        {
            // Null or empty input is returned unchanged, with no parse.
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            // Parses as an invariant-culture Int32 and writes the number back. For example, "0042"
            // gives "42", and " 7" gives "7" because surrounding spaces are allowed. "12a" throws
            // FormatException and a value past the Int32 range throws OverflowException, so only
            // integer text is placed in the SQL.
            return int.Parse(sValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }


    }
}
