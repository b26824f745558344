/*
 * Copies graph definitions and their child rows from a source database into the target database
 * during a case merge. Most statements run on the target connection and reach the source tables
 * through the sSourceServerDBName prefix. Add_TRG_CaseGraph makes two passes, one for graphs of
 * newly added cases and one for graphs of existing cases. Each pass inserts phdGrp.Graph rows and
 * records source-to-target graph ids in PhdMerge.TempMergeCase_GraphId; the comment, scenario,
 * product and start/end steps then read that map to re-point their rows. The title step writes
 * PhdMerge.TempMergeCase_GraphTitleId for the title-line step to read, and most methods report
 * through the shared static MergeCls.sMsg_CaseMerge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Add_TRG_CaseGraph is the entry point. The instance wrappers check that a temp map table
    /// exists and dispatch on "New" or "Existing". The static ...Method workers do the reading and
    /// writing and can also be called without an instance.
    /// </summary>
    public class CaseMerge_Graph
    {
        private MergeCls _mergeCls;

        /// <summary>
        /// Stores the MergeCls reference; no database work happens at construction.
        /// </summary>
        public CaseMerge_Graph(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        /// <summary>
        /// Turns a value that was read as text into a SQL literal for string-built statements. Null
        /// or empty becomes NULL. Anything decimal.TryParse accepts with Float style under the
        /// invariant culture goes in bare. Everything else becomes an N-prefixed string with its
        /// single quotes doubled. Examples: "" gives NULL, "42" gives 42, "-1.5" gives -1.5,
        /// "O'Neil" gives N'O''Neil'.
        /// </summary>
        private static string SqlLiteral(string sValue)
        {
            decimal dValue;
            if (string.IsNullOrEmpty(sValue))
                return "NULL";
            // The original text is returned, not the parsed decimal, so its format passes through
            // unchanged. Float style also accepts exponents and surrounding spaces, so "1E3" is
            // emitted bare as 1E3. A code such as "007" is likewise sent as a number, and a column
            // compared against it receives a numeric literal.
            if (decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                return sValue;
            // Doubling each quote keeps a value like It's inside the literal as N'It''s', so the
            // statement stays well formed.
            return "N'" + sValue.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Runs the whole graph merge and reports success as a bool instead of throwing. Any
        /// exception from the steps below is caught, written with its full text to
        /// MergeCls.sMsg_CaseMerge, logged, and turned into false. bAddorSkipNewCases gates the
        /// pass for new cases, and the GraphMerge entry of dictSelectedUserCaseAttbs gates the pass
        /// for existing cases. That key must be present: the dictionary indexer throws when it is
        /// missing, and the method then returns false.
        /// </summary>
        public bool Add_TRG_CaseGraph(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSourceScenarioIds,
            bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            var strSql = "";

            try
            {
                // Makes sure the product map holds a -1 to -1 pair. The comment step inner-joins
                // source comments to this map on CorpProductId. Without the pair, a comment whose
                // product id is -1 would be dropped; with it, such a comment passes through and
                // keeps -1.
                strSql = "SELECT count(*) FROM PhdMerge.TempMergeCorp_CorpProd where CorpProdIdSrc = -1 AND CorpProdIdTrg =-1";
                // ExecuterScalar<int> returns the COUNT(*) value, so 0 means the pair is absent
                // and must be added; the check keeps repeated runs from inserting the pair twice.
                if (phdAdoTarget.ExecuterScalar<int>(strSql) == 0)
                {
                    strSql = "Insert into PhdMerge.TempMergeCorp_CorpProd(CorpProdIdSrc, CorpProdIdTrg) Values(-1, -1)";
                    phdAdoTarget.ExecuteNonQuery(strSql);
                }
                // Seeds a 0 to 0 pair in the case product stream map in the same way. The comment
                // step inner-joins that map on CorpStreamId, so a comment with stream id 0 would
                // otherwise be filtered out.
                strSql = "SELECT count(*) FROM PhdMerge.TempMerge_CaseProdStream where SrcCaseProdStreamId = 0 AND TrgCaseProdStreamId = 0";
                if (phdAdoTarget.ExecuterScalar<int>(strSql) == 0)
                {
                    strSql = "Insert into PhdMerge.TempMerge_CaseProdStream(SrcCaseProdStreamId, TrgCaseProdStreamId) Values(0, 0)";
                    phdAdoTarget.ExecuteNonQuery(strSql);
                }
                // Cleared before the passes, so a message left by an earlier merge stage does not
                // show through if both passes are skipped.
                MergeCls.sMsg_CaseMerge = "";

                // The new-case pass must finish before the existing-case pass below. When
                // AddUpdate_CaseGraphMethod finds graphs to copy, it rebuilds and empties
                // PhdMerge.TempMergeCase_GraphId. That would wipe the flag-1 mappings the child
                // steps of this pass depend on.
                if (bAddorSkipNewCases == true)
                {
                    // Copies graphs of cases flagged IsNewCaseAdded = 1 in the case map and writes
                    // flag-1 rows to the graph map.
                    AddUpdate_CaseGraph(phdAdoSource, phdAdoTarget, "New", "Graphs", sSourceServerDBName, sSourceScenarioIds);
                    // The graph map is only created when the graph step found at least one source
                    // graph. If the table is missing, object_id returns NULL, the equality matches
                    // nothing and the count is 0, so no child step runs.
                    strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                    if (phdAdoTarget.ExecuterScalar<int>(strSql) > 0)
                    {
                        // Counts only rows flagged 1. A graph with an empty source id is inserted
                        // but gets no map row, so a pass that copied only such graphs skips the
                        // child steps.
                        strSql = "SELECT count(*) FROM PhdMerge.TempMergeCase_GraphId where IsNewGraphIdAdded = 1";
                        if (phdAdoTarget.ExecuterScalar<int>(strSql) > 0)
                        {
                            // The child steps run in this fixed sequence: comment, scenario,
                            // product, start/end. Each one reads the graph map on its own and
                            // resolves target graph ids through it. None of them depends on rows
                            // written by the others.
                            AddUpdate_CaseGraphComment(phdAdoSource, phdAdoTarget, "New", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                            // The scenario step is the only child step that receives
                            // sSourceScenarioIds, because it splices that value into its query.
                            AddUpdate_CaseGraphScenario(phdAdoSource, phdAdoTarget, "New", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                            AddUpdate_CaseGraphProduct(phdAdoSource, phdAdoTarget, "New", "Graphs",
                                sSourceServerDBName,
                                sSourceScenarioIds);
                            AddUpdate_CaseGraphStartEnd(phdAdoSource, phdAdoTarget, "New", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                        }
                    }
                }

                //Existing
                if (dictSelectedUserCaseAttbs[UIResources.GraphMerge] == true)
                {
                    // Existing-case pass, run only when graph merging was selected. If the source
                    // has graphs for existing cases, the map is rebuilt for them with flag 0. If
                    // it has none, the map keeps whatever rows it already held, the flag-0 count
                    // below finds none, and no child step runs.
                    AddUpdate_CaseGraph(phdAdoSource, phdAdoTarget, "Existing", "Graphs", sSourceServerDBName, sSourceScenarioIds);
                    // Same object_id existence test as in the new-case pass; the table can be
                    // absent when neither pass found source graphs.
                    strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                    if (phdAdoTarget.ExecuterScalar<int>(strSql) > 0)
                    {
                        strSql = "SELECT count(*) FROM PhdMerge.TempMergeCase_GraphId where IsNewGraphIdAdded = 0";
                        // Only flag-0 rows count here, so leftover flag-1 rows from the new-case
                        // pass cannot trigger the existing-case child steps.
                        if (phdAdoTarget.ExecuterScalar<int>(strSql) > 0)
                        {
                            // Same four child steps and order as the new pass; each one applies
                            // its existing-case rule of deleting the matching target rows before
                            // copying.
                            AddUpdate_CaseGraphComment(phdAdoSource, phdAdoTarget, "Existing", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                            AddUpdate_CaseGraphScenario(phdAdoSource, phdAdoTarget, "Existing", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                            AddUpdate_CaseGraphProduct(phdAdoSource, phdAdoTarget, "Existing", "Graphs",
                                sSourceServerDBName,
                                sSourceScenarioIds);
                            AddUpdate_CaseGraphStartEnd(phdAdoSource, phdAdoTarget, "Existing", "Graphs",
                                sSourceServerDBName, sSourceScenarioIds);
                        }
                    }
                }
                // Reached only when every step above returned without throwing.
                return true;
            }
            catch (Exception ex)
            {
                // Cleared and then overwritten, so the message holds only this error.
                // ex.ToString() includes the stack trace and the inner exception chain, so the
                // wrapped text from the failing worker, for example Error in
                // AddUpdate_CaseGraphMethod()., appears in it.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseGraph()." + ex.ToString();
                // The exception object is logged with the short text, so the log also keeps the
                // inner exceptions.
                MergeCls.MergeLogger("Error in Add_TRG_CaseGraph().", ex);
                
            }
            // Only the catch path reaches this return.
            return false;
        }

        /// <summary>
        /// Dispatcher for the graph copy. It does nothing when sSourceScenarioId is null or empty,
        /// and then the graph map is neither rebuilt nor emptied. Otherwise it forwards to
        /// AddUpdate_CaseGraphMethod when sSelValNewExist is exactly "New" or "Existing"
        /// (case-sensitive); any other value does nothing. Failures are re-thrown wrapped, so
        /// Add_TRG_CaseGraph's catch receives them.
        /// </summary>
        public void AddUpdate_CaseGraph(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioId)
        {
            try
            {
                // Cleared at the start so a message from an earlier step does not survive into
                // this one.
                MergeCls.sMsg_CaseMerge = "";

                if (!string.IsNullOrEmpty(sSourceScenarioId))
                {
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphMethod(phdAdoSource, phdAdoTarget, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphMethod(phdAdoSource, phdAdoTarget, sSourceServerDBName, "Existing");
                }
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraph()." + ex.ToString();
                // The caught exception is kept as InnerException, so the caller's ex.ToString()
                // still shows the real cause.
                throw new Exception("Error in AddUpdate_CaseGraph().", ex);
            }
        }

        #region AddUpdate_CaseGraphMethod
        /// <summary>
        /// Copies phdGrp.Graph rows for one pass and builds the graph id map. It selects source
        /// graphs whose case appears in PhdMerge.TempMerge_CaseSrcTrgId with the pass's
        /// IsNewCaseAdded flag, and the query already swaps in the target case id. For each graph
        /// it deletes any target graph with the same label in that case, inserts the copy with
        /// string-built SQL, and writes a row (source id, computed target id, pass flag) to
        /// PhdMerge.TempMergeCase_GraphId. It returns true or throws a wrapped exception.
        /// </summary>
        public static bool AddUpdate_CaseGraphMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sNeworExisting)
        {
            string strSql = "";
            int iMaxCntr;

            try
            {
                MergeCls.sMsg_CaseMerge = "";
                DataTable dtGrpTemp = new DataTable();

                dtGrpTemp.Columns.Add("GraphId", typeof(Int32));
                dtGrpTemp.Columns.Add("GraphOrder", typeof(Int32));
                dtGrpTemp.Columns.Add("CaseCaseId", typeof(Int32));
                dtGrpTemp.Columns.Add("UserId", typeof(string));
                dtGrpTemp.Columns.Add("GraphTemplateId", typeof(string));
                dtGrpTemp.Columns.Add("CorpScenarioId", typeof(string));
                dtGrpTemp.Columns.Add("Label", typeof(string));
                dtGrpTemp.Columns.Add("GraphStyle", typeof(string));
                dtGrpTemp.Columns.Add("TitleBlock", typeof(string));
                dtGrpTemp.Columns.Add("BaseUnit", typeof(string));
                dtGrpTemp.Columns.Add("GraphType", typeof(string));
                dtGrpTemp.Columns.Add("Legends", typeof(string));
                dtGrpTemp.Columns.Add("NumLogCycles", typeof(string));
                dtGrpTemp.Columns.Add("ComPsize", typeof(string));
                dtGrpTemp.Columns.Add("ComVsize", typeof(string));
                dtGrpTemp.Columns.Add("PointSize", typeof(string));
                dtGrpTemp.Columns.Add("BlockEdit", typeof(Int32));
                dtGrpTemp.Columns.Add("RCXProd", typeof(string));
                dtGrpTemp.Columns.Add("RCXMin", typeof(string));
                dtGrpTemp.Columns.Add("RCXMax", typeof(string));
                dtGrpTemp.Columns.Add("RTNumberYears", typeof(string));
                dtGrpTemp.Columns.Add("RTStartYear", typeof(string));
                dtGrpTemp.Columns.Add("BackStartColor", typeof(string));
                dtGrpTemp.Columns.Add("BackEndColor", typeof(string));
                dtGrpTemp.Columns.Add("GraphStartColor", typeof(string));
                dtGrpTemp.Columns.Add("GraphEndColor", typeof(string));
                dtGrpTemp.Columns.Add("TitleScenarioIdOne", typeof(string));
                dtGrpTemp.Columns.Add("TitleQualifierIdOne", typeof(string));
                dtGrpTemp.Columns.Add("TitleScenarioIdTwo", typeof(string));
                dtGrpTemp.Columns.Add("TitleQualifierIdTwo", typeof(string));
                dtGrpTemp.Columns.Add("GridColor", typeof(string));
                dtGrpTemp.Columns.Add("BackBitMapId", typeof(string));
                dtGrpTemp.Columns.Add("BackAlign", typeof(string));
                dtGrpTemp.Columns.Add("GraphBitMapId", typeof(string));
                dtGrpTemp.Columns.Add("GraphAlign", typeof(string));
                dtGrpTemp.Columns.Add("ActiveGraphColor", typeof(string));
                dtGrpTemp.Columns.Add("IsIpPlot", typeof(Int32));
                dtGrpTemp.Columns.Add("RtAxisStyle", typeof(string));
                dtGrpTemp.Columns.Add("GraphOpacity", typeof(string));
                dtGrpTemp.Columns.Add("BackOpacity", typeof(string));
                dtGrpTemp.Columns.Add("TemplateVersion", typeof(string));
                dtGrpTemp.Columns.Add("XLogCycles", typeof(string));
                dtGrpTemp.Columns.Add("SpecialtyGraphId", typeof(string));
                dtGrpTemp.Columns.Add("NumberDaysDaily", typeof(string));
                dtGrpTemp.Columns.Add("NumberDaysTest", typeof(string));

                // Every field travels as trimmed text and becomes SQL through SqlLiteral at insert
                // time; the locals below all start as empty strings.
                string sGraphId = "";
                string sGraphOrder = sGraphId;
                string sCaseCaseId = sGraphId;
                string sUserId = sGraphId;
                string sGraphTemplateId = sGraphId;
                string sCorpScenarioId = sGraphId;
                string sLabel = sGraphId;
                string sGraphStyle = sGraphId;
                string sTitleBlock = sGraphId;
                string sBaseUnit = sGraphId;
                string sGraphType = sGraphId;
                string sLegends = sGraphId;
                string sNumLogCycles = sGraphId;
                string sComPsize = sGraphId;
                string sComVsize = sGraphId;
                string sPointSize = sGraphId;
                string sBlockEdit = sGraphId;
                string sRCXProd = sGraphId;
                string sRCXMin = sGraphId;
                string sRCXMax = sGraphId;
                string sRTNumberYears = sGraphId;
                string sRTStartYear = sGraphId;
                string sBackStartColor = sGraphId;
                string sBackEndColor = sGraphId;
                string sGraphStartColor = sGraphId;
                string sGraphEndColor = sGraphId;
                string sTitleScenarioIdOne = sGraphId;
                string sTitleQualifierIdOne = sGraphId;
                string sTitleScenarioIdTwo = sGraphId;
                string sTitleQualifierIdTwo = sGraphId;
                string sGridColor = sGraphId;
                string sBackBitMapId = sGraphId;
                string sBackAlign = sGraphId;
                string sGraphBitMapId = sGraphId;
                string sGraphAlign = sGraphId;
                string sActiveGraphColor = sGraphId;
                string sIsIpPlot = sGraphId;
                string sRtAxisStyle = sGraphId;
                string sGraphOpacity = sGraphId;
                string sBackOpacity = sGraphId;
                string sTemplateVersion = sGraphId;
                string sXLogCycles = sGraphId;
                string sSpecialtyGraphId = sGraphId;
                string sNumberDaysDaily = sGraphId;
                string sNumberDaysTest = sGraphId;

                string sGraphIdSrc, sGraphIdTrg, sIsNewAdded;
                sGraphIdSrc = sGraphIdTrg = sIsNewAdded = sGraphId;

                MergeCls.sMsg_CaseMerge = "";
                DataTable dtGrpTemp1 = new DataTable();
                // The "New" and "Existing" queries differ only in the IsNewCaseAdded value, 1 or
                // 0. Any other sNeworExisting value takes the existing-case query.
                if (string.Equals(sNeworExisting, "New") == true)
                {
                    // The source table name is sSourceServerDBName followed directly by
                    // phdGrp.Graph, so the prefix must be empty or end with its own dot. Column 2
                    // is sid.CaseCaseIdTrg, so each row already carries the target case id. ORDER
                    // BY CaseCaseId fixes the insert order, and the computed target ids below
                    // follow that order.
                    strSql = "SELECT GraphId, GraphOrder, sid.CaseCaseIdTrg, UserId, GraphTemplateId, CorpScenarioId, " +
                    "Label, GraphStyle, TitleBlock, BaseUnit," +
                    "GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears," +
                    "RTStartYear, BackStartColor, BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne," +
                    "TitleScenarioIdTwo, TitleQualifierIdTwo, GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor," +
                    "IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest " +
                    "FROM " + sSourceServerDBName + "phdGrp.Graph sg " +
                    "INNER JOIN " + phdAdoTarget.getConnection().Database + ".PhdMerge.TempMerge_CaseSrcTrgId sid " +
                    "ON sg.CaseCaseId = sid.CaseCaseIdSrc " +
                    "where sid.IsNewCaseAdded = 1 Order By CaseCaseId";
                }
                else
                {
                    // Must keep exactly the same column list as the "New" query, because the loop
                    // below reads columns by position, 0 to 44.
                    strSql = "SELECT GraphId, GraphOrder, sid.CaseCaseIdTrg, UserId, GraphTemplateId, CorpScenarioId, " +
                    "Label, GraphStyle, TitleBlock, BaseUnit," +
                    "GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears," +
                    "RTStartYear, BackStartColor, BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne," +
                    "TitleScenarioIdTwo, TitleQualifierIdTwo, GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor," +
                    "IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest " +
                    "FROM " + sSourceServerDBName + "phdGrp.Graph sg " +
                    "INNER JOIN " + phdAdoTarget.getConnection().Database + ".PhdMerge.TempMerge_CaseSrcTrgId sid " +
                    "ON sg.CaseCaseId = sid.CaseCaseIdSrc " +
                    "where sid.IsNewCaseAdded = 0 Order By CaseCaseId";
                }

                // Loaded through the target connection; the source table is reached only through
                // the name prefix.
                dtGrpTemp1 = phdAdoTarget.LoadDataTable(strSql, "phdGrp.Graph");

                int iCntr = 0;
                iMaxCntr = -1;
                // With no source graphs the map table is neither rebuilt nor emptied, so it keeps
                // rows from earlier work. Add_TRG_CaseGraph copes with this through its flag
                // counts.
                if (dtGrpTemp1.Rows.Count > 0)
                {
                    // Called with the map table's name, the base table phdGrp.Graph and its key
                    // column, and the three map column names that the inserts below fill.
                    MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdoTarget, "TempMergeCase_GraphId", "phdGrp.Graph", "GraphId",
                        "GraphIdSrc", "GraphIdTrg", "IsNewGraphIdAdded");
                    strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                    // Existence test through object_id: a missing table gives NULL, the equality
                    // matches nothing, and the count is 0.
                    if (phdAdoTarget.ExecuterScalar<int>(strSql) > 0)
                    {
                        // Removes every leftover map row, so after this pass the map holds only
                        // this pass's graphs. The start/end and title steps join the map without a
                        // flag filter and rely on that.
                        strSql = "Delete PhdMerge.TempMergeCase_GraphId";
                        phdAdoTarget.ExecuteNonQuery(strSql);
                    }
                    // Seed for the computed target ids; no target GraphId is read back after an
                    // insert. The first mapped graph is recorded with this value, the next with
                    // this value plus one, and so on. Example: with a seed of 500 and three mapped
                    // graphs, the map gets 500, 501 and 502 in ORDER BY CaseCaseId order. These
                    // match the real ids only if the target assigns GraphId in that sequence
                    // starting at the seed.
                    int iGrpMaxCntr = MergeCorporateDataCls.Get_MaxIDfromTable("GraphId", "phdGrp.Graph", phdAdoTarget);
                    sGraphIdTrg = iGrpMaxCntr.ToString();

                    // Rows are read by position through iCntr rather than through drInfo; the
                    // column indexes must follow the SELECT list.
                    foreach (DataRow drInfo in dtGrpTemp1.Rows)
                    {
                        // Resets the per-row source id, template id and flag, so nothing carries
                        // over from the previous row.
                        sGraphIdSrc = sGraphTemplateId = sIsNewAdded = "";

                        // Column 0 is the source GraphId. It is kept only for the map row and is
                        // not part of the insert.
                        sGraphIdSrc = dtGrpTemp1.Rows[iCntr][0].ToString().TrimEnd();
                        sGraphOrder = dtGrpTemp1.Rows[iCntr][1].ToString().TrimEnd();
                        // Column 2 is the target case id from the case map. It drives the label
                        // lookup, the delete and the insert.
                        sCaseCaseId = dtGrpTemp1.Rows[iCntr][2].ToString().TrimEnd();
                        sUserId = dtGrpTemp1.Rows[iCntr][3].ToString().TrimEnd();
                        sGraphTemplateId = dtGrpTemp1.Rows[iCntr][4].ToString().TrimEnd();
                        sCorpScenarioId = dtGrpTemp1.Rows[iCntr][5].ToString().TrimEnd();
                        sLabel = dtGrpTemp1.Rows[iCntr][6].ToString().TrimEnd();
                        // Label is spliced into the SQL by hand rather than through SqlLiteral, so
                        // its quotes are doubled here. The same escaped text feeds the lookup, the
                        // delete and both insert forms.
                        sLabel = sLabel.Replace("'", "''");
                        sGraphStyle = dtGrpTemp1.Rows[iCntr][7].ToString().TrimEnd();
                        sTitleBlock = dtGrpTemp1.Rows[iCntr][8].ToString().TrimEnd();
                        sBaseUnit = dtGrpTemp1.Rows[iCntr][9].ToString().TrimEnd();
                        sGraphType = dtGrpTemp1.Rows[iCntr][10].ToString().TrimEnd();
                        sLegends = dtGrpTemp1.Rows[iCntr][11].ToString().TrimEnd();
                        sNumLogCycles = dtGrpTemp1.Rows[iCntr][12].ToString().TrimEnd();
                        sComPsize = dtGrpTemp1.Rows[iCntr][13].ToString().TrimEnd();
                        sComVsize = dtGrpTemp1.Rows[iCntr][14].ToString().TrimEnd();
                        sPointSize = dtGrpTemp1.Rows[iCntr][15].ToString().TrimEnd();
                        sBlockEdit = dtGrpTemp1.Rows[iCntr][16].ToString().TrimEnd();
                        // Bit columns come back from the DataTable as "True" or "False". The
                        // lower-cased test turns True into 1 and anything else, including the
                        // empty string from a NULL, into 0. The result is spliced into the insert
                        // bare, without SqlLiteral.
                        if (string.Equals(sBlockEdit.ToLower(), "true") == true)
                            sBlockEdit = "1";
                        else
                            sBlockEdit = "0";
                        sRCXProd = dtGrpTemp1.Rows[iCntr][17].ToString().TrimEnd();
                        sRCXMin = dtGrpTemp1.Rows[iCntr][18].ToString().TrimEnd();
                        sRCXMax = dtGrpTemp1.Rows[iCntr][19].ToString().TrimEnd();
                        sRTNumberYears = dtGrpTemp1.Rows[iCntr][20].ToString().TrimEnd();
                        sRTStartYear = dtGrpTemp1.Rows[iCntr][21].ToString().TrimEnd();
                        sBackStartColor = dtGrpTemp1.Rows[iCntr][22].ToString().TrimEnd();
                        sBackEndColor = dtGrpTemp1.Rows[iCntr][23].ToString().TrimEnd();
                        sGraphStartColor = dtGrpTemp1.Rows[iCntr][24].ToString().TrimEnd();
                        sGraphEndColor = dtGrpTemp1.Rows[iCntr][25].ToString().TrimEnd();
                        sTitleScenarioIdOne = dtGrpTemp1.Rows[iCntr][26].ToString().TrimEnd();
                        sTitleQualifierIdOne = dtGrpTemp1.Rows[iCntr][27].ToString().TrimEnd();
                        sTitleScenarioIdTwo = dtGrpTemp1.Rows[iCntr][28].ToString().TrimEnd();
                        sTitleQualifierIdTwo = dtGrpTemp1.Rows[iCntr][29].ToString().TrimEnd();
                        sGridColor = dtGrpTemp1.Rows[iCntr][30].ToString().TrimEnd();
                        sBackBitMapId = dtGrpTemp1.Rows[iCntr][31].ToString().TrimEnd();
                        sBackAlign = dtGrpTemp1.Rows[iCntr][32].ToString().TrimEnd();
                        sGraphBitMapId = dtGrpTemp1.Rows[iCntr][33].ToString().TrimEnd();
                        sGraphAlign = dtGrpTemp1.Rows[iCntr][34].ToString().TrimEnd();
                        sActiveGraphColor = dtGrpTemp1.Rows[iCntr][35].ToString().TrimEnd();
                        sIsIpPlot = dtGrpTemp1.Rows[iCntr][36].ToString().TrimEnd();
                        // IsIpPlot follows the same True-to-1, otherwise-0 rule as BlockEdit and
                        // is also spliced bare.
                        if (string.Equals(sIsIpPlot.ToLower(), "true") == true)
                            sIsIpPlot = "1";
                        else
                            sIsIpPlot = "0";

                        sRtAxisStyle = dtGrpTemp1.Rows[iCntr][37].ToString().TrimEnd();
                        sGraphOpacity = dtGrpTemp1.Rows[iCntr][38].ToString().TrimEnd();
                        sBackOpacity = dtGrpTemp1.Rows[iCntr][39].ToString().TrimEnd();
                        // Columns 41 to 44 are read before column 40 (TemplateVersion), but each
                        // index still matches its position in the SELECT list.
                        sXLogCycles = dtGrpTemp1.Rows[iCntr][41].ToString().TrimEnd();
                        sSpecialtyGraphId = dtGrpTemp1.Rows[iCntr][42].ToString().TrimEnd();
                        sNumberDaysDaily = dtGrpTemp1.Rows[iCntr][43].ToString().TrimEnd();
                        sNumberDaysTest = dtGrpTemp1.Rows[iCntr][44].ToString().TrimEnd();
                        // TemplateVersion decides which of the two insert forms is used below.
                        sTemplateVersion = dtGrpTemp1.Rows[iCntr][40].ToString().TrimEnd();

                        // A graph whose target case id came back empty is not inserted and gets no
                        // map row.
                        if (!String.IsNullOrEmpty(sCaseCaseId))
                        {
                            // A graph counts as already present when a target graph in the same
                            // target case has the same label. The label compares as a plain '...'
                            // literal here.
                            strSql = "Select GraphId from phdGrp.Graph where label =  '" + sLabel + "' and CaseCaseId = " + SqlLiteral(sCaseCaseId);
                            if (!String.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, strSql)))
                            {
                                // Deletes every target graph in that case with that label, so the
                                // copy replaces it rather than sitting beside it. Example: two
                                // target graphs labelled Rates in case 7 are both removed before
                                // one copy is inserted.
                                strSql = "Delete phdGrp.Graph where label =  '" + sLabel + "' and CaseCaseId in(" + SqlLiteral(sCaseCaseId) + ")";
                                phdAdoTarget.ExecuteNonQuery(strSql);
                            }

                            // A TemplateVersion of 0 or empty selects the form without a
                            // TemplateVersion column. That column then gets whatever the target
                            // table supplies when it is omitted. Any other value is written
                            // explicitly.
                            if (sTemplateVersion == "0" || String.IsNullOrEmpty(sTemplateVersion))
                            {
                                // GraphId is left out of both column lists, so the target supplies
                                // it. Label goes in as a plain '...' literal here, while the other
                                // form prefixes it with N.
                                strSql = "Insert into phdGrp.Graph(" +
                               "GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, " +
                               "Label, GraphStyle, TitleBlock, BaseUnit," +
                               "GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears," +
                               "RTStartYear, BackStartColor," +
                               "BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne," +
                               "TitleScenarioIdTwo, TitleQualifierIdTwo," +
                               "GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor," +
                               "IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity," +
                               "XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest) " +
                               "Values(" +
                               SqlLiteral(sGraphOrder) + "," + SqlLiteral(sCaseCaseId) + "," + SqlLiteral(sUserId) + "," + SqlLiteral(sGraphTemplateId) + "," + SqlLiteral(sCorpScenarioId) + ",'" +
                               sLabel + "'," + SqlLiteral(sGraphStyle) + "," + SqlLiteral(sTitleBlock) + "," + SqlLiteral(sBaseUnit) + "," + SqlLiteral(sGraphType) + "," +
                               SqlLiteral(sLegends) + "," + SqlLiteral(sNumLogCycles) + ", " + SqlLiteral(sComPsize) + ", " + SqlLiteral(sComVsize) + ", " + SqlLiteral(sPointSize) + ", " + sBlockEdit + "," +
                               SqlLiteral(sRCXProd) + ", " + SqlLiteral(sRCXMin) + "," + SqlLiteral(sRCXMax) + "," + SqlLiteral(sRTNumberYears) + "," +
                               SqlLiteral(sRTStartYear) + "," + SqlLiteral(sBackStartColor) + "," +
                               SqlLiteral(sBackEndColor) + "," + SqlLiteral(sGraphStartColor) + "," + SqlLiteral(sGraphEndColor) + "," + SqlLiteral(sTitleScenarioIdOne) + "," + SqlLiteral(sTitleQualifierIdOne) + "," +
                               SqlLiteral(sTitleScenarioIdTwo) + "," + SqlLiteral(sTitleQualifierIdTwo) + "," +
                               SqlLiteral(sGridColor) + "," + SqlLiteral(sBackBitMapId) + "," + SqlLiteral(sBackAlign) + "," + SqlLiteral(sGraphBitMapId) + "," + SqlLiteral(sGraphAlign) + "," + SqlLiteral(sActiveGraphColor) + "," +
                               sIsIpPlot + "," + SqlLiteral(sRtAxisStyle) + "," + SqlLiteral(sGraphOpacity) + "," + SqlLiteral(sBackOpacity) + "," +
                               SqlLiteral(sXLogCycles) + "," + SqlLiteral(sSpecialtyGraphId) + "," + SqlLiteral(sNumberDaysDaily) + "," + SqlLiteral(sNumberDaysTest) + ")";
                            }
                            else
                            {
                                // TemplateVersion is quoted by hand as a plain string literal. A
                                // version such as 2 is therefore sent as '2' and does not go
                                // through SqlLiteral's bare-number rule.
                                sTemplateVersion = "'" + sTemplateVersion.Replace("'", "''") + "'";
                                // Same insert with TemplateVersion added. Label is sent as N'...',
                                // so it is passed as Unicode text.
                                strSql = "Insert into phdGrp.Graph(" +
                               "GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, " +
                               "Label, GraphStyle, TitleBlock, BaseUnit," +
                               "GraphType, Legends, NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears," +
                               "RTStartYear, BackStartColor," +
                               "BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne," +
                               "TitleScenarioIdTwo, TitleQualifierIdTwo," +
                               "GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor," +
                               "IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity,TemplateVersion, " +
                               "XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest) " +
                               "Values(" +
                               SqlLiteral(sGraphOrder) + "," + SqlLiteral(sCaseCaseId) + "," + SqlLiteral(sUserId) + "," + SqlLiteral(sGraphTemplateId) + "," + SqlLiteral(sCorpScenarioId) + ",N'" +
                               sLabel + "'," + SqlLiteral(sGraphStyle) + "," + SqlLiteral(sTitleBlock) + "," + SqlLiteral(sBaseUnit) + "," + SqlLiteral(sGraphType) + "," +
                               SqlLiteral(sLegends) + "," + SqlLiteral(sNumLogCycles) + ", " + SqlLiteral(sComPsize) + ", " + SqlLiteral(sComVsize) + ", " + SqlLiteral(sPointSize) + ", " + sBlockEdit + "," +
                               SqlLiteral(sRCXProd) + ", " + SqlLiteral(sRCXMin) + "," + SqlLiteral(sRCXMax) + "," + SqlLiteral(sRTNumberYears) + "," +
                               SqlLiteral(sRTStartYear) + "," + SqlLiteral(sBackStartColor) + "," +
                               SqlLiteral(sBackEndColor) + "," + SqlLiteral(sGraphStartColor) + "," + SqlLiteral(sGraphEndColor) + "," + SqlLiteral(sTitleScenarioIdOne) + "," + SqlLiteral(sTitleQualifierIdOne) + "," +
                               SqlLiteral(sTitleScenarioIdTwo) + "," + SqlLiteral(sTitleQualifierIdTwo) + "," +
                               SqlLiteral(sGridColor) + "," + SqlLiteral(sBackBitMapId) + "," + SqlLiteral(sBackAlign) + "," + SqlLiteral(sGraphBitMapId) + "," + SqlLiteral(sGraphAlign) + "," + SqlLiteral(sActiveGraphColor) + "," +
                               sIsIpPlot + "," + SqlLiteral(sRtAxisStyle) + "," + SqlLiteral(sGraphOpacity) + "," + SqlLiteral(sBackOpacity) + "," +
                               sTemplateVersion + "," + SqlLiteral(sXLogCycles) + "," + SqlLiteral(sSpecialtyGraphId) + "," + SqlLiteral(sNumberDaysDaily) + "," + SqlLiteral(sNumberDaysTest) + ")";
                            }
                            iMaxCntr--;
                            // The insert runs before the map row is written. If the insert throws,
                            // it leaves the loop, and that graph has no map row.
                            phdAdoTarget.ExecuteNonQuery(strSql);
                            // Only graphs with a source id get a map row, and only those advance
                            // the computed target id.
                            if (!String.IsNullOrEmpty(sGraphIdSrc))
                            {
                                // Records the current seed as this graph's target id. The seed
                                // comment above explains when this matches the id the insert
                                // actually produced.
                                sGraphIdTrg = iGrpMaxCntr.ToString();
                                // The flag written here, 1 for "New" and 0 otherwise, is what
                                // Add_TRG_CaseGraph counts and what the comment and product steps
                                // filter on.
                                if (string.Equals(sNeworExisting, "New") == true)
                                    strSql = "Insert into PhdMerge.TempMergeCase_GraphId(GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded) Values(" + SqlLiteral(sGraphIdSrc) + "," + SqlLiteral(sGraphIdTrg) + ",1)";
                                else
                                    strSql = "Insert into PhdMerge.TempMergeCase_GraphId(GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded) Values(" + SqlLiteral(sGraphIdSrc) + "," + SqlLiteral(sGraphIdTrg) + ",0)";
                                phdAdoTarget.ExecuteNonQuery(strSql);
                                // Advances the seed, so the next mapped graph is recorded one
                                // higher.
                                iGrpMaxCntr++;
                            }
                            iCntr++;
                        }
                    }
                }
                // Set only when the whole pass finished without an exception; a caller can
                // overwrite it right away.
                MergeCls.sMsg_CaseMerge = "Case Graph Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphMethod()." + ex.ToString();
                // Wraps and re-throws. AddUpdate_CaseGraph wraps it again, and Add_TRG_CaseGraph
                // finally replaces the message set here with its own.
                throw new Exception("Error in AddUpdate_CaseGraphMethod().", ex);
            }
        }
        #endregion

        #region AddUpdate_CaseGraphCommentMethod
        /// <summary>
        /// Runs the comment copy only when PhdMerge.TempMerge_CaseSrcTrgId exists. The check is on
        /// the case map, while the comment query itself joins the graph, product and stream maps.
        /// It returns true whether or not a copy ran, and failures arrive as wrapped exceptions.
        /// </summary>
        public bool AddUpdate_CaseGraphComment(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                // A missing table makes object_id return NULL and the count 0, so the copy is
                // skipped and the method still returns true.
                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);

                string[,] arrD = new string[3, 3];
                if (iIsExists > 0)
                {
                    // Exact, case-sensitive match; a value other than "New" or "Existing" runs
                    // nothing.
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphCommentMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphCommentMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphComment()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphComment().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.Comment rows that belong to graphs mapped in this pass. The product map
        /// and the case product stream map are inner-joined, so a comment is copied only when both
        /// its product id and its stream id have map rows. The stream map and scenario map are
        /// left-joined, with ISNULL falling back to the source ids. Rows are queued in dtGrpComment
        /// and bulk inserted after the loop. In the existing pass, matching target comments are
        /// deleted first.
        /// </summary>
        public static bool AddUpdate_CaseGraphCommentMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sNeworExisting)
        {
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                int iCntr, iMaxCntr;
                string strSql = "";

                DataTable dtGrpComment = new DataTable();

                // Typed columns convert the string values when Rows.Add runs. For example, "1"
                // becomes 1 in the Int32 IsTableComment column, and a value that cannot be
                // converted makes Rows.Add throw.
                dtGrpComment.Columns.Add("GraphCommentId", typeof(Int32));
                dtGrpComment.Columns.Add("CaseId", typeof(string));
                dtGrpComment.Columns.Add("GraphId", typeof(string));
                dtGrpComment.Columns.Add("CorpProductId", typeof(string));
                dtGrpComment.Columns.Add("IsTableComment", typeof(Int32));
                dtGrpComment.Columns.Add("IsProductLinked", typeof(Int32));
                dtGrpComment.Columns.Add("ProductType", typeof(Int32));
                dtGrpComment.Columns.Add("ZoneId", typeof(string));
                dtGrpComment.Columns.Add("IsHorizontal", typeof(Int32));
                dtGrpComment.Columns.Add("GridYPos", typeof(string));
                dtGrpComment.Columns.Add("GridXPos", typeof(string));
                dtGrpComment.Columns.Add("XAxisDate", typeof(string));
                dtGrpComment.Columns.Add("AlignCode", typeof(string));
                dtGrpComment.Columns.Add("TableStyle", typeof(string));
                dtGrpComment.Columns.Add("TableWidth", typeof(double));
                dtGrpComment.Columns.Add("TableHeight", typeof(double));
                dtGrpComment.Columns.Add("PointerSym", typeof(Int32));
                dtGrpComment.Columns.Add("Comment", typeof(string));
                dtGrpComment.Columns.Add("ScenarioId", typeof(string));
                dtGrpComment.Columns.Add("QualifierId", typeof(string));
                dtGrpComment.Columns.Add("CorpStreamId", typeof(string));
                dtGrpComment.Columns.Add("SomeInterest", typeof(string));
                dtGrpComment.Columns.Add("Opacity", typeof(double));

                string sGraphCommentId = "";
                string sGraphId = sGraphCommentId;
                string sCaseId = sGraphCommentId;
                string sCorpProductId = sGraphCommentId;
                string sIsTableComment = sGraphCommentId;
                string sIsProductLinked = sGraphCommentId;
                string sProductType = sGraphCommentId;
                string sZoneId = sGraphCommentId;
                string sIsHorizontal = sGraphCommentId;
                string sGridYPos = sGraphCommentId;
                string sGridXPos = sGraphCommentId;
                string sXAxisDate = sGraphCommentId;
                string sAlignCode = sGraphCommentId;
                string sTableStyle = sGraphCommentId;
                string sTableWidth = sGraphCommentId;
                string sTableHeight = sGraphCommentId;
                string sPointerSym = sGraphCommentId;
                string sComment = sGraphCommentId;
                string sScenarioId = sGraphCommentId;
                string sQualifierId = sGraphCommentId;
                string sCorpStreamId = sGraphCommentId;
                string sSomeInterest = sGraphCommentId;
                string sOpacity = sGraphCommentId;

                MergeCls.sMsg_CaseMerge = "";
                string sDataBaseName, sGraphDataBaseName, sCorpDataBaseName;
                sDataBaseName = sGraphDataBaseName = sCorpDataBaseName = "";

                iCntr = iMaxCntr = 0;

                DataTable dtGrpComment1 = new DataTable();
                // The "New" and "Existing" queries differ only in the IsNewGraphIdAdded value, 1
                // or 0, that the graph-map join requires.
                if (string.Equals(sNeworExisting, "New") == true)
                {
                    // PSt and CSt are both joined on GrpComm.CorpStreamId. PSt contributes no
                    // columns and only filters rows, while CSt supplies the mapped stream id.
                    // Example: a comment with CorpProductId -1 and CorpStreamId 0 passes the inner
                    // joins only because Add_TRG_CaseGraph seeded the -1 and 0 sentinel pairs.
                    // With no CSt or CSn match, the source stream and scenario ids are kept.
                    strSql = "SELECT GraphCommentId, CasGrp.GraphIdSrc, CasGrp.GraphIdTrg," +
                        "CPrd.CorpProdIdTrg, IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, GridYPos," +
                        "GridXPos, XAxisDate, AlignCode,TableStyle, TableWidth, TableHeight, PointerSym, Comment, ISNULL(CSn.CorpScenIdTrg, GrpComm.ScenarioId), QualifierId, ISNULL(CSt.CorpStreamIdTrg, GrpComm.CorpStreamId), SomeInterest, Opacity " +
                        "FROM " + sSourceServerDBName + "phdGrp.Comment GrpComm " +
                        "Inner Join PhdMerge.TempMergeCase_GraphId CasGrp ON CasGrp.GraphIdSrc = GrpComm.GraphId  AND CasGrp.IsNewGraphIdAdded = 1 " +
                        "INNER JOIN PhdMerge.TempMergeCorp_CorpProd CPrd ON CPrd.CorpProdIdSrc = GrpComm.CorpProductId " +
                        "INNER JOIN PhdMerge.TempMerge_CaseProdStream PSt ON PSt.SrcCaseProdStreamId = GrpComm.CorpStreamId " +
                        "LEFT JOIN PhdMerge.TempMergeCorp_Stream CSt ON CSt.CorpStreamIdSrc = GrpComm.CorpStreamId " +
                        "LEFT JOIN PhdMerge.TempMergeCorp_Scenario CSn ON CSn.CorpScenIdSrc = GrpComm.ScenarioId";
                }
                else
                {
                    // Same select for the existing pass; the column positions must stay aligned
                    // with the loop's indexes 0 to 22.
                    strSql = "SELECT GraphCommentId, CasGrp.GraphIdSrc, CasGrp.GraphIdTrg," +
                        "CPrd.CorpProdIdTrg,IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, GridYPos," +
                        "GridXPos, XAxisDate, AlignCode,TableStyle, TableWidth, TableHeight, PointerSym, Comment, ISNULL(CSn.CorpScenIdTrg, GrpComm.ScenarioId), QualifierId, ISNULL(CSt.CorpStreamIdTrg, GrpComm.CorpStreamId), SomeInterest, Opacity " +
                            "FROM " + sSourceServerDBName + "phdGrp.Comment GrpComm " +
                            "Inner Join PhdMerge.TempMergeCase_GraphId CasGrp ON CasGrp.GraphIdSrc = GrpComm.GraphId  AND CasGrp.IsNewGraphIdAdded = 0 " +
                            "INNER JOIN PhdMerge.TempMergeCorp_CorpProd CPrd ON CPrd.CorpProdIdSrc = GrpComm.CorpProductId " +
                            "INNER JOIN PhdMerge.TempMerge_CaseProdStream PSt ON PSt.SrcCaseProdStreamId = GrpComm.CorpStreamId " +
                            "LEFT JOIN PhdMerge.TempMergeCorp_Stream CSt ON CSt.CorpStreamIdSrc = GrpComm.CorpStreamId " +
                            "LEFT JOIN PhdMerge.TempMergeCorp_Scenario CSn ON CSn.CorpScenIdSrc = GrpComm.ScenarioId";
                }
                // Runs on the target connection; the source comment table is reached through the
                // sSourceServerDBName prefix.
                dtGrpComment1 = phdAdoTarget.LoadDataTable(strSql, "phdGrp.GraphComment");

                iCntr = 0;
                // Starts at -1, so the first queued comment gets placeholder id -1.
                iMaxCntr = -1;

                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded, _sName;

                // With no matching comments, nothing is queued and bulkInsert is skipped, but the
                // success message is still set.
                if (dtGrpComment1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpComment1.Rows)
                    {
                        sGfxIdSrc = sGfxIdTrg = sIsNewAdded = _sName = "";
                        // Column 0, the source comment id, is read but replaced with a negative
                        // placeholder before the row is queued.
                        sGraphCommentId = dtGrpComment1.Rows[iCntr][0].ToString().TrimEnd();
                        // Column 1 is CasGrp.GraphIdSrc, the source graph id. It fills sCaseId,
                        // and so the CaseId value of the queued row and the CaseId test of the
                        // delete. An empty value skips the row.
                        sCaseId = dtGrpComment1.Rows[iCntr][1].ToString().TrimEnd();
                        if (!String.IsNullOrEmpty(sCaseId))
                        {
                            // Column 2 is CasGrp.GraphIdTrg, the target graph id taken from the
                            // map.
                            sGraphId = dtGrpComment1.Rows[iCntr][2].ToString().TrimEnd();
                            sCorpProductId = dtGrpComment1.Rows[iCntr][3].ToString().TrimEnd();
                            sIsTableComment = dtGrpComment1.Rows[iCntr][4].ToString().TrimEnd();
                            // IsTableComment, IsProductLinked and IsHorizontal use the same rule:
                            // the text true in any case becomes 1, and everything else, including
                            // an empty value, becomes 0.
                            if (string.Equals(sIsTableComment.ToLower(), "true") == true)
                                sIsTableComment = "1";
                            else
                                sIsTableComment = "0";
                            sIsProductLinked = dtGrpComment1.Rows[iCntr][5].ToString().TrimEnd();
                            if (string.Equals(sIsProductLinked.ToLower(), "true") == true)
                                sIsProductLinked = "1";
                            else
                                sIsProductLinked = "0";
                            // ProductType goes into an Int32 column, so its text must convert to a
                            // whole number when the row is added.
                            sProductType = dtGrpComment1.Rows[iCntr][6].ToString().TrimEnd();
                            sZoneId = dtGrpComment1.Rows[iCntr][7].ToString().TrimEnd();
                            sIsHorizontal = dtGrpComment1.Rows[iCntr][8].ToString().TrimEnd();
                            if (string.Equals(sIsHorizontal.ToLower(), "true") == true)
                                sIsHorizontal = "1";
                            else
                                sIsHorizontal = "0";
                            sGridYPos = dtGrpComment1.Rows[iCntr][9].ToString().TrimEnd();
                            sGridXPos = dtGrpComment1.Rows[iCntr][10].ToString().TrimEnd();
                            sXAxisDate = dtGrpComment1.Rows[iCntr][11].ToString().TrimEnd();
                            // Dates are normalised to yyyy-MM-dd and the time of day is dropped.
                            // Convert.ToDateTime parses with the current culture, so the text must
                            // be in a form that culture can read. An empty value becomes null.
                            if (!String.IsNullOrEmpty(sXAxisDate))
                            {
                                DateTime dt = Convert.ToDateTime(sXAxisDate);
                                sXAxisDate = string.Format("{0:yyyy-MM-dd}", dt);
                            }
                            else
                                sXAxisDate = null;
                            sAlignCode = dtGrpComment1.Rows[iCntr][12].ToString().TrimEnd();
                            sTableStyle = dtGrpComment1.Rows[iCntr][13].ToString().TrimEnd();
                            // TableWidth and TableHeight are double columns in dtGrpComment and
                            // are converted from their text when the row is added.
                            sTableWidth = dtGrpComment1.Rows[iCntr][14].ToString().TrimEnd();
                            sTableHeight = dtGrpComment1.Rows[iCntr][15].ToString().TrimEnd();
                            sPointerSym = dtGrpComment1.Rows[iCntr][16].ToString().TrimEnd();
                            // PointerSym follows the same text-true rule. A value that is not the
                            // word true, such as a number, therefore ends up as 0.
                            if (string.Equals(sPointerSym.ToLower(), "true") == true)
                                sPointerSym = "1";
                            else
                                sPointerSym = "0";
                            sComment = dtGrpComment1.Rows[iCntr][17].ToString().TrimEnd();
                            sComment = sComment.Replace("'", "''");
                            // Scenario and stream ids already hold the mapped target ids where a
                            // mapping exists, through the ISNULL fallbacks in the query.
                            sScenarioId = dtGrpComment1.Rows[iCntr][18].ToString().TrimEnd();
                            sQualifierId = dtGrpComment1.Rows[iCntr][19].ToString().TrimEnd();
                            sCorpStreamId = dtGrpComment1.Rows[iCntr][20].ToString().TrimEnd();
                            sSomeInterest = dtGrpComment1.Rows[iCntr][21].ToString().TrimEnd();
                            sOpacity = dtGrpComment1.Rows[iCntr][22].ToString().TrimEnd();

                            // Placeholder id: the first queued comment gets -1, the next -2, and
                            // so on. Source comment ids are not carried over.
                            sGraphCommentId = iMaxCntr.ToString();
                            // Existing pass: target comments with the same CaseId, GraphId and
                            // CorpProductId are deleted right away, but the copies are written
                            // only after the loop. A delete here therefore never removes a comment
                            // queued in this call. Two source comments that share those three
                            // values are both kept.
                            if (string.Equals(sNeworExisting, "Existing") == true)
                            {
                                strSql = "Delete phdGrp.Comment where CaseId = " + SqlLiteral(sCaseId) + " AND GraphId = " + SqlLiteral(sGraphId) + " AND CorpProductId = " + SqlLiteral(sCorpProductId);
                                phdAdoTarget.ExecuteNonQuery(strSql);
                            }

                            if (!String.IsNullOrEmpty(sCaseId))
                            {
                                // Values follow the column order of dtGrpComment, with the
                                // placeholder first.
                                dtGrpComment.Rows.Add(iMaxCntr, sCaseId, sGraphId,
                                    sCorpProductId, sIsTableComment, sIsProductLinked, sProductType,
                                    sZoneId, sIsHorizontal, sGridYPos, sGridXPos, sXAxisDate, sAlignCode,
                                    sTableStyle, sTableWidth, sTableHeight, sPointerSym, sComment,
                                    sScenarioId, sQualifierId, sCorpStreamId, sSomeInterest, sOpacity);
                                // Decremented only when a row is queued, so the placeholders are
                                // consecutive: -1, -2, -3.
                                iMaxCntr--;
                            }
                        }
                        iCntr++;
                    }
                }
                // bulkInsert is called only when something was queued.
                if (dtGrpComment.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("phdGrp.Comment", dtGrpComment, false);
                }

                // The success message is set even when nothing was copied.
                MergeCls.sMsg_CaseMerge = "Case Graph Comment Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphCommentMethod()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphCommentMethod().", ex);
            }
        }
        #endregion 
        
        #region AddUpdate_CaseGraphScenarioMethod
        /// <summary>
        /// Same dispatch shape as the comment wrapper, also guarded by the case map. It is the only
        /// wrapper that passes sSourceScenarioIds on, because the scenario query filters by it.
        /// </summary>
        public bool AddUpdate_CaseGraphScenario(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseSrcTrgId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);

                if (iIsExists > 0)
                {
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphScenarioMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New", sSourceScenarioIds);
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphScenarioMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing", sSourceScenarioIds);
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphScenario()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphScenario().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.Scenario rows for graphs in the graph map. Source rows are selected when
        /// their case is in the case map and their CorpScenarioId equals sSourceScenarioIds; the
        /// case flag is not filtered. Scenario and qualifier ids are re-pointed by label: each
        /// source id becomes its source label, and the target row with that label supplies the new
        /// id. Rows are queued with negative placeholder ids and bulk inserted after the loop.
        /// </summary>
        public static bool AddUpdate_CaseGraphScenarioMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting, string sSourceScenarioIds)
        {
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                int iCntr, iMaxCntr;
                string strSql = "";

                DataTable dtGrpScenario = new DataTable();

                dtGrpScenario.Columns.Add("GraphScenarioId", typeof(Int32));
                // CaseCaseId and GraphId are Int32 here, so the text ids must convert to whole
                // numbers when a row is added.
                dtGrpScenario.Columns.Add("CaseCaseId", typeof(Int32));
                dtGrpScenario.Columns.Add("GraphId", typeof(Int32));
                dtGrpScenario.Columns.Add("CorpScenarioId", typeof(string));
                dtGrpScenario.Columns.Add("CorpQualifierId", typeof(string));
                dtGrpScenario.Columns.Add("IsBaseCaseProjection", typeof(string));

                string sGraphScenarioId = "";
                string sCaseCaseId = sGraphScenarioId;
                string sGraphId = sGraphScenarioId;
                string sCorpScenarioId = sGraphScenarioId;
                string sCorpQualifierId = sGraphScenarioId;
                string sIsBaseCaseProjection = sGraphScenarioId;

                MergeCls.sMsg_CaseMerge = "";
                
                iCntr = iMaxCntr = 0;
                DataTable dtCaseGrp = new DataTable();

                // Loads the case map, leaving out rows whose source case id is 0.
                strSql = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId WHERE CaseCaseIdSrc <> 0";
                dtCaseGrp = phdAdo.LoadDataTable(strSql, "PhdMerge.TempMerge_CaseSrcTrgId");

                MergeCls.sMsg_CaseMerge = "";
                iMaxCntr = 0;

                iCntr = 0;

                // arrD holds the graph map (source id, target id, flag) as a string array. The
                // loop resolves each source graph id through it, so rows are kept or dropped
                // according to what the map holds for this pass.
                strSql = "SELECT Distinct GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded FROM PhdMerge.TempMergeCase_GraphId ";
                string[,] arrD = MergeCorporateDataCls.Load2DArr_FromSQLQuery(strSql, phdAdo, "PhdMerge.TempMergeCase_GraphId");

                DataTable dtGrpScenario1 = new DataTable();

                // sSourceScenarioIds is spliced in unquoted after "=", so it must hold exactly one
                // value that SQL Server can compare with CorpScenarioId, for example 12. Column 0
                // is t.CaseCaseIdTrg, the target case id.
                strSql = "SELECT  t.CaseCaseIdTrg, " +
                        " GraphScenarioId, CaseCaseId, GraphId, CorpScenarioId, CorpQualifierId, IsBaseCaseProjection " +
                        "FROM " + sSourceServerDBName + "phdGrp.Scenario gs " +
                        "INNER JOIN " + phdAdo.getConnection().Database + ".PhdMerge.TempMerge_CaseSrcTrgId t " +
                        "ON gs.CaseCaseId = t.CaseCaseIdSrc " +
                        "where CorpScenarioId = " + sSourceScenarioIds + " " +
                        "Order By GraphScenarioId, GraphId"; 

                // Runs on the target connection; the source scenario table is reached through the
                // prefix.
                dtGrpScenario1 = phdAdo.LoadDataTable(strSql, "phdGrp.Scenario");

                iCntr = 0;
                // Starts at -1, so the first placeholder is -1.
                iMaxCntr = -1;

                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded;
                sGfxIdSrc = sGfxIdTrg = sIsNewAdded = "";
                if (dtGrpScenario1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpScenario1.Rows)
                    {
                        // Column 0 is the target case id from the case map.
                        sCaseCaseId = dtGrpScenario1.Rows[iCntr][0].ToString().TrimEnd();
                        // The source GraphScenarioId is read, but the queued row uses the
                        // placeholder instead.
                        sGraphScenarioId = dtGrpScenario1.Rows[iCntr][1].ToString().TrimEnd();
                        // Column 3, the source graph id, is passed with arrD to
                        // GetStr_SearchedValFrom2DArr. An empty result makes the row skip below.
                        sGraphId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dtGrpScenario1.Rows[iCntr][3].ToString().TrimEnd(), arrD);
                        // The source scenario id is used only to look up its source label.
                        string sCorpScenarioIdOld = dtGrpScenario1.Rows[iCntr][4].ToString().TrimEnd();

                        // The source label is read through the prefix, then quoted as N'...' with
                        // quotes doubled and trailing spaces trimmed. It must equal a target
                        // Corp.Scenario label exactly for the id to be found. Example: It's
                        // becomes N'It''s'.
                        strSql = "Select Label from " + sSourceServerDBName + "Corp.Scenario where CorpScenarioId  = " + SqlLiteral(sCorpScenarioIdOld);
                        string sLbl = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                        sLbl = "N'" + sLbl.TrimEnd().Replace("'", "''") + "'";
                        strSql = "Select CorpScenarioId from Corp.Scenario where Label  = " + sLbl.TrimEnd();
                        sCorpScenarioId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);

                        // The qualifier is re-pointed the same way. An empty result becomes 0, so
                        // a row without a matching target qualifier still gets a value.
                        string sCorpQualifierIdOld = dtGrpScenario1.Rows[iCntr][5].ToString().TrimEnd();
                        strSql = "Select Label from " + sSourceServerDBName + "Corp.Qualifier where CorpQualifierId  = " + SqlLiteral(sCorpQualifierIdOld);
                        sLbl = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                        sLbl = "N'" + sLbl.TrimEnd().Replace("'", "''") + "'";
                        strSql = "Select CorpQualifierId from Corp.Qualifier where Label = " + sLbl.TrimEnd();
                        sCorpQualifierId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                        if(String.IsNullOrEmpty(sCorpQualifierId))
                        {
                            sCorpQualifierId = "0";
                        }
                        // IsBaseCaseProjection is copied unchanged.
                        sIsBaseCaseProjection = dtGrpScenario1.Rows[iCntr][6].ToString().TrimEnd();

                        // Rows whose graph did not resolve to a target id are dropped.
                        if (!string.IsNullOrEmpty(sGraphId))
                        {
                            // Existing pass: deletes target rows that match on case, graph,
                            // scenario and qualifier before the copy is queued. Deletes run now
                            // and inserts after the loop, so a queued row is never deleted.
                            if (string.Equals(sNeworExisting, "Existing") == true)
                            {
                                strSql = "Delete phdGrp.Scenario where CaseCaseId = " + SqlLiteral(sCaseCaseId) + " " +
                                    "AND GraphId = " + SqlLiteral(sGraphId) + " AND CorpScenarioId = " + SqlLiteral(sCorpScenarioId) + " AND CorpQualifierId = " + SqlLiteral(sCorpQualifierId);
                                phdAdo.ExecuteNonQuery(strSql);
                            }

                            dtGrpScenario.Rows.Add(iMaxCntr, sCaseCaseId, sGraphId, sCorpScenarioId,
                                    sCorpQualifierId, sIsBaseCaseProjection);
                        }
                        // Decremented for every source row, skipped or not, so the placeholders
                        // can have gaps. Example: if the second of three rows is skipped, the
                        // queued rows get -1 and -3.
                        iMaxCntr--;
                        iCntr++;
                    }
                }
                if (dtGrpScenario.Rows.Count > 0)
                {
                    // Written in one bulk call after all deletes have run.
                    phdAdo.bulkInsert("phdGrp.Scenario", dtGrpScenario, false);
                }
                MergeCls.sMsg_CaseMerge = "Case Graph Scenario Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphScenarioMethod()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphScenarioMethod().", ex);
            }
        }
        #endregion 

        #region AddUpdate_CaseGraphProductMethod
        /// <summary>
        /// Checks the graph map rather than the case map, because the product query joins only the
        /// graph map. Then it dispatches on "New" or "Existing".
        /// </summary>
        public bool AddUpdate_CaseGraphProduct(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);

                if (iIsExists > 0)
                {
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphProductMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphProductMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphProduct()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphProduct().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.Product rows of graphs mapped in this pass, with column 1 (GraphIdTrg)
        /// giving the target graph id. A product is identified in the target by GraphId plus
        /// ProductOrder. The new pass skips a source product when the target already has that pair;
        /// the existing pass deletes the target pair and queues the copy. Other ids such as
        /// CorpStreamId are copied unchanged, and queued rows get negative placeholder
        /// GraphProductId values.
        /// </summary>
        public static bool AddUpdate_CaseGraphProductMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            int iCntr, iMaxCntr;
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                DataTable dtGrpProduct = new DataTable();

                // GraphId comes first and GraphProductId second in this table, unlike in the
                // SELECT, so Rows.Add below passes sGraphId before the placeholder.
                dtGrpProduct.Columns.Add("GraphId", typeof(Int32));
                dtGrpProduct.Columns.Add("GraphProductId", typeof(Int32));
                dtGrpProduct.Columns.Add("GraphTemplateProductId", typeof(string));
                dtGrpProduct.Columns.Add("GraphViewProductId", typeof(string));
                dtGrpProduct.Columns.Add("ProductOrder", typeof(string));
                dtGrpProduct.Columns.Add("ShowLabel", typeof(string));
                dtGrpProduct.Columns.Add("GraphHistory", typeof(string));
                dtGrpProduct.Columns.Add("GraphForcast", typeof(string));
                dtGrpProduct.Columns.Add("GraphEndLabel", typeof(string));
                dtGrpProduct.Columns.Add("PlotMethod", typeof(string));
                dtGrpProduct.Columns.Add("YPhase", typeof(string));
                dtGrpProduct.Columns.Add("ZoneId", typeof(string));
                dtGrpProduct.Columns.Add("AutoScale", typeof(string));
                dtGrpProduct.Columns.Add("YAttrib", typeof(string));
                dtGrpProduct.Columns.Add("MinY", typeof(string));
                dtGrpProduct.Columns.Add("MaxY", typeof(string));
                dtGrpProduct.Columns.Add("PlotDaily", typeof(string));
                dtGrpProduct.Columns.Add("ProdType", typeof(string));
                dtGrpProduct.Columns.Add("PlotCum", typeof(string));
                dtGrpProduct.Columns.Add("CorpStreamId", typeof(string));
                dtGrpProduct.Columns.Add("StreamInterest", typeof(string));
                dtGrpProduct.Columns.Add("NormalizeId", typeof(string));
                dtGrpProduct.Columns.Add("TitlePosition", typeof(string));
                dtGrpProduct.Columns.Add("CorpStreamCategoryId", typeof(string));
             
                string sGraphId = "";
                string sGraphProductId = sGraphId;
                string sGraphTemplateProductId = sGraphId;
                string sGraphViewProductId = sGraphId;
                string sProductOrder = sGraphId;
                string sShowLabel = sGraphId;
                string sGraphHistory = sGraphId;
                string sGraphForcast = sGraphId;
                string sGraphEndLabel = sGraphId;
                string sPlotMethod = sGraphId;
                string sYPhase = sGraphId;
                string sZoneId = sGraphId;
                string sAutoScale = sGraphId;
                string sYAttrib = sGraphId;
                string sMinY = sGraphId;
                string sMaxY = sGraphId;
                string sPlotDaily = sGraphId;
                string sProdType = sGraphId;
                string sPlotCum = sGraphId;
                string sCorpStreamId = sGraphId;
                string sStreamInterest = sGraphId;
                string sNormalizeId = sGraphId;
                string sTitlePosition = sGraphId;
                string sCorpStreamCategoryId = sGraphId;
                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded;
                sGfxIdSrc = sGfxIdTrg = sIsNewAdded = "";

                MergeCls.sMsg_CaseMerge = "";
                DataTable dtGrpProduct1 = new DataTable();

                if (string.Equals(sNeworExisting, "New") == true)
                {
                    // The join to the graph map both filters by the pass flag and supplies the
                    // target graph id. ORDER BY GraphProductId, GraphId fixes which placeholders
                    // rows receive.
                    strSql = "SELECT GraphProductId, TmpCasGrpID.GraphIdTrg, GraphTemplateProductId, GraphViewProductId, ProductOrder, " +
                        "ShowLabel, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, " +
                        "PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId " +
                        "FROM " + sSourceServerDBName + "phdGrp.Product GrpProd " +
                        "Inner Join PhdMerge.TempMergeCase_GraphId TmpCasGrpID ON GrpProd.GraphId = TmpCasGrpID.GraphIdSrc " +
                        "where TmpCasGrpID.IsNewGraphIdAdded = 1 Order By GraphProductId,GraphId";
                }
                else
                {
                    strSql = "SELECT GraphProductId, TmpCasGrpID.GraphIdTrg, GraphTemplateProductId, GraphViewProductId, ProductOrder, " +
                        "ShowLabel, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, " +
                        "PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId " +
                        "FROM " + sSourceServerDBName + "phdGrp.Product GrpProd " +
                        "Inner Join PhdMerge.TempMergeCase_GraphId TmpCasGrpID ON GrpProd.GraphId = TmpCasGrpID.GraphIdSrc " +
                        "where TmpCasGrpID.IsNewGraphIdAdded = 0 Order By GraphProductId,GraphId";
                }

                // Runs on the target connection; the source table is reached through the prefix.
                dtGrpProduct1 = phdAdo.LoadDataTable(strSql, "phdGrp.Product");

                iCntr = 0;
                // Starts at -1, so the first queued product gets -1.
                iMaxCntr = -1;
                if (dtGrpProduct1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpProduct1.Rows)
                    {
                        // The source GraphProductId is read, but the queued row uses the
                        // placeholder.
                        sGraphProductId = dtGrpProduct1.Rows[iCntr][0].ToString().TrimEnd();
                        sGraphId = dtGrpProduct1.Rows[iCntr][1].ToString().TrimEnd();
                        sGraphTemplateProductId = dtGrpProduct1.Rows[iCntr][2].ToString().TrimEnd();
                        sGraphViewProductId = dtGrpProduct1.Rows[iCntr][3].ToString().TrimEnd();
                        // ProductOrder together with GraphId is the identity the skip check and
                        // the delete use.
                        sProductOrder = dtGrpProduct1.Rows[iCntr][4].ToString().TrimEnd();
                        sShowLabel = dtGrpProduct1.Rows[iCntr][5].ToString().TrimEnd();
                        sGraphHistory = dtGrpProduct1.Rows[iCntr][6].ToString().TrimEnd();
                        sGraphForcast = dtGrpProduct1.Rows[iCntr][7].ToString().TrimEnd();
                        sGraphEndLabel = dtGrpProduct1.Rows[iCntr][8].ToString().TrimEnd();
                        sPlotMethod = dtGrpProduct1.Rows[iCntr][9].ToString().TrimEnd();
                        sYPhase = dtGrpProduct1.Rows[iCntr][10].ToString().TrimEnd();
                        sZoneId = dtGrpProduct1.Rows[iCntr][11].ToString().TrimEnd();
                        sAutoScale = dtGrpProduct1.Rows[iCntr][12].ToString().TrimEnd();
                        sYAttrib = dtGrpProduct1.Rows[iCntr][13].ToString().TrimEnd();
                        sMinY = dtGrpProduct1.Rows[iCntr][14].ToString().TrimEnd();
                        sMaxY = dtGrpProduct1.Rows[iCntr][15].ToString().TrimEnd();
                        sPlotDaily = dtGrpProduct1.Rows[iCntr][16].ToString().TrimEnd();
                        sProdType = dtGrpProduct1.Rows[iCntr][17].ToString().TrimEnd();
                        sPlotCum = dtGrpProduct1.Rows[iCntr][18].ToString().TrimEnd();
                        sCorpStreamId = dtGrpProduct1.Rows[iCntr][19].ToString().TrimEnd();
                        sStreamInterest = dtGrpProduct1.Rows[iCntr][20].ToString().TrimEnd();
                        sNormalizeId = dtGrpProduct1.Rows[iCntr][21].ToString().TrimEnd();
                        sTitlePosition = dtGrpProduct1.Rows[iCntr][22].ToString().TrimEnd();
                        sCorpStreamCategoryId = dtGrpProduct1.Rows[iCntr][23].ToString().TrimEnd();

                        // The skip check sees only what is already in the target. Rows queued in
                        // dtGrpProduct are not there until the bulk insert, so two source products
                        // with the same graph and order are both queued.
                        if (string.Equals(sNeworExisting, "New") == true)
                        {
                            strSql = "SELECT GraphProductId FROM phdGrp.Product where GraphId = " + SqlLiteral(sGraphId) +
                                " and ProductOrder = " + SqlLiteral(sProductOrder);
                            if (!String.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql)))
                            {
                                //No need to add the record. Please skip it.
                                iCntr++;
                                // iCntr is advanced by hand before continue so the next round
                                // reads the next row. The placeholder counter is not advanced for
                                // a skipped row.
                                continue;
                            }
                        }

                        // Existing pass: the target pair is deleted now and replaced by the queued
                        // copy after the loop.
                        if (string.Equals(sNeworExisting, "Existing") == true)
                        {
                            strSql = "Delete phdGrp.Product where GraphId = " + SqlLiteral(sGraphId) + " AND ProductOrder = " + SqlLiteral(sProductOrder);
                            phdAdo.ExecuteNonQuery(strSql);
                        }
                        dtGrpProduct.Rows.Add(sGraphId, iMaxCntr,  sGraphTemplateProductId,
                            sGraphViewProductId, sProductOrder, sShowLabel, sGraphHistory, sGraphForcast,
                            sGraphEndLabel, sPlotMethod, sYPhase, sZoneId,
                            sAutoScale, sYAttrib, sMinY, sMaxY, sPlotDaily, sProdType,
                            sPlotCum, sCorpStreamId, sStreamInterest,
                            sNormalizeId, sTitlePosition, sCorpStreamCategoryId);
                        // Decremented only for queued rows, so three queued products get -1, -2
                        // and -3 in source order.
                        iMaxCntr--;
                        iCntr++;
                    }
                }
                if (dtGrpProduct.Rows.Count > 0)
                {
                    // One bulk call writes all queued products after every delete has run.
                    phdAdo.bulkInsert("phdGrp.Product", dtGrpProduct, false);
                }
                MergeCls.sMsg_CaseMerge = "Case Graph Scenario Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphProductMethod()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphProductMethod().", ex);
            }
        }
        #endregion 

        #region AddUpdate_CaseGraphStartEndMethod
        /// <summary>
        /// Checks the graph map and dispatches. The worker checks again itself because it is public
        /// and static and can be called directly.
        /// </summary>
        public bool AddUpdate_CaseGraphStartEnd(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);
                
                if (iIsExists > 0)
                {
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphStartEndMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphStartEndMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphStartEnd()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphProduct().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.StartEnd rows of mapped graphs. It joins every map row regardless of flag,
        /// so it depends on the map holding only the current pass. The new pass skips any source
        /// row whose target graph already has a start/end row; the existing pass deletes all
        /// start/end rows of the target graph and queues the copies. Queued rows get negative
        /// placeholder ids and are bulk inserted after the loop.
        /// </summary>
        public static bool AddUpdate_CaseGraphStartEndMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            int iCntr, iMaxCntr;
            string strSql = "";
            List<string> arrGrph = new List<string>();

            try
            {
                MergeCls.sMsg_CaseMerge = "";

                DataTable dtGrpStartEnd = new DataTable();

                dtGrpStartEnd.Columns.Add("GraphStartEndId", typeof(Int32));
                dtGrpStartEnd.Columns.Add("GraphId", typeof(Int32));
                dtGrpStartEnd.Columns.Add("GraphStartOrEnd", typeof(string));
                dtGrpStartEnd.Columns.Add("GraphStartEndRule", typeof(string));
                dtGrpStartEnd.Columns.Add("GraphRuleOffset", typeof(string));

                string sGraphStartEndId = "";
                string sGraphId = sGraphStartEndId;
                string sGraphStartOrEnd = sGraphStartEndId;
                string sGraphStartEndRule = sGraphStartEndId;
                string sGraphRuleOffset = sGraphStartEndId;
                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded;
                sGfxIdSrc = sGfxIdTrg = sIsNewAdded = "";
                string sDataBaseName, sGraphDataBaseName, sCorpDataBaseName;
                sDataBaseName = sGraphDataBaseName = sCorpDataBaseName = "";

                MergeCls.sMsg_CaseMerge = "";
                // Re-checks the graph map. A direct call without the map does nothing but set the
                // success message.
                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);

                if (iIsExists > 0)
                {
                    DataTable dtGrpStEnd = new DataTable();
                    // No IsNewGraphIdAdded filter, so every map row joins. Column 1 is the target
                    // graph id.
                    strSql = "SELECT GraphStartEndId,TmpCasGrpID.GraphIdTrg,GraphStartOrEnd,GraphStartEndRule," +
                        "GraphRuleOffset " +
                        "FROM " + sSourceServerDBName + "phdGrp.StartEnd GrpStEnd " +
                        "Inner Join PhdMerge.TempMergeCase_GraphId TmpCasGrpID ON GrpStEnd.GraphId = TmpCasGrpID.GraphIdSrc " +
                        "Order By GraphStartEndId,GraphId";
                    dtGrpStEnd = phdAdo.LoadDataTable(strSql, "phdGrp.StartEnd");

                    iCntr = 0;
                    // Starts at -1, so the first queued start/end row gets -1.
                    iMaxCntr = -1;
                    if (dtGrpStEnd.Rows.Count > 0)
                    {
                        foreach (DataRow drInfo in dtGrpStEnd.Rows)
                        {
                            // The source GraphStartEndId is read, but the queued row uses the
                            // placeholder.
                            sGraphStartEndId = dtGrpStEnd.Rows[iCntr][0].ToString().TrimEnd();
                            sGraphId = dtGrpStEnd.Rows[iCntr][1].ToString().TrimEnd();
                            sGraphStartOrEnd = dtGrpStEnd.Rows[iCntr][2].ToString().TrimEnd();
                            sGraphStartEndRule = dtGrpStEnd.Rows[iCntr][3].ToString().TrimEnd();
                            sGraphRuleOffset = dtGrpStEnd.Rows[iCntr][4].ToString().TrimEnd();

                            if (string.Equals(sNeworExisting, "New") == true)
                            {
                                // Matches on GraphId alone. Example: a graph with a start row and
                                // an end row in the source and none in the target gets both
                                // queued, because the check does not see queued rows. If the
                                // target already had either row, both are skipped.
                                strSql = "SELECT GraphStartEndId FROM phdGrp.StartEnd where GraphId = " + SqlLiteral(sGraphId);
                                if (!String.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql)))
                                {
                                    //No need to add the record. Please skip it. 
                                    iCntr++;
                                    // The manual iCntr advance before continue keeps row indexing
                                    // in step; the placeholder counter stays where it is.
                                    continue;
                                }
                            }

                            if (string.Equals(sNeworExisting, "Existing") == true)
                            {
                                // Existing pass example: the two rows of one graph each trigger a
                                // delete of that graph's target rows. The second delete finds
                                // nothing, and both rows are queued, so the graph ends up with
                                // exactly the source's rows.
                                strSql = "Delete phdGrp.StartEnd where GraphId = " + SqlLiteral(sGraphId);
                                phdAdo.ExecuteNonQuery(strSql);
                            }
                            dtGrpStartEnd.Rows.Add(iMaxCntr, sGraphId, sGraphStartOrEnd,
                                    sGraphStartEndRule, sGraphRuleOffset);
                            iMaxCntr--;
                            iCntr++;
                        }
                    }
                    if (dtGrpStartEnd.Rows.Count > 0)
                    {
                        // Queued rows are written only after all deletes, in one bulk call.
                        phdAdo.bulkInsert("phdGrp.StartEnd", dtGrpStartEnd, false);
                    }
                }
                // The message is set even when the map table was absent.
                MergeCls.sMsg_CaseMerge = "Case Graph StartEnd Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphStartEndMethod()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphStartEndMethod().", ex);
            }
        }
        #endregion 

        #region AddUpdate_CaseGraphTitleMethod
        /// <summary>
        /// Checks the graph map, loads it into a local array, and dispatches. The worker loads its
        /// own copy of the same map.
        /// </summary>
        public bool AddUpdate_CaseGraphTitle(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);
                
                if (iIsExists > 0)
                {
                    strSql = "SELECT Distinct GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded FROM PhdMerge.TempMergeCase_GraphId ";
                    string[,] arrD = MergeCorporateDataCls.Load2DArr_FromSQLQuery(strSql, phdAdo, "PhdMerge.TempMergeCase_GraphId");

                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphTitleMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphTitleMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitle()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphTitle().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.Title rows for mapped graphs and builds
        /// PhdMerge.TempMergeCase_GraphTitleId, which the title-line step reads, so this step must
        /// run before it. The first loop queues copies, applying the new-pass check or the
        /// existing-pass delete, and bulk inserts them. Map rows that point at titles now present
        /// are then removed. A second loop over all source titles finds each copy in the target by
        /// its attributes and records the source id, the found target id and the pass flag.
        /// </summary>
        public static bool AddUpdate_CaseGraphTitleMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            int iCntr, iMaxCntr;
            string strSql = "";
            string sGraphIdSrcList, sGraphIdTrgList;
            sGraphIdSrcList = sGraphIdTrgList = "";
            List<string> arrGTitleId = new List<string>();

            try
            {
                MergeCls.sMsg_CaseMerge = "";

                DataTable dtGrpTitle = new DataTable();

                // GraphId is a string column here, unlike the Int32 GraphId in the scenario and
                // start/end tables.
                dtGrpTitle.Columns.Add("GraphTitleId", typeof(Int32));
                dtGrpTitle.Columns.Add("GraphId", typeof(string));
                dtGrpTitle.Columns.Add("TitlesConfig", typeof(string));
                dtGrpTitle.Columns.Add("TitleType", typeof(string));
                dtGrpTitle.Columns.Add("TitlesTopFreeText", typeof(string));
                dtGrpTitle.Columns.Add("TitlesBottomFreeText", typeof(string));
                dtGrpTitle.Columns.Add("FontFamily", typeof(string));
                dtGrpTitle.Columns.Add("FonstSize", typeof(string));
                dtGrpTitle.Columns.Add("FontColor", typeof(string));

                string sGraphTitleId = "";
                string sGraphId = sGraphTitleId;
                string sTitlesConfig = sGraphTitleId;
                string sTitleType = sGraphTitleId;
                string sTitlesTopFreeText = sGraphTitleId;
                string sTitlesBottomFreeText = sGraphTitleId;
                string sFontFamily = sGraphTitleId;
                string sFonstSize = sGraphTitleId;
                string sFontColor = sGraphTitleId;
                     
                MergeCls.sMsg_CaseMerge = "";
                iMaxCntr = 0;
                iCntr = 0;
                DataTable dtGrpTitle1 = new DataTable();
                
                // Called with the title map's name, the base table phdGrp.Title and its key
                // column, and the three map column names that the inserts below fill.
                MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdo, "TempMergeCase_GraphTitleId", "phdGrp.Title", "GraphTitleId",
                    "GraphTitleIdSrc", "GraphTitleIdTrg", "IsNewGraphTitleIdAdded");

                strSql = "SELECT Distinct GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded FROM PhdMerge.TempMergeCase_GraphId";
                // The graph map as a string array, used in the second loop.
                string[,] arrD = MergeCorporateDataCls.Load2DArr_FromSQLQuery(strSql, phdAdo, "PhdMerge.TempMergeCase_GraphId");

                sGraphIdSrcList = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrD, 1);
                sGraphIdSrcList = "0," + sGraphIdSrcList;

                // Joins every graph-map row without a flag filter. Column 1 is the target graph
                // id, and ORDER BY GraphTitleId sets the queue order.
                strSql = "SELECT GraphTitleId,TmpCasGrpID.GraphIdTrg,TitlesConfig,TitleType,TitlesTopFreeText,TitlesBottomFreeText,FontFamily,FonstSize,FontColor " +
                    "FROM " + sSourceServerDBName + "phdGrp.Title GrpTitle " +
                    "Inner Join PhdMerge.TempMergeCase_GraphId TmpCasGrpID ON GrpTitle.GraphId = TmpCasGrpID.GraphIdSrc " +
                    "Order By GraphTitleId,GraphId";

                // Runs on the target connection; the source title table is reached through the
                // prefix.
                dtGrpTitle1 = phdAdo.LoadDataTable(strSql, "phdGrp.Title");

                iCntr = 0;
                // Starts at -1, so the first queued title gets -1.
                iMaxCntr = -1;

                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded;
                sGfxIdSrc = sGfxIdTrg = sIsNewAdded = "";
                if (dtGrpTitle1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpTitle1.Rows)
                    {
                        // The source title id is not used in the queued row, which gets the
                        // placeholder. The second loop reads it again as the map's source id.
                        sGraphTitleId = dtGrpTitle1.Rows[iCntr][0].ToString().TrimEnd();
                        sGraphId = dtGrpTitle1.Rows[iCntr][1].ToString().TrimEnd();
                        sTitlesConfig = dtGrpTitle1.Rows[iCntr][2].ToString().TrimEnd();
                        sTitleType = dtGrpTitle1.Rows[iCntr][3].ToString().TrimEnd();
                        sTitlesTopFreeText = dtGrpTitle1.Rows[iCntr][4].ToString().TrimEnd();
                        sTitlesBottomFreeText = dtGrpTitle1.Rows[iCntr][5].ToString().TrimEnd();
                        sFontFamily = dtGrpTitle1.Rows[iCntr][6].ToString().TrimEnd();
                        sFonstSize = dtGrpTitle1.Rows[iCntr][7].ToString().TrimEnd();
                        sFontColor = dtGrpTitle1.Rows[iCntr][8].ToString().TrimEnd();

                        if (string.Equals(sNeworExisting, "New") == true)
                        {
                            strSql = "SELECT GraphTitleId FROM phdGrp.Title where GraphId = " + SqlLiteral(sGraphId);
                            // In the new pass, the first source title whose target graph already
                            // has a title ends the loop with break. Titles before it are queued;
                            // titles after it in GraphTitleId order are not.
                            if (!String.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql)))
                            {
                                //No need to add the record. Please skip it.
                                break;
                            }
                        }

                        if (string.Equals(sNeworExisting, "Existing") == true)
                        {
                            // Existing pass: removes all titles of the target graph before
                            // queuing. As in the other steps, the delete runs now and the insert
                            // after the loop.
                            strSql = "Delete phdGrp.Title where GraphId = " + SqlLiteral(sGraphId);
                            phdAdo.ExecuteNonQuery(strSql);
                        }
                        // Queued rows carry placeholders -1, -2, and so on. The ids the target
                        // actually holds are found again in the second loop by attribute lookup.
                        dtGrpTitle.Rows.Add(iMaxCntr, sGraphId, sTitlesConfig,
                            sTitleType, sTitlesTopFreeText, sTitlesBottomFreeText, sFontFamily,
                            sFonstSize, sFontColor);
                        iMaxCntr--;
                        iCntr++;
                    }
                }
                if (dtGrpTitle.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.Title", dtGrpTitle, false);
                }

                // Removes map rows whose GraphTitleIdTrg equals the id of a title now in
                // phdGrp.Title. This happens before the second loop writes this run's rows.
                strSql = "Delete TmpGrpTtlId From PhdMerge.TempMergeCase_GraphTitleId TmpGrpTtlId Inner Join PhdGrp.Title GrpTitle ON GrpTitle.GraphTitleId = TmpGrpTtlId.GraphTitleIdTrg";
                phdAdo.ExecuteNonQuery(strSql);

                // The second loop covers every source row, including any not queued in the first
                // loop.
                iCntr = 0;
                if (dtGrpTitle1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpTitle1.Rows)
                    {
                        sGraphTitleId = dtGrpTitle1.Rows[iCntr][0].ToString().TrimEnd();
                        sGraphId = dtGrpTitle1.Rows[iCntr][1].ToString().TrimEnd();
                        // A target graph id of 0 is kept as 0. Any other value is passed with the
                        // graph map to GetStr_SearchedValFrom2DArr.
                        if (string.Equals(sGraphId, "0") == true)
                        {
                            sGraphId = "0";
                        }
                        else
                        {
                            sGraphId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sGraphId, arrD);
                        }
                        sTitlesConfig = dtGrpTitle1.Rows[iCntr][2].ToString().TrimEnd();
                        sTitleType = dtGrpTitle1.Rows[iCntr][3].ToString().TrimEnd();
                        sFontFamily = dtGrpTitle1.Rows[iCntr][6].ToString().TrimEnd();
                        // FontFamily is quoted by hand as a plain '...' literal, so it is always
                        // compared as text, even when it looks like a number.
                        sFontFamily = "'" + sFontFamily.Replace("'", "''") + "'";
                        sFonstSize = dtGrpTitle1.Rows[iCntr][7].ToString().TrimEnd();
                        sFontColor = dtGrpTitle1.Rows[iCntr][8].ToString().TrimEnd();

                        // The target title is matched on graph, config, type, font family, size
                        // and colour; the free-text fields are not part of the match. If none
                        // match, the empty or null result becomes NULL through SqlLiteral in the
                        // map row.
                        strSql = "SELECT GraphTitleId FROM phdGrp.Title where GraphId = " + SqlLiteral(sGraphId) +
                            " AND TitlesConfig = " + SqlLiteral(sTitlesConfig) + " AND TitleType = " + SqlLiteral(sTitleType) +
                            " AND FontFamily = " + sFontFamily + " AND FonstSize   = " + SqlLiteral(sFonstSize) + " AND FontColor = " + SqlLiteral(sFontColor);
                        string sGraphTitleIdTrg = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                        // Flag 1 in the new pass and 0 otherwise, as in the graph map.
                        if (string.Equals(sNeworExisting, "New") == true)
                        {
                            strSql = "Insert into PhdMerge.TempMergeCase_GraphTitleId(GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded) Values(" +
                                SqlLiteral(sGraphTitleId) + "," + SqlLiteral(sGraphTitleIdTrg) + ",1)";
                        }
                        else
                        {
                            strSql = "Insert into PhdMerge.TempMergeCase_GraphTitleId(GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded) Values(" +
                                SqlLiteral(sGraphTitleId) + "," + SqlLiteral(sGraphTitleIdTrg) + ",0)";
                        }
                        // A map row is written for every source title, whether or not a target
                        // match was found.
                        phdAdo.ExecuteNonQuery(strSql);
                        iCntr++;
                    }
                }
                // The message is set after both loops, even when no source titles were found.
                MergeCls.sMsg_CaseMerge = "Case Graph Title Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleMethod()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphTitleMethod().", ex);
            }
        }
        #endregion 

        #region AddUpdate_CaseGraphTitleLinesMethod
        /// <summary>
        /// Runs only when the title map exists, so the title step must have run earlier. It loads
        /// that map locally and dispatches.
        /// </summary>
        public bool AddUpdate_CaseGraphTitleLines(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel,
            string sSourceServerDBName, string sSourceScenarioIds)
        {
            string strSql = "";
            string sGraphIdSrcList = "";
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                // A missing title map makes object_id return NULL, the count 0, and the copy is
                // skipped with a true result.
                strSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMergeCase_GraphTitleId')";
                int iIsExists = phdAdo.ExecuterScalar<int>(strSql);
                string sGraphIdSrc, sGraphIdTrg, sIsNewAdded;
                sGraphIdSrc = sGraphIdTrg = sIsNewAdded = "";

                if (iIsExists > 0)
                {
                    strSql = "SELECT Distinct GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded FROM PhdMerge.TempMergeCase_GraphTitleId";
                    string[,] arrD = MergeCorporateDataCls.Load2DArr_FromSQLQuery(strSql, phdAdo, "PhdMerge.TempMergeCase_GraphId");
                
                    if (string.Equals(sSelValNewExist, "New") == true)
                        AddUpdate_CaseGraphTitleLinesMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    if (string.Equals(sSelValNewExist, "Existing") == true)
                        AddUpdate_CaseGraphTitleLinesMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleLines()." + ex.ToString();
                throw new Exception("Error in AddUpdate_CaseGraphTitleLines().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.GraphTemplateTitleLines rows for titles in the title map. Source lines are
        /// chosen by GraphTitleId from a list built out of the map and read through the source
        /// connection. Each line is re-pointed to a title id through the same map, and its
        /// CorpIdCodeId is re-pointed by label. Lines are identified by title, location and order:
        /// the new pass skips ones that already exist, and the existing pass deletes and requeues
        /// them. Queued rows get negative placeholder ids and are bulk inserted through the target
        /// connection.
        /// </summary>
        public static bool AddUpdate_CaseGraphTitleLinesMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            int iCntr, iMaxCntr;
            string strSql = "";
            string sGraphTitleId= "";
            string sGraphIdSrcList = sGraphTitleId;
            string sGraphIdTrgList = sGraphTitleId;

            List<string> arrGTitleLinesId = new List<string>();

            try
            {
                MergeCls.sMsg_CaseMerge = "";

                DataTable dtGrpTitleLines = new DataTable();

                // GraphTitleLinesId and GraphTitleId are Int32, so the looked-up title id must
                // convert to a whole number when the row is added.
                dtGrpTitleLines.Columns.Add("GraphTitleLinesId", typeof(Int32));
                dtGrpTitleLines.Columns.Add("GraphTitleId", typeof(Int32));
                dtGrpTitleLines.Columns.Add("TitlesLocation", typeof(string));
                dtGrpTitleLines.Columns.Add("TitleOrder", typeof(string));
                dtGrpTitleLines.Columns.Add("TitleLabelFlag", typeof(string));
                dtGrpTitleLines.Columns.Add("CorpIdCodeId", typeof(string));
                dtGrpTitleLines.Columns.Add("TitleId", typeof(string));
                dtGrpTitleLines.Columns.Add("TitleCategory", typeof(string));
              
                string sGraphTitleLinesId = "";
                string sTitleLocation = sGraphTitleLinesId;
                string sTitleOrder = sGraphTitleLinesId;
                string sTitleLabelFlag = sGraphTitleLinesId;
                string sIdCodeLevel = sGraphTitleLinesId;
                string sCorpIdCodeId = sGraphTitleLinesId;
                string sTitleId = sGraphTitleLinesId;
                string sTitleCategory = sGraphTitleLinesId;
                
                MergeCls.sMsg_CaseMerge = "";
                strSql = "SELECT Distinct GraphTitleIdSrc, GraphTitleIdTrg, IsNewGraphTitleIdAdded FROM PhdMerge.TempMergeCase_GraphTitleId";
                // The title map (source title id, target title id, flag) as a string array. It
                // supplies both the IN list and the id lookups below.
                string[,] arrD = MergeCorporateDataCls.Load2DArr_FromSQLQuery(strSql, phdAdo, "PhdMerge.TempMergeCase_GraphTitleId");

                iCntr = 0;
                DataTable dtGrpTitle1 = new DataTable();

                // Takes column 1 of the title map as a comma list for the IN clause below.
                sGraphIdSrcList = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrD, 1);

                // Each list item goes through SqlLiteral, so numeric ids stay bare and anything
                // else is quoted. Example: "7,9" becomes IN (7,9). An empty list splits into one
                // empty item and becomes IN (NULL), which matches no rows, so nothing is copied.
                strSql = "SELECT GraphTitleLinesId, GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, " +
                    "CorpIdCodeId, TitleId, TitleCategory  FROM " + sSourceServerDBName + "phdGrp.GraphTemplateTitleLines " +
                    "where GraphTitleId in (" + string.Join(",", Array.ConvertAll<string, string>(sGraphIdSrcList.Split(','), SqlLiteral)) + ") Order By GraphTitleId";
                
                // The only query in this class run on phdAdoSource, and it still carries the
                // sSourceServerDBName prefix.
                dtGrpTitle1 = phdAdoSource.LoadDataTable(strSql, "phdGrp.GraphTemplateTitleLines");

                iCntr = 0;
                // Starts at -1, so the first queued line gets -1.
                iMaxCntr = -1;

                string sDataBaseName, sGraphDataBaseName, sCorpDataBaseName;
                sDataBaseName = sGraphDataBaseName = sCorpDataBaseName = "";

                string sGfxIdSrc, sGfxIdTrg, sIsNewAdded;
                sGfxIdSrc = sGfxIdTrg = sIsNewAdded = "";

                if (dtGrpTitle1.Rows.Count > 0)
                {
                    foreach (DataRow drInfo in dtGrpTitle1.Rows)
                    {
                        // The source line id is read, but the queued row uses the placeholder.
                        sGraphTitleLinesId = dtGrpTitle1.Rows[iCntr][0].ToString().TrimEnd();
                        sGraphTitleId = dtGrpTitle1.Rows[iCntr][1].ToString().TrimEnd();
                        // Column 1, the title id, is replaced with the result of looking it up in
                        // the title map.
                        sGraphTitleId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sGraphTitleId, arrD);
                        sTitleLocation = dtGrpTitle1.Rows[iCntr][2].ToString().TrimEnd();
                        sTitleOrder = dtGrpTitle1.Rows[iCntr][3].ToString().TrimEnd();
                        sTitleLabelFlag = dtGrpTitle1.Rows[iCntr][4].ToString().TrimEnd();

                        // Column 5 is the source CorpIdCodeId, held under the name sIdCodeLevel.
                        sIdCodeLevel = dtGrpTitle1.Rows[iCntr][5].ToString().TrimEnd();
                        // A CorpIdCodeId of 0 is kept as 0. Any other source id becomes its source
                        // label and then the id of the target Corp.IdCodes row with that label.
                        // Both lookups run on the target connection, reaching the source table
                        // through the prefix.
                        if (string.Equals(sIdCodeLevel, "0") == false)
                        {
                            strSql = "SELECT Label FROM " + sSourceServerDBName + "Corp.IdCodes where CorpIdCodeId = " + SqlLiteral(sIdCodeLevel);
                            string _str = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                            // The label is trimmed, has its quotes doubled, and is wrapped as
                            // N'...' before the exact-match lookup.
                            _str = "N'" + _str.TrimEnd().Replace("'", "''") + "'";
                            strSql = "SELECT CorpIdCodeId FROM Corp.IdCodes where Label = " + _str;
                            sCorpIdCodeId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql);
                        }
                        else
                        {
                            sCorpIdCodeId = "0";
                        }
                        // TitleId and TitleCategory are copied unchanged.
                        sTitleId = dtGrpTitle1.Rows[iCntr][6].ToString().TrimEnd();
                        sTitleCategory = dtGrpTitle1.Rows[iCntr][7].ToString().TrimEnd();

                        if (string.Equals(sNeworExisting, "New") == true)
                        {
                            // New-pass check on title, location and order. Like the other steps,
                            // it does not see rows queued in this call.
                            strSql = "SELECT GraphTitleLinesId FROM phdGrp.GraphTemplateTitleLines where  GraphTitleId = " + SqlLiteral(sGraphTitleId) +
                                " AND  TitleLocation = " + SqlLiteral(sTitleLocation) + " AND  TitleOrder = " + SqlLiteral(sTitleOrder);
                            if (!String.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, strSql)))
                            {
                                //No need to add the record. Please skip it.
                                iCntr++;
                                // The manual iCntr advance keeps row indexing in step; the
                                // placeholder counter is not advanced for a skipped line.
                                continue;
                            }
                        }

                        if (string.Equals(sNeworExisting, "Existing") == true)
                        {
                            // Existing pass: deletes the target line with the same title, location
                            // and order before the copy is queued; the insert happens after the
                            // loop.
                            strSql = "Delete phdGrp.GraphTemplateTitleLines where GraphTitleId = " + SqlLiteral(sGraphTitleId) +
                                " AND  TitleLocation = " + SqlLiteral(sTitleLocation) + " AND  TitleOrder = " + SqlLiteral(sTitleOrder);
                            phdAdo.ExecuteNonQuery(strSql);
                        }
                        // TitleLocation is stored in the column named TitlesLocation. Placeholders
                        // run -1, -2, and so on over queued rows only.
                        dtGrpTitleLines.Rows.Add(iMaxCntr, sGraphTitleId, sTitleLocation, sTitleOrder,
                                sTitleLabelFlag, sCorpIdCodeId, sTitleId, sTitleCategory);
                        iMaxCntr--;
                        iCntr++;
                    }
                }
                if (dtGrpTitleLines.Rows.Count > 0)
                {
                    // Written through the target connection, although the lines were read through
                    // the source connection.
                    phdAdo.bulkInsert("phdGrp.GraphTemplateTitleLines", dtGrpTitleLines, false);
                }
                MergeCls.sMsg_CaseMerge = "Case Graph Title Lines Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitleLinesMethod()." + ex.ToString();
                // Wraps and re-throws so the wrapper, and then its caller, can record the failure.
                throw new Exception("Error in AddUpdate_CaseGraphTitleLinesMethod().", ex);
            }
        }

        #endregion 

    }
}
