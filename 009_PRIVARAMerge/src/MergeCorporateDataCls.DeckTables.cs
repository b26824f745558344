/*
 * Copies corporate static variables, model decks, model attributes and deck segments from a source
 * database into a target database through two IPhdAdo connections. Most methods read source tables
 * by prefixing table names with sSourceServerDBName and then map source IDs to target IDs, either
 * by matching labels or through the PhdMerge.TempMerge_CorpModelDeckId and
 * PhdMerge.TempMerge_CorpProd tables. Rows reach the target either through per-row INSERT
 * statements or a single bulkInsert of an in-memory DataTable. Add_Corp_New_ModelDeckVals fills
 * TempMerge_CorpModelDeckId, and Add_TRG_New_ModelAttributes and Add_Corp_Model_DeckSegment join
 * against it, so it must run before them. The nested class compares source and target decks and
 * segments and appends the IDs that differ to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using PRIVARA.PhdSql.Framework.Dal;


namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        /// <summary>
        /// Every method in this part of the class is static, so none of them can read this instance
        /// field; each MergeCorporateDataCls instance creates its own MergeCls.
        /// </summary>
        MergeCls ParentMergeCls = new MergeCls();

        /// <summary>
        /// Reads every row of the source Corp.StaticVariable table, builds a DataTable with the
        /// same seven columns, and bulk inserts it into the target Corp.StaticVariable. It returns
        /// 1 on success, including when the source table is empty. On any failure it writes the
        /// error into MergeCls.sMsg_CaseMerge and rethrows.
        /// </summary>
        public static int Add_New_MergeCorpOverrideStaticVar(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
        {
            string sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sxmal, sCanOverride, msg;
            string sSql = "";

            try
            {
                // Every field starts as an empty string so that each one has a value before the
                // loop assigns it.
                sTypeOf = sIsCashFormula = sModelDeckId = sxmal = sCanOverride = sLabel = sCorpStaticVariableId = "";

                // MergeCls.sMsg_CaseMerge is a static status message shared with other merge
                // steps. It is cleared here so that a message from an earlier step is not left in
                // place when this step adds no rows.
                MergeCls.sMsg_CaseMerge = "";

                // The column order and types here must match the target Corp.StaticVariable table,
                // because bulkInsert is given this table as it is. String values added to the
                // Int32 columns are converted by the DataTable when each row is added.
                DataTable dt = new DataTable();
                dt.Columns.Add("CorpStaticVariableId", typeof(Int32));
                dt.Columns.Add("Label", typeof(string));
                dt.Columns.Add("TypeOf", typeof(Int32));
                dt.Columns.Add("IsCashFormula", typeof(Int32));
                dt.Columns.Add("ModelDeckId", typeof(Int32));
                dt.Columns.Add("xmal", typeof(string));
                dt.Columns.Add("CanOverride", typeof(Int32));

                // Get data from source Table based on selected Source Project
                sSql = "SELECT CorpStaticVariableId,Label,TypeOf,IsCashFormula,ModelDeckId,xmal,CanOverride FROM " + sSourceServerDBName + "Corp.StaticVariable";
                DataTable dt_sourcedata = new DataTable();
                // The second argument only names the loaded DataTable. It does not match the table
                // that is queried.
                dt_sourcedata = phdAdoSource.LoadDataTable(sSql, "Cases.OverrideStaticVar");
                int i, j;
                // When the source is empty, nothing is added to dt, so the bulk insert and the
                // success message below are skipped.
                if (dt_sourcedata.Rows.Count > 0)
                {
                    i = 0;
                    j = 0;
                    // The loop works with the index i rather than dr. Because i starts at 0 and
                    // goes up by one for each row, Rows[i] is always the current dr.
                    foreach (DataRow dr in dt_sourcedata.Rows)
                    {
                        // The source CorpStaticVariableId is not copied. Instead the rows are
                        // numbered from j: the first row gets 0, the second -1, the third -2, and
                        // so on.
                        sCorpStaticVariableId = j.ToString();

                        sLabel = dt_sourcedata.Rows[i][1].ToString().TrimEnd();

                        sTypeOf = dt_sourcedata.Rows[i][2].ToString().TrimEnd();
                        // The converted value is not stored, but the call throws for text that is
                        // not an integer. That sends the whole merge to the catch block before any
                        // row is bulk inserted.
                        Convert.ToInt32(sTypeOf);

                        sIsCashFormula = dt_sourcedata.Rows[i][3].ToString().TrimEnd();
                        Convert.ToInt32(sIsCashFormula);

                        sModelDeckId = dt_sourcedata.Rows[i][4].ToString().TrimEnd();

                        sxmal = dt_sourcedata.Rows[i][5].ToString().TrimEnd();

                        sCanOverride = dt_sourcedata.Rows[i][6].ToString().TrimEnd();
                        Convert.ToInt32(sCanOverride);

                        // ModelDeckId and xmal are copied unchanged from the source row. Only the
                        // ID column is renumbered.
                        dt.Rows.Add(sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sxmal, sCanOverride);
                        // j counts downward, so no two rows built in this call get the same ID.
                        j = j - 1;
                        i = i + 1;
                    }
                }
                if (dt.Rows.Count > 0)
                {
                    // All collected rows are written in a single bulkInsert call, after the loop
                    // has finished reading the source.
                    phdAdoTarget.bulkInsert("Corp.StaticVariable", dt, false);

                    MergeCls.sMsg_CaseMerge = "Cases Override Static Var  Data Merged.";
                }

                // The method returns 1 whether or not any rows were inserted. The caller can only
                // tell the two cases apart through sMsg_CaseMerge.
                return 1;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The message keeps the full exception text so the caller can show it. The
                // exception is then rethrown, so the caller still has to catch it.
                MergeCls.sMsg_CaseMerge = "Error in Add_New_MergeCorpOverrideStaticVar()." + ex;
                throw new Exception("Error in Add_New_MergeCorpOverrideStaticVar().", ex);
            }
        }

        /// <summary>
        /// Copies source Model.Deck rows into the target and records each source-to-target ID pair
        /// in PhdMerge.TempMerge_CorpModelDeckId with IsNewModelDeckIdAdded set to 1. Later steps
        /// join against that mapping table. Each row is sent as its own INSERT, and this method
        /// does nothing to reverse rows it has already inserted if a later row fails.
        /// </summary>
        public static bool Add_Corp_New_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string[,] s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs)
        {
            string sSql, sModelDeckId, sIsPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId, sFixedEscalation, sUntilMajorCap, sIsEnergy;

            try
            {
                // This DataTable defines the column set, but the rows below are written with
                // INSERT statements, not added to it.
                DataTable dt = new DataTable();
                dt.Columns.Add("ModelDeckId", typeof(Int32));
                dt.Columns.Add("IsPublished", typeof(string));
                dt.Columns.Add("Action", typeof(string));
                dt.Columns.Add("CapValue", typeof(string));
                dt.Columns.Add("DoNotApplyCap", typeof(string));
                dt.Columns.Add("CorpQualifierTypeId", typeof(string));
                dt.Columns.Add("LinkDateId", typeof(string));
                dt.Columns.Add("FixedEscalation", typeof(string));
                dt.Columns.Add("UntilMajorCap", typeof(string));
                dt.Columns.Add("IsEnergy", typeof(string));

                int i, k;

                DataTable dt_sourcedata = new DataTable();

                //       COLUMN WILL REPRESENT EITHER EXIST OR NEW
                //   ROW REPRESENTS THAT EXIST OR NEW WITH SOURCE ID AND TARGET ID                                  
                //      	0	1	2	3
                //       NEW_EXIST   Src_ModelDeckId     Trg_ModelDeckId     Status
                //   0	NEW	         1		1   IsAlreadyBelongsToOtherModelDeckID
                //   1	EXIST	   1	11   IsAlreadyBelongsToOtherModelDeckID
                //   2	EXIST	   2	12   Nothing
                //   3	EXIST	   3	13   Nothing
                //   4	EXIST	   4	14   Nothing
                //   5	EXIST	   5	15   Nothing
                //   6	NEW	        22		16    IsAlreadyBelongsToOtherModelDeckID
                //   7	NEW	        33		XX    Not Exist

                if (System.Convert.ToInt32(s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                {
                    // Element [0,0] is read as a count; a value of 0 skips the whole copy. The
                    // string returned for column 1 of the array is placed inside IN(...), so it
                    // must be a valid SQL list of source ModelDeckIds.
                    string s_sModelDeckIds = Get_StrwithCommafrom2DArr(s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs, 1);

                    // Get data from source Table based on selected Source Project
                    sSql = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, IsEnergy" +
                    " FROM " + sSourceServerDBName + "Model.Deck where ModelDeckId in(" + s_sModelDeckIds + ")";

                    // Decks are read through the source connection, so the sSourceServerDBName
                    // prefix is resolved on the source server.
                    dt_sourcedata = phdAdoSource.LoadDataTable(sSql, "Model.Deck");

                    i = 0;
                    if (dt_sourcedata.Rows.Count > 0)
                    {
                        // k is the first target ID recorded in the mapping table. For example, if
                        // it returns 40, the first copied deck is mapped to 40, the second to 41,
                        // and so on.
                        k = Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                        foreach (DataRow dr in dt_sourcedata.Rows)
                        {
                            sModelDeckId = dt_sourcedata.Rows[i][0].ToString().TrimEnd();

                            sIsPublished = dt_sourcedata.Rows[i][1].ToString().TrimEnd();
                            // A Boolean column's ToString gives "True" or "False". Here "True"
                            // becomes "1", and anything else, including a NULL read as an empty
                            // string, becomes "0". The same rule is used for DoNotApplyCap,
                            // FixedEscalation, UntilMajorCap and IsEnergy below.
                            if (sIsPublished == "True")
                            {
                                sIsPublished = "1";
                            }
                            else
                            {
                                sIsPublished = "0";
                            }
                            sAction = dt_sourcedata.Rows[i][2].ToString().TrimEnd();

                            sCapValue = dt_sourcedata.Rows[i][3].ToString().TrimEnd();

                            sDoNotApplyCap = dt_sourcedata.Rows[i][4].ToString().TrimEnd();
                            if (sDoNotApplyCap == "True")
                            {
                                sDoNotApplyCap = "1";
                            }
                            else
                            {
                                sDoNotApplyCap = "0";
                            }

                            sCorpQualifierTypeId = dt_sourcedata.Rows[i][5].ToString().TrimEnd();

                            sLinkDateId = dt_sourcedata.Rows[i][6].ToString().TrimEnd();
                            // The source LinkDateId is replaced by the value AddGet_LinkDate
                            // returns, and that returned value is what gets written to the target
                            // deck.
                            sLinkDateId = AddGet_LinkDate(phdAdoSource, phdAdoTarget, sLinkDateId, sSourceServerDBName);

                            sFixedEscalation = dt_sourcedata.Rows[i][7].ToString().TrimEnd();
                            if (sFixedEscalation == "True")
                            {
                                sFixedEscalation = "1";
                            }
                            else
                            {
                                sFixedEscalation = "0";
                            }

                            sUntilMajorCap = dt_sourcedata.Rows[i][8].ToString().TrimEnd();
                            if (sUntilMajorCap == "True")
                            {
                                sUntilMajorCap = "1";
                            }
                            else
                            {
                                sUntilMajorCap = "0";
                            }

                            sIsEnergy = dt_sourcedata.Rows[i][9].ToString().TrimEnd();
                            if (sIsEnergy == "True")
                            {
                                sIsEnergy = "1";
                            }
                            else
                            {
                                sIsEnergy = "0";
                            }

                            //Add new data to temp Table
                            sSql = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId,FixedEscalation,UntilMajorCap,IsEnergy) " +
                                "Values(" + sIsPublished + "," + sAction + ",'" + sCapValue + "', '" + sDoNotApplyCap + "','" + sCorpQualifierTypeId + "','"
                                + sLinkDateId + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sIsEnergy + "')";
                            // The INSERT leaves out ModelDeckId, so the target database assigns
                            // the deck's ID. The mapping row written next records k as the target
                            // ID.
                            phdAdoTarget.ExecuteNonQuery(sSql);

                            //Update the TempMerge_CorpModelDeckId  table with New Values as New added values  [ModelDeckId]	[ModelDeckIdSrc]	[ModelDeckIdTrg]	[CorpProdId] [IsNewModelDeckIdAdded]
                            string sTrgModelDeckId = k.ToString();

                            // This row links the source deck ID to k. Add_TRG_New_ModelAttributes
                            // and Add_Corp_Model_DeckSegment later look up the target deck through
                            // ModelDeckIdSrc.
                            sSql = "Insert into PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) " +
                                "Values(" + sModelDeckId + "," + sTrgModelDeckId + ",1)";

                            phdAdoTarget.ExecuteNonQuery(sSql);

                            // k and i both go up by one for each source deck, keeping the recorded
                            // target IDs consecutive in the order the source rows were read.
                            k = k + 1;
                            i = i + 1;
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Corp_New_ModelDeckVals().", ex);
            }
        }

        /// <summary>
        /// Copies the source Model.Attributes rows of every deck listed in
        /// TempMerge_CorpModelDeckId into the target. Currency and deck type are translated by
        /// label, and product IDs through TempMerge_CorpProd. The list argument is checked only for
        /// being non-empty; the rows chosen come from the mapping table join.
        /// </summary>
        public static bool Add_TRG_New_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, List<string> sLst_MdlDkID_From2DAArrSRC)
        {
            int i = 0;
            int k = 0;

            string sSql, sLabel, sModelDeckId, sCurrencyId, sProductId, sDeckTypeId, sCorpCurrencyLabel, sCorpCurrencyId, sCorpProdId, sTRGCorpCurrencyId, sTRGCorpProdId, sTRGModelDeckId, sTRGDeckTypeId;
            sTRGCorpCurrencyId = sTRGCorpProdId =  sTRGModelDeckId = sTRGDeckTypeId = "";

            try
            {
                
                DataTable sourcemodelAttbdt = new DataTable();

                DataTable dt = new DataTable();
                dt.Columns.Add("ModelDeckId", typeof(Int32));
                dt.Columns.Add("CurrencyId", typeof(string));
                dt.Columns.Add("Label", typeof(string));
                dt.Columns.Add("ProductId", typeof(string));
                dt.Columns.Add("DeckTypeId", typeof(string));

                // An empty list skips the copy, and the method returns true.
                if (sLst_MdlDkID_From2DAArrSRC.Count > 0)
                {
                    // Get data from source Table based on selected Source Project

                    sSql = "SELECT MdAtb.ModelDeckId,MdAtb.CurrencyId,MdAtb.Label,MdAtb.ProductId, MdAtb.DeckTypeId" +
                    " FROM " + sSourceServerDBName + "Model.Attributes MdAtb INNER JOIN PhdMerge.TempMerge_CorpModelDeckId TmpMdlDkID ON MdAtb.ModelDeckId = TmpMdlDkID.ModelDeckIdSrc";

                    // The query runs on the target connection, because it joins the source table,
                    // reached through the sSourceServerDBName prefix, with the mapping table that
                    // lives in the target database.
                    sourcemodelAttbdt = phdAdoTarget.LoadDataTable(sSql, "Model.Attributes");

                    if (sourcemodelAttbdt.Rows.Count > 0)
                    {
                        // k is read only once, before the loop, and advances by one per row.
                        k = Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);
                        
                        foreach (DataRow dr in sourcemodelAttbdt.Rows)
                        {
                            sModelDeckId = sourcemodelAttbdt.Rows[i][0].ToString().TrimEnd();
                            sTRGModelDeckId = k.ToString(); // This is ID
                            // Get "CorpCurrencyId" Source ID and then
                            //Get Trg ID of CorpCurrency from Named String sCorpCurrencyLabel
                            // Get CorpCurrency Label with Source Id i.e sCorpCurrencyId
                            sCurrencyId = sourcemodelAttbdt.Rows[i][1].ToString().TrimEnd();
                            // The currency ID is wrapped as an N'...' literal because it is placed
                            // into a WHERE clause by the lookup helper.
                            sCurrencyId = "N'" + sCurrencyId + "'";
                            // The last argument, "Source", makes the lookup read the label from
                            // the source Corp.Currency table using the source currency ID.
                            string sCorpCurrencyLabel2 = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "Label", $"{sSourceServerDBName}Corp.Currency", "CorpCurrencyId", sCurrencyId,
                                                        "Source");
                            // Single quotes in the label are doubled so that the label can be
                            // embedded as an N'...' SQL literal. For example, O'Neil becomes
                            // N'O''Neil'.
                            sCorpCurrencyLabel2 = "N'" + sCorpCurrencyLabel2.Replace("'", "''") + "'";
                            // The target currency is found by label, so it is only matched when a
                            // Corp.Currency row with the same label exists in the target.
                            sTRGCorpCurrencyId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "CorpCurrencyId", "Corp.Currency", "Label", sCorpCurrencyLabel2);


                            sLabel = sourcemodelAttbdt.Rows[i][2].ToString().TrimEnd();
                            // Doubling the quotes keeps labels that contain an apostrophe from
                            // ending the '...' literal in the INSERT below.
                            sLabel = sLabel.Replace("'", "''"); // "'" Replace , as some string contains single quotees
                            sCorpProdId = sourcemodelAttbdt.Rows[i][3].ToString().TrimEnd();
                            sTRGCorpProdId = "";

                            var isTableExists = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')";
                            // The product mapping table is checked on every row. If it does not
                            // exist, the loop stops; rows already inserted remain, and the method
                            // still returns true.
                            if (phdAdoTarget.ExecuterScalar<int>(isTableExists, System.Data.CommandType.Text) <= 0)
                            {
                                break;
                            }

                            // The source product ID is placed unquoted in the SQL, so it must be
                            // numeric text.
                            sSql = "SELECT CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sCorpProdId;

                            sTRGCorpProdId = Get_ValueStrfromTable(phdAdoTarget, sSql);

                            sDeckTypeId = sourcemodelAttbdt.Rows[i][4].ToString().TrimEnd();
                            // Deck types are matched the same way as currencies: the label is read
                            // from the source Model.DeckTypes, and the target DeckTypeId is looked
                            // up by that label.
                            string sModelDeckLabel2 = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "ModelDeckLabel", $"{sSourceServerDBName}Model.DeckTypes", "DeckTypeId", sDeckTypeId, "Source");
                            sModelDeckLabel2 = "N'" + sModelDeckLabel2.Replace("'", "''") + "'";
                            sTRGDeckTypeId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "DeckTypeId", "Model.DeckTypes", "ModelDeckLabel", sModelDeckLabel2);

                            // The target deck ID is taken from the mapping row written by
                            // Add_Corp_New_ModelDeckVals. This value, not k, is what the INSERT
                            // uses.
                            sSql = "SELECT ModelDeckIdTrg FROM PhdMerge.TempMerge_CorpModelDeckId where ModelDeckIdSrc = " + sModelDeckId;

                            sTRGModelDeckId = Get_ValueStrfromTable(phdAdoTarget, sSql);


                            // The mapped currency ID goes in unquoted, while label, product and
                            // deck type go in as quoted literals.
                            sSql = "Insert into Model.Attributes(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) " +
                                "Values(" + sTRGModelDeckId + "," + sTRGCorpCurrencyId + ",'" + sLabel + "','" + sTRGCorpProdId + "','" + sTRGDeckTypeId + "')";

                            phdAdoTarget.ExecuteNonQuery(sSql);

                            sTRGModelDeckId = k.ToString();
                            k = k + 1;
                            i = i + 1;
                        }
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_TRG_New_ModelAttributes().", ex);
            }
        }

        /// <summary>
        /// Copies the Model.Attributes rows of one source deck to an existing target deck ID
        /// supplied by the caller. The same currency, product and deck-type translation is used as
        /// for new decks, and each label is passed through AddDigitatEndofLabel_NewMethod before
        /// insert.
        /// </summary>
        public static bool Add_TRG_Exist_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSRCMdlDkID, string sTRGMdlDkID)
        {
            int i = 0;
            string sSql, sLabel, sModelDeckId, sCurrencyId, sProductId, sDeckTypeId, sCorpCurrencyLabel, sCorpCurrencyId, sCorpProdId;
            string sTRGCorpCurrencyId, sTRGCorpProdId, sTRGModelDeckId, sTRGDeckTypeId, sMdlDkId_TO_BeDeleted_TargetProj;
            sTRGCorpCurrencyId = sTRGCorpProdId =  sTRGModelDeckId = sTRGDeckTypeId = "";
            try
            {
                DataTable sourcemodelAttbdt = new DataTable();

                DataTable dt = new DataTable();
                dt.Columns.Add("ModelDeckId", typeof(Int32));
                dt.Columns.Add("CurrencyId", typeof(string));
                dt.Columns.Add("Label", typeof(string));
                dt.Columns.Add("ProductId", typeof(string));
                dt.Columns.Add("DeckTypeId", typeof(string));

                // Get data from source Table based on selected Source Project
                sSql = "SELECT ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId FROM " + sSourceServerDBName + "Model.Attributes where ModelDeckId = " + sSRCMdlDkID;

                // Unlike the new-deck path, this query runs on the source connection and filters
                // on a single source ModelDeckId.
                sourcemodelAttbdt = phdAdoSource.LoadDataTable(sSql, "Model.Attributes");

                if (sourcemodelAttbdt.Rows.Count > 0)
                {
                    // The value returned is not used by the inserts below; every row uses
                    // sTRGMdlDkID as its ModelDeckId.
                    var max_TableID = Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);

                    foreach (DataRow dr in sourcemodelAttbdt.Rows)
                    {
                        // The currency is translated exactly as in Add_TRG_New_ModelAttributes:
                        // the source ID gives a label, and the label gives the target ID.
                        sCurrencyId = sourcemodelAttbdt.Rows[i][1].ToString().TrimEnd();
                        sCurrencyId = "N'" + sCurrencyId + "'";
                        string sCorpCurrencyLabel2 = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "Label", sSourceServerDBName + "Corp.Currency", "CorpCurrencyId", sCurrencyId, "Source");
                        sCorpCurrencyLabel2 = "N'" + sCorpCurrencyLabel2.Replace("'", "''") + "'";
                        sTRGCorpCurrencyId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "CorpCurrencyId", "Corp.Currency", "Label", sCorpCurrencyLabel2);

                        string tmpSourcemodelAttbLabel = sourcemodelAttbdt.Rows[i][2].ToString().TrimEnd();
                        string sLabel_WithDigitAdded = tmpSourcemodelAttbLabel;
                        // The helper receives the raw label with its quotes not yet doubled,
                        // together with the target table and column. Its result replaces the
                        // source label.
                        sLabel = AddDigitatEndofLabel_NewMethod(phdAdoTarget, sLabel_WithDigitAdded, "Model.Attributes", "Label", "Label");
                        sLabel_WithDigitAdded = sLabel;
                        // Quotes are doubled only after the label helper has returned, so that the
                        // helper compares the real text.
                        sLabel = sLabel_WithDigitAdded.Replace("'", "''"); // "'" Replace , as some string contains single quotees

                        sCorpProdId = sourcemodelAttbdt.Rows[i][3].ToString().TrimEnd();
                        sTRGCorpProdId = "";

                        // If the product mapping table is missing, the loop stops. Any attributes
                        // already inserted for this deck remain, and the method still returns
                        // true.
                        var isTableExists = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')";
                        if (phdAdoTarget.ExecuterScalar<int>(isTableExists, System.Data.CommandType.Text) <= 0)
                        {
                            break;
                        }

                        sSql = "SELECT CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sCorpProdId;

                        sTRGCorpProdId = Get_ValueStrfromTable(phdAdoTarget, sSql);


                        sDeckTypeId = sourcemodelAttbdt.Rows[i][4].ToString().TrimEnd();
                        string sModelDeckLabel2 = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "ModelDeckLabel", $"{sSourceServerDBName}Model.DeckTypes", "DeckTypeId", sDeckTypeId,
                                                    "Source");
                        sModelDeckLabel2 = "N'" + sModelDeckLabel2.Replace("'", "''") + "'";
                        sTRGDeckTypeId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "DeckTypeId", "Model.DeckTypes", "ModelDeckLabel", sModelDeckLabel2);

                        // Every attribute row from this source deck is attached to the same target
                        // deck ID, sTRGMdlDkID.
                        sSql = "Insert into Model.Attributes(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) " +
                            "Values(" + sTRGMdlDkID + "," + sTRGCorpCurrencyId + ",'" + sLabel + "','" + sTRGCorpProdId + "','" + sTRGDeckTypeId + "')";

                        phdAdoTarget.ExecuteNonQuery(sSql);
                        i = i + 1;

                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_TRG_Exist_ModelAttributes().", ex);
            }
        }

        /// <summary>
        /// Copies the source Model.DeckSegment rows of every deck in TempMerge_CorpModelDeckId to
        /// the target in a single bulkInsert. Each row's ModelDeckId is replaced by the mapped
        /// target deck ID.
        /// </summary>
        public static bool Add_Corp_Model_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string[,] s2DArr_MdlDkIdsSrcTrg_FromTmpTbl)
        {
            string sSql, sLabel, sModelDeckId, sModelDeckIds, sSourceModelDeckId, sTargetModelDeckId, sModelDeckSegmentId, sTargetModelDeckSegmentId, sSequence, sLength, sSegmentValue, sRet, msg;
            sLength = sSegmentValue =  sSequence =  sTargetModelDeckSegmentId =  sTargetModelDeckId =  sSourceModelDeckId = sLabel = sModelDeckId = sModelDeckIds = msg = "";
            sModelDeckSegmentId = "";

            int i, k;
            int IncreaseTableId = 0;

            MergeCls.sMsg_CaseMerge = "";
           
            try
            {
                DataTable sourcemodelDecksegmentdt = new DataTable();

                DataTable dt = new DataTable();
                dt.Columns.Add("ModelDeckSegmentId", typeof(Int32));
                dt.Columns.Add("ModelDeckId", typeof(string));
                dt.Columns.Add("Sequence", typeof(string));
                dt.Columns.Add("Length", typeof(string));
                dt.Columns.Add("SegmentValue", typeof(string));

                // Segment IDs are numbered downward from -1: the first row gets -1, the second -2,
                // and so on.
                IncreaseTableId = -1;

                DataTable dt_sourcedata = new DataTable();

                // Get data from source Table based on selected Source Project
                sSql = "SELECT DSeg.ModelDeckSegmentId, DSeg.ModelDeckId , DSeg.Sequence, DSeg.Length, DSeg.SegmentValue, Tmp.ModelDeckIdTrg" +
                    " FROM " + sSourceServerDBName + "Model.DeckSegment DSeg INNER JOIN PhdMerge.TempMerge_CorpModelDeckId Tmp ON DSeg.ModelDeckId = Tmp.ModelDeckIdSrc";

                // The query runs on the target connection because it joins the source segments
                // with the mapping table in the target database. Its sixth column is
                // ModelDeckIdTrg.
                dt_sourcedata = phdAdoTarget.LoadDataTable(sSql, "Model.DeckSegment");

                i = 0;

                foreach (DataRow dr in dt_sourcedata.Rows)
                {
                    sModelDeckSegmentId = IncreaseTableId.ToString();

                    sSourceModelDeckId = GetStr_SearchedValFrom2DArr(dt_sourcedata.Rows[i][1].ToString().TrimEnd(), s2DArr_MdlDkIdsSrcTrg_FromTmpTbl);
                    // Column 5 is Tmp.ModelDeckIdTrg from the join, so no separate lookup is
                    // needed to find the target deck.
                    sModelDeckId = dt_sourcedata.Rows[i][5].ToString().TrimEnd(); // The query already returns the target ID

                    sSequence = dt_sourcedata.Rows[i][2].ToString().TrimEnd();

                    sLength = dt_sourcedata.Rows[i][3].ToString().TrimEnd();

                    sSegmentValue = dt_sourcedata.Rows[i][4].ToString().TrimEnd();

                    // Sequence, Length and SegmentValue are copied unchanged from the source
                    // segment.
                    dt.Rows.Add(sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSegmentValue);

                    IncreaseTableId = IncreaseTableId - 1;

                    i = i + 1;
                }
                // If no mapped deck has segments, nothing is bulk inserted and the method returns
                // true.
                if (dt.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("Model.DeckSegment", dt, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Corp_Model_DeckSegment().", ex);
            }
        }

        /// <summary>
        /// Copies the Model.DeckSegment rows of one source deck to an existing target deck ID, in a
        /// single bulkInsert. It uses the same downward ID numbering as Add_Corp_Model_DeckSegment.
        /// </summary>
        public static bool Add_Corp_ExistModel_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSRCMdlDkID, string sTRGMdlDkID)
        {
            string sSql, sLabel, sModelDeckId, sModelDeckIds, sSourceModelDeckId,sTargetModelDeckId, sModelDeckSegmentId, sTargetModelDeckSegmentId, sSequence, sLength, sSegmentValue, sMdlDkId_TO_BeDeleted_TargetProj;
            sLength = sSegmentValue = sSequence = sTargetModelDeckSegmentId = sTargetModelDeckId = sSourceModelDeckId = sLabel = sModelDeckId = sModelDeckIds = sMdlDkId_TO_BeDeleted_TargetProj = "";
            int i, k;
            int IncreaseTableId = 0;

            MergeCls.sMsg_CaseMerge = "";

            try
            {
                DataTable sourcemodelDecksegmentdt = new DataTable();

                DataTable dt = new DataTable();
                dt.Columns.Add("ModelDeckSegmentId", typeof(Int32));
                dt.Columns.Add("ModelDeckId", typeof(string));
                dt.Columns.Add("Sequence", typeof(string));
                dt.Columns.Add("Length", typeof(string));
                dt.Columns.Add("SegmentValue", typeof(string));

                // Numbering starts again at -1 on every call, so each call builds IDs -1, -2, and
                // so on for its own rows.
                IncreaseTableId = -1;

                DataTable dt_sourcedata = new DataTable();

                // Get data from source Table based on selected Source Project
                sSql = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM " + sSourceServerDBName + "Model.DeckSegment where ModelDeckId = " + sSRCMdlDkID;

                // The source deck ID is placed unquoted in the WHERE clause, so it must be numeric
                // text.
                dt_sourcedata = phdAdoSource.LoadDataTable(sSql, "Model.DeckSegment");


                i = 0;

                foreach (DataRow dr in dt_sourcedata.Rows)
                {
                    sModelDeckSegmentId = IncreaseTableId.ToString();

                    // Every copied segment is attached to the target deck ID supplied by the
                    // caller.
                    sModelDeckId = sTRGMdlDkID.ToString();

                    sSequence = dt_sourcedata.Rows[i][2].ToString().TrimEnd();

                    sLength = dt_sourcedata.Rows[i][3].ToString().TrimEnd();

                    sSegmentValue = dt_sourcedata.Rows[i][4].ToString().TrimEnd();

                    dt.Rows.Add(sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSegmentValue);

                    IncreaseTableId = IncreaseTableId - 1;
                    i = i + 1;
                }
                // A source deck with no segments produces an empty table, so nothing is written.
                if (dt.Rows.Count > 0)
                {
                    phdAdoTarget.bulkInsert("Model.DeckSegment", dt, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Add_Corp_ExistModel_DeckSegment().", ex);
            }
        }


        public partial class MergePublicModelDecksCls
        {
            /// <summary>
            /// Pairs each source deck ID in column 1 of the array with every target deck ID in
            /// column 2, and compares their dbo.ModelDeck rows field by field. A source ID with no
            /// matching target is appended to sLstUnmatched_ModelDeckIDSrc, which is changed in
            /// place and returned. The comparison covers every selected column except ModelDeckId
            /// and LinkDateId.
            /// </summary>
            public static List<string> Check_IfCorpModelDeckMimatched(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, List<string> sLstUnmatched_ModelDeckIDSrc, string[,] s2DArr_NewModelAttb)
            {

                bool bExists = false;
                string sSql, sModelDeckId, sSourceModelDeckId, sTargetModelDeckId, sSourceIsPublished, sTargetIsPublished, sSourceAction, sTargetAction,
                    sSourceCapValue, sTargetCapValue, sSourceDoNotApplyCap, sTargetDoNotApplyCap, sSourceCorpQualifierTypeId, sTargetCorpQualifierTypeId,
                    sSourceFixedEscalation, sTargetFixedEscalation, sSourceUntilMajorCap, sTargetUntilMajorCap, sSourceUnitId, sTargetUnitId,
                    sSourceDUnitId, sTargetDUnitId;

                sSourceIsPublished = sSourceAction = sSourceCapValue = sSourceDoNotApplyCap = sSourceCorpQualifierTypeId = sSourceFixedEscalation =
                    sSourceUntilMajorCap = sSourceUnitId = sSourceDUnitId = "";

                sTargetIsPublished = sTargetAction = sTargetCapValue = sTargetDoNotApplyCap = sTargetCorpQualifierTypeId = sTargetFixedEscalation =
                    sTargetUntilMajorCap = sTargetUnitId = sTargetDUnitId = "";
                sModelDeckId = "";
                sSql = "";

                try
                {


                    MergeCls.sMsg_CaseMerge = "";

                    // Element [0,0] gives the number of array rows to scan for both the outer and
                    // the inner loop. A value of 0 returns the list unchanged.
                    if (System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) > 0)
                    {
                        for (int w = 0; w < System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); w++) // w= 0 IS COUNT NO
                        {
                            // Each source row w is compared with every target row k until one
                            // matches. For example, with a count of 3, source w is compared with
                            // targets 0, 1 and 2, and is marked unmatched only if target 2 also
                            // differs.
                            for (int k = 0; k < System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); k++)  // Value of this count wiill be 1 if Source Model Deck ID Does NOT Exists in Target
                            {
                                sSourceModelDeckId = s2DArr_NewModelAttb[w, 1];
                                sTargetModelDeckId = s2DArr_NewModelAttb[k, 2];

                                bExists = false;
                                // A source ID that is already in the list is skipped, so it is
                                // neither queried again nor added twice by this method.
                                if (sLstUnmatched_ModelDeckIDSrc.Count > 0)
                                {
                                    bExists = GetBol_SearchedValExistsinList(sSourceModelDeckId, sLstUnmatched_ModelDeckIDSrc);
                                }
                                else
                                {
                                    bExists = false;
                                }
                                if (bExists == false)
                                {

                                    DataTable sourcepublicmodeldeckdt = new DataTable();
                                    sSql = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM " + sSourceServerDBName + "dbo.ModelDeck where ModelDeckId = " + sSourceModelDeckId;
                                    // Both source and target rows are read through the same
                                    // connection; only the sSourceServerDBName prefix tells them
                                    // apart.
                                    sourcepublicmodeldeckdt = phdAdo.LoadDataTable(sSql, "dbo.ModelDeck");

                                    DataTable targetpublicmodeldeckdt = new DataTable();
                                    sSql = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM dbo.ModelDeck where ModelDeckId = " + sTargetModelDeckId;
                                    targetpublicmodeldeckdt = phdAdo.LoadDataTable(sSql, "dbo.ModelDeck");


                                    // Only row 0 of each result is read. If either deck ID has no
                                    // dbo.ModelDeck row, this throws and the error is wrapped by
                                    // the catch below.
                                    sSourceIsPublished = sourcepublicmodeldeckdt.Rows[0][1].ToString().TrimEnd();
                                    sTargetIsPublished = targetpublicmodeldeckdt.Rows[0][1].ToString().TrimEnd();

                                    sSourceAction = sourcepublicmodeldeckdt.Rows[0][2].ToString().TrimEnd();
                                    sTargetAction = targetpublicmodeldeckdt.Rows[0][2].ToString().TrimEnd();

                                    sSourceCapValue = sourcepublicmodeldeckdt.Rows[0][3].ToString().TrimEnd();
                                    sTargetCapValue = targetpublicmodeldeckdt.Rows[0][3].ToString().TrimEnd();

                                    sSourceDoNotApplyCap = sourcepublicmodeldeckdt.Rows[0][4].ToString().TrimEnd();
                                    sTargetDoNotApplyCap = targetpublicmodeldeckdt.Rows[0][4].ToString().TrimEnd();

                                    sSourceCorpQualifierTypeId = sourcepublicmodeldeckdt.Rows[0][5].ToString().TrimEnd();
                                    sTargetCorpQualifierTypeId = targetpublicmodeldeckdt.Rows[0][5].ToString().TrimEnd();

                                    // Column 6, LinkDateId, is skipped, so a difference in link
                                    // date alone does not make the decks count as mismatched.
                                    sSourceFixedEscalation = sourcepublicmodeldeckdt.Rows[0][7].ToString().TrimEnd();
                                    sTargetFixedEscalation = targetpublicmodeldeckdt.Rows[0][7].ToString().TrimEnd();

                                    sSourceUntilMajorCap = sourcepublicmodeldeckdt.Rows[0][8].ToString().TrimEnd();
                                    sTargetUntilMajorCap = targetpublicmodeldeckdt.Rows[0][8].ToString().TrimEnd();

                                    sSourceUnitId = sourcepublicmodeldeckdt.Rows[0][9].ToString().TrimEnd();
                                    sTargetUnitId = targetpublicmodeldeckdt.Rows[0][9].ToString().TrimEnd();

                                    sSourceDUnitId = sourcepublicmodeldeckdt.Rows[0][10].ToString().TrimEnd();

                                    sTargetDUnitId = targetpublicmodeldeckdt.Rows[0][10].ToString().TrimEnd();

                                    // All values are compared as trimmed strings, so values that
                                    // differ only by trailing spaces count as equal.
                                    if (sSourceIsPublished == sTargetIsPublished && sSourceAction == sTargetAction && sSourceCapValue == sTargetCapValue && sSourceDoNotApplyCap == sTargetDoNotApplyCap &&
                                        sSourceCorpQualifierTypeId == sTargetCorpQualifierTypeId && sSourceFixedEscalation == sTargetFixedEscalation && sSourceUntilMajorCap == sTargetUntilMajorCap &&
                                        sSourceUnitId == sTargetUnitId && sSourceDUnitId == sTargetDUnitId)
                                    {
                                        // A matching target ends the inner loop for this source
                                        // row, and the source ID is not added.
                                        break;
                                    }
                                    else if (System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) == k + 1)
                                    {
                                        // This branch is reached only when the last target row, k
                                        // equal to count minus one, also differs. Only then does
                                        // the source deck count as unmatched.
                                        sLstUnmatched_ModelDeckIDSrc.Add(sSourceModelDeckId);
                                    }
                                }
                            }
                        }
                    }
                    // The same list instance the caller passed in is returned, with any new
                    // unmatched IDs appended.
                    return sLstUnmatched_ModelDeckIDSrc;

                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Check_IfCorpModelDeckMimatched().", ex);
                }
            }

            /// <summary>
            /// For each array row, compares every segment of the source deck in column 1 with the
            /// segments of the target deck in column 2 of the same row, by Sequence, Length and
            /// SegmentValue. A source segment with no equal target segment adds its source deck ID
            /// to sLstUnmatched_ModelDeckIDSrc, which is changed in place and returned.
            /// </summary>
            public static List<string> Check_IfCorpModelDeckSegmentMismatched(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, List<string> sLstUnmatched_ModelDeckIDSrc, string[,] s2DArr_NewModelAttb)
            {
                bool bExists = false;

                string sSql, sSourceModelDeckId, sTargetModelDeckId, sSourceLength, sTargetLength, sSourceValue, sTargetValue, sSourceSeq, sTargetSeq;
                sSourceLength = sTargetLength = sSourceValue = sTargetValue = sSourceSeq = sTargetSeq = "";
                sSql = "";

                try
                {
                    

                    MergeCls.sMsg_CaseMerge = "";

                    if (System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]) > 0)
                    {
                        // Unlike the deck check, source and target are paired by row index here:
                        // row w is compared only with row w.
                        for (int w = 0; w < System.Convert.ToInt32(s2DArr_NewModelAttb[0, 0]); w++)
                        {
                            sSourceModelDeckId = s2DArr_NewModelAttb[w, 1];
                            // The target deck ID is taken from the same array row as the source
                            // ID.
                            sTargetModelDeckId = s2DArr_NewModelAttb[w, 2];

                            bExists = false;
                            if (sLstUnmatched_ModelDeckIDSrc.Count > 0)
                            {
                                bExists = GetBol_SearchedValExistsinList(sSourceModelDeckId, sLstUnmatched_ModelDeckIDSrc);
                            }
                            else
                            {
                                bExists = false;
                            }

                            // A deck already listed as unmatched, for example by the deck check,
                            // is not compared again.
                            if (bExists == false)
                            {
                                DataTable sourcemodeldeckScFtgdt = new DataTable();
                                sSql = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM " + sSourceServerDBName + "Model.DeckSegment where ModelDeckId = " + sSourceModelDeckId;

                                // Source segments are loaded through phdAdo with the source
                                // database prefix, the same connection used for the target
                                // segments.
                                sourcemodeldeckScFtgdt = phdAdo.LoadDataTable(sSql, "Model.DeckSegment");

                                if (sourcemodeldeckScFtgdt.Rows.Count > 0)
                                {
                                    int i = 0;


                                    // i tracks the current source segment, so Rows[i] is always
                                    // the current dr.
                                    foreach (DataRow dr in sourcemodeldeckScFtgdt.Rows)
                                    {
                                        // The target segments are queried again for every source
                                        // segment, so a deck with n source segments issues n
                                        // identical target queries.
                                        DataTable targetmodeldeckScFtg = new DataTable();
                                        sSql = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM Model.DeckSegment where ModelDeckId = " + sTargetModelDeckId;

                                        targetmodeldeckScFtg = phdAdo.LoadDataTable(sSql, "Model.DeckSegment");


                                        if (targetmodeldeckScFtg.Rows.Count > 0)
                                        {
                                            int j = 0;
                                            foreach (DataRow dr2 in targetmodeldeckScFtg.Rows)
                                            {
                                                // Segment values are compared as trimmed strings,
                                                // and the segment and deck IDs play no part in the
                                                // comparison.
                                                sSourceSeq = sourcemodeldeckScFtgdt.Rows[i][2].ToString().TrimEnd();
                                                sTargetSeq = targetmodeldeckScFtg.Rows[j][2].ToString().TrimEnd();

                                                sSourceLength = sourcemodeldeckScFtgdt.Rows[i][3].ToString().TrimEnd();
                                                sTargetLength = targetmodeldeckScFtg.Rows[j][3].ToString().TrimEnd();

                                                sSourceValue = sourcemodeldeckScFtgdt.Rows[i][4].ToString().TrimEnd();
                                                sTargetValue = targetmodeldeckScFtg.Rows[j][4].ToString().TrimEnd();


                                                // The first target segment that matches all three
                                                // fields ends the scan for this source segment.
                                                if (sSourceSeq == sTargetSeq && sSourceLength == sTargetLength && sSourceValue == sTargetValue)
                                                {
                                                    j = 0;  // to Reset countas per new inner loop
                                                    break;
                                                }
                                                else if (targetmodeldeckScFtg.Rows.Count == j + 1)
                                                {
                                                    // The source ID is added when the last target
                                                    // segment fails to match. This can happen once per
                                                    // unmatched segment, so the same ID can appear more
                                                    // than once. For example, with source segments
                                                    // (1,2,A) and (2,3,B) and a single target segment
                                                    // (1,2,A), the first source segment matches and the
                                                    // second adds the ID.
                                                    sLstUnmatched_ModelDeckIDSrc.Add(sSourceModelDeckId);
                                                }
                                                j = j + 1;
                                            }
                                        }
                                        // If the target deck has no segments at all, no comparison
                                        // runs, so the source deck is never added by this check.
                                        i = i + 1;
                                    }
                                }

                            }
                        }
                    }
                    // The caller's list is returned with the deck IDs that have mismatched
                    // segments appended.
                    return sLstUnmatched_ModelDeckIDSrc;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Check_IfCorpModelDeckSegmentMismatched().", ex);
                }
            }
        }

    }

}
