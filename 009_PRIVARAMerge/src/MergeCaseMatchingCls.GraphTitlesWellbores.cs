/*
 * Copies case-related data from a source database into the target during a merge: graph titles and
 * their title lines, then wellbores, completions and test history. PhdMerge mapping tables, which
 * must be filled beforehand, pair source ids with target ids and decide which rows move. Source
 * tables are reached by putting sSourceServerDBName in front of their schema names. Each graph
 * method works in "New" mode, which leaves existing target data alone, or "Existing" mode, which
 * deletes matching target rows and inserts again. ExecWellboreCompletion must run before the test
 * history copy, because it fills PhdMerge.TempMerge_CompletionSrcTrg, the table that copy joins
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.Core;
using PRIVARA.PhdSql.Framework.Dal;
using System.Reflection.Emit;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.ManageDatabase;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using System.Runtime.Remoting.Contexts;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// Stages source graph titles for the graphs listed in PhdMerge.TempMerge_CaseGraphId and
        /// bulk-inserts them into the target phdGrp.Title. It then copies the source title lines
        /// under the new target titles. Status text goes to MergeCls.sMsg_CaseMerge, and any
        /// failure is rethrown wrapped in a new Exception.
        /// </summary>
        public static bool AddUpdate_CaseGraphTitleMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            List<string> StrList_GraphNm = new List<string>();
            try
            {
                MergeCls.sMsg_CaseMerge = "";
                int i, nToIns;
                string sSql_SelCommand, sGraphIdSrc, sGraphIdTrg, sTitlesConfig, sTitleType, sTitlesTopFreeText, sTitlesBottomFreeText, sFontFamily, sFonstSize, sFontColor;
                // The column order here must match the positional values passed to dt1.Rows.Add
                // further down, because that call fills columns by position, not by name.
                System.Data.DataTable dt1 = new System.Data.DataTable();
                dt1.Columns.Add("GraphTitleId", typeof(Int32));
                dt1.Columns.Add("GraphId", typeof(String));
                dt1.Columns.Add("TitlesConfig", typeof(String));
                dt1.Columns.Add("TitleType", typeof(String));
                dt1.Columns.Add("TitlesTopFreeText", typeof(String));
                dt1.Columns.Add("TitlesBottomFreeText", typeof(String));
                dt1.Columns.Add("FontFamily", typeof(String));
                dt1.Columns.Add("FonstSize", typeof(String));
                dt1.Columns.Add("FontColor", typeof(String));

                sGraphIdSrc = "";

                // cleanup
                MergeCls.sMsg_CaseMerge = "";
                nToIns = 0;

                // The table name TempMerge_CaseGraphTitleId and the column names GraphTitleIdSrc,
                // GraphTitleIdTrg and IsNewGraphTitleIdAdded are the same ones
                // AddUpdate_CaseGraphTitleLines checks for and reads.
                MergeCorporateDataCls.Create_Drop_TempTable(phdAdo, "TempMerge_CaseGraphTitleId", "phdGrp.Title", "GraphTitleId", "GraphTitleIdSrc", "GraphTitleIdTrg", "IsNewGraphTitleIdAdded");
                System.Data.DataTable dt_DataReader = new System.Data.DataTable();

                // load source Graph ID
                sSql_SelCommand = "SELECT GraphTitleId,TmpCasGrpID.GraphIdTrg,TitlesConfig,TitleType,TitlesTopFreeText,TitlesBottomFreeText,FontFamily,FonstSize,FontColor,GraphId FROM " + sSourceServerDBName + "phdGrp.Title GrpTitle Inner Join PhdMerge.TempMerge_CaseGraphId TmpCasGrpID ON GrpTitle.GraphId = TmpCasGrpID.GraphIdSrc Order By GraphTitleId,GraphId";
                // The query runs on the target connection but reads the source phdGrp.Title
                // through the name prefix. The inner join keeps only titles whose graph is in the
                // mapping table, so an empty mapping table loads no rows.
                dt_DataReader = phdAdo.LoadDataTable(sSql_SelCommand, "phdGrp.Title");

                // transfer loaded Graph Information to Target
                i = 0;
                // Staged rows get descending negative GraphTitleId values, -1, -2, -3 and so on,
                // so that each staged row has a distinct value in that column.
                nToIns = -1;
                if (dt_DataReader.Rows.Count > 0)
                {
                    // Each value is read through Rows[i], not dr. Because i goes up once per pass,
                    // Rows[i] is the current row.
                    foreach (System.Data.DataRow dr in dt_DataReader.Rows)
                    {
                        // Column 1 of the query is TmpCasGrpID.GraphIdTrg, so sGraphIdSrc holds
                        // the target graph id, and that id is stored as the staged row's GraphId.
                        // Column 0 is the source GraphTitleId.
                        sGraphIdSrc = dt_DataReader.Rows[i][1].ToString().TrimEnd();
                        sGraphIdTrg = dt_DataReader.Rows[i][0].ToString().TrimEnd();
                        sTitlesConfig = dt_DataReader.Rows[i][2].ToString().TrimEnd();
                        sTitleType = dt_DataReader.Rows[i][3].ToString().TrimEnd();
                        sTitlesTopFreeText = dt_DataReader.Rows[i][4].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(sTitlesTopFreeText))
                        {
                            // An empty value stays an empty string. The bulk insert stores
                            // DataTable values as they are.
                            sTitlesTopFreeText = "";
                        }
                        sTitlesBottomFreeText = dt_DataReader.Rows[i][5].ToString().TrimEnd();
                        if (string.IsNullOrEmpty(sTitlesBottomFreeText))
                        {
                            sTitlesBottomFreeText = "";
                        }
                        sFontFamily = dt_DataReader.Rows[i][6].ToString().TrimEnd();
                        sFonstSize = dt_DataReader.Rows[i][7].ToString().TrimEnd();
                        sFontColor = dt_DataReader.Rows[i][8].ToString().TrimEnd();

                        // In New mode, if the target already has a title for this graph, break
                        // ends the whole loop. This row and every later row are then left out of
                        // the insert.
                        if (sNeworExisting == "New")
                        {
                            sSql_SelCommand = "SELECT GraphTitleId FROM phdGrp.Title where GraphId = '" + sGraphIdSrc.Replace("'", "''") + "'";
                            if (!string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSql_SelCommand)))
                            {
                                break;
                            }
                        }
                        if (sNeworExisting == "Existing")
                        {
                            // In Existing mode, every target title of this graph is deleted before
                            // the new row is staged. If sNeworExisting is neither value, rows are
                            // staged with no check and no delete.
                            sSql_SelCommand = "Delete phdGrp.Title where GraphId = '" + sGraphIdSrc.Replace("'", "''") + "'";
                            phdAdo.ExecuteNonQuery(sSql_SelCommand);
                        }
                        // The row is staged with the target graph id, so the bulk insert attaches
                        // the title to the target graph.
                        dt1.Rows.Add(nToIns, sGraphIdSrc, sTitlesConfig, sTitleType, sTitlesTopFreeText, sTitlesBottomFreeText, sFontFamily, sFonstSize, sFontColor);
                        nToIns--;
                        i++;
                    }
                }
                // The bulk insert is skipped when nothing was staged. That happens when the source
                // query returned no rows or when New mode hit break on the first row.
                if (dt1.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.Title", dt1, false);
                }

                i = 0;
                // Pairs source and target titles by row number. Subquery A numbers the source
                // titles of the mapped graphs whose IsNewGraphIdAdded is above 0, ordered by
                // source GraphTitleId. Subquery B numbers the target titles of the same graphs,
                // ordered by target GraphTitleId. For example, source titles 10 and 12 paired with
                // target titles 501 and 502 send the lines of 10 to 501 and the lines of 12 to
                // 502. The pairing is only right when both sides have the same count and order.
                // This insert runs in both modes and deletes no lines first.
                sSql_SelCommand = "insert into phdGrp.TitleLines(GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory)\r\nselect B.GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory\r\nfrom(\r\n    SELECT st.GraphTitleId, row_number() over(order by st.GraphTitleId) as row_num from PhdMerge.TempMerge_CaseGraphId gid\r\ninner join " + sSourceServerDBName + "phdGrp.Title st on st.GraphId = gid.GraphIdSrc where gid.IsNewGraphIdAdded > 0  )A\r\njoin\r\n    (select tt.GraphTitleId, row_number() over(order by tt.GraphTitleId) as row_num from PhdMerge.TempMerge_CaseGraphId gid2\r\ninner join phdGrp.Title tt  on tt.GraphId = gid2.GraphIdTrg where gid2.IsNewGraphIdAdded > 0 )B\r\non  A.row_num = B.row_num\r\ninner join  " + sSourceServerDBName + "phdGrp.TitleLines stl\r\non stl.GraphTitleId = a.GraphTitleId";
                phdAdo.ExecuteNonQuery(sSql_SelCommand);
                // On success the status message is replaced, so the caller sees only the last step
                // that finished.
                MergeCls.sMsg_CaseMerge = "Case Graph Title Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                // The message receives the full exception text. The thrown exception keeps the
                // original as its inner exception.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphTitleMethod().", ex);
            }
        }

        /// <summary>
        /// Copies title lines only when PhdMerge.TempMerge_CaseGraphTitleId exists in the target.
        /// The real work goes to AddUpdate_CaseGraphTitleLinesMethod in the mode given by
        /// sSelValNewExist.
        /// </summary>
        public bool AddUpdate_CaseGraphTitleLines(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel, string sSourceServerDBName, string sSourceScenarioIds)
        {
            string sSql_SelCommand = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";
                //check for existing phdMerge.TempMerge_CaseGraphTitleId temporary table
                sSql_SelCommand = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphTitleId')";
                // dbo.sysobjects is checked through object_id. A count above 0 means the mapping
                // table exists.
                if (phdAdo.ExecuterScalar<int>(sSql_SelCommand, CommandType.Text) > 0)
                {
                    sSql_SelCommand = "SELECT Distinct GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded FROM PhdMerge.TempMerge_CaseGraphTitleId";
                    MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSql_SelCommand, phdAdo, "PhdMerge.TempMerge_CaseGraphId");

                    //Check New Non-Matching Graph Titles
                    if (sSelValNewExist == "New")
                    {
                        //Add New Non-Matching Graph Titles
                        AddUpdate_CaseGraphTitleLinesMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    }
                    //Check Existing Non-Matching Graph Titles
                    if (sSelValNewExist == "Existing")
                    {
                        //Add Existing Non-Matching Graph Titles
                        AddUpdate_CaseGraphTitleLinesMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                    }
                }
                // true is returned even when the mapping table is missing or the mode is neither
                // "New" nor "Existing", and in those cases nothing is copied.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleLines()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphTitleLines().", ex);
            }
        }

        /// <summary>
        /// Reads source phdGrp.GraphTemplateTitleLines for every GraphTitleId in column 1 of the
        /// title mapping array. It maps each line to its target title and its target CorpIdCodeId,
        /// then bulk-inserts the staged lines into the target table.
        /// </summary>
        public static bool AddUpdate_CaseGraphTitleLinesMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            List<string> StrList_GraphNm = new List<string>();
            try
            {
                MergeCls.sMsg_CaseMerge = "";
                int i, nToIns;
                string sSql_SelCommand, sGraphTitleIdNew,
                         sTitlesLocation, sTitleOrder, sTitleLabelFlag, sCorpIdCode, sCorpIdCodeId, sCorpIdCodeNm, sTitleId, sTitleCategory;
                System.Data.DataTable dt2 = new System.Data.DataTable();
                // Rows.Add further down fills these columns by position, so their order must stay
                // the same as the values passed there.
                dt2.Columns.Add("GraphTitleLinesId", typeof(Int32));
                dt2.Columns.Add("GraphTitleId", typeof(Int32));
                dt2.Columns.Add("TitlesLocation", typeof(String));
                dt2.Columns.Add("TitleOrder", typeof(String));
                dt2.Columns.Add("TitleLabelFlag", typeof(String));
                dt2.Columns.Add("CorpIdCodeId", typeof(String));
                dt2.Columns.Add("TitleId", typeof(String));
                dt2.Columns.Add("TitleCategory", typeof(String));
                string[,] s2DArr_TmpGraphIDs;

                // cleanup
                MergeCls.sMsg_CaseMerge = "";
                nToIns = 0;

                // load source and target Graph Title IDs
                sSql_SelCommand = "SELECT Distinct GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded FROM PhdMerge.TempMerge_CaseGraphTitleId";
                // The select order fixes the array columns: [0,0] holds the row count, 1 is
                // GraphTitleIdSrc, 2 is GraphTitleIdTrg.
                s2DArr_TmpGraphIDs = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSql_SelCommand, phdAdo, "PhdMerge.TempMerge_CaseGraphTitleId");

                System.Data.DataTable dt_DataReader = new System.Data.DataTable();
                // sGraphTitleIdNew first holds the list built from array column 1, which is
                // spliced into IN (...). Inside the loop it is reused for the target title id of
                // each line.
                sGraphTitleIdNew = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpGraphIDs, 1);
                sSql_SelCommand = "SELECT GraphTitleLinesId, GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory  FROM " + sSourceServerDBName + "phdGrp.GraphTemplateTitleLines where GraphTitleId in (" + sGraphTitleIdNew + ") Order By GraphTitleId";
                // Unlike the title method, this load runs on the source connection.
                dt_DataReader = phdAdoSource.LoadDataTable(sSql_SelCommand, "phdGrp.GraphTemplateTitleLines");

                // transfer loaded Graph Title Lines to Target
                i = 0;
                nToIns = -1;
                if (dt_DataReader.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt_DataReader.Rows)
                    {
                        // The source GraphTitleId of the line, column 1, is searched in the
                        // mapping array. The result becomes the GraphTitleId the staged line is
                        // stored under.
                        sGraphTitleIdNew = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dt_DataReader.Rows[i][1].ToString().TrimEnd(), s2DArr_TmpGraphIDs);
                        sTitlesLocation = dt_DataReader.Rows[i][2].ToString().TrimEnd();
                        sTitleOrder = dt_DataReader.Rows[i][3].ToString().TrimEnd();
                        sTitleLabelFlag = dt_DataReader.Rows[i][4].ToString().TrimEnd();
                        sCorpIdCodeId = dt_DataReader.Rows[i][5].ToString().TrimEnd();
                        // A CorpIdCodeId of "0" means no code and is copied as 0. Any other value
                        // is resolved in two steps: first the label of that CorpIdCodeId in the
                        // source Corp.IdCodes, then the target CorpIdCodeId carrying
                        // that label. Lines therefore follow labels, not raw ids, and a missing or
                        // duplicated label decides what id is stored.
                        if (sCorpIdCodeId != "0")
                        {
                            // These lookups run on the target connection. The first one still
                            // reads the source Corp.IdCodes through the name prefix.
                            sSql_SelCommand = "SELECT Label FROM " + sSourceServerDBName + "Corp.IdCodes where CorpIdCodeId = '" + sCorpIdCodeId.Replace("'", "''") + "'";
                            sCorpIdCodeNm = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSql_SelCommand);
                            // The label becomes a Unicode N'...' literal with its quotes doubled.
                            // For example, a label Gas 'A' becomes N'Gas ''A''', so labels with
                            // quotes still match.
                            sCorpIdCodeNm = "N'" + sCorpIdCodeNm.TrimEnd().Replace("'", "''") + "'";
                            sSql_SelCommand = "SELECT CorpIdCodeId FROM Corp.IdCodes where Label = " + sCorpIdCodeNm;
                            sCorpIdCode = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSql_SelCommand);
                        }
                        else
                            sCorpIdCode = "0";
                        sTitleId = dt_DataReader.Rows[i][6].ToString().TrimEnd();
                        sTitleCategory = dt_DataReader.Rows[i][7].ToString().TrimEnd();

                        //check existing / new option of For all TRG Graph Titles that are either renamed / existing / new ( Proceed to add new Graph Title & Graph Title Lines and do not update existing )
                        if (sNeworExisting == "New")
                        {
                            // In New mode, a line already present for the same title, location and
                            // order is skipped.
                            sSql_SelCommand = "SELECT GraphTitleLinesId FROM phdGrp.GraphTemplateTitleLines where  GraphTitleId = '" + sGraphTitleIdNew.Replace("'", "''") + "' AND  TitleLocation = '" + sTitlesLocation.Replace("'", "''") + "' AND  TitleOrder = '" + sTitleOrder.Replace("'", "''") + "'";
                            // A line is a duplicate when its title, location and order are the
                            // same as a target line's.
                            if (!string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSql_SelCommand)))
                            {
                                // i has to go up before continue. Rows are read by index, so
                                // without this step every later pass would read this skipped row
                                // again.
                                i++;
                                continue;
                            }
                        }

                        if (sNeworExisting == "Existing")
                        {
                            // In Existing mode, the target line with the same title, location and
                            // order is deleted, and the staged row takes its place.
                            sSql_SelCommand = "Delete phdGrp.GraphTemplateTitleLines where GraphTitleId = '" + sGraphTitleIdNew.Replace("'", "''") + "' AND  TitleLocation = '" + sTitlesLocation.Replace("'", "''") + "' AND  TitleOrder = '" + sTitleOrder.Replace("'", "''") + "'";
                            phdAdo.ExecuteNonQuery(sSql_SelCommand);
                        }
                        // The staged line carries the resolved target CorpIdCodeId, not the source
                        // one, and a descending negative value in GraphTitleLinesId.
                        dt2.Rows.Add(nToIns, sGraphTitleIdNew, sTitlesLocation, sTitleOrder, sTitleLabelFlag, sCorpIdCode, sTitleId, sTitleCategory);
                        nToIns--;
                        i++;
                    }
                }
                // The bulk insert is skipped when every line was skipped or none were loaded.
                if (dt2.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.GraphTemplateTitleLines", dt2, false);
                }

                // The success message replaces any earlier status text.
                MergeCls.sMsg_CaseMerge = "Case Graph Title Lines Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                // Sets the error message, then rethrows with the original exception kept as the
                // inner one.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleLinesMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphTitleLinesMethod().", ex);
            }
        }

        #region wellbore completion
        /// <summary>
        /// Copies wellbores and completions for the cases in PhdMerge.TempMerge_CaseSrcTrgId whose
        /// IsNewCaseAdded equals addNew (1 for newly added cases, 0 for existing ones). Target
        /// wellbores tied to those target cases are deleted first, so each run replaces rather than
        /// appends. The mapping table PhdMerge.TempMerge_CompletionSrcTrg is created here if missing
        /// and its rows for these cases are replaced, and the test history copy reads it, so this
        /// must run before
        /// AddUpdateTRG_Cases_WBCompletion_TestHistory.
        /// </summary>
        public static void ExecWellboreCompletion(IPhdAdo phdAdoTRG, string sSourceServerDBName, int addNew)
        {
            // One batch. First it deletes target wellbores linked through completions to the
            // selected target cases. Next it creates the completion mapping table if it is missing
            // and removes its rows for these cases, so the primary key on CompletionIdSrc does not
            // reject ids already there from an earlier run. After that, a cursor over the distinct
            // source wellbores inserts each wellbore once and keeps its new id from
            // scope_identity(). An inner cursor then copies that wellbore's completions for the
            // mapped cases and records each pair. For example, source wellbore 7 with completions
            // 20 (case A) and 21 (case B) gives one new target wellbore, and both new completions
            // point to it.
            string strCmd = @"DECLARE @srcWellboreId int
                DECLARE @trgWellboreId int
                DECLARE @srcCompletionId int
                DECLARE @trgCompletionId int

                DELETE cw from cases.Wellbore cw
                INNER JOIN cases.Completion cc ON cw.WellboreId = cc.WellboreId
                INNER JOIN phdmerge.TempMerge_CaseSrcTrgId t ON cc.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " + addNew + @"

                IF OBJECT_ID('PhdMerge.TempMerge_CompletionSrcTrg') IS NULL
                CREATE TABLE PhdMerge.TempMerge_CompletionSrcTrg (CompletionIdTrg int not null, CompletionIdSrc int not null primary key(CompletionIdSrc));

                DELETE cst FROM PhdMerge.TempMerge_CompletionSrcTrg cst
                INNER JOIN " + sSourceServerDBName + @"cases.Completion scc ON cst.CompletionIdSrc = scc.CompletionId
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + addNew + @"

                DECLARE wellbore_cursor CURSOR FOR
	                SELECT DISTINCT scw.WellboreId
	                FROM " + sSourceServerDBName + @"cases.Wellbore scw
	                INNER JOIN " + sSourceServerDBName + @"Cases.Completion scc ON scw.WellboreId = scc.WellboreId
	                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + addNew + @"

                OPEN wellbore_cursor 
                FETCH NEXT FROM wellbore_cursor INTO @srcWellboreId

                WHILE @@FETCH_STATUS = 0 
                BEGIN 
	                INSERT INTO Cases.Wellbore
	                  (Wellnumber, OriginalPermit, WellboreApi, MTD, MTD_Datum, TVD, TVD_Datum, PBMTD, PBMTD_Datum, PBTVD, PBTVD_Datum, LateralLength,
		                KBElevation, GroundElevation, WellStatus, SpudDate, PluggedDate, SurfaceHoleLatitude, SurfaceHoleLongitude, BottomHoleLatitude,
		                BottomHoleLongitude, Long_Lat_Datum, HoleDirection)
	                SELECT Wellnumber, OriginalPermit, WellboreApi, MTD, MTD_Datum, TVD, TVD_Datum, PBMTD, PBMTD_Datum, PBTVD, PBTVD_Datum,
                      LateralLength, KBElevation, GroundElevation, WellStatus, SpudDate, PluggedDate, SurfaceHoleLatitude, SurfaceHoleLongitude,
	                  BottomHoleLatitude, BottomHoleLongitude, Long_Lat_Datum, HoleDirection
	                FROM " + sSourceServerDBName + @"cases.Wellbore scw
	                where scw.WellboreId = @srcWellboreId;

	                set @trgWellboreId = scope_identity()

	                DECLARE completion_cursor CURSOR FOR
	                SELECT scc.CompletionId
	                FROM " + sSourceServerDBName + @"cases.Completion scc
	                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND scc.WellboreId = @srcWellboreId AND t.IsNewCaseAdded = " + addNew + @"

	                OPEN completion_cursor 
	                FETCH NEXT FROM completion_cursor INTO @srcCompletionId

	                WHILE @@FETCH_STATUS = 0 
	                BEGIN 
		                INSERT INTO Cases.Completion
		                (CaseId, WellboreId, CompletionAPI, CompletionDate, LowerPerf, UpperPerf, TubingDiameter, FracProppant, ReservoirPressure, ReservoirTemperature)
		                SELECT t.CaseCaseIdTrg, @trgWellboreId, scc.CompletionAPI, scc.CompletionDate, scc.LowerPerf, scc.UpperPerf, scc.TubingDiameter, scc.FracProppant,
			                scc.ReservoirPressure, scc.ReservoirTemperature
		                FROM " + sSourceServerDBName + @"cases.Completion scc
		                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scc.CaseId = t.CaseCaseIdSrc AND scc.CompletionId = @srcCompletionId AND t.IsNewCaseAdded = " + addNew + @"

		                set @trgCompletionId = SCOPE_IDENTITY()

		                INSERT INTO PhdMerge.TempMerge_CompletionSrcTrg (CompletionIdTrg, CompletionIdSrc)
		                VALUES (@trgCompletionId, @srcCompletionId);

		                FETCH NEXT FROM completion_cursor INTO @srcCompletionId
	                END

	                CLOSE completion_cursor
	                DEALLOCATE completion_cursor

	                FETCH NEXT FROM wellbore_cursor INTO @srcWellboreId
                END

                CLOSE wellbore_cursor 
                DEALLOCATE wellbore_cursor";
            // The script runs on the target connection. sSourceServerDBName is put straight in
            // front of the schema names, so it must end with its own separator.
            phdAdoTRG.ExecuteNonQuery(strCmd);
        }
        #endregion
        /// <summary>
        /// New cases are copied when bAddorSkipNewCases is set, and existing cases are copied
        /// when TestData is selected; both can run in one call. The dictionary indexer throws
        /// KeyNotFoundException if TestData is not a key.
        /// </summary>
        public static bool AddUpdateTRG_CasesWellboreCompletion_Values(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, bool bAddorSkipNewCases,
        Dictionary<string, bool> dictSelectedUserCaseAttbs, string sCorpSrcScenId, string sTRGScenarioId, string[,] s2DArr_TmpCaseIDs)
        {
            try
            {
                if (bAddorSkipNewCases)
                {
                    // New cases are processed first, with addNew 1, and existing cases second,
                    // with addNew 0. Each call adds its own pairs to the completion mapping table.
                    ExecWellboreCompletion(phdAdoTRG, sSourceServerDBName, 1);
                }
                // This check runs whether or not the new-case block ran.
                if (dictSelectedUserCaseAttbs[UIResources.TestData])
                {
                    ExecWellboreCompletion(phdAdoTRG, sSourceServerDBName, 0);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The message contains the full text of the original exception, which is also kept
                // as the inner exception.
                throw new Exception("Error in AddUpdateTRG_CasesWellboreCompletion_Values()." + ex, ex);
            }
        }
        /// <summary>
        /// Copies one source wellbore by id into the target through a literal INSERT. Every value
        /// except a blank date is sent as a quoted string, so SQL Server must convert each one to
        /// its column type; a blank date is sent as NULL. A
        /// null or blank id is sent as an empty string.
        /// </summary>
        public static bool Add_NewWellboreValues(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName,string sSRCWellboreId)
        {
            string sSql_SelCommand;
            int i = 0;
            try
            {
                //InsertCmd

                sSql_SelCommand = "Select SrcCsWlbr.WellboreId,SrcCsWlbr.Wellnumber,SrcCsWlbr.OriginalPermit,SrcCsWlbr.WellboreApi,SrcCsWlbr.MTD,SrcCsWlbr.MTD_Datum,SrcCsWlbr.TVD,SrcCsWlbr.TVD_Datum,SrcCsWlbr.PBMTD,SrcCsWlbr.PBMTD_Datum,SrcCsWlbr.PBTVD,SrcCsWlbr.PBTVD_Datum,SrcCsWlbr.LateralLength,SrcCsWlbr.KBElevation,SrcCsWlbr.GroundElevation,SrcCsWlbr.WellStatus,SrcCsWlbr.SpudDate,SrcCsWlbr.PluggedDate,SrcCsWlbr.SurfaceHoleLatitude,SrcCsWlbr.SurfaceHoleLongitude,SrcCsWlbr.BottomHoleLatitude,SrcCsWlbr.BottomHoleLongitude,SrcCsWlbr.Long_Lat_Datum,SrcCsWlbr.HoleDirection From " + sSourceServerDBName + "Cases.Wellbore SrcCsWlbr Where WellboreId = '" + (sSRCWellboreId ?? "").Replace("'", "''") + "'";

                string sWellnumber, sOriginalPermit, sWellboreApi, sMTD, sMTD_Datum, sTVD, sTVD_Datum, sPBMTD, sPBMTD_Datum, sPBTVD, sPBTVD_Datum, sLateralLength, sKBElevation, sGroundElevation,
                    sWellStatus, sSpudDate, sPluggedDate, sSurfaceHoleLatitude, sSurfaceHoleLongitude, sBottomHoleLatitude, sBottomHoleLongitude, sLong_Lat_Datum, sHoleDirection;
                System.Data.DataTable dt1 = new System.Data.DataTable();
                dt1 = phdAdoSRC.LoadDataTable(sSql_SelCommand, "Cases.Wellbore");
                if (dt1.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt1.Rows)
                    {

                        // Wellnumber gets no "0" default, so a blank value is inserted as an empty
                        // string.
                        sWellnumber = dt1.Rows[i][1].ToString().TrimEnd();
                        // Blank numeric and text fields become "0". The two dates further down
                        // are inserted as NULL instead.
                        sOriginalPermit = dt1.Rows[i][2].ToString().TrimEnd(); if (string.IsNullOrEmpty(sOriginalPermit)) { sOriginalPermit = "0"; }
                        sWellboreApi = dt1.Rows[i][3].ToString().TrimEnd(); if (string.IsNullOrEmpty(sWellboreApi)) { sWellboreApi = "0"; }
                        sMTD = dt1.Rows[i][4].ToString().TrimEnd(); if (string.IsNullOrEmpty(sMTD)) { sMTD = "0"; }
                        sMTD_Datum = dt1.Rows[i][5].ToString().TrimEnd(); if (string.IsNullOrEmpty(sMTD_Datum)) { sMTD_Datum = "0"; }
                        sTVD = dt1.Rows[i][6].ToString().TrimEnd(); if (string.IsNullOrEmpty(sTVD)) { sTVD = "0"; }
                        sTVD_Datum = dt1.Rows[i][7].ToString().TrimEnd(); if (string.IsNullOrEmpty(sTVD_Datum)) { sTVD_Datum = "0"; }
                        sPBMTD = dt1.Rows[i][8].ToString().TrimEnd(); if (string.IsNullOrEmpty(sPBMTD)) { sPBMTD = "0"; }
                        sPBMTD_Datum = dt1.Rows[i][9].ToString().TrimEnd(); if (string.IsNullOrEmpty(sPBMTD_Datum)) { sPBMTD_Datum = "0"; }
                        sPBTVD = dt1.Rows[i][10].ToString().TrimEnd(); if (string.IsNullOrEmpty(sPBTVD)) { sPBTVD = "0"; }
                        sPBTVD_Datum = dt1.Rows[i][11].ToString().TrimEnd(); if (string.IsNullOrEmpty(sPBTVD_Datum)) { sPBTVD_Datum = "0"; }
                        sLateralLength = dt1.Rows[i][12].ToString().TrimEnd(); if (string.IsNullOrEmpty(sLateralLength)) { sLateralLength = "0"; }
                        sKBElevation = dt1.Rows[i][13].ToString().TrimEnd(); if (string.IsNullOrEmpty(sKBElevation)) { sKBElevation = "0"; }
                        sGroundElevation = dt1.Rows[i][14].ToString().TrimEnd(); if (string.IsNullOrEmpty(sGroundElevation)) { sGroundElevation = "0"; }
                        sWellStatus = dt1.Rows[i][15].ToString().TrimEnd(); if (string.IsNullOrEmpty(sWellStatus)) { sWellStatus = "0"; }
                        // The dates stay empty here so that the insert below can send NULL instead
                        // of a quoted value.
                        sSpudDate = dt1.Rows[i][16].ToString().TrimEnd(); if (string.IsNullOrEmpty(sSpudDate)) { sSpudDate = ""; }
                        sPluggedDate = dt1.Rows[i][17].ToString().TrimEnd(); if (string.IsNullOrEmpty(sPluggedDate)) { sPluggedDate = ""; }
                        sSurfaceHoleLatitude = dt1.Rows[i][18].ToString().TrimEnd(); if (string.IsNullOrEmpty(sSurfaceHoleLatitude)) { sSurfaceHoleLatitude = "0"; }
                        sSurfaceHoleLongitude = dt1.Rows[i][19].ToString().TrimEnd(); if (string.IsNullOrEmpty(sSurfaceHoleLongitude)) { sSurfaceHoleLongitude = "0"; }
                        sBottomHoleLatitude = dt1.Rows[i][20].ToString().TrimEnd(); if (string.IsNullOrEmpty(sBottomHoleLatitude)) { sBottomHoleLatitude = "0"; }
                        sBottomHoleLongitude = dt1.Rows[i][21].ToString().TrimEnd(); if (string.IsNullOrEmpty(sBottomHoleLongitude)) { sBottomHoleLongitude = "0"; }
                        sLong_Lat_Datum = dt1.Rows[i][22].ToString().TrimEnd(); if (string.IsNullOrEmpty(sLong_Lat_Datum)) { sLong_Lat_Datum = "0"; }
                        sHoleDirection = dt1.Rows[i][23].ToString().TrimEnd(); if (string.IsNullOrEmpty(sHoleDirection)) { sHoleDirection = "0"; }

                        // The target assigns the new WellboreId itself. This method does not read
                        // that id back, and it returns only true, so a caller cannot link
                        // completions to the new wellbore through it.
                        sSql_SelCommand = "Insert into Cases.Wellbore(Wellnumber,OriginalPermit,WellboreApi,MTD,MTD_Datum,TVD,TVD_Datum,PBMTD,PBMTD_Datum,PBTVD,PBTVD_Datum,LateralLength,KBElevation,GroundElevation,WellStatus,SpudDate,PluggedDate,SurfaceHoleLatitude,SurfaceHoleLongitude,BottomHoleLatitude,BottomHoleLongitude,Long_Lat_Datum,HoleDirection) Values(" +
                                "'" + sWellnumber.Replace("'", "''") + "'," +
                                "'" + sOriginalPermit.Replace("'", "''") + "'," +
                                "'" + sWellboreApi.Replace("'", "''") + "'," +
                                "'" + sMTD.Replace("'", "''") + "'," +
                                "'" + sMTD_Datum.Replace("'", "''") + "'," +
                                "'" + sTVD.Replace("'", "''") + "'," +
                                "'" + sTVD_Datum.Replace("'", "''") + "', " +
                                "'" + sPBMTD.Replace("'", "''") + "'," +
                                "'" + sPBMTD_Datum.Replace("'", "''") + "'," +
                                "'" + sPBTVD.Replace("'", "''") + "'," +
                                "'" + sPBTVD_Datum.Replace("'", "''") + "'," +
                                "'" + sLateralLength.Replace("'", "''") + "'," +
                                "'" + sKBElevation.Replace("'", "''") + "'," +
                                "'" + sGroundElevation.Replace("'", "''") + "'," +
                                "'" + sWellStatus.Replace("'", "''") + "'," +
                                (string.IsNullOrEmpty(sSpudDate) ? "NULL," : "'" + sSpudDate.Replace("'", "''") + "',") +
                                (string.IsNullOrEmpty(sPluggedDate) ? "NULL," : "'" + sPluggedDate.Replace("'", "''") + "',") +
                                "'" + sSurfaceHoleLatitude.Replace("'", "''") + "'," +
                                "'" + sSurfaceHoleLongitude.Replace("'", "''") + "'," +
                                "'" + sBottomHoleLatitude.Replace("'", "''") + "'," +
                                "'" + sBottomHoleLongitude.Replace("'", "''") + "'," +
                                "'" + sLong_Lat_Datum.Replace("'", "''") + "'," +
                                "'" + sHoleDirection.Replace("'", "''") + "')";

                        // One INSERT is sent for each loaded row, each in its own statement.
                        phdAdoTRG.ExecuteNonQuery(sSql_SelCommand);
                    }
                    i++;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the graph methods, this one writes the error through MergeCls.MergeLogger
                // before it rethrows.
                MergeCls.MergeLogger("Error in Merge Add_NewWellboreValues.", ex);
                throw new Exception("Error in Add_NewWellboreValues()." + ex, ex);
            }
        }
        /// <summary>
        /// Replaces test history on target completions, first for newly added cases when
        /// bAddorSkipNewCases is set, then for existing cases when TestData is selected; both
        /// blocks can run in one call. Rows reach the target only through
        /// PhdMerge.TempMerge_CompletionSrcTrg, so ExecWellboreCompletion must have filled it for
        /// the same cases. TempMerge_CorpProd maps each source product to its target product; a
        /// source row whose product has no entry there is dropped.
        /// </summary>
        public static bool AddUpdateTRG_Cases_WBCompletion_TestHistory(IPhdAdo phdAdoSRC, IPhdAdo phdAdoTRG, string sSourceServerDBName, bool bAddorSkipNewCases,
        Dictionary<string, bool> dictSelectedUserCaseAttbs, string sCorpSrcScenId, string sTRGScenarioId)
        {
            string sSql_SelCommand = "";
            try
            {
                // check if AddNew has any checked User Econ Case Attributes
                if (bAddorSkipNewCases)
                {
                    // One batch for the new cases. The DELETE removes all test history on
                    // completions of the target cases. The INSERT has no column list, so the
                    // SELECT order must match the column order of Cases.TestHistory, with a
                    // literal 0 as the third value. For example, a source row with completion 20
                    // and product 3, where the mappings give 20→1050 and 3→8, becomes a target row
                    // (1050, 8, 0, ...). The case join keeps only rows of new cases.
                    sSql_SelCommand = "DELETE cth from Cases.TestHistory cth " +
                        "INNER JOIN Cases.Completion cc1 ON cc1.CompletionId = cth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cc1.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 1 " +
                        "INSERT INTO Cases.TestHistory SELECT cst.CompletionIdTrg, tp.CorpProdIdTrg, 0, TestDate, TestTime, TestValue, TestNote " +
                        "FROM " + sSourceServerDBName + "Cases.TestHistory scth INNER JOIN PhdMerge.TempMerge_CompletionSrcTrg cst ON cst.CompletionIdSrc = scth.CompletionId " +
                        "INNER JOIN " + sSourceServerDBName + "Cases.Completion cc ON cc.CompletionId = scth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on t.CaseCaseIdSrc = cc.CaseId AND t.IsNewCaseAdded = 1 " +
                        "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scth.CorpProductId = tp.CorpProdIdSrc";
                    phdAdoTRG.ExecuteNonQuery(sSql_SelCommand);
                }

                // If TestData is not a key, the dictionary indexer throws KeyNotFoundException,
                // and the catch below wraps it.
                if (dictSelectedUserCaseAttbs[UIResources.TestData])
                {
                    // The same delete-then-insert as above, but for existing cases, where
                    // IsNewCaseAdded = 0.
                    sSql_SelCommand = "DELETE cth from Cases.TestHistory cth " +
                        "INNER JOIN Cases.Completion cc1 ON cc1.CompletionId = cth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cc1.CaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = 0 " +
                        "INSERT INTO Cases.TestHistory SELECT cst.CompletionIdTrg, tp.CorpProdIdTrg, 0, TestDate, TestTime, TestValue, TestNote " +
                        "FROM " + sSourceServerDBName + "Cases.TestHistory scth INNER JOIN PhdMerge.TempMerge_CompletionSrcTrg cst ON cst.CompletionIdSrc = scth.CompletionId " +
                        "INNER JOIN " + sSourceServerDBName + "Cases.Completion cc ON cc.CompletionId = scth.CompletionId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on t.CaseCaseIdSrc = cc.CaseId AND t.IsNewCaseAdded = 0 " +
                        "INNER JOIN PhdMerge.TempMerge_CorpProd tp on scth.CorpProductId = tp.CorpProdIdSrc";
                    phdAdoTRG.ExecuteNonQuery(sSql_SelCommand);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The message contains the full text of the original exception, which is also kept
                // as the inner exception.
                throw new Exception("Error in AddUpdateTRG_Cases_WBCompletion_TestHistory()." + ex, ex);
            }
        }
    }
}
