/*
 * Copies model data from a source database into a target database during a merge, remapping IDs
 * wherever source rows are re-created under new target IDs or labels. A phase configuration is
 * cloned under a relabelled name. Its product rows are re-pointed from source corporate product
 * IDs to target ones and bulk-inserted, and the old-to-new ID pairs are handed in 2D int arrays to
 * the formula step, which rewrites product references inside each copied formula. Cash templates
 * are copied in LinkLevel order so a child can find its parent's new ID, each pair being written
 * to a temp table. The remaining steps call stored procedures or helpers driven by the deck ID
 * temp table, and each method rethrows failures wrapped in an exception naming it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        /// <summary>
        /// API to Add PhaseConfig, PhaseConfigProducts records for renamed ModelProducts, Correlation is w.r.t the diff PhaseConfig and dirrent ModelProduct with Diff History and Projection values.
        /// </summary>
        /// <param name="sPhsConfigIDSRC"></param>
        /// <param name="dtTempMergeCorp_CorpProdExistingLabels"></param>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <returns></returns>
        public static int Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals(string sPhsConfigIDSRC, DataTable dtTempMergeCorp_CorpProdExistingLabels, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, CaseEco instCaseEcoSRC, string sSourceServerDBName, DataTable dt_TRGPhsConfgProd)
        {
            string sMdlPhsConfigIDSRC = "", sLabelSRC = "", sLblResult = "", sExLabel = "", sQy = "";
            string Rname = "";
            string sRes1 = "", sRes2 = "";
            int iOut = 0, icountV = 0;
            int IsDefaultV1 = 0, DoNotDeleteV2 = 0;
            int iindx = 0;
            // Column 0 holds a source corporate product ID and column 1 the target product ID it
            // maps to, filled from the label table's columns 0 and 2.
            string[,] sExistingLabel = new string[Math.Max(100, dtTempMergeCorp_CorpProdExistingLabels?.Rows.Count ?? 0), 3];
            DataTable dt_TRGPhsConfig, dt_TRGCorpProd, dt_SRCCorpProd, dt_TRGPhsConfigProd;
            int[,] i2DArrMdlPhasConfigProdIDSRCTRG;
            int[,] i2DArrCorpProdIDSRCTRG;
            int iOut1;
            try
            {
                DataTable dt;
                // Loads the source phase configuration rows matching the given ID; single quotes
                // are doubled so the value can sit inside the SQL literal.
                sQy = "Select ModelPhaseConfigurationId, Label, MajorPhaseId, MinorPhaseId, IsDefault, DoNotDelete, PhaseAttribute from Model.PhaseConfiguration Where ModelPhaseConfigurationId = '" + sPhsConfigIDSRC?.Replace("'", "''") + "';";
                dt = phdAdoSource.LoadDataTable(sQy, "Model.PhaseConfiguration");
                foreach (DataRow dR in dt.Rows)
                {
                    // Column positions follow the SELECT above: 0 ID, 1 Label, 2 MajorPhaseId, 3
                    // MinorPhaseId, 4 IsDefault, 5 DoNotDelete, 6 PhaseAttribute.
                    var sMdlPhsConfigIDOld = Convert.ToInt32(dR[0].ToString());
                    var sLabelOld = dR[1].ToString();
                    string sLabel = "";
                    // The target label is derived from the source label by AddDigitatEndofLabelNew
                    // against the target's Model.PhaseConfiguration Label column; this label is
                    // also the key used below to read back the new row's ID.
                    sLabel = AddDigitatEndofLabelNew(phdAdoTarget, sLabelOld, "Model.PhaseConfiguration", "Label", "Label");
                    var iMajorPhasesID = dR[2].ToString();
                    Convert.ToInt32(iMajorPhasesID);
                    var iMinorPhasesID = dR[3].ToString();
                    Convert.ToInt32(iMinorPhasesID);
                    var ivIsDefault = dR[4].ToString();
                    // Bit values arrive as text; only a case-insensitive "false" becomes 0, and
                    // any other text, including the empty string a null value yields, becomes 1.
                    if (ivIsDefault.ToLower() == "false")
                        ivIsDefault = "0";
                    else
                        ivIsDefault = "1";
                    IsDefaultV1 = Convert.ToInt32(ivIsDefault);
                    var ivDoNotDelete = dR[5].ToString();
                    if (ivDoNotDelete.ToLower() == "false")
                        ivDoNotDelete = "0";
                    else
                        ivDoNotDelete = "1";
                    DoNotDeleteV2 = Convert.ToInt32(ivDoNotDelete);
                    var ivPhaseAttribute = Convert.ToInt32(dR[6]);
                    // No ID is supplied, so the target assigns it; the major and minor phase
                    // values are written as the text read from the source.
                    sQy = "Insert into Model.PhaseConfiguration (Label,MajorPhaseId,MinorPhaseId,IsDefault,DoNotDelete,PhaseAttribute) " +
                        "Values('" + sLabel?.Replace("'", "''") + "', '" + iMajorPhasesID + "', '" + iMinorPhasesID + "','" + IsDefaultV1.ToString() + "','" + DoNotDeleteV2.ToString() + "','" + ivPhaseAttribute.ToString() + "')";
                    phdAdoTarget.ExecuteNonQuery(sQy);
                    DataTable dt1;
                    // The new configuration ID is read back by label, so if two target rows shared
                    // the label this lookup could not tell them apart; Get_FilteredColVal is given
                    // column 1 (Label) to match and column 0 (ID) to return.
                    sQy = "Select ModelPhaseConfigurationId, Label from Model.PhaseConfiguration Where Label = '" + sLabel?.Replace("'", "''") + "';";
                    dt1 = phdAdoTarget.LoadDataTable(sQy, "Model.PhaseConfiguration");
                    var sNewMdlPhsConfigID = Get_FilteredColVal(dt1, sLabel, 1, 0);
                    dt_TRGPhsConfig = new DataTable();
                    sQy = "Select ModelPhaseConfigProductsId, ModelPhaseConfigurationId, CorpProductId, ProjectionBasis, HistoryBasis from " +
                        " Model.PhaseConfigProducts where " +
                        " ModelPhaseConfigurationId = '" + sPhsConfigIDSRC?.Replace("'", "''") + "';";
                    // These product rows come through the source connection and belong to the
                    // source configuration ID, not the newly inserted one.
                    dt_TRGPhsConfig = phdAdoSource.LoadDataTable(sQy, "Model.PhaseConfigProducts");
                    if (dt_TRGPhsConfig.Rows.Count > 0)
                    {
                        dt_TRGCorpProd = new DataTable();
                        sQy = "SELECT CorpProductId, Label FROM Corp.Product";
                        // This table is read through the source connection and the next through
                        // the target connection, so the fallback below turns a source product ID
                        // into a label with the first and that label into a target product ID with
                        // the second.
                        dt_TRGCorpProd = phdAdoSource.LoadDataTable(sQy, "Corp.Product");

                        dt_SRCCorpProd = new DataTable();
                        sQy = "SELECT CorpProductId, Label FROM Corp.Product";
                        dt_SRCCorpProd = phdAdoTarget.LoadDataTable(sQy, "Corp.Product");

                        dt_TRGPhsConfigProd = new DataTable();
                        // Columns are declared in the order of the values passed to Rows.Add
                        // below, matching the shape handed to bulkInsert for
                        // Model.PhaseConfigProducts.
                        dt_TRGPhsConfigProd.Columns.Add("ModelPhaseConfigProductsId", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("ModelPhaseConfigurationId", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("CorpProductId", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("IsPublished", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("IsRequired", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("ProjectionBasis", typeof(System.Int32));
                        dt_TRGPhsConfigProd.Columns.Add("HistoryBasis", typeof(System.Int32));

                        //Max from TRG Server.
                        iOut = Get_MaxIDfromTable("ModelPhaseConfigProductsId", "Model.PhaseConfigProducts", phdAdoTarget);
                        // iOut supplies the explicit ModelPhaseConfigProductsId of each new row,
                        // starting from the value Get_MaxIDfromTable returned and rising by one
                        // per accepted row; iOut1 counts accepted rows and indexes the ID-pair
                        // arrays.
                        iOut1 = 0;
                        // A null label table sets the count to "0" so the lookup is skipped; a
                        // non-null but empty table leaves [0,2] null, and Convert.ToInt32 of a
                        // null string gives 0, so the lookup loop also runs zero times.
                        if (dtTempMergeCorp_CorpProdExistingLabels != null)
                        {
                            foreach (DataRow dRow in dtTempMergeCorp_CorpProdExistingLabels.Rows)
                            {

                                // Indexes by iindx instead of using dRow, which walks the same
                                // rows in the same order.
                                sExistingLabel[iindx, 0] = dtTempMergeCorp_CorpProdExistingLabels.Rows[iindx][0].ToString();
                                sExistingLabel[iindx, 1] = dtTempMergeCorp_CorpProdExistingLabels.Rows[iindx][2].ToString();
                                // Only cell [0,2] holds the count of loaded labels, rewritten on
                                // each row, so that count bounds the lookup loop below. The array
                                // has at least as many rows as the label table.
                                sExistingLabel[0, 2] = (iindx + 1).ToString();
                                iindx += 1;
                            }
                        }
                        else
                        {
                            sExistingLabel[0, 2] = "0";
                        }
                        
                        // Both arrays are sized by the row count of the dt_TRGPhsConfgProd
                        // argument, its only use here; row k holds the old and new IDs of the k-th
                        // accepted product row and [0,2] holds the number of accepted rows, which
                        // the formula step uses as its loop bound.
                        i2DArrMdlPhasConfigProdIDSRCTRG = new int[dt_TRGPhsConfgProd.Rows.Count, 3];
                        i2DArrCorpProdIDSRCTRG = new int[dt_TRGPhsConfgProd.Rows.Count, 3];

                        foreach (DataRow dR1 in dt_TRGPhsConfig.Rows)
                        {
                            sRes1 = sRes2 = "";
                            // Column 0 is the source ModelPhaseConfigProductsId and column 2 its
                            // CorpProductId; both values end up in the ID-pair arrays.
                            var sPhaseConfigProductIDOld = Convert.ToInt32(dR1[0].ToString());
                            var sCorpProductIDOld = dR1[2].ToString();
                            string snCorpProdID = "";
                            if (sExistingLabel[0, 2] == "0")
                                snCorpProdID = "";
                            else
                            {
                                // Linear scan of the first [0,2] entries where the first matching
                                // source ID wins; example: with entries (7, 12) and (9, 15),
                                // source product 9 maps to target product 15.
                                for (var i = 0; i < Convert.ToInt32(sExistingLabel[0, 2]); i++)
                                {
                                    if (Convert.ToInt32(sCorpProductIDOld) == Convert.ToInt32(sExistingLabel[i, 0]))
                                    {
                                        snCorpProdID = sExistingLabel[i, 1];
                                        break;
                                    }
                                }
                            }
                            // Falls back to matching by label when the product is not in the label
                            // table: source ID to source label, then the target row with the same
                            // trimmed label to its ID; an empty result means no mapping was found.
                            if (string.IsNullOrEmpty(snCorpProdID))
                            {
                                sLblResult = Get_FilteredColVal(dt_TRGCorpProd, sCorpProductIDOld.TrimEnd(), 0, 1);
                                snCorpProdID = Get_FilteredColVal(dt_SRCCorpProd, sLblResult.TrimEnd(), 1, 0);
                            }
                            sRes1 = dR1[3].ToString();
                            sRes2 = dR1[4].ToString();

                            // Rows with no target product are dropped: they get no
                            // PhaseConfigProducts row and no entry in either array, so their
                            // formulas are not copied. IsPublished and IsRequired are set to 0 and
                            // ProjectionBasis and HistoryBasis are copied from the source.
                            if (!(string.IsNullOrEmpty(snCorpProdID)))
                            {
                                dt_TRGPhsConfigProd.Rows.Add(iOut, sNewMdlPhsConfigID, snCorpProdID, "0", "0", sRes1, sRes2);
                                i2DArrMdlPhasConfigProdIDSRCTRG[iOut1, 0] = sPhaseConfigProductIDOld;
                                i2DArrMdlPhasConfigProdIDSRCTRG[iOut1, 1] = iOut;
                                // [0,2] is rewritten to the running count each time; example:
                                // after three accepted rows both arrays hold pairs in rows 0 to 2
                                // and [0,2] is 3.
                                i2DArrMdlPhasConfigProdIDSRCTRG[0, 2] = (iOut1 + 1);
                                i2DArrCorpProdIDSRCTRG[iOut1, 0] = Convert.ToInt32(sCorpProductIDOld);
                                i2DArrCorpProdIDSRCTRG[iOut1, 1] = Convert.ToInt32(snCorpProdID);
                                i2DArrCorpProdIDSRCTRG[0,2] = (iOut1 + 1);
                                iOut += 1;
                                iOut1 += 1;
                            }
                        }//end foreach (DataRow dR1 in dt_TRGPhsConfig.Rows)
                        // The formula step runs only after the bulk insert, because each formula
                        // is upserted against the new ModelPhaseConfigProductsId held in column 1
                        // of the pairs array.
                        if (dt_TRGPhsConfigProd.Rows.Count > 0)
                        {
                            phdAdoTarget.bulkInsert("Model.PhaseConfigProducts", dt_TRGPhsConfigProd, false);
                            Add_ModelProductFormula_ForRenamedProd_WthDiffVals(phdAdoSource, phdAdoTarget, i2DArrMdlPhasConfigProdIDSRCTRG, i2DArrCorpProdIDSRCTRG, sSourceServerDBName);
                        }
                    }//end if (dt_TRGPhsConfig.Rows.Count > 0)
                }// end foreach (DataRow dR in dt.Rows
                // Returns 1 whenever no exception occurs, including when no source configuration
                // row was found.
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_PhaseConfig_PhaseConfigProducts_ForRenamedProd_WthDiffVals().", ex);
            }
        }
        /// <summary>
        /// In newly added ModPhsConfProd as the CorpProd is renamed there is Diff Projection and History Vals in ModelProductFormula.
        /// API to add the records in Model.ProductFormula
        /// </summary>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <param name="i2DArrMdlPhasConfigProdIDSRCTRG"></param>
        /// <param name="i2DArrCorpProdIDSRCTRG"></param>
        /// <param name="sSourceServerDBName"></param>
        /// <returns></returns>
        public static int Add_ModelProductFormula_ForRenamedProd_WthDiffVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, int[,] i2DArrMdlPhasConfigProdIDSRCTRG, int[,] i2DArrCorpProdIDSRCTRG, string sSourceServerDBName)
        {
            string sXMLForm = "", sQy = "";
            int iautoID, iMdlPhsConfigSrcCorpProdID = 0, iMdlPhsConfigTrgCorpProdID = 0, iOut1;
            bool status = true;
            bool bReplaceOK = false;
            Dictionary<int, int> dict_OldCorpProdtoNewCorpProd = new Dictionary<int, int>();
            byte[] Byte_Bin = null;
            try
            {
                sXMLForm = "";
                iOut1 = 0;
                iautoID = iMdlPhsConfigSrcCorpProdID = iMdlPhsConfigTrgCorpProdID = 0;
                // Loops over accepted pairs only, bounded by the count in [0,2] rather than the
                // array length, so unused trailing array rows are ignored.
                for (var iiRow = 0; iiRow < i2DArrMdlPhasConfigProdIDSRCTRG[0, 2]; iiRow++)
                {
                    //Get AUTO ID
                    iautoID = Get_MaxIDfromTable("ModelProductFormulaId", "Model.ProductFormula", phdAdoTarget);
                    // iautoID is fetched again on every pass because the previous pass's upsert
                    // may have added a row to Model.ProductFormula.
                    iMdlPhsConfigSrcCorpProdID = Convert.ToInt32(i2DArrCorpProdIDSRCTRG[iiRow, 0]);
                    iMdlPhsConfigTrgCorpProdID = Convert.ToInt32(i2DArrCorpProdIDSRCTRG[iiRow, 1]);
                    // A changed product ID is added to a replacement map kept for the whole call,
                    // so later formulas are searched for every earlier remap too; example: pairs 5
                    // to 8 then 6 to 9 rewrite the first formula with {5:8} and the second with
                    // {5:8, 6:9}. Dictionary.Add throws on a source ID already in the map, and the
                    // catch wraps that error.
                    if (iMdlPhsConfigSrcCorpProdID != iMdlPhsConfigTrgCorpProdID)
                    {
                        bReplaceOK = true;
                        dict_OldCorpProdtoNewCorpProd.Add(iMdlPhsConfigSrcCorpProdID, iMdlPhsConfigTrgCorpProdID);
                    }
                    else
                        bReplaceOK = false;
                    DataTable AddModUnitDT = new DataTable();
                    // sSourceServerDBName is pasted directly before the schema name, so it must be
                    // empty or end with the separator the SQL needs, such as a trailing period;
                    // the filter uses the old source ID from column 0.
                    sQy = "Select ModelProductFormulaId,ModelPhaseConfigProductsId,XMLForm,BinForm FROM " + sSourceServerDBName + "Model.ProductFormula Where ModelPhaseConfigProductsId = " + i2DArrMdlPhasConfigProdIDSRCTRG[iiRow, 0].ToString() + ";";
                    AddModUnitDT = phdAdoSource.LoadDataTable(sQy, "Model.ProductFormula");
                    // A pair with no source formula is skipped, and only the first returned row is
                    // copied.
                    if (AddModUnitDT.Rows.Count > 0)
                    {
                        sXMLForm = AddModUnitDT.Rows[0][2].ToString();
                        var sBin = AddModUnitDT.Rows[0][3].ToString();
                        // BinForm is cast straight to byte[], so a null in that column fails the
                        // cast and surfaces through the catch.
                        Byte_Bin = (byte[])AddModUnitDT.Rows[0][3];
                        
                        if (bReplaceOK == true)
                        {
                            // When the product ID changed, the XML form is rewritten in place and
                            // the binary form replaced by the out value, so the upsert writes both
                            // remapped forms together; otherwise both are copied as read.
                            status = CaseEco.Instance.SearchReplaceFormulaProducts(dict_OldCorpProdtoNewCorpProd, ref sXMLForm, out Byte_Bin);
                        }

                        phdAdoTarget.clearParameters();
                        //key
                        phdAdoTarget.AddInputParameter<Int32>("inModelProductFormulaId", iautoID);
                        phdAdoTarget.AddInputParameter<Int32>("inModelPhaseConfigProductsId", i2DArrMdlPhasConfigProdIDSRCTRG[iiRow, 1]);
                        phdAdoTarget.AddInputParameter<String>("inXMLForm", sXMLForm);
                        phdAdoTarget.AddInputParameter<byte[]>("inBinForm", Byte_Bin);
                        phdAdoTarget.AddOutputParameter<Int32>("outAutoId");
                        // The last argument is the index of the output parameter, which is the one
                        // added last.
                        phdAdoTarget.ExecuteNonQueryOut("dbo.Upsert_ModelProductFormula", System.Data.CommandType.StoredProcedure, phdAdoTarget.Command.Parameters.Count - 1);
                        iOut1 += 1;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_ModelProductFormula_ForRenamedProd_WthDiffVals() in Add_PhasConfig_PhasConfigProd().", ex);
            }
        }
        /// <summary>
        /// Merge code to Add Corp_ModelDepreciation records from Src to Trg.
        /// </summary>
        /// <param name="sSrcDB"></param>
        /// <param name="phdAdoTrg"></param>
        /// <returns></returns>
        public static int Add_CorpModelDepreciation(string sSrcDB, IPhdAdo phdAdoTrg)
        {
            try
            {
                // Clears parameters left on the shared target connection by earlier calls; the
                // stored procedure does the copy using the source DB name, and the method returns
                // whatever ExecuteNonQuery reports.
                phdAdoTrg.clearParameters();
                phdAdoTrg.AddInputParameter("srcDB", sSrcDB);
                phdAdoTrg.CmdText = "PhdMerge.Corp_UpsertModelDepreciation";
                phdAdoTrg.CmdType = CommandType.StoredProcedure;
                return phdAdoTrg.ExecuteNonQuery();
            }
            catch (Exception Ex)
            {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertModelDepreciation in Add_CorpModelDepreciation.", Ex);
            }
        }

        /// <summary>
        /// // API to Add ModelCashTemplate with diff col vals w.r.t CorpModel renamed in Trg.
        /// </summary>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTrg"></param>
        /// <returns></returns>
        public static int Add_ModelCashTemplate_WithDiffValues(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTrg)
        {
            string sQy = "";
            string sModelCashTemplateIDSrc, sSrcParentID, sLabelSrc, sLabelTrg, sNotes, sLinkNode, sLinkNode1;
            string[,] s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg;
            int dIndx;
            DataTable dtMdlCashTemplate;
            int iOut;
            try
            {
                // Either connection is opened only when it is not already open, so callers may
                // pass live connections.
                if (phdAdoSource.State != ConnectionState.Open)
                    phdAdoSource.openConnection();
                if (phdAdoTrg.State != ConnectionState.Open)
                    phdAdoTrg.openConnection();
                dtMdlCashTemplate = new DataTable();
                // Rows are ordered by LinkLevel so that a parent at a lower level than its
                // children is processed and mapped before them; the parent lookup below only
                // searches rows already processed.
                sQy = "SELECT ModelCashTemplateId,ParentId,Label,DoNotDelete,Notes," +
                    "LinkNode.ToString(),LinkLevel FROM " + sSourceServerDBName + "Model.CashTemplate ORDER BY LinkLevel";
                dtMdlCashTemplate = phdAdoSource.LoadDataTable(sQy, "Model.CashTemplate");
                // Column 1 holds source IDs and column 2 target IDs, one row per processed
                // template, while cell [0,0] holds the running count.
                s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg = new string[dtMdlCashTemplate.Rows.Count, 3];
                if (dtMdlCashTemplate.Rows.Count > 0)
                {
                    dIndx = 0;
                    // The temp mapping table on the target is prepared before any mapping row is
                    // inserted into it.
                    Create_Drop_TempTableNew(phdAdoTrg, "TempMergeCorp_ModelCashTemplate", "Model.CashTemplate", "ModelCashTemplateId", "ModelCashTemplateIdSrc", "ModelCashTemplateIdTrg", "IsNewModelCashTemplateIdAdded");
                    foreach (DataRow dRow in dtMdlCashTemplate.Rows)
                    {
                        sModelCashTemplateIDSrc = dRow[0].ToString();
                        sSrcParentID = dRow[1].ToString();
                        sLabelSrc = dRow[2].ToString().TrimEnd();
                        sLabelTrg = AddDigitatEndofLabelNew(phdAdoTrg, sLabelSrc, "Model.CashTemplate", "Label", "Label");
                        Boolean bDoNotDelete = Get_BoolValuefromString(dRow[3].ToString());
                        sNotes = dRow[4].ToString();
                        sLinkNode = dRow[5].ToString();
                        sLinkNode1 = "'" + sLinkNode + "'";
                        string sLinkLevel = dRow[6].ToString();
                        phdAdoTrg.clearParameters();
                        phdAdoTrg.AddInputParameter("@inLabel", sLabelTrg.TrimEnd());
                        // The -1 for @inMctId and the 0 for @outAutoId are fixed inputs; the new
                        // template's ID is not taken from this call but looked up by label
                        // afterwards.
                        phdAdoTrg.AddInputParameter("@inMctId", Convert.ToInt32(-1));
                        phdAdoTrg.AddInputParameter("@notes", sNotes);
                        phdAdoTrg.AddInputParameter("@outAutoId", Convert.ToInt32(0));
                        object oParentId = sSrcParentID == "" ? DBNull.Value : Convert.ToInt32(sSrcParentID); // a root keeps its own value
                        // Replaces the source parent ID with the target ID recorded for it among
                        // processed rows; the scan does not stop at a hit, so the last match wins,
                        // and an unprocessed parent is passed unchanged. Example: source parent 4
                        // recorded as target 21 gives @inParentId 21.
                        for (int j = 0; j < dIndx && sSrcParentID != ""; j++)
                        {
                            if (s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg[j, 1] == sSrcParentID)
                                oParentId = Convert.ToInt32(s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg[j, 2]);
                        }
                        phdAdoTrg.AddInputParameter("@inParentId", oParentId);
                        phdAdoTrg.CmdText = "FiscalModels.UpsertFiscalModel";
                        phdAdoTrg.CmdType = CommandType.StoredProcedure;
                        phdAdoTrg.ExecuteNonQuery();
                        // Labels are wrapped in quotes with inner quotes doubled because
                        // Get_ValuefromTable receives them as SQL literals.
                        sLabelSrc = "'" + sLabelSrc.TrimEnd().Replace("'", "''") + "'";
                        sLabelTrg = "'" + sLabelTrg.TrimEnd().Replace("'", "''") + "'";
                        // The source ID is re-read by source label through the source connection,
                        // replacing the column 0 value, and the target ID is read by the new
                        // label, so each label must identify a single row.
                        sModelCashTemplateIDSrc = Get_ValuefromTable(phdAdoSource, phdAdoTrg, "ModelCashTemplateId", sSourceServerDBName + "Model.CashTemplate", "Label", sLabelSrc, "Source");
                        var sModelCashTemplateIDTrg = Get_ValuefromTable(phdAdoTrg, phdAdoTrg, "ModelCashTemplateId", "Model.CashTemplate", "Label", sLabelTrg, "");
                        // Both IDs are concatenated unquoted, so the lookups must return numeric
                        // text; every row this method writes carries flag 1.
                        sQy = "Insert into PhdMerge.TempMergeCorp_ModelCashTemplate(ModelCashTemplateIdSrc, ModelCashTemplateIdTrg, IsNewModelCashTemplateIdAdded) " +
                                "Values(" + sModelCashTemplateIDSrc + "," + sModelCashTemplateIDTrg + ",'" + (1).ToString() + "')";
                        phdAdoTrg.ExecuteNonQuery(sQy);
                        // The pair is recorded after the insert so later rows whose parent is this
                        // template can find its target ID.
                        s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg[0, 0] = (dIndx + 1).ToString();
                        s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg[dIndx, 1] = sModelCashTemplateIDSrc;
                        s2DArr_ModelCashTemplateIDSrc_ModelCashTemplateIDTrg[dIndx, 2] = sModelCashTemplateIDTrg;
                        dIndx = dIndx + 1;
                    }
                    iOut = 1;
                }
                else
                    iOut = 0;
            }
            catch (Exception ex)
            {
                // Marks the target connection's transaction as failed before logging and
                // rethrowing, so the caller's transaction handling can see the error.
                phdAdoTrg.TransactionError = true;
                MergeCls.MergeLogger("Error merging Add_ModelCashTemplate_WithDiffValues Table." + ex?.ToString(), ex);
                throw new Exception("Error in Add_ModelCashTemplate_WithDiffValues().", ex);
            }
            // Returns 1 when at least one source template was processed and 0 when the source
            // table is empty.
            return iOut;
        }
        /// <summary>
        /// Merge New Corporate ModelAttributesDeck values
        /// </summary>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs"></param>
        /// <returns></returns>
        public static bool Add_Corp_New_ModelAttbDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string[,] s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sQy = "";
            int Indx;
            string[,] s2DArr_ModelDeckIDs = new string[3, 3];
            List<String> lMdlDkSegID = new List<string>();

            try
            {
                // Cell [0,0] of the ID array holds the number of rows to merge; when it is 0 or
                // null nothing is done and true is still returned.
                if (Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    // Checks through sysobjects that the deck ID temp table exists on the target;
                    // without it the whole step is skipped.
                    sQy = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpModelDeckId')";
                    var iOut = phdAdoTarget.ExecuterScalar<int>(sQy, CommandType.Text);
                    
                    if (iOut > 0)
                    {
                        if (Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                        {
                            for (Indx = 0; Indx < Convert.ToInt32(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[0, 0]); Indx++)
                            {
                                lMdlDkSegID.Add(s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs[Indx, 1]);
                            }
                            //ModelDecks 
                            Add_Corp_New_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs);
                            //RecentlyAddedModelDeck Records from TempMergeCorp_ModelDeck for ModelDeckIDs
                            sQy = "SELECT ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded FROM PhdMerge.TempMerge_CorpModelDeckId where IsNewModelDeckIdAdded = 1";
                            // Order matters: decks are added first, then the temp table rows
                            // flagged IsNewModelDeckIdAdded = 1 are read and passed on so segments
                            // are created for the new deck IDs.
                            s2DArr_ModelDeckIDs = Load2DArr_FromSQLQuery(sQy, phdAdoTarget, "PhdMerge.TempMerge_CorpModelDeckId");
                            //API to ModelDeckSegs.
                            Add_Corp_Model_DeckSegment(phdAdoSource, phdAdoTarget, sSourceServerDBName, s2DArr_ModelDeckIDs);
                        }
                        //Existing Mdel DeckIDs which  is already merged.
                        lMdlDkSegID = LoadList_From2DArr(1, s2DArr_NEW_MdlAttb_MdlDkSrcTrgIDs);
                        // Attributes are added last, with the deck IDs taken from column 1 of the
                        // input array.
                        Add_TRG_New_ModelAttributes(phdAdoSource, phdAdoTarget, sSourceServerDBName, lMdlDkSegID);
                    }
                }
                // Returns true whenever no exception occurs, even when the temp table is missing.
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Corp_New_ModelAttbDeckVals().", ex);
            }
        }
        /// <summary>
        /// Add Corp Existing Model Attributes and Deck Segments values.
        /// </summary>
        /// <param name="phdAdoSource"></param>
        /// <param name="phdAdoTarget"></param>
        /// <param name="sSourceServerDBName"></param>
        /// <param name="s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs"></param>
        /// <returns></returns>
        public static bool Add_Corp_Existing_ModelAttbDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string[,] s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sQy = "";
            string[,] s2DArr_ModelDeckIDs = new string[3, 3];
            List<String> lMdlDkSegID = new List<string>();
            try
            {
                // Same guard as the new-values path: a zero or null count in [0,0], or a missing
                // deck ID temp table, means no work.
                if (Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    sQy = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpModelDeckId')";
                    var iOut = phdAdoTarget.ExecuterScalar<int>(sQy, CommandType.Text);
                    // When the table exists, Add_Existing_MdlAttbDkSegVals does the merge, and the
                    // temp table rows flagged IsNewModelDeckIdAdded = 0 are read afterwards.
                    if (iOut > 0)
                    {
                        //Model Attb Exists But ModelDeck Not Exists.
                        Add_Existing_MdlAttbDkSegVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs);
                        //RecentlyAddedModelDeck Records from TempMergeCorp_ModelDeck for ModelDeckIDs
                        sQy = "SELECT ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded FROM PhdMerge.TempMerge_CorpModelDeckId where IsNewModelDeckIdAdded = 0";
                        s2DArr_ModelDeckIDs = Load2DArr_FromSQLQuery(sQy, phdAdoTarget, "PhdMerge.TempMerge_CorpModelDeckId");
                    }
                }
                // Returns true whenever no exception occurs, including when nothing was merged.
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Corp_Existing_ModelAttbDeckVals().", ex);
            }
        }
    }
}
