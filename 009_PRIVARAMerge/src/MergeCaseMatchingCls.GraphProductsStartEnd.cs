/*
 * Copies the graph settings of merged cases from a source database into the target database: the
 * scenario rows, plot products, start/end rules and reference lines, plus a dispatch into title
 * copying. Case and graph ids are translated through the mapping tables
 * PhdMerge.TempMerge_CaseSrcTrgId and PhdMerge.TempMerge_CaseGraphId, which must already be filled
 * before any of these methods run. The row-by-row methods read source rows through the target
 * connection, using sSourceServerDBName as a prefix. Each row is remapped and queued in an
 * in-memory DataTable, and the queued rows are bulk-inserted once at the end. In "Existing" mode
 * the matching target rows are deleted first; in "New" mode rows that already exist are skipped.
 * Every method reports through the shared MergeCls.sMsg_CaseMerge and rethrows failures wrapped in
 * a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {

        /// <summary>
        /// Copies phdGrp.Scenario rows for every mapped case in one source scenario into the target
        /// scenario sTRGScenarioId. Each source row gets its graph id remapped through the graph
        /// map and its qualifier id translated by matching the qualifier label. In "Existing" mode
        /// the target row with the same case, graph, scenario and qualifier is deleted first. The
        /// remapped rows are then queued and bulk-inserted. sSourceScenarioIds is spliced after "="
        /// in the SQL, so it must hold a single id.
        /// </summary>
        public static bool AddUpdate_CaseGraphScenarioMethod(IPhdAdo phdAdoSource,IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting, string sSourceScenarioIds, string sTRGScenarioId)
        {
            try
            {

                MergeCls.sMsg_CaseMerge = "";

                int isrccnt, itrgcnt, itempid;
                string sSQLstr = "";
                string sGraphScenarioId, sCaseCaseId_new, sGraphId_new, sCorpScenarioId, sCorpQualifierId, sFinalQualifierId, sIsBaseCaseProjection;
                string[,] arrGraphIdSrcTrg;



                // Column order here must match the target phdGrp.Scenario layout used by
                // bulkInsert. String values added to the Int32 columns are converted by the
                // DataTable on Rows.Add, so "42" becomes 42, and a value that cannot convert makes
                // Rows.Add throw.
                System.Data.DataTable dtInsert1_CaseGraphScenario = new System.Data.DataTable();
                dtInsert1_CaseGraphScenario.Columns.Add("GraphScenarioId", typeof(System.Int32));
                dtInsert1_CaseGraphScenario.Columns.Add("CaseCaseId", typeof(System.Int32));
                dtInsert1_CaseGraphScenario.Columns.Add("GraphId", typeof(System.Int32));
                dtInsert1_CaseGraphScenario.Columns.Add("CorpScenarioId", typeof(System.String));
                dtInsert1_CaseGraphScenario.Columns.Add("CorpQualifierId", typeof(System.String));
                dtInsert1_CaseGraphScenario.Columns.Add("IsBaseCaseProjection", typeof(System.String));

                sGraphScenarioId = sCaseCaseId_new = sGraphId_new = sCorpScenarioId = sCorpQualifierId = sFinalQualifierId = sIsBaseCaseProjection = "";
                MergeCls.sMsg_CaseMerge = "";

                itrgcnt = 0;
                DataTable dtTemp = new DataTable();

                sSQLstr = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId WHERE CaseCaseIdSrc <> 0";
                phdAdo.LoadDataTable(sSQLstr, "PhdMerge.TempMerge_CaseSrcTrgId");

                MergeCls.sMsg_CaseMerge = "";

                itrgcnt = 0;
                sSQLstr = "SELECT Distinct GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded FROM PhdMerge.TempMerge_CaseGraphId ";
                // Source-to-target graph id pairs held in memory so each scenario row can be
                // remapped below without another query per row.
                arrGraphIdSrcTrg = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQLstr, phdAdo, "PhdMerge.TempMerge_CaseGraphId");

                DataTable dtSrc = new DataTable();

                // sSourceServerDBName is placed directly in front of the schema name, so it must
                // be empty or end with its own separator. The temp map is qualified with the
                // target database name because the query may span two databases. The row loop
                // reads the columns by position: 0 target case id, 3 source graph id, 4 scenario,
                // 5 qualifier, 6 base-case flag. Reordering this SELECT therefore shifts every
                // value read below.
                sSQLstr = "SELECT  t.CaseCaseIdTrg,  GraphScenarioId, CaseCaseId, GraphId, CorpScenarioId, CorpQualifierId, IsBaseCaseProjection FROM " + sSourceServerDBName + "phdGrp.Scenario gs INNER JOIN " + phdAdo.getConnection().Database + ".PhdMerge.TempMerge_CaseSrcTrgId t ON gs.CaseCaseId = t.CaseCaseIdSrc where CorpScenarioId = " + sSourceScenarioIds + " Order By GraphScenarioId, GraphId";
                dtSrc = phdAdo.LoadDataTable(sSQLstr, "phdGrp.Scenario");


                // isrccnt indexes dtSrc.Rows in step with the foreach. itempid hands out the
                // placeholder keys -1, -2, -3 and so on for the identity column.
                isrccnt = 0;
                itempid = -1;

                if (dtSrc.Rows.Count > 0)
                {
                    // Rows are read through dtSrc.Rows[isrccnt] rather than dr1. isrccnt must
                    // therefore be advanced on every path through the loop body, or later reads
                    // would pick up the wrong row.
                    foreach (DataRow dr1 in dtSrc.Rows)
                    {
                        sCaseCaseId_new = dtSrc.Rows[isrccnt][0].ToString().TrimEnd();
                        sGraphId_new = dtSrc.Rows[isrccnt][2].ToString().TrimEnd();
                        // Looks up the source graph id (column 3) in the graph map to get the
                        // target graph id. If the lookup yields null or empty, the check below
                        // skips the row.
                        sGraphId_new = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dtSrc.Rows[isrccnt][3].ToString().TrimEnd(), arrGraphIdSrcTrg);
                        sCorpScenarioId = dtSrc.Rows[isrccnt][4].ToString().TrimEnd();
                        sCorpQualifierId = dtSrc.Rows[isrccnt][5].ToString().TrimEnd();
                        // Qualifier ids differ between the databases, so the source id is first
                        // turned into its label. That label is then looked up in the target
                        // Corp.Qualifier table.
                        sSQLstr = $"Select Label from {sSourceServerDBName}Corp.Qualifier where CorpQualifierId  = {sCorpQualifierId}";
                        string slabel = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLstr);
                        // The label is wrapped as a Unicode SQL literal, with embedded quotes
                        // doubled. For example, Low'Case becomes N'Low''Case', which keeps the
                        // following WHERE clause well formed.
                        slabel = "N'" + slabel.TrimEnd().Replace("'", "''") + "'";
                        sSQLstr = "Select CorpQualifierId from Corp.Qualifier where Label = " + slabel.TrimEnd();
                        sFinalQualifierId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLstr);
                        // When no target qualifier carries the same label, the row is stored with
                        // qualifier id 0 instead of failing.
                        if (string.IsNullOrEmpty(sFinalQualifierId))
                        {
                            sFinalQualifierId = "0";
                        }
                        sIsBaseCaseProjection = dtSrc.Rows[isrccnt][6].ToString().TrimEnd();

                        if (!string.IsNullOrEmpty(sGraphId_new))
                        {
                            // Only the exact, case-sensitive text "Existing" triggers the delete;
                            // any other value just inserts.
                            if (sNeworExisting == "Existing")
                            {
                                // Clears the target row with the same key before re-adding it, so
                                // rerunning a merge does not leave two copies. The delete runs
                                // immediately, but the insert waits for the bulk insert at the
                                // end, so an exception in between leaves the row deleted.
                                sSQLstr = "Delete phdGrp.Scenario where CaseCaseId = " + sCaseCaseId_new + " AND GraphId = " + sGraphId_new + " AND CorpScenarioId = " + sTRGScenarioId + " AND CorpQualifierId = " + sFinalQualifierId + "";
                                phdAdo.ExecuteNonQuery(sSQLstr);
                            }


                            dtInsert1_CaseGraphScenario.Rows.Add(new object[] {
                                        itempid,               // GraphScenarioId - autoincrement
                                        sCaseCaseId_new,    // CaseCaseId
                                        sGraphId_new,       // GraphId
                                        sTRGScenarioId,     // CorpScenarioId
                                        sFinalQualifierId,     // CorpQualifierId
                                        sIsBaseCaseProjection   // IsBaseCaseProjection
                            });
                        }

                        // Both counters move even for skipped rows, so the placeholder keys are
                        // not contiguous. If rows 1 and 3 are queued, they get -1 and -3.
                        itempid -= 1;
                        isrccnt += 1;
                    }
                }
                // The bulk insert is skipped when nothing was queued, for example when the source
                // scenario has no rows for the mapped cases.
                if (dtInsert1_CaseGraphScenario.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.Scenario", dtInsert1_CaseGraphScenario, false);
                }

                // Success text left in the shared message for the caller to read.
                MergeCls.sMsg_CaseMerge = "Case Graph Scenario Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphScenarioMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphScenarioMethod().", ex);
            }
        }

        /// <summary>
        /// Runs the product copy only when the graph map temp table exists. If it is missing,
        /// nothing is copied and true is still returned. sSelValNewExist must be exactly "New" or
        /// "Existing"; any other value copies nothing.
        /// </summary>
        public bool AddUpdate_CaseGraphProduct(IPhdAdo phdAdoSource,IPhdAdo phdAdo,string sSelValNewExist,string sLabel,string sSourceServerDBName,string sSourceScenarioIds)
        {
            string sSQLstr = "";

            try
            {
                MergeCls.sMsg_CaseMerge = "";

                // sysobjects returns one row per object with that id, so a count above 0 means the
                // temp table exists. object_id yields NULL for a missing table, which gives a
                // count of 0.
                sSQLstr = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphId')";
                if (phdAdo.ExecuterScalar<int>(sSQLstr, CommandType.Text) > 0)
                {
                    if (sSelValNewExist == "New")
                    {

                        AddUpdate_CaseGraphProductMethod(phdAdoSource, phdAdo,  sSourceServerDBName,"New");
                    }
                    if (sSelValNewExist == "Existing")
                    {

                        AddUpdate_CaseGraphProductMethod(phdAdoSource, phdAdo,  sSourceServerDBName,"Existing");

                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphProduct()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphProduct().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.Product rows (plot settings per graph) from source graphs to their mapped
        /// target graphs. "New" mode takes only graphs flagged as newly added and skips any product
        /// whose graph id and ProductOrder already exist in the target. "Existing" mode takes the
        /// graphs that were already present, deletes the target product with the same graph id and
        /// ProductOrder, and re-adds it. Flag columns are normalised to "1" or "0", and YPhase is
        /// translated through the corporate product map.
        /// </summary>
        public static bool AddUpdate_CaseGraphProductMethod(IPhdAdo phdAdoSource,IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {

            int isrccnt, itrgcnt, itempid;
            string sSQLstr = "";

            try
            {
                MergeCls.sMsg_CaseMerge = "";
                string sGraphProductId, sGraphId_new, sGraphTemplateProductId, sGraphViewProductId, sProductOrder, sShowLabel, sGraphHistory, sGraphForcast, sGraphEndLabel, sPlotMethod, sYPhase;
                string sZoneId, sAutoScale, sYAttrib, sMinY, sMaxY, sPlotDaily, sProdType, sPlotCum, sCorpStreamId, sStreamInterest, sNormalizeId, sTitlePosition, sCorpStreamCategoryId;

                
                // Column order must match the target phdGrp.Product layout. The Int32 columns
                // receive the "1" and "0" strings produced below, and the DataTable converts them
                // on Rows.Add.
                System.Data.DataTable dtInsert3_CaseGraphProduct = new System.Data.DataTable();
                dtInsert3_CaseGraphProduct.Columns.Add("GraphId", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphProductId", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphTemplateProductId", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphViewProductId", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("ProductOrder", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("ShowLabel", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphHistory", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphForcast", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("GraphEndLabel", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("PlotMethod", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("YPhase", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("ZoneId", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("AutoScale", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("YAttrib", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("MinY", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("MaxY", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("PlotDaily", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("ProdType", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("PlotCum", typeof(System.Int32));
                dtInsert3_CaseGraphProduct.Columns.Add("CorpStreamId", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("StreamInterest", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("NormalizeId", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("TitlePosition", typeof(System.String));
                dtInsert3_CaseGraphProduct.Columns.Add("CorpStreamCategoryId", typeof(System.String));



                sGraphProductId = sGraphId_new = sGraphTemplateProductId= sGraphViewProductId= sProductOrder= sShowLabel= sGraphHistory= sGraphForcast= sGraphEndLabel= sPlotMethod= sYPhase = "";
                sZoneId= sAutoScale= sYAttrib= sMinY= sMaxY= sPlotDaily= sProdType= sPlotCum= sCorpStreamId= sStreamInterest= sNormalizeId= sTitlePosition= sCorpStreamCategoryId= "";

                MergeCls.sMsg_CaseMerge = "";

                itrgcnt = 0;
                DataTable dtTemp = new DataTable();

                

                // The two queries differ only in the IsNewGraphIdAdded filter (1 for "New", 0
                // otherwise), so each mode sees only the graphs it is meant to handle. The column
                // positions read in the loop depend on this exact SELECT order.
                if (sNeworExisting == "New")
                {
                    sSQLstr = "SELECT GraphProductId, TmpCasGrpID.GraphIdTrg, GraphTemplateProductId, GraphViewProductId, ProductOrder, ShowLabel, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId FROM " + sSourceServerDBName + "phdGrp.Product GrpProd Inner Join PhdMerge.TempMerge_CaseGraphId TmpCasGrpID ON GrpProd.GraphId = TmpCasGrpID.GraphIdSrc where TmpCasGrpID.IsNewGraphIdAdded = 1 Order By GraphProductId,GraphId";
                }
                else
                {
                    sSQLstr = "SELECT GraphProductId, TmpCasGrpID.GraphIdTrg, GraphTemplateProductId, GraphViewProductId, ProductOrder, ShowLabel, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId FROM " + sSourceServerDBName + "phdGrp.Product GrpProd Inner Join PhdMerge.TempMerge_CaseGraphId TmpCasGrpID ON GrpProd.GraphId = TmpCasGrpID.GraphIdSrc where TmpCasGrpID.IsNewGraphIdAdded = 0 Order By GraphProductId,GraphId";
                }


                DataTable dtSrc = new DataTable();
                dtSrc = phdAdo.LoadDataTable(sSQLstr, "phdGrp.Product");


                isrccnt = 0;
                itempid = -1;

                if (dtSrc.Rows.Count > 0)
                {
                    foreach (DataRow dr1 in dtSrc.Rows)
                    {
                        // Column 0, the source GraphProductId, is not copied: the target row gets
                        // a negative placeholder key instead, and column 1 already holds the
                        // mapped target graph id.
                        sGraphId_new = dtSrc.Rows[isrccnt][1].ToString().TrimEnd();
                        sGraphTemplateProductId = dtSrc.Rows[isrccnt][2].ToString().TrimEnd();
                        sGraphViewProductId = dtSrc.Rows[isrccnt][3].ToString().TrimEnd();
                        sProductOrder = dtSrc.Rows[isrccnt][4].ToString().TrimEnd();
                        sShowLabel = dtSrc.Rows[isrccnt][5].ToString().TrimEnd();
                        // A bit column arrives through ToString as "True" or "False". Lower-casing
                        // and comparing gives "1" only for true. Anything else, including NULL
                        // (which ToString renders as an empty string), becomes "0". The same rule
                        // is applied to the other flag columns below.
                        if (sShowLabel.ToLower() == "true")
                        {
                            sShowLabel = "1";
                        }
                        else
                        {
                            sShowLabel = "0";
                        }
                        sGraphHistory = dtSrc.Rows[isrccnt][6].ToString().TrimEnd();
                        if (sGraphHistory.ToLower() == "true")
                        {
                            sGraphHistory = "1";
                        }
                        else
                        {
                            sGraphHistory = "0";
                        }
                        sGraphForcast = dtSrc.Rows[isrccnt][7].ToString().TrimEnd();
                        if (sGraphForcast.ToLower() == "true")
                        {
                            sGraphForcast = "1";
                        }
                        else
                        {
                            sGraphForcast = "0";
                        }
                        sGraphEndLabel = dtSrc.Rows[isrccnt][8].ToString().TrimEnd();
                        if (sGraphEndLabel.ToLower() == "true")
                        {
                            sGraphEndLabel = "1";
                        }
                        else
                        {
                            sGraphEndLabel = "0";
                        }

                        sPlotMethod = dtSrc.Rows[isrccnt][9].ToString().TrimEnd();
                        sYPhase = dtSrc.Rows[isrccnt][10].ToString().TrimEnd();
                        // YPhase holds a corporate product id from the source. It is replaced by
                        // the mapped target id from PhdMerge.TempMerge_CorpProd, and that mapped
                        // id is what goes into the YPhase column of the queued row.
                        sSQLstr = "Select CorpProdIdTrg from PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sYPhase;
                        int iCorpProdIdTrg = MergeCorporateDataCls.Get_ValueIntfromTable(phdAdo, sSQLstr);
                        sZoneId = dtSrc.Rows[isrccnt][11].ToString().TrimEnd();
                        sAutoScale = dtSrc.Rows[isrccnt][12].ToString().TrimEnd();
                        sYAttrib = dtSrc.Rows[isrccnt][13].ToString().TrimEnd();
                        sMinY = dtSrc.Rows[isrccnt][14].ToString().TrimEnd();
                        sMaxY = dtSrc.Rows[isrccnt][15].ToString().TrimEnd();
                        sPlotDaily = dtSrc.Rows[isrccnt][16].ToString().TrimEnd();
                        if (sPlotDaily.ToLower() == "true")
                        {
                            sPlotDaily = "1";
                        }
                        else
                        {
                            sPlotDaily = "0";
                        }
                        sProdType = dtSrc.Rows[isrccnt][17].ToString().TrimEnd();
                        sPlotCum = dtSrc.Rows[isrccnt][18].ToString().TrimEnd();
                        if (sPlotCum.ToLower() == "true")
                        {
                            sPlotCum = "1";
                        }
                        else
                        {
                            sPlotCum = "0";
                        }
                        sCorpStreamId = dtSrc.Rows[isrccnt][19].ToString().TrimEnd();
                        sStreamInterest = dtSrc.Rows[isrccnt][20].ToString().TrimEnd();
                        sNormalizeId = dtSrc.Rows[isrccnt][21].ToString().TrimEnd();
                        sTitlePosition = dtSrc.Rows[isrccnt][22].ToString().TrimEnd();
                        sCorpStreamCategoryId = dtSrc.Rows[isrccnt][23].ToString().TrimEnd();


                        // The existence check queries the table itself, not rows still waiting in
                        // dtInsert3_CaseGraphProduct. Two source rows with the same graph and
                        // ProductOrder in one run are therefore both queued.
                        if (sNeworExisting == "New")
                        {
                            sSQLstr = "SELECT GraphProductId FROM phdGrp.Product where GraphId = " + sGraphId_new + " and ProductOrder = " + sProductOrder+"";
                            if (!string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLstr)))
                            {
                                // The counters are advanced before continue so that isrccnt stays
                                // aligned with the foreach row.
                                itempid -= 1;
                                isrccnt += 1;
                                continue;
                            }
                            else
                            {
                                dtInsert3_CaseGraphProduct.Rows.Add(new object[] {
                                                    sGraphId_new,
                                                    itempid,   // GraphProductId - autoincrement
                                                    sGraphTemplateProductId,
                                                    sGraphViewProductId,
                                                    sProductOrder,
                                                    sShowLabel,
                                                    sGraphHistory,
                                                    sGraphForcast,
                                                    sGraphEndLabel,
                                                    sPlotMethod,
                                                    iCorpProdIdTrg,
                                                    sZoneId,
                                                    sAutoScale,
                                                    sYAttrib,
                                                    sMinY,
                                                    sMaxY,
                                                    sPlotDaily,   // PlotDaily
                                                    sProdType,
                                                    sPlotCum,      // PlotCum
                                                    sCorpStreamId,
                                                    sStreamInterest,
                                                    sNormalizeId,          // NormalizeId
                                                    sTitlePosition,        // TitlePosition
                                                    sCorpStreamCategoryId  // CorpStreamCategoryId
                                });


                            }
                        }
                        // Deletes run per row while inserts wait for the single bulk insert. A
                        // later source row with the same key therefore cannot delete a row queued
                        // earlier in this run; it only queues another one.
                        if (sNeworExisting == "Existing")
                        {
                            sSQLstr = "Delete phdGrp.Product where GraphId = " + sGraphId_new + " AND ProductOrder = " + sProductOrder + "";
                            phdAdo.ExecuteNonQuery(sSQLstr);

                            dtInsert3_CaseGraphProduct.Rows.Add(new object[] {
                                                    sGraphId_new,
                                                    itempid,   // GraphProductId - autoincrement
                                                    sGraphTemplateProductId,
                                                    sGraphViewProductId,
                                                    sProductOrder,
                                                    sShowLabel,
                                                    sGraphHistory,
                                                    sGraphForcast,
                                                    sGraphEndLabel,
                                                    sPlotMethod,
                                                    iCorpProdIdTrg,
                                                    sZoneId,
                                                    sAutoScale,
                                                    sYAttrib,
                                                    sMinY,
                                                    sMaxY,
                                                    sPlotDaily,   // PlotDaily
                                                    sProdType,
                                                    sPlotCum,      // PlotCum
                                                    sCorpStreamId,
                                                    sStreamInterest,
                                                    sNormalizeId,          // NormalizeId
                                                    sTitlePosition,        // TitlePosition
                                                    sCorpStreamCategoryId  // CorpStreamCategoryId
                            });
                        }


                        // Advances to the next source row and the next placeholder key.
                        itempid -= 1;
                        isrccnt += 1;
                    }
                }
                // Nothing is written when no rows were queued, for example when every "New" row
                // already existed.
                if (dtInsert3_CaseGraphProduct.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.Product", dtInsert3_CaseGraphProduct, false);
                }

                // Success text left in the shared message for the caller.
                MergeCls.sMsg_CaseMerge = "Case Graph Scenario Data Merged.";
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphProductMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphProductMethod().", ex);
            }
        }

        /// <summary>
        /// Runs the start/end copy only when the graph map temp table exists. Otherwise it does
        /// nothing and returns true. The mode string must be exactly "New" or "Existing".
        /// </summary>
        public bool AddUpdate_CaseGraphStartEnd(IPhdAdo phdAdoSource,IPhdAdo phdAdo,string sSelValNewExist,string sLabel,string sSourceServerDBName,string sSourceScenarioIds)
        {
            string sSQLstr = "";

            try
            {
                MergeCls.sMsg_CaseMerge = "";
                sSQLstr = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphId')";
                if (phdAdo.ExecuterScalar<int>(sSQLstr, CommandType.Text) > 0)
                {
                    if (sSelValNewExist == "New")
                    {

                        AddUpdate_CaseGraphStartEndMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    }
                    if (sSelValNewExist == "Existing")
                    {

                        AddUpdate_CaseGraphStartEndMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");

                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphStartEnd()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphStartEnd().", ex);
            }
        }

        /// <summary>
        /// Copies phdGrp.StartEnd rows (start and end rules per graph) from source graphs to their
        /// mapped target graphs. Unlike the product copy, the source query takes all mapped graphs
        /// in both modes. "New" mode skips a graph that already has any start/end row in the
        /// target. "Existing" mode deletes all start/end rows for the graph and re-adds the source
        /// rows.
        /// </summary>
        public static bool AddUpdate_CaseGraphStartEndMethod(IPhdAdo phdAdoSource,IPhdAdo phdAdo, string sSourceServerDBName, string sNeworExisting)
        {
            int isrccnt, itempid;
            string sSQLstr = "";
            List<string> lstLabels = new List<string>();

            try
            {
                MergeCls.sMsg_CaseMerge = "";
                string sGraphStartEndId, sGraphStartOrEnd, sGraphStartEndRule, sGraphRuleOffset, sGraphId_new;


                System.Data.DataTable dtInsert4_CaseGraphStartEnd = new System.Data.DataTable();
                dtInsert4_CaseGraphStartEnd.Columns.Add("GraphStartEndId", typeof(System.Int32));
                dtInsert4_CaseGraphStartEnd.Columns.Add("GraphId", typeof(System.Int32));
                dtInsert4_CaseGraphStartEnd.Columns.Add("GraphStartOrEnd", typeof(System.String));
                dtInsert4_CaseGraphStartEnd.Columns.Add("GraphStartEndRule", typeof(System.String));
                dtInsert4_CaseGraphStartEnd.Columns.Add("GraphRuleOffset", typeof(System.String));


                sGraphStartEndId = sGraphStartOrEnd = sGraphStartEndRule = sGraphRuleOffset = sGraphId_new = "";

                MergeCls.sMsg_CaseMerge = "";
                // The existence of the temp table is checked again here because this static method
                // can be called directly. If the table is missing, no rows are queued, so the
                // insert is skipped but the success message is still set.
                sSQLstr = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphId')";
                if (phdAdo.ExecuterScalar<int>(sSQLstr, CommandType.Text) > 0)
                {

                    DataTable dtSrc = new DataTable();
                    // Columns are read by position: 1 target graph id, 2 start-or-end, 3 rule, 4
                    // offset. Column 0, the source key, is not copied.
                    sSQLstr = "SELECT GraphStartEndId,TmpCasGrpID.GraphIdTrg,GraphStartOrEnd,GraphStartEndRule,GraphRuleOffset FROM " + sSourceServerDBName + "phdGrp.StartEnd GrpStEnd Inner Join PhdMerge.TempMerge_CaseGraphId TmpCasGrpID ON GrpStEnd.GraphId = TmpCasGrpID.GraphIdSrc Order By GraphStartEndId,GraphId";
                    dtSrc = phdAdo.LoadDataTable(sSQLstr, "phdGrp.StartEnd");


                    isrccnt = 0;
                    itempid = -1;

                    if (dtSrc.Rows.Count > 0)
                    {
                        foreach (DataRow dr1 in dtSrc.Rows)
                        {

                            sGraphId_new = dtSrc.Rows[isrccnt][1].ToString().TrimEnd();
                            sGraphStartOrEnd = dtSrc.Rows[isrccnt][2].ToString().TrimEnd();
                            sGraphStartEndRule = dtSrc.Rows[isrccnt][3].ToString().TrimEnd();
                            sGraphRuleOffset = dtSrc.Rows[isrccnt][4].ToString().TrimEnd();

                            if (sNeworExisting == "New")
                            {
                                // The check matches on GraphId alone. If the target graph already
                                // has a start row, the source end row for that graph is skipped
                                // too. It also does not see rows still waiting in the insert
                                // table, so a new graph's start and end rows are both queued.
                                sSQLstr = "SELECT GraphStartEndId FROM phdGrp.StartEnd where GraphId = " + sGraphId_new + "";
                                if (!string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQLstr)))
                                {
                                    // Keeps isrccnt in step with the foreach before skipping the
                                    // row.
                                    itempid -= 1;
                                    isrccnt += 1;
                                    continue;
                                }
                                else
                                {
                                    dtInsert4_CaseGraphStartEnd.Rows.Add(new object[] {
                                                    itempid,               // GraphStartEndId - autoincrement
                                                    sGraphId_new,    // GraphId
                                                    sGraphStartOrEnd,       // GraphStartOrEnd
                                                    sGraphStartEndRule,     // GraphStartEndRule
                                                    sGraphRuleOffset});// GraphRuleOffset
                                }


                            }
                            if (sNeworExisting == "Existing")
                            {
                                // Removes every start/end row of the target graph. Because the
                                // inserts are deferred to one bulk insert, the delete for a
                                // graph's second source row finds nothing left to remove and
                                // cannot wipe the first row queued for that graph.
                                sSQLstr = "Delete phdGrp.StartEnd where GraphId = " + sGraphId_new + "";
                                phdAdo.ExecuteNonQuery(sSQLstr);

                                dtInsert4_CaseGraphStartEnd.Rows.Add(new object[] {
                                            itempid,               // GraphStartEndId - autoincrement
                                            sGraphId_new,    // GraphId
                                            sGraphStartOrEnd,       // GraphStartOrEnd
                                            sGraphStartEndRule,     // GraphStartEndRule
                                            sGraphRuleOffset});// GraphRuleOffset
                            }


                            // Advances to the next source row and placeholder key on the
                            // non-skipped path.
                            itempid -= 1;
                            isrccnt += 1;
                        }
                    }
                }
                // Writes all queued start/end rows in one call, and only when at least one was
                // queued.
                if (dtInsert4_CaseGraphStartEnd.Rows.Count > 0)
                {
                    phdAdo.bulkInsert("phdGrp.StartEnd", dtInsert4_CaseGraphStartEnd, false);
                }

                MergeCls.sMsg_CaseMerge = "Case Graph StartEnd Data Merged.";

                return true;
            }
            catch (Exception ex)
            {


                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphStartEndMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphStartEndMethod().", ex);
            }
        }

        /// <summary>
        /// Copies reference-line data for mapped cases and graphs in a single T-SQL batch run on
        /// the target connection. Four tables are handled: Cases.ReferenceLines,
        /// Cases.ReferenceLinesXValues, Cases.ReferenceLinesYValues and phdGrp.ReferenceLinesState.
        /// If the dictionary has no UIResources.MonthlyHistory entry, the lookup throws, and the
        /// error is caught and rethrown wrapped.
        /// </summary>
        public static bool AddUpdate_CaseGraphReferenceLinesMethod(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, 
            string sSourceScenarioId, string sTRGScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                // The success text is set before the batch runs; the catch block replaces it if
                // execution fails.
                MergeCls.sMsg_CaseMerge = "Case Graph Reference Data Merged.";
                // @newCases comes from bAddorSkipNewCases and @overwriteExisting from the
                // MonthlyHistory selection. Each table is handled the same way: when overwriting,
                // target rows for every mapped case or graph are deleted. Source rows are then
                // inserted for new ones when @newCases = 1, and for existing ones when
                // @overwriteExisting = 1. For example, with @newCases = 1 and @overwriteExisting =
                // 0, nothing is deleted and only newly added cases are copied. With both set to 0,
                // the batch changes nothing.
                string sSQLstr = $@"
                    DECLARE @newCases int = {(bAddorSkipNewCases ? "1" : "0")};
                    DECLARE @overwriteExisting int = {(dictSelectedUserCaseAttbs[UIResources.MonthlyHistory] ? "1" : "0")}
                    DECLARE @inScenId int = {sSourceScenarioId}
                    --Cases.ReferenceLines
                    DELETE TRL FROM Cases.ReferenceLines TRL
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON TRL.CaseId = TC.CaseCaseIdTrg AND @overwriteExisting = 1
                    INSERT INTO Cases.ReferenceLines(CaseId,LineType,XAxisType,DrawLineIndicator,IsVisiable)
                    SELECT TC.CaseCaseIdTrg, CRL.LineType,CRL.XAxisType,CRL.DrawLineIndicator,CRL.IsVisiable
                    FROM {sSourceServerDBName}Cases.ReferenceLines CRL
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON CRL.CaseId = TC.CaseCaseIdSrc 
	                AND ((TC.IsNewCaseAdded = 1 AND @newCases = 1) OR (TC.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    --Cases.ReferenceLinesXValues
					DELETE TRXV FROM Cases.ReferenceLinesXValues TRXV
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON TRXV.CaseId = TC.CaseCaseIdTrg AND @overwriteExisting = 1
                    INSERT INTO Cases.ReferenceLinesXValues(CaseId,LineType,XAxisType,leftValue,rightValue)
                    SELECT TC.CaseCaseIdTrg, SRXV.LineType,SRXV.XAxisType,SRXV.leftValue,SRXV.rightValue
                    FROM {sSourceServerDBName}Cases.ReferenceLinesXValues SRXV
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON SRXV.CaseId = TC.CaseCaseIdSrc 
	                AND ((TC.IsNewCaseAdded = 1 AND @newCases = 1) OR (TC.IsNewCaseAdded = 0 AND @overwriteExisting = 1))   
                    --ReferenceLinesYValues
					DELETE TRXY FROM Cases.ReferenceLinesYValues TRXY
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON TRXY.CaseId = TC.CaseCaseIdTrg AND @overwriteExisting = 1
                    INSERT INTO Cases.ReferenceLinesYValues(CaseId,LineType,XAxisType,bottomValue,topValue)
                    SELECT TC.CaseCaseIdTrg, SRXV.LineType,SRXV.XAxisType,SRXV.bottomValue,SRXV.topValue
                    FROM {sSourceServerDBName}Cases.ReferenceLinesYValues SRXV
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId TC ON SRXV.CaseId = TC.CaseCaseIdSrc 
	                AND ((TC.IsNewCaseAdded = 1 AND @newCases = 1) OR (TC.IsNewCaseAdded = 0 AND @overwriteExisting = 1))    
                    --phdGrp.ReferenceLinesState
	                DELETE TGRL FROM phdGrp.ReferenceLinesState TGRL
                    INNER JOIN PhdMerge.TempMerge_CaseGraphId TG ON TGRL.GraphId = TG.GraphIdTrg AND @overwriteExisting = 1
                    INSERT INTO phdGrp.ReferenceLinesState(GraphId,QuarterSlopeIsChecked,HalfSlopeIsChecked,UnitSlopeIsChecked,
					QuarterSlopeShadeIsChecked,HalfSlopeShadeIsChecked,UnitSlopeShadeIsChecked,IndicatorSource)
                    SELECT TG.GraphIdTrg,QuarterSlopeIsChecked,HalfSlopeIsChecked,UnitSlopeIsChecked,QuarterSlopeShadeIsChecked,
						   HalfSlopeShadeIsChecked,UnitSlopeShadeIsChecked,IndicatorSource
                    FROM {sSourceServerDBName}phdGrp.ReferenceLinesState SGR
                    INNER JOIN PhdMerge.TempMerge_CaseGraphId TG ON SGR.GraphId = TG.GraphIdSrc
					AND ((TG.IsNewGraphIdAdded = 1 AND @newCases = 1) OR (TG.IsNewGraphIdAdded = 0 AND @overwriteExisting = 1))
                    ";

                phdAdoTarget.clearParameters();
                // The whole batch runs as one command, so the delete-then-insert order within each
                // table section is kept as written.
                phdAdoTarget.ExecuteNonQuery(sSQLstr);

                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphReferenceLinesMethod()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphReferenceLinesMethod().", ex);
            }
        }

        /// <summary>
        /// Runs the title copy in the selected mode only when the graph map temp table exists.
        /// Otherwise it does nothing and returns true.
        /// </summary>
        public bool AddUpdate_CaseGraphTitle(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist, string sLabel, string sSourceServerDBName, string sSourceScenarioIds)
        {
            string sSQLstr = "";

            try
            {
                MergeCls.sMsg_CaseMerge = "";
                sSQLstr = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CaseGraphId')";
                if (phdAdo.ExecuterScalar<int>(sSQLstr, CommandType.Text) > 0)
                {
                    // Loads the source-to-target graph id pairs into an in-memory array.
                    sSQLstr = "SELECT Distinct GraphIdSrc, GraphIdTrg, IsNewGraphIdAdded FROM PhdMerge.TempMerge_CaseGraphId ";
                    string[,] arrGraphIdSrcTrg = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQLstr, phdAdo, "PhdMerge.TempMerge_CaseGraphId");


                    // The mode string must be exactly "New" or "Existing"; any other value copies
                    // no titles.
                    if (sSelValNewExist == "New")
                    {

                        AddUpdate_CaseGraphTitleMethod(phdAdoSource, phdAdo, sSourceServerDBName, "New");
                    }
                    if (sSelValNewExist == "Existing")
                    {
                        AddUpdate_CaseGraphTitleMethod(phdAdoSource, phdAdo, sSourceServerDBName, "Existing");

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraphTitle()." + ex;
                throw new Exception("Error in AddUpdate_CaseGraphTitle().", ex);
            }
        }
    }
}
