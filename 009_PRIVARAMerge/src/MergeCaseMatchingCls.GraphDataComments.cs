/*
 * Copies graph rows, and then graph comments, from a source database into the target database for
 * cases already mapped from source to target, and records each copied graph's source and target
 * ids so later steps can find them. The graph merge reads source graphs through the target
 * connection, replaces any target graph with the same label under the same case, inserts each one
 * as a SQL statement, and writes a row to PhdMerge.TempMerge_CaseGraphId. The comment merge joins
 * source comments to that mapping and to other PhdMerge mapping tables, then bulk-inserts them in
 * one batch. So the graph merge must run first for the same "New" or "Existing" selection, and
 * PhdMerge.TempMerge_CaseSrcTrgId must already exist. Every method reports progress through the
 * shared static MergeCls.sMsg_CaseMerge, and every method wraps and rethrows any failure.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// This function is to Add Update CaseGraph Data .
        /// Parameters:
        /// phdAdoSource      - Source Ado Object to database.
        /// phdAdoTarget      - Target Ado Object to database
        /// sSourceServerDBName      - Source server DBName.
        /// sNeworExisting      - New or Existing Products.
        /// </summary>
        /// <returns></returns>
        public static bool AddUpdate_CaseGraphMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sNeworExisting)
        {
            // Any failure in the steps below lands in the catch at the end, which stores the error
            // text in the shared message and rethrows, so callers never get false back from this
            // method.
            try
            {
                // MergeCls.sMsg_CaseMerge is static state shared by all merge steps, so it is
                // cleared here before this step reports anything of its own.
                MergeCls.sMsg_CaseMerge = "";
                DataTable dtCaseGraph = new DataTable();

                #region " Column added into datatable to bulk merge. "
                dtCaseGraph.Columns.Add("GraphId", typeof(int));
                dtCaseGraph.Columns.Add("GraphOrder", typeof(int));
                dtCaseGraph.Columns.Add("CaseCaseId", typeof(int));
                dtCaseGraph.Columns.Add("UserId", typeof(string));
                dtCaseGraph.Columns.Add("GraphTemplateId", typeof(string));
                dtCaseGraph.Columns.Add("CorpScenarioId", typeof(string));
                dtCaseGraph.Columns.Add("Label", typeof(string));
                dtCaseGraph.Columns.Add("GraphStyle", typeof(string));
                dtCaseGraph.Columns.Add("TitleBlock", typeof(string));
                dtCaseGraph.Columns.Add("BaseUnit", typeof(string));
                dtCaseGraph.Columns.Add("GraphType", typeof(string));
                dtCaseGraph.Columns.Add("Legends", typeof(string));
                dtCaseGraph.Columns.Add("NumLogCycles", typeof(string));
                dtCaseGraph.Columns.Add("ComPsize", typeof(string));
                dtCaseGraph.Columns.Add("ComVsize", typeof(string));
                dtCaseGraph.Columns.Add("PointSize", typeof(string));
                dtCaseGraph.Columns.Add("BlockEdit", typeof(int));
                dtCaseGraph.Columns.Add("RCXProd", typeof(string));
                dtCaseGraph.Columns.Add("RCXMin", typeof(string));
                dtCaseGraph.Columns.Add("RCXMax", typeof(string));
                dtCaseGraph.Columns.Add("RTNumberYears", typeof(string));
                dtCaseGraph.Columns.Add("RTStartYear", typeof(string));
                dtCaseGraph.Columns.Add("BackStartColor", typeof(string));
                dtCaseGraph.Columns.Add("BackEndColor", typeof(string));
                dtCaseGraph.Columns.Add("GraphStartColor", typeof(string));
                dtCaseGraph.Columns.Add("GraphEndColor", typeof(string));
                dtCaseGraph.Columns.Add("TitleScenarioIdOne", typeof(string));
                dtCaseGraph.Columns.Add("TitleQualifierIdOne", typeof(string));
                dtCaseGraph.Columns.Add("TitleScenarioIdTwo", typeof(string));
                dtCaseGraph.Columns.Add("TitleQualifierIdTwo", typeof(string));
                dtCaseGraph.Columns.Add("GridColor", typeof(string));
                dtCaseGraph.Columns.Add("BackBitMapId", typeof(string));
                dtCaseGraph.Columns.Add("BackAlign", typeof(string));
                dtCaseGraph.Columns.Add("GraphBitMapId", typeof(string));
                dtCaseGraph.Columns.Add("GraphAlign", typeof(string));
                dtCaseGraph.Columns.Add("ActiveGraphColor", typeof(string));
                dtCaseGraph.Columns.Add("IsIpPlot", typeof(int));
                dtCaseGraph.Columns.Add("RtAxisStyle", typeof(string));
                dtCaseGraph.Columns.Add("GraphOpacity", typeof(string));
                dtCaseGraph.Columns.Add("BackOpacity", typeof(string));
                dtCaseGraph.Columns.Add("TemplateVersion", typeof(string));
                dtCaseGraph.Columns.Add("XLogCycles", typeof(string));
                dtCaseGraph.Columns.Add("SpecialtyGraphId", typeof(string));
                dtCaseGraph.Columns.Add("NumberDaysDaily", typeof(string));
                dtCaseGraph.Columns.Add("NumberDaysTest", typeof(string));
                #endregion

                #region " Variable Declared. "

                // Graph column values are kept as text because each one is spliced straight into
                // an INSERT statement. Bit columns are rewritten to 1 or 0 first.
                string strQuery = "";
                string sCon = "";
                string sLabel;
                string sBaseUnit = sCon;
                string sRCXProd = sCon;
                string sComPsize = sCon;
                string sComVsize = sCon;
                string sRTStartYear = sCon;
                string sRtAxisStyle = sCon;
                string sConInt = "";
                string sGraphTemplateId;
                string bTitleBlock = sConInt;
                string sUserId = sConInt;
                string sPointSize = sConInt;
                string sCorpScenarioId = sConInt;
                string sBlockEdit = sConInt;
                string sLegends = sConInt;
                string sRCXMin = sConInt;
                string sRCXMax = sConInt;
                string sIsIpPlot = sConInt;
                string sRTNumberYears = sConInt;
                string nGraphOrder = sConInt;
                string sGraphType = sConInt;
                string sTitleScenarioIdOne = sConInt;
                string sTitleQualifierIdOne = sConInt;
                string sTitleScenarioIdTwo = sConInt;
                string sTitleQualifierIdTwo = sConInt;
                string numLogCycles = sConInt;
                string nCaseCaseId = sConInt;
                string sGraphStyle = sConInt;
                string sGridColor = sConInt;
                string sBackBitMapId = sConInt;
                string sBackAlign = sConInt;
                string sGraphBitMapId = sConInt;
                string sGraphAlign = sConInt;
                string sActiveGraphColor = sConInt;
                string sBackStartColor = sConInt;
                string sBackEndColor = sConInt;
                string sGraphStartColor = sConInt;
                string sGraphEndColor = sConInt;
                string sGraphOpacity = sConInt;
                string sBackOpacity = sConInt;
                string sTemplateVersion = sConInt;
                string sXLogCycles = sConInt;
                string sSpecialtyGraphId = sConInt;
                int nGraphMax = 0;
                string sNumberDaysDaily = sConInt;
                string sNumberDaysTest = sConInt;
                string sSpecGraphId = "";
                int nMax = -1;

                #endregion

                MergeCls.sMsg_CaseMerge = "";
                // Prepares PhdMerge.TempMerge_CaseGraphId through the shared helper. Its
                // GraphIdSrc, GraphIdTrg and IsNewGraphIdAdded columns are what
                // AddUpdate_CaseGraphCommentMethod later joins on to place comments under the
                // target copies of graphs.
                MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdoTarget, "TempMerge_CaseGraphId", "phdGrp.Graph", "GraphId", "GraphIdSrc", "GraphIdTrg", "IsNewGraphIdAdded");

                // Zero marks that the target's maximum GraphId has not been read yet in this run.
                // The first mapped row reads it, and later rows only step it.
                nGraphMax = 0;

                #region " Add into Graph table in target server. "

                DataTable dt = new DataTable();
                // Only the exact text "New" selects cases flagged IsNewCaseAdded = 1. Any other
                // value, not just "Existing", takes the else branch and selects cases flagged 0.
                if (sNeworExisting == "New")
                {
                    // The query runs on the target connection and reads the source table through
                    // the sSourceServerDBName prefix, which is joined directly to "phdGrp.Graph".
                    // A prefix such as "SrcDb." gives SrcDb.phdGrp.Graph, and an empty prefix
                    // reads the target's own table. The third column is already the target case id
                    // taken from the case mapping.
                    strQuery = "SELECT GraphId, GraphOrder, sid.CaseCaseIdTrg, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit,GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears,RTStartYear, BackStartColor, BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne,TitleScenarioIdTwo, TitleQualifierIdTwo, GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor,IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest FROM " + sSourceServerDBName + "phdGrp.Graph sg INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId sid ON sg.CaseCaseId = sid.CaseCaseIdSrc where sid.IsNewCaseAdded = 1 Order By CaseCaseId";
                }
                else
                {
                    strQuery = "SELECT GraphId, GraphOrder, sid.CaseCaseIdTrg, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit,GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears,RTStartYear, BackStartColor, BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne,TitleScenarioIdTwo, TitleQualifierIdTwo, GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor,IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest FROM " + sSourceServerDBName + "phdGrp.Graph sg INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId sid ON sg.CaseCaseId = sid.CaseCaseIdSrc where sid.IsNewCaseAdded = 0 Order By CaseCaseId";
                }
                // The target connection loads the result, so the source database must be reachable
                // by name from the target server.
                dt = phdAdoTarget.LoadDataTable(strQuery, "phdGrp.Graph");


                // j indexes dt.Rows alongside the foreach, and the positional reads below must
                // follow the SELECT column order exactly.
                int j = 0;
                nMax = -1;
                // With no source graphs for the selected cases, nothing is written, but the method
                // still reports success.
                if (dt.Rows.Count > 0)
                {
                    #region " Create global temp table in target server to merge graph and comments data. "

                    #region " Add into Graph table in target server. "

                    #region " Get max value of GraphId from target server. "
                    // The mapping table is emptied if it exists, so it holds only the graphs
                    // mapped in this run.
                    strQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphId')";
                    int iCountValue = phdAdoTarget.ExecuterScalar<int>(strQuery, CommandType.Text);
                    if (iCountValue > 0)
                    {
                        strQuery = "Delete PhdMerge.TempMerge_CaseGraphId";
                        phdAdoTarget.ExecuteNonQuery(strQuery);
                    }

                    // Reads the highest GraphId already in the target through the shared helper.
                    int nMaxGraphid = MergeCorporateDataCls.Get_MaxIDfromTable("GraphId", "phdGrp.Graph", phdAdoTarget);
                    nMaxGraphid.ToString();
                    #endregion

                    string sGraphIdSrc = "";
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Resets the per-row text so a value from the previous graph cannot carry
                        // over.
                        sCon = sLabel = "";
                        // Position 0 is the source GraphId, used only for the mapping. Position 2
                        // is the mapped target case id. Position 40 (TemplateVersion) is read
                        // separately further down.
                        sGraphIdSrc = dt.Rows[j][0].ToString().TrimEnd();
                        nGraphOrder = dt.Rows[j][1].ToString().TrimEnd();
                        nCaseCaseId = dt.Rows[j][2].ToString().TrimEnd();
                        sUserId = dt.Rows[j][3].ToString().TrimEnd();
                        sGraphTemplateId = dt.Rows[j][4].ToString().TrimEnd();
                        sCorpScenarioId = dt.Rows[j][5].ToString().TrimEnd();
                        sLabel = dt.Rows[j][6].ToString().TrimEnd();
                        // Single quotes are doubled because the label is placed inside a quoted
                        // SQL literal, for example Well's rate becomes Well''s rate.
                        sLabel = sLabel.Replace("'", "''");
                        sGraphStyle = dt.Rows[j][7].ToString().TrimEnd();
                        bTitleBlock = dt.Rows[j][8].ToString().TrimEnd();
                        sBaseUnit = dt.Rows[j][9].ToString().TrimEnd();
                        sGraphType = dt.Rows[j][10].ToString().TrimEnd();
                        sLegends = dt.Rows[j][11].ToString().TrimEnd();
                        numLogCycles = dt.Rows[j][12].ToString().TrimEnd();
                        sComPsize = dt.Rows[j][13].ToString().TrimEnd();
                        sComVsize = dt.Rows[j][14].ToString().TrimEnd();
                        sPointSize = dt.Rows[j][15].ToString().TrimEnd();
                        sBlockEdit = dt.Rows[j][16].ToString().TrimEnd();
                        // Bit columns come back from ToString as "True" or "False". Only "true" in
                        // any letter case maps to 1. "False" and a NULL (empty text) both become
                        // 0.
                        if (sBlockEdit.ToLower() == "true")
                        {
                            sBlockEdit = "1";
                        }
                        else
                        {
                            sBlockEdit = "0";
                        }

                        sRCXProd = dt.Rows[j][17].ToString().TrimEnd();
                        sRCXMin = dt.Rows[j][18].ToString().TrimEnd();
                        sRCXMax = dt.Rows[j][19].ToString().TrimEnd();
                        sRTNumberYears = dt.Rows[j][20].ToString().TrimEnd();
                        sRTStartYear = dt.Rows[j][21].ToString().TrimEnd();
                        sBackStartColor = dt.Rows[j][22].ToString().TrimEnd();
                        sBackEndColor = dt.Rows[j][23].ToString().TrimEnd();
                        sGraphStartColor = dt.Rows[j][24].ToString().TrimEnd();
                        sGraphEndColor = dt.Rows[j][25].ToString().TrimEnd();
                        sTitleScenarioIdOne = dt.Rows[j][26].ToString().TrimEnd();
                        sTitleQualifierIdOne = dt.Rows[j][27].ToString().TrimEnd();
                        sTitleScenarioIdTwo = dt.Rows[j][28].ToString().TrimEnd();
                        sTitleQualifierIdTwo = dt.Rows[j][29].ToString().TrimEnd();
                        sGridColor = dt.Rows[j][30].ToString().TrimEnd();
                        sBackBitMapId = dt.Rows[j][31].ToString().TrimEnd();
                        sBackAlign = dt.Rows[j][32].ToString().TrimEnd();
                        sGraphBitMapId = dt.Rows[j][33].ToString().TrimEnd();
                        sGraphAlign = dt.Rows[j][34].ToString().TrimEnd();
                        sActiveGraphColor = dt.Rows[j][35].ToString().TrimEnd();
                        sIsIpPlot = dt.Rows[j][36].ToString().TrimEnd();
                        // Same 1/0 mapping as BlockEdit, applied to the IsIpPlot bit.
                        if (sIsIpPlot.ToLower() == "true")
                        {
                            sIsIpPlot = "1";
                        }
                        else
                        {
                            sIsIpPlot = "0";
                        }

                        sRtAxisStyle = dt.Rows[j][37].ToString().TrimEnd();
                        sGraphOpacity = dt.Rows[j][38].ToString().TrimEnd();
                        sBackOpacity = dt.Rows[j][39].ToString().TrimEnd();
                        sXLogCycles = dt.Rows[j][41].ToString().TrimEnd();
                        sSpecialtyGraphId = dt.Rows[j][42].ToString().TrimEnd();
                        sNumberDaysDaily = dt.Rows[j][43].ToString().TrimEnd();
                        sNumberDaysTest = dt.Rows[j][44].ToString().TrimEnd();

                        // TemplateVersion at position 40 decides which INSERT form is used below.
                        sSpecGraphId = dt.Rows[j][40].ToString().TrimEnd();

                        // Rows whose mapped target case id is empty are not written and get no
                        // mapping row.
                        if (!string.IsNullOrEmpty(nCaseCaseId))
                        {
                            // A target graph with the same label under the same target case is
                            // deleted before the insert, so the insert replaces it instead of
                            // adding a duplicate. The match uses the quote-doubled label.
                            strQuery = "Select GraphId from phdGrp.Graph where label =  '" + sLabel + "' and CaseCaseId = " + nCaseCaseId;
                            if (!string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, strQuery)))
                            {
                                strQuery = "Delete phdGrp.Graph where label =  '" + sLabel + "' and CaseCaseId = " + nCaseCaseId;
                                phdAdoTarget.ExecuteNonQuery(strQuery);
                            }

                            // When TemplateVersion is "0" or empty, the column is left out of the
                            // INSERT, so the target table's own default or NULL applies.
                            if (sSpecGraphId == "0" || string.IsNullOrEmpty(sSpecGraphId))
                            {
                                // GraphId is not in the column list, so its value comes from the
                                // target table. Every value except Label is spliced in unquoted,
                                // so each must already be valid SQL literal text for its column.
                                strQuery = "Insert into phdGrp.Graph(GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit,GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears,RTStartYear, BackStartColor,BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne,TitleScenarioIdTwo, TitleQualifierIdTwo,GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor,IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity,XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest) Values(" + nGraphOrder + "," + nCaseCaseId + "," + sUserId + "," + sGraphTemplateId + "," + sCorpScenarioId + ",'" + sLabel + "'," + sGraphStyle + "," + bTitleBlock + "," + sBaseUnit + "," + sGraphType + "," + sLegends + "," + numLogCycles + ", " + sComPsize + ", " + sComVsize + ", " + sPointSize + ", " + sBlockEdit + "," + sRCXProd + ", " + sRCXMin + "," + sRCXMax + "," + sRTNumberYears + "," + sRTStartYear + "," + sBackStartColor + "," + sBackEndColor + "," + sGraphStartColor + "," + sGraphEndColor + "," + sTitleScenarioIdOne + "," + sTitleQualifierIdOne + "," + sTitleScenarioIdTwo + "," + sTitleQualifierIdTwo + "," + sGridColor + "," + sBackBitMapId + "," + sBackAlign + "," + sGraphBitMapId + "," + sGraphAlign + "," + sActiveGraphColor + "," + sIsIpPlot + "," + sRtAxisStyle + "," + sGraphOpacity + "," + sBackOpacity + "," + sXLogCycles + "," + sSpecialtyGraphId + "," + sNumberDaysDaily + "," + sNumberDaysTest + ")";
                            }
                            else
                            {
                                // A real TemplateVersion is written as a quoted string, and this
                                // form writes the label as an N'' Unicode literal.
                                sTemplateVersion = "'" + sSpecGraphId + "'";
                                strQuery = "Insert into phdGrp.Graph(GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit,GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears,RTStartYear, BackStartColor,BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne,TitleScenarioIdTwo, TitleQualifierIdTwo,GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor,IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity,TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest) Values(" + nGraphOrder + "," + nCaseCaseId + "," + sUserId + "," + sGraphTemplateId + "," + sCorpScenarioId + ",N'" + sLabel + "'," + sGraphStyle + "," + bTitleBlock + "," + sBaseUnit + "," + sGraphType + "," + sLegends + "," + numLogCycles + ", " + sComPsize + ", " + sComVsize + ", " + sPointSize + ", " + sBlockEdit + "," + sRCXProd + ", " + sRCXMin + "," + sRCXMax + "," + sRTNumberYears + "," + sRTStartYear + "," + sBackStartColor + "," + sBackEndColor + "," + sGraphStartColor + "," + sGraphEndColor + "," + sTitleScenarioIdOne + "," + sTitleQualifierIdOne + "," + sTitleScenarioIdTwo + "," + sTitleQualifierIdTwo + "," + sGridColor + "," + sBackBitMapId + "," + sBackAlign + "," + sGraphBitMapId + "," + sGraphAlign + "," + sActiveGraphColor + "," + sIsIpPlot + "," + sRtAxisStyle + "," + sGraphOpacity + "," + sBackOpacity + "," + sTemplateVersion + "," + sXLogCycles + "," + sSpecialtyGraphId + "," + sNumberDaysDaily + "," + sNumberDaysTest + ")";
                            }

                            nMax--;
                            // Each graph is inserted with its own statement, so graphs inserted
                            // before a failure stay in the target when the exception propagates.
                            phdAdoTarget.ExecuteNonQuery(strQuery);

                            // A mapping row is written only when the source GraphId is known,
                            // because the comment merge joins on GraphIdSrc.
                            if (!string.IsNullOrEmpty(sGraphIdSrc))
                            {
                                // ##### Add into Temptable to Merge Zones and Comments depends on GraphId. ####
                                if (nGraphMax == 0)
                                {
                                    // The target id is read from the table's maximum GraphId once,
                                    // after the first insert, adjusted by the decrement below.
                                    // Each later mapped row steps it by one, so the mapping
                                    // assumes the inserted graphs receive consecutive GraphIds
                                    // with no other writers in between.
                                    nGraphMax = MergeCorporateDataCls.Get_MaxIDfromTable("GraphId", "phdGrp.Graph", phdAdoTarget);
                                    nGraphMax--;
                                }
                                else
                                    nGraphMax++;

                                // IsNewGraphIdAdded is 1 for "New" and 0 otherwise.
                                // AddUpdate_CaseGraphCommentMethod filters the mapping on this
                                // flag, so both methods must be given the same selection.
                                if (sNeworExisting == "New")
                                {
                                    strQuery = "Insert into PhdMerge.TempMerge_CaseGraphId(GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded) Values(" + sGraphIdSrc + "," + nGraphMax.ToString() + "," + 1.ToString() + ")";
                                }
                                else
                                {
                                    strQuery = "Insert into PhdMerge.TempMerge_CaseGraphId(GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded) Values(" + sGraphIdSrc + "," + nGraphMax.ToString() + "," + 0.ToString() + ")";
                                }
                                // The mapping row is committed right away, so it exists even if a
                                // later graph fails.
                                phdAdoTarget.ExecuteNonQuery(strQuery);

                                nMaxGraphid++;
                            }

                            j++;
                        }
                    }
                    #endregion

                    #endregion
                }
                #endregion

                // Success is reported even when no graphs were found.
                MergeCls.sMsg_CaseMerge = "Case Graph Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                // The message holds the full exception text. The rethrown exception keeps the
                // original as its inner exception.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphMethod().", ex);
            }
        }

        /// <summary>
        /// This function is to Add Update Graph Comment Data .
        /// Parameters:
        /// phdAdoSource      - Source Ado Object to database.
        /// phdAdoTarget      - Target Ado Object to database
        /// sSelValNewExist       - New or Existing Products.
        /// sLabel        - products Label  name.
        /// sSourceServerDBName      - Source server DBName.
        /// sSourceScenarioIds      - Selected Source Scenarios Id.
        /// </summary>
        /// <returns></returns>
        public bool AddUpdate_CaseGraphComment(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel, string sSourceServerDBName, string sSourceScenarioIds)
        {
            // Declared outside the try so that it remains in scope in the catch block.
            string strQuery = "";
            try
            {
                // Clears the shared status message before this step runs.
                MergeCls.sMsg_CaseMerge = "";

                // Without the case mapping table there is nothing to merge, so the method returns
                // true having done nothing.
                strQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                int iCountValue = phdAdo.ExecuterScalar<int>(strQuery, CommandType.Text);

                if (iCountValue > 0)
                {

                    // The match is exact and case-sensitive. Any value other than "New" or
                    // "Existing" does nothing. The worker's bool result is ignored, because
                    // failures arrive as exceptions.
                    if (sSelValNewExist == "New")
                    {
                        #region " Comments for New Case Data Selected. "
                        AddUpdate_CaseGraphCommentMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                        #endregion
                    }

                    if (sSelValNewExist == "Existing")
                    {
                        #region " Comments for Existing Case Data Selected. "
                        AddUpdate_CaseGraphCommentMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                        #endregion
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The worker has already set its own error message and wrapped the exception, so
                // this replaces the message and wraps the exception a second time.
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphComment()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphComment().", ex);
            }
        }

        /// <summary>
        /// Collects the comments on graphs mapped by AddUpdate_CaseGraphMethod for the same New or
        /// Existing flag and remaps their product, stream and scenario ids to target ids. For
        /// "Existing" it deletes the matching target comments, then writes all collected rows in a
        /// single bulk insert after the loop.
        /// </summary>
        public static bool AddUpdate_CaseGraphCommentMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sNeworExisting)
        {
            try
            {
                // Clears the shared status message before this step runs.
                MergeCls.sMsg_CaseMerge = "";
                #region " Variable Declared. "

                string strQuery = "";
                string sCon = "";
                string sIsProductLinked;
                string sZoneId;
                string sIsHorizontal;
                string sGridYPos;
                string sGridXPos;
                string sXAxisDate;
                string sAlignCode;
                string sTableStyle;
                string sPointerSym;
                string sComment;
                string sScenarioId;
                string sQualifierId = sCon;
                string sCorpStreamId = sCon;
                string sSomeInterest = sCon;
                string sProductType;
                string sCorpProductId = sCon;
                string sIsTable;
                string sGraphCommentId;
                string sConInt = "";
                string sGraphId = sConInt;
                string sCaseId = sConInt;
                string sTableWidth = sConInt;
                string sTableHeight = sConInt;
                string sOpacity = sConInt;
                // Supplies the GraphCommentId value for each row sent to the bulk insert. It
                // counts down from -1, so each row gets a distinct negative value.
                int iMaxGraphCommentTGId = 0;
                int j = 0;
                DataTable dtGraphComment = new DataTable();
                #endregion
                #region " Column added into datatable to bulk merge. "
                // Column order must match both the Rows.Add argument order and the bulk target
                // phdGrp.Comment, which means 23 columns in the same sequence. Int and double
                // columns receive strings, and the DataTable converts them when a row is added.
                dtGraphComment.Columns.Add("GraphCommentId", typeof(int));
                dtGraphComment.Columns.Add("CaseId", typeof(string));
                dtGraphComment.Columns.Add("GraphId", typeof(string));
                dtGraphComment.Columns.Add("CorpProductId", typeof(string));

                dtGraphComment.Columns.Add("IsTableComment", typeof(int));
                dtGraphComment.Columns.Add("IsProductLinked", typeof(int));
                dtGraphComment.Columns.Add("ProductType", typeof(int));
                dtGraphComment.Columns.Add("ZoneId", typeof(string));
                dtGraphComment.Columns.Add("IsHorizontal", typeof(int));
                dtGraphComment.Columns.Add("GridYPos", typeof(string));
                dtGraphComment.Columns.Add("GridXPos", typeof(string));
                dtGraphComment.Columns.Add("XAxisDate", typeof(string));
                dtGraphComment.Columns.Add("AlignCode", typeof(string));
                dtGraphComment.Columns.Add("TableStyle", typeof(string));
                dtGraphComment.Columns.Add("TableWidth", typeof(double));
                dtGraphComment.Columns.Add("TableHeight", typeof(double));
                dtGraphComment.Columns.Add("PointerSym", typeof(int));
                dtGraphComment.Columns.Add("Comment", typeof(string));
                dtGraphComment.Columns.Add("ScenarioId", typeof(string));

                dtGraphComment.Columns.Add("QualifierId", typeof(string));
                dtGraphComment.Columns.Add("CorpStreamId", typeof(string));
                dtGraphComment.Columns.Add("SomeInterest", typeof(string));
                dtGraphComment.Columns.Add("Opacity", typeof(double));

                #endregion

                MergeCls.sMsg_CaseMerge = "";
                j = 0;
                #region " Comments Data from source server. "
                // As in the graph merge, only "New" selects mapping rows flagged 1. Any other
                // value selects rows flagged 0.
                if (sNeworExisting == "New")
                {
                    // Inner joins keep only comments whose graph, corporate product and stream
                    // appear in the PhdMerge mapping tables. Left joins replace the scenario and
                    // stream ids with their target ids when a mapping exists and otherwise keep
                    // the source ids through ISNULL.
                    strQuery = "SELECT GraphCommentId, CasGrp.GraphIdSrc, CasGrp.GraphIdTrg,CPrd.CorpProdIdTrg, IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, GridYPos,GridXPos, XAxisDate, AlignCode,TableStyle, TableWidth, TableHeight, PointerSym, Comment, ISNULL(CSn.CorpScenIdTrg, GrpComm.ScenarioId), QualifierId, ISNULL(CSt.CorpStreamIdTrg, GrpComm.CorpStreamId), SomeInterest, Opacity FROM " + sSourceServerDBName + "phdGrp.Comment GrpComm Inner Join PhdMerge.TempMerge_CaseGraphId CasGrp ON CasGrp.GraphIdSrc = GrpComm.GraphId  AND CasGrp.IsNewGraphIdAdded = 1 INNER JOIN PhdMerge.TempMerge_CorpProd CPrd ON CPrd.CorpProdIdSrc = GrpComm.CorpProductId INNER JOIN PhdMerge.TempMerge_CaseProdStream PSt ON PSt.SrcCaseProdStreamId = GrpComm.CorpStreamId LEFT JOIN PhdMerge.TempMerge_CorpStream CSt ON CSt.CorpStreamIdSrc = GrpComm.CorpStreamId LEFT JOIN PhdMerge.TempMerge_CorpScenario CSn ON CSn.CorpScenIdSrc = GrpComm.ScenarioId";
                }
                else
                {
                    strQuery = "SELECT GraphCommentId, CasGrp.GraphIdSrc, CasGrp.GraphIdTrg,CPrd.CorpProdIdTrg,IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, GridYPos,GridXPos, XAxisDate, AlignCode,TableStyle, TableWidth, TableHeight, PointerSym, Comment, ISNULL(CSn.CorpScenIdTrg, GrpComm.ScenarioId), QualifierId, ISNULL(CSt.CorpStreamIdTrg, GrpComm.CorpStreamId), SomeInterest, Opacity FROM " + sSourceServerDBName + "phdGrp.Comment GrpComm Inner Join PhdMerge.TempMerge_CaseGraphId CasGrp ON CasGrp.GraphIdSrc = GrpComm.GraphId  AND CasGrp.IsNewGraphIdAdded = 0 INNER JOIN PhdMerge.TempMerge_CorpProd CPrd ON CPrd.CorpProdIdSrc = GrpComm.CorpProductId INNER JOIN PhdMerge.TempMerge_CaseProdStream PSt ON PSt.SrcCaseProdStreamId = GrpComm.CorpStreamId LEFT JOIN PhdMerge.TempMerge_CorpStream CSt ON CSt.CorpStreamIdSrc = GrpComm.CorpStreamId LEFT JOIN PhdMerge.TempMerge_CorpScenario CSn ON CSn.CorpScenIdSrc = GrpComm.ScenarioId";
                }
                DataTable dt = new DataTable();
                // The query runs on the target connection, so the source prefix must be reachable
                // from the target server, as in the graph merge.
                dt = phdAdoTarget.LoadDataTable(strQuery, "phdGrp.GraphComment");
                // The first placeholder id is -1.
                iMaxGraphCommentTGId = -1;
                if (dt.Rows.Count > 0)
                {
                    #region " Add into GraphComment table in target server. "
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Resets the per-row text so values from the previous comment cannot carry
                        // over.
                        sGraphId = sIsProductLinked = sIsTable = sCorpProductId = sCon;

                        // Positions follow the SELECT list: 1 is GraphIdSrc and 2 is GraphIdTrg.
                        // Position 3 is the mapped target product id.
                        sGraphCommentId = dt.Rows[j][0].ToString().TrimEnd();
                        // The value read here is the mapping's GraphIdSrc. It is what goes into
                        // the CaseId column and into the Existing delete below.
                        sCaseId = dt.Rows[j][1].ToString().TrimEnd();
                        if (!string.IsNullOrEmpty(sCaseId))
                        {
                            sGraphId = dt.Rows[j][2].ToString().TrimEnd();
                            sCorpProductId = dt.Rows[j][3].ToString().TrimEnd();
                            sIsTable = dt.Rows[j][4].ToString().TrimEnd();
                            // As in the graph merge, the bit columns IsTableComment,
                            // IsProductLinked, IsHorizontal and PointerSym map "True" to 1 and
                            // anything else, including NULL, to 0.
                            if (sIsTable.ToLower() == "true")
                            {
                                sIsTable = "1";
                            }
                            else
                            {
                                sIsTable = "0";
                            }

                            sIsProductLinked = dt.Rows[j][5].ToString().TrimEnd();
                            if (sIsProductLinked.ToLower() == "true")
                            {
                                sIsProductLinked = "1";
                            }
                            else
                            {
                                sIsProductLinked = "0";
                            }

                            sProductType = dt.Rows[j][6].ToString().TrimEnd();
                            sZoneId = dt.Rows[j][7].ToString().TrimEnd();
                            sIsHorizontal = dt.Rows[j][8].ToString().TrimEnd();
                            if (sIsHorizontal.ToLower() == "true")
                            {
                                sIsHorizontal = "1";
                            }
                            else
                            {
                                sIsHorizontal = "0";
                            }

                            sGridYPos = dt.Rows[j][9].ToString().TrimEnd();
                            sGridXPos = dt.Rows[j][10].ToString().TrimEnd();
                            sXAxisDate = dt.Rows[j][11].ToString().TrimEnd();

                            // A non-empty date is parsed with the current culture and rewritten as
                            // year-month-day text. An empty value becomes null instead of an empty
                            // string.
                            if (!string.IsNullOrEmpty(sXAxisDate))
                            {
                                DateTime aDate = Convert.ToDateTime(sXAxisDate);
                                sXAxisDate = string.Format("{0:yyyy-MM-dd}", aDate);
                            }
                            else
                            {
                                sXAxisDate = null;
                            }

                            sAlignCode = dt.Rows[j][12].ToString().TrimEnd();
                            sTableStyle = dt.Rows[j][13].ToString().TrimEnd();
                            sTableWidth = dt.Rows[j][14].ToString().TrimEnd();
                            sTableHeight = dt.Rows[j][15].ToString().TrimEnd();
                            sPointerSym = dt.Rows[j][16].ToString().TrimEnd();
                            if (sPointerSym.ToLower() == "true")
                            {
                                sPointerSym = "1";
                            }
                            else
                            {
                                sPointerSym = "0";
                            }

                            sComment = dt.Rows[j][17].ToString().TrimEnd();
                            sComment = sComment.Replace("'", "''"); ;
                            sScenarioId = dt.Rows[j][18].ToString().TrimEnd();
                            sQualifierId = dt.Rows[j][19].ToString().TrimEnd();
                            sCorpStreamId = dt.Rows[j][20].ToString().TrimEnd();
                            sSomeInterest = dt.Rows[j][21].ToString().TrimEnd();
                            sOpacity = dt.Rows[j][22].ToString().TrimEnd();
                            iMaxGraphCommentTGId.ToString();
                            // For "Existing", target comments with the same CaseId, GraphId and
                            // CorpProductId are removed first. Because the new rows are only
                            // bulk-inserted after the loop, these deletes never remove rows from
                            // this run, and several source comments with the same keys are all
                            // inserted.
                            if (sNeworExisting == "Existing")
                            {
                                strQuery = "Delete phdGrp.Comment where CaseId = " + sCaseId + " AND GraphId = " + sGraphId + " AND CorpProductId = " + sCorpProductId;
                                phdAdoTarget.ExecuteNonQuery(strQuery);
                            }

                            // ### Bulk copy in GraphComment table. #
                            if (!string.IsNullOrEmpty(sCaseId))
                            {
                                // Each added row takes the current placeholder, and the counter
                                // then steps down, so three comments carry -1, -2 and -3.
                                dtGraphComment.Rows.Add(iMaxGraphCommentTGId, sCaseId, sGraphId, sCorpProductId, sIsTable, sIsProductLinked, sProductType, sZoneId, sIsHorizontal, sGridYPos, sGridXPos, sXAxisDate, sAlignCode,
                                sTableStyle, sTableWidth, sTableHeight, sPointerSym, sComment, sScenarioId, sQualifierId, sCorpStreamId, sSomeInterest, sOpacity);
                                iMaxGraphCommentTGId--;
                            }

                            #endregion
                        }
                        // j advances on every pass, including skipped rows, so it stays aligned
                        // with the foreach row.
                        j++;
                    }
                }

                #endregion

                #region " Bulk Copy In GraphComment Table."

                // ### Bulk copy in GraphComment table. #
                if (dtGraphComment.Rows.Count > 0)
                {
                    // All collected comments go to phdGrp.Comment in one call, and the call is
                    // skipped when there are none. The deletes above are already committed when
                    // this runs.
                    phdAdoTarget.bulkInsert("phdGrp.Comment", dtGraphComment, false);
                }
                #endregion

                // Success is reported even when no comments qualified.
                MergeCls.sMsg_CaseMerge = "Case Graph Comment Data Merged.";

                return true;
            }
            catch (Exception ex)
            {
                // The message holds the full exception text, and the original exception is kept as
                // the inner exception.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphCommentMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphCommentMethod().", ex);
            }
        }

        /// <summary>
        /// This function is to Add Update Graph Scenario Data .
        /// Parameters:
        /// phdAdoSource      - Source Ado Object to database.
        /// phdAdoTarget      - Target Ado Object to database
        /// sSelValNewExist       - New or Existing Products.
        /// sLabel        - products Label  name.
        /// sSourceServerDBName      - Source server DBName.
        /// sSourceScenarioIds      - Selected Source Scenarios Id.
        /// sTRGScenarioId      - Selected Target Scenarios Id.
        /// </summary>
        /// <returns></returns>
        public bool AddUpdate_CaseGraphScenario(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel, string sSourceServerDBName, string sSourceScenarioIds, string sTRGScenarioId)
        {
            // Declared outside the try so that it remains in scope in the catch block.
            string strQuery = "";
            try
            {
                // Clears the shared status message before this step runs.
                MergeCls.sMsg_CaseMerge = "";
                // The scenario merge runs only when the case mapping table exists. Otherwise the
                // method returns true having done nothing.
                strQuery = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                int iCountValue = phdAdo.ExecuterScalar<int>(strQuery, CommandType.Text);
                if (iCountValue > 0)
                {
                    // The match is exact and case-sensitive. Both the selected source scenario ids
                    // and the target scenario id are passed through unchanged to the scenario
                    // worker.
                    if (sSelValNewExist == "New")
                    {
                        #region " Scenarios for New Case Data Selected. "
                        AddUpdate_CaseGraphScenarioMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New", sSourceScenarioIds, sTRGScenarioId);
                        #endregion
                    }

                    // The "Existing" branch forwards the same arguments. The worker's result is
                    // ignored, because failures arrive as exceptions.
                    if (sSelValNewExist == "Existing")
                    {
                        #region " Scenarios for Existing Case Data Selected. "
                        AddUpdate_CaseGraphScenarioMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing", sSourceScenarioIds, sTRGScenarioId);
                        #endregion
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                // Sets the shared message to this step's error text and wraps the exception,
                // keeping the original as the inner exception.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphScenario()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphScenario().", ex);
            }
        }
    }
}
