/*
 * Copies corporate model-deck data (decks, their attributes, their segments and the static
 * variables that point at them) from a source database into a target through two IPhdAdo
 * connections. It builds SQL text by concatenation and either inserts row by row or bulk-inserts a
 * staged DataTable. PhdMerge.TempMerge_CorpModelDeckId pairs source deck ids with target deck ids:
 * the deck methods add rows to it, and the attribute, segment and static-variable methods rewrite
 * ModelDeckId from it, from a 2-D array of the same pairs, or from a target id passed in, so decks
 * have to be merged before the rest. Currencies and deck types are matched between the databases
 * by label, and products through PhdMerge.TempMerge_CorpProd. Every public method wraps any
 * failure in a new Exception naming itself, and MergeCls.sMsg_CaseMerge is shared status text that
 * several methods clear or set.
 */
using System;
using System.Data;
using EcoIface;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;

using PRIVARA.Core;
using PRIVARA.ViewModels;


using System.Windows;
using System.Windows.Controls;

using PRIVARA.Common;


namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        #region classPublicModelDecks

        public partial class MergePublicModelDecksCls
        {

            /// <summary>
            /// Copies every source Corp.StaticVariable row into the target in one bulk insert,
            /// rewriting ModelDeckId through the deck mapping table; returns 1 when it finishes and
            /// otherwise throws.
            /// </summary>
            public static Int32 Add_New_MergeCorpOverrideStaticVar(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget)
            {
                string sSqlStmt = "";
                try
                {

                    String sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sxmal, sCanOverride;

                    sxmal = sCanOverride = sModelDeckId = sIsCashFormula = sTypeOf = sLabel = sCorpStaticVariableId = "";

                    // The shared status text is cleared first, so a run that finds no source rows
                    // leaves it empty rather than holding an earlier message.
                    MergeCls.sMsg_CaseMerge = "";

                    // Staging table for bulkInsert into Corp.StaticVariable; its column order must
                    // match the order of the values added per row in the loop below.
                    System.Data.DataTable m_DataTable_StaticVar = new System.Data.DataTable();
                    m_DataTable_StaticVar.Columns.Add("CorpStaticVariableId", typeof(System.Int32));
                    m_DataTable_StaticVar.Columns.Add("Label", typeof(string));
                    m_DataTable_StaticVar.Columns.Add("TypeOf", typeof(System.Int32));
                    m_DataTable_StaticVar.Columns.Add("IsCashFormula", typeof(System.Int32));
                    m_DataTable_StaticVar.Columns.Add("ModelDeckId", typeof(System.Int32));
                    m_DataTable_StaticVar.Columns.Add("xmal", typeof(System.String));
                    m_DataTable_StaticVar.Columns.Add("CanOverride", typeof(System.Int32));

                    // The database name is concatenated directly before the schema, so
                    // sSourceServerDBName must end with its own separator: "SrcDb." gives
                    // "SrcDb.Corp.StaticVariable", and an empty value reads from the connection's
                    // own database.
                    sSqlStmt = "SELECT CorpStaticVariableId,Label,TypeOf,IsCashFormula,ModelDeckId,xmal,CanOverride FROM " + sSourceServerDBName + "Corp.StaticVariable";

                    int Index, i;

                    System.Data.DataTable dataTable_CorpStaticVar = new System.Data.DataTable();

                    dataTable_CorpStaticVar = phdAdoSource.LoadDataTable(sSqlStmt, "Cases.OverrideStaticVar");

                    if (dataTable_CorpStaticVar.Rows.Count > 0)
                    {
                        // Index supplies CorpStaticVariableId and counts down while i counts up
                        // and tracks the same row as dr_x; three source rows are staged with ids
                        // 0, -1 and -2.
                        Index = i = 0;
                        foreach (DataRow dr_x in dataTable_CorpStaticVar.Rows)
                        {

                            sCorpStaticVariableId = Index.ToString();
                            sLabel = dataTable_CorpStaticVar.Rows[i][1].ToString().TrimEnd();
                            sTypeOf = dataTable_CorpStaticVar.Rows[i][2].ToString().TrimEnd();
                            // Convert.ToInt32 throws on an empty or non-numeric TypeOf, and the
                            // catch then aborts the whole method before anything is bulk-inserted;
                            // IsCashFormula and CanOverride are checked the same way.
                            Int32 iTypeOf = System.Convert.ToInt32(sTypeOf);
                            sIsCashFormula = dataTable_CorpStaticVar.Rows[i][3].ToString().TrimEnd();
                            Int32 iIsCashFormula = System.Convert.ToInt32(sIsCashFormula);
                            sModelDeckId = dataTable_CorpStaticVar.Rows[i][4].ToString().TrimEnd();
                            // The source deck id is swapped for the target id found in the mapping
                            // table through the target connection, so the deck merge must already
                            // have filled that table for every deck these variables use.
                            sModelDeckId = Get_ValueStrfromTable(phdAdoTarget, "SELECT ModelDeckIdTrg FROM PhdMerge.TempMerge_CorpModelDeckId where ModelDeckIdSrc = " + sModelDeckId);
                            sxmal = dataTable_CorpStaticVar.Rows[i][5].ToString().TrimEnd();
                            sCanOverride = dataTable_CorpStaticVar.Rows[i][6].ToString().TrimEnd();
                            Int32 iCanOverride = System.Convert.ToInt32(sCanOverride);
                            // Adding strings to the Int32 columns makes DataTable convert them
                            // here, so a non-numeric value, such as an empty mapped ModelDeckId,
                            // throws at this point and nothing is inserted.
                            m_DataTable_StaticVar.Rows.Add(sCorpStaticVariableId, sLabel, sTypeOf, sIsCashFormula, sModelDeckId, sxmal, sCanOverride);

                            Index--;
                            i++;
                        }

                    }

                    // Bulk insert and the success message happen only when at least one row was
                    // staged; with no source rows the method still returns 1 and the message stays
                    // empty.
                    if (m_DataTable_StaticVar.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Corp.StaticVariable", m_DataTable_StaticVar, false);

                        MergeCls.sMsg_CaseMerge = "Cases Override Static Var  Data Merged.";

                    }
                    return 1;
                }
                catch (Exception ex)
                {
                    MergeCls.sMsg_CaseMerge = "";
                    // The status text carries the exception text before the wrapped exception is
                    // rethrown, so callers see the error both in sMsg_CaseMerge and as the inner
                    // exception.
                    MergeCls.sMsg_CaseMerge = "Error in Add_New_MergeCorpOverrideStaticVar()." + ex;
                    throw new Exception("Error in Add_New_MergeCorpOverrideStaticVar().", ex);
                }
            }//Add_New_MergeCorpOverrideStaticVar


            /// <summary>
            /// Add_Corp_New_ModelDeckVals
            /// </summary>
            public static bool Add_Corp_New_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                     string sSourceServerDBName,
                                                    string[,] s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs)
            {

                // Inserts a target Model.Deck row for each source deck whose mapping row is
                // flagged as new, then records a further mapping row pairing it with its target
                // id. Only the first cell of the 2-D array is read, and it must parse as an
                // integer greater than zero for any work to happen. Returns true unless an
                // exception is wrapped and thrown.
                string sModelDeckId, sModelDeckIdNew, sIsPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId, sFixedEscalation, sUntilMajorCap, sIsEnergy;

                string sSqlStmt = "";
                try
                {


                    DataTable mDataTable_Attributes = new DataTable();
                    mDataTable_Attributes.Columns.Add("ModelDeckId", typeof(System.Int32));
                    mDataTable_Attributes.Columns.Add("IsPublished", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("Action", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("CapValue", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("DoNotApplyCap", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("CorpQualifierTypeId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("LinkDateId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("FixedEscalation", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("UntilMajorCap", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("IsEnergy", typeof(System.String));

                    int i, iResult;
                    DataTable dataTable_MUdlDk = new DataTable();
                    // Convert.ToInt32 throws on a non-numeric cell, so a malformed array fails the
                    // call instead of skipping it; a value of 0 or less returns true without
                    // touching either database.
                    if (System.Convert.ToInt32(s2DArr_NEW_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
                    {
                        // Only decks whose mapping row has IsNewModelDeckIdAdded = 1 are read. The
                        // mapping table carries no database prefix, so it resolves in the database
                        // of the connection the query runs on, here phdAdoSource.
                        sSqlStmt = "SELECT MdlDk.ModelDeckId, MdlDk.IsPublished, MdlDk.Action, MdlDk.CapValue, MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlDk.IsEnergy "
                                    + " FROM " + sSourceServerDBName + "Model.Deck MdlDk INNER JOIN PhdMerge.TempMerge_CorpModelDeckId TmpMdlDkID ON MdlDk.ModelDeckId = TmpMdlDkID.ModelDeckIdSrc Where TmpMdlDkID.IsNewModelDeckIdAdded = 1";
                        dataTable_MUdlDk = phdAdoSource.LoadDataTable(sSqlStmt, "Model.Deck");
                        i = 0;
                        if (dataTable_MUdlDk.Rows.Count > 0)
                        {
                            // iMaxID is read once before the loop and advanced by one per inserted
                            // deck: if it returns 50, three decks are recorded as 50, 51 and 52.
                            // The recorded ids match the ones Model.Deck really assigns only if
                            // the target hands them out in that same sequence.
                            int iMaxID = Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                            foreach (DataRow dr_x in dataTable_MUdlDk.Rows)
                            {
                                sModelDeckId = dataTable_MUdlDk.Rows[i][0].ToString().TrimEnd();
                                sIsPublished = dataTable_MUdlDk.Rows[i][1].ToString().TrimEnd();
                                // A bit column comes back as bool, whose ToString is "True" or
                                // "False"; anything else, including the empty string from DBNull,
                                // becomes "0". DoNotApplyCap, FixedEscalation, UntilMajorCap and
                                // IsEnergy are converted the same way.
                                if (sIsPublished == "True")
                                {
                                    sIsPublished = "1";
                                }
                                else
                                {
                                    sIsPublished = "0";
                                }


                                sAction = dataTable_MUdlDk.Rows[i][2].ToString().TrimEnd();
                                sCapValue = dataTable_MUdlDk.Rows[i][3].ToString().TrimEnd();
                                sDoNotApplyCap = dataTable_MUdlDk.Rows[i][4].ToString().TrimEnd();

                                if (sDoNotApplyCap == "True")
                                {
                                    sDoNotApplyCap = "1";
                                }
                                else
                                {
                                    sDoNotApplyCap = "0";
                                }

                                sCorpQualifierTypeId = dataTable_MUdlDk.Rows[i][5].ToString().TrimEnd();

                                sLinkDateId = dataTable_MUdlDk.Rows[i][6].ToString().TrimEnd();

                                // The source link-date id is replaced by whatever AddGet_LinkDate
                                // returns, and that value is what the new deck row stores as
                                // LinkDateId.
                                sLinkDateId = AddGet_LinkDate(phdAdoSource, phdAdoTarget, sLinkDateId, sSourceServerDBName);
                                sFixedEscalation = dataTable_MUdlDk.Rows[i][7].ToString().TrimEnd();
                                if (sFixedEscalation == "True")
                                {
                                    sFixedEscalation = "1";
                                }
                                else
                                {
                                    sFixedEscalation = "0";
                                }

                                sUntilMajorCap = dataTable_MUdlDk.Rows[i][8].ToString().TrimEnd();
                                if (sUntilMajorCap == "True")
                                {
                                    sUntilMajorCap = "1";
                                }
                                else
                                {
                                    sUntilMajorCap = "0";
                                }

                                sIsEnergy = dataTable_MUdlDk.Rows[i][9].ToString().TrimEnd();
                                if (sIsEnergy == "True")
                                {
                                    sIsEnergy = "1";
                                }
                                else
                                {
                                    sIsEnergy = "0";
                                }
                                // Values are spliced into the SQL text, and text columns pass
                                // through EscapeQuotes so embedded single quotes stay inside their
                                // literals. IsPublished is the only value left unquoted; the other
                                // flags go in as quoted '0' or '1'. ModelDeckId is not in the
                                // column list, so the target database assigns or defaults it.
                                sSqlStmt = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId,FixedEscalation,UntilMajorCap,IsEnergy) "
                                                        + "Values(" + sIsPublished + ",'" + EscapeQuotes(sAction) + "','" + EscapeQuotes(sCapValue) + "', '" + sDoNotApplyCap + "','" + EscapeQuotes(sCorpQualifierTypeId) + "','" + EscapeQuotes(sLinkDateId) + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sIsEnergy + "')";
                                iResult = phdAdoTarget.ExecuteNonQuery(sSqlStmt);

                                sModelDeckIdNew = iMaxID.ToString();
                                // Records the source-to-target pair with IsNewModelDeckIdAdded set
                                // (01 is the integer 1), which is the flag the segment merge
                                // filters on.
                                sSqlStmt = "Insert into PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) "
                                                        + "Values(" + sModelDeckId + "," + sModelDeckIdNew + ",01)";
                                phdAdoTarget.ExecuteNonQuery(sSqlStmt);
                                iMaxID++;
                                i++;
                            }
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_Corp_New_ModelDeckVals().", ex);
                }

            }// Add_Corp_New_ModelDeckVals


            /// <summary>
            /// Add_Corp_Exist_ModelDeckVals
            /// </summary>
            public static string Add_Corp_Exist_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                     string sSourceServerDBName,
                                                     string sSRCMdlDkID,
                                                     string sTRGLinkDate)

            {
                // Copies one source deck, sSRCMdlDkID, into target Model.Deck and returns the id
                // recorded for it, or an empty string when the query returns no rows. A non-empty
                // sTRGLinkDate is written as the link date instead of translating the source one.
                string sModelDeckId, sIsPublished, sAction, sCapValue, sDoNotApplyCap, sCorpQualifierTypeId, sLinkDateId, sFixedEscalation, sUntilMajorCap, sIsEnergy;

                string sSqlStmt = "";
                string sMdlDkIDNew = "";
                try
                {

                    sMdlDkIDNew = "";
  
                    int i;
                    DataTable dataTable_MUdlDk = new DataTable();

                    // Because of the inner join, the deck is copied only if the mapping table
                    // already has a row for it. Several mapping rows for the same source id give
                    // several result rows, so several decks are inserted and the last recorded id
                    // is returned. sSRCMdlDkID is spliced unquoted and must be numeric text.
                    sSqlStmt = "SELECT MdlDk.ModelDeckId, MdlDk.IsPublished, MdlDk.Action, MdlDk.CapValue, MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlDk.IsEnergy "
                                    + " FROM " + sSourceServerDBName + "Model.Deck MdlDk INNER JOIN PhdMerge.TempMerge_CorpModelDeckId TmpMdlDkID ON MdlDk.ModelDeckId = TmpMdlDkID.ModelDeckIdSrc Where MdlDk.ModelDeckId = " + sSRCMdlDkID;
                    dataTable_MUdlDk = phdAdoSource.LoadDataTable(sSqlStmt, "Model.Deck");
                    i = 0;
                    if (dataTable_MUdlDk.Rows.Count > 0)
                    {
                        // Same id rule as the new-deck path: the id returned is the value read
                        // here plus one for each earlier row, not one read back after the insert.
                        int iMaxID = Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                        foreach (DataRow dr_x in dataTable_MUdlDk.Rows)
                        {
                            sModelDeckId = dataTable_MUdlDk.Rows[i][0].ToString().TrimEnd();
                            sIsPublished = dataTable_MUdlDk.Rows[i][1].ToString().TrimEnd();
                            if (sIsPublished == "True")
                            {
                                sIsPublished = "1";
                            }
                            else
                            {
                                sIsPublished = "0";
                            }


                            sAction = dataTable_MUdlDk.Rows[i][2].ToString().TrimEnd();
                            sCapValue = dataTable_MUdlDk.Rows[i][3].ToString().TrimEnd();
                            sDoNotApplyCap = dataTable_MUdlDk.Rows[i][4].ToString().TrimEnd();

                            if (sDoNotApplyCap == "True")
                            {
                                sDoNotApplyCap = "1";
                            }
                            else
                            {
                                sDoNotApplyCap = "0";
                            }

                            sCorpQualifierTypeId = dataTable_MUdlDk.Rows[i][5].ToString().TrimEnd();

                            sLinkDateId = dataTable_MUdlDk.Rows[i][6].ToString().TrimEnd();

                            // A null or empty sTRGLinkDate falls back to translating the source
                            // link date through AddGet_LinkDate.
                            if (string.IsNullOrEmpty(sTRGLinkDate))
                            {
                                sLinkDateId = AddGet_LinkDate(phdAdoSource, phdAdoTarget, sLinkDateId, sSourceServerDBName);
                            }
                            else
                            {
                                sLinkDateId = sTRGLinkDate;
                            }
                            
                            sFixedEscalation = dataTable_MUdlDk.Rows[i][7].ToString().TrimEnd();
                            if (sFixedEscalation == "True")
                            {
                                sFixedEscalation = "1";
                            }
                            else
                            {
                                sFixedEscalation = "0";
                            }

                            sUntilMajorCap = dataTable_MUdlDk.Rows[i][8].ToString().TrimEnd();
                            if (sUntilMajorCap == "True")
                            {
                                sUntilMajorCap = "1";
                            }
                            else
                            {
                                sUntilMajorCap = "0";
                            }

                            sIsEnergy = dataTable_MUdlDk.Rows[i][9].ToString().TrimEnd();
                            if (sIsEnergy == "True")
                            {
                                sIsEnergy = "1";
                            }
                            else
                            {
                                sIsEnergy = "0";
                            }
                            // Same statement shape as in Add_Corp_New_ModelDeckVals, with the same
                            // quoting and escaping.
                            sSqlStmt = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId,FixedEscalation,UntilMajorCap,IsEnergy) "
                                                    + "Values(" + sIsPublished + ",'" + EscapeQuotes(sAction) + "','" + EscapeQuotes(sCapValue) + "', '" + sDoNotApplyCap + "','" + EscapeQuotes(sCorpQualifierTypeId) + "','" + EscapeQuotes(sLinkDateId) + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sIsEnergy + "')";
                            phdAdoTarget.ExecuteNonQuery(sSqlStmt);


                            sMdlDkIDNew = iMaxID.ToString();
                            // The mapping row is flagged as new, so Add_Corp_Model_DeckSegment
                            // would also pick up this deck's segments if it runs afterwards.
                            sSqlStmt = "Insert into PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) "
                                                    + "Values(" + sModelDeckId + "," + sMdlDkIDNew + ",01)";
                            phdAdoTarget.ExecuteNonQuery(sSqlStmt);
                            iMaxID++;
                            i++;

                        }
                    }

                    return sMdlDkIDNew;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_Corp_Exist_ModelDeckVals().", ex);
                }

            }//Add_Corp_Exist_ModelDeckVals


            /// <summary>
            /// Add_TRG_New_ModelAttributes
            /// </summary>
            public static bool Add_TRG_New_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                     string sSourceServerDBName)
            {
                // Inserts into target Model.Attributes one row for each source attribute whose
                // deck appears in the mapping table. Deck, currency, product and deck-type ids are
                // translated to target values. Returns true unless an exception is wrapped and
                // thrown.
                int i = 0;
                int iMaxAttrbID = 0;

                string sModelDeckId, sModelDeckIdSrc, sCurrencyId, sLabel, sProductId, sDeckTypeId;
                sModelDeckId = sCurrencyId = "";
                string sSqlStmt = "";

                try
                {

                    sModelDeckIdSrc = sModelDeckId = "";
                    DataTable dataTable_ModelAttributes = new DataTable();

                    DataTable mDataTable_Attributes = new DataTable();
                    mDataTable_Attributes.Columns.Add("ModelDeckId", typeof(System.Int32));
                    mDataTable_Attributes.Columns.Add("CurrencyId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("Label", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("ProductId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("DeckTypeId", typeof(System.String));

                    // Unlike the deck query, this join has no IsNewModelDeckIdAdded filter, so
                    // attributes of all mapped decks are copied; a source deck with several
                    // mapping rows yields one attribute row per mapping row.
                    sSqlStmt = "SELECT MdlAtb.ModelDeckId,MdlAtb.CurrencyId,MdlAtb.Label,MdlAtb.ProductId, MdlAtb.DeckTypeId "
                            + " FROM " + sSourceServerDBName + "Model.Attributes MdlAtb INNER JOIN PhdMerge.TempMerge_CorpModelDeckId TmpMdlDkID "
                            + " ON MdlAtb.ModelDeckId = TmpMdlDkID.ModelDeckIdSrc";
                    dataTable_ModelAttributes = phdAdoSource.LoadDataTable(sSqlStmt, "Model.Attributes");

                    if (dataTable_ModelAttributes.Rows.Count > 0)
                    {
                        iMaxAttrbID = Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);
                        foreach (DataRow dr_x in dataTable_ModelAttributes.Rows)
                        {
                            sModelDeckIdSrc = dataTable_ModelAttributes.Rows[i][0].ToString().TrimEnd();
                            sModelDeckId = iMaxAttrbID.ToString();
                            sCurrencyId = dataTable_ModelAttributes.Rows[i][1].ToString().TrimEnd();

                            // Currency is matched by label. The source CorpCurrencyId, quoted as
                            // an N'' literal, finds its Label in source Corp.Currency, and that
                            // label, quoted the same way, finds the target CorpCurrencyId with the
                            // same label; a source id whose label is "USD" becomes whichever
                            // target id carries "USD".
                            sCurrencyId = "N'" + EscapeQuotes(sCurrencyId) + "'";
                            string sLabel_ModAttri = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "Label", sSourceServerDBName + "Corp.Currency", "CorpCurrencyId", sCurrencyId, "Source");
                            sLabel_ModAttri = "N'" + EscapeQuotes(sLabel_ModAttri) + "'";
                            sCurrencyId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "CorpCurrencyId", "Corp.Currency", "Label", sLabel_ModAttri, "");

                            sLabel = dataTable_ModelAttributes.Rows[i][2].ToString().TrimEnd();

                            // Quotes in the label are doubled here by hand, so the insert uses
                            // sLabel as it is rather than passing it through EscapeQuotes a second
                            // time.
                            sLabel = sLabel.Replace("'", "''");

                            sProductId = dataTable_ModelAttributes.Rows[i][3].ToString().TrimEnd();
                            string sProductId_in_OldServer = "";
                            // object_id yields NULL for a missing table, so the count is 0 when
                            // PhdMerge.TempMerge_CorpProd does not exist. The loop then stops at
                            // this row, this row and all later ones are not inserted, and the
                            // method still returns true. The check runs once per row.
                            if (phdAdoTarget.ExecuterScalar<int>("SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')", System.Data.CommandType.Text) <= 0)
                            {
                                break;
                            }
                            // sProductId is spliced unquoted, so the source ProductId must be
                            // numeric text for the lookup in the product mapping table.
                            sSqlStmt = "SELECT CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sProductId;
                            sProductId_in_OldServer = Get_ValueStrfromTable(phdAdoTarget, sSqlStmt);

                            sDeckTypeId = dataTable_ModelAttributes.Rows[i][4].ToString().TrimEnd();

                            // Deck type is matched like currency, through ModelDeckLabel in the
                            // source and target Model.DeckTypes.
                            string sModDecker_Lbl = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "ModelDeckLabel", sSourceServerDBName + "Model.DeckTypes", "DeckTypeId", sDeckTypeId, "Source");
                            sModDecker_Lbl = "N'" + EscapeQuotes(sModDecker_Lbl) + "'";

                            sDeckTypeId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "DeckTypeId", "Model.DeckTypes", "ModelDeckLabel", sModDecker_Lbl, "");

                            // The target deck id comes from the mapping table on the target
                            // connection, so the decks must have been merged before attributes.
                            sSqlStmt = "SELECT ModelDeckIdTrg FROM PhdMerge.TempMerge_CorpModelDeckId where ModelDeckIdSrc = " + sModelDeckIdSrc;
                            sModelDeckId = Get_ValueStrfromTable(phdAdoTarget, sSqlStmt);

                            // ModelDeckId goes in unquoted and the other values quoted; currency,
                            // product and deck-type values are escaped here, while the label was
                            // escaped earlier.
                            sSqlStmt = "Insert into Model.Attributes(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) "
                                                    + "Values(" + sModelDeckId + ",'" + EscapeQuotes(sCurrencyId) + "','" + sLabel + "','" + EscapeQuotes(sProductId_in_OldServer) + "','" + EscapeQuotes(sDeckTypeId) + "')";
                            phdAdoTarget.ExecuteNonQuery(sSqlStmt);

                            sModelDeckId = iMaxAttrbID.ToString();
                            iMaxAttrbID++;

                            i++;
                        }

                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_TRG_New_ModelAttributes().", ex);
                }
            }//Add_TRG_New_ModelAttributes


            /// <summary>
            /// Add_TRG_Exist_ModelAttributes
            /// </summary>
            public static bool Add_TRG_Exist_ModelAttributes(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                     string sSourceServerDBName,
                                                     string sSRCMdlDkID, string sTRGMdlDkID)
            {
                // Copies the attributes of one source deck under a target deck id supplied by the
                // caller. Currency, product and deck type are translated as in
                // Add_TRG_New_ModelAttributes, and each label first passes through
                // AddDigitatEndofLabelNew.
                int i = 0;

                string sModelDeckId, sCurrencyId, sLabel, sProductId, sDeckTypeId;
                sModelDeckId = sCurrencyId = "";
                string sSqlStmt = "";

                try
                {

                    sModelDeckId = sCurrencyId = "";
                    DataTable dataTable_ModelAttributes = new DataTable();

                    DataTable mDataTable_Attributes = new DataTable();
                    mDataTable_Attributes.Columns.Add("ModelDeckId", typeof(System.Int32));
                    mDataTable_Attributes.Columns.Add("CurrencyId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("Label", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("ProductId", typeof(System.String));
                    mDataTable_Attributes.Columns.Add("DeckTypeId", typeof(System.String));

                    // There is no mapping join here, so every attribute of that source deck is
                    // read whether or not it has a mapping row; sSRCMdlDkID is spliced unquoted
                    // and must be numeric text.
                    sSqlStmt = "SELECT ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId "
                            + " FROM " + sSourceServerDBName + "Model.Attributes where ModelDeckId = " + sSRCMdlDkID; 
                    dataTable_ModelAttributes = phdAdoSource.LoadDataTable(sSqlStmt, "Model.Attributes");

                    if (dataTable_ModelAttributes.Rows.Count > 0)
                    {
                        Get_MaxIDfromTable("ModelDeckId", "Model.Attributes", phdAdoTarget);
                        foreach (DataRow dr_x in dataTable_ModelAttributes.Rows)
                        {
                            sCurrencyId = dataTable_ModelAttributes.Rows[i][1].ToString().TrimEnd();
                            sCurrencyId = "N'" + EscapeQuotes(sCurrencyId) + "'";
                            string sLabel_ModAttri = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "Label", sSourceServerDBName + "Corp.Currency", "CorpCurrencyId", sCurrencyId, "Source");
                            sLabel_ModAttri = "N'" + EscapeQuotes(sLabel_ModAttri) + "'";
                            sCurrencyId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "CorpCurrencyId", "Corp.Currency", "Label", sLabel_ModAttri, "");

                            sLabel = dataTable_ModelAttributes.Rows[i][2].ToString().TrimEnd();
                            
                            string sLabel_Orig = sLabel;

                            // The label written is the one AddDigitatEndofLabelNew returns for the
                            // target connection, table Model.Attributes and its Label column.
                            // Quotes are doubled only afterwards, so that call sees the raw text.
                            sLabel = AddDigitatEndofLabelNew(phdAdoTarget, sLabel_Orig, "Model.Attributes", "Label", "Label");

                            sLabel_Orig = sLabel;

                            sLabel = sLabel_Orig.Replace("'","''");

                            sProductId = dataTable_ModelAttributes.Rows[i][3].ToString().TrimEnd();
                            string sProductId_in_OldServer = "";
                            // If the product mapping table is missing, the loop stops just as in
                            // the new-attribute path: this row and all later ones are skipped, and
                            // true is still returned.
                            if (phdAdoTarget.ExecuterScalar<int>("SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')", System.Data.CommandType.Text) <= 0)
                            {
                                break;
                            }
                            sSqlStmt = "SELECT CorpProdIdTrg FROM PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = " + sProductId;
                            sProductId_in_OldServer = Get_ValueStrfromTable(phdAdoTarget, sSqlStmt);

                            sDeckTypeId = dataTable_ModelAttributes.Rows[i][4].ToString().TrimEnd();

                            string sModDecker_Lbl = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "ModelDeckLabel", sSourceServerDBName + "Model.DeckTypes", "DeckTypeId", sDeckTypeId, "Source");
                            sModDecker_Lbl = "N'" + EscapeQuotes(sModDecker_Lbl) + "'";

                            sDeckTypeId = Get_ValuefromTable(phdAdoSource, phdAdoTarget, "DeckTypeId", "Model.DeckTypes", "ModelDeckLabel", sModDecker_Lbl, "");

                            // The caller's sTRGMdlDkID is written unquoted as ModelDeckId, so it
                            // must be numeric text.
                            sSqlStmt = "Insert into Model.Attributes(ModelDeckId,CurrencyId,Label,ProductId, DeckTypeId) "
                                                + "Values(" + sTRGMdlDkID + ",'" + EscapeQuotes(sCurrencyId) + "','" + sLabel + "','" + EscapeQuotes(sProductId_in_OldServer) + "','" + EscapeQuotes(sDeckTypeId) + "')";
                            phdAdoTarget.ExecuteNonQuery(sSqlStmt);

                            i++;
                        }

                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_TRG_Exist_ModelAttributes().", ex);
                }
            }//Add_TRG_Exist_ModelAttributes


            /// <summary>
            /// Bulk-inserts into target Model.DeckSegment every source segment of a deck flagged as
            /// new in the mapping table. Each target deck id is taken from the source/target pairs
            /// in s2DArr_MdlDkIdsSrcTrg_FromTmpTbl. Returns true unless an exception is wrapped and
            /// thrown.
            /// </summary>
            public static bool Add_Corp_Model_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                    string sSourceServerDBName,
                                                    String[,] s2DArr_MdlDkIdsSrcTrg_FromTmpTbl)
            {
                string sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSegmentValue;
                string sSqlStmt = "";

                try
                {

                    sModelDeckId = sSequence = sLength = sSegmentValue = "";
                    sModelDeckSegmentId = "";

                    int i = 0;

                    // The shared status text is cleared, and nothing later in this method sets it
                    // again.
                    MergeCls.sMsg_CaseMerge = "";

                    DataTable dataTable_SRCMdlDeckSegment = new DataTable();

                    System.Data.DataTable m_Model_DeckSegmentDataTable = new System.Data.DataTable();
                    m_Model_DeckSegmentDataTable.Columns.Add("ModelDeckSegmentId", typeof(System.Int32));
                    m_Model_DeckSegmentDataTable.Columns.Add("ModelDeckId", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("Sequence", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("Length", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("SegmentValue", typeof(System.String));

                    // Segment ids start at -1 and count down per staged row, so three segments are
                    // staged as -1, -2 and -3 in the Int32 id column.
                    int iMaxModelDeckSegmentId = -1;

                    string sMdlDkIDList = Get_StrwithCommafrom2DArr(s2DArr_MdlDkIdsSrcTrg_FromTmpTbl, 1);


                    System.Data.DataTable dataTable_DeckSegment = new System.Data.DataTable();
                    sSqlStmt = "SELECT DSeg.ModelDeckSegmentId, DSeg.ModelDeckId , DSeg.Sequence, DSeg.Length, DSeg.SegmentValue "
                                + " FROM " + sSourceServerDBName + "Model.DeckSegment DSeg "
                                + " INNER JOIN PhdMerge.TempMerge_CorpModelDeckId Tmp ON DSeg.ModelDeckId = Tmp.ModelDeckIdSrc Where IsNewModelDeckIdAdded = 1";
                    // This query runs on the target connection. The segment table is qualified
                    // with sSourceServerDBName while the mapping table is not, so the mapping read
                    // here is the one in the target connection's database.
                    dataTable_DeckSegment = phdAdoTarget.LoadDataTable(sSqlStmt, "Model.DeckSegment");


                    foreach (DataRow dr_x in dataTable_DeckSegment.Rows)
                    {
                        sModelDeckSegmentId = iMaxModelDeckSegmentId.ToString();

                        // The source ModelDeckId is looked up in the array to get its target id,
                        // so the array needs a pair for every new deck; whatever
                        // GetStr_SearchedValFrom2DArr returns for an id it lacks is what gets
                        // staged.
                        sModelDeckId = GetStr_SearchedValFrom2DArr(dataTable_DeckSegment.Rows[i][1].ToString().TrimEnd(), s2DArr_MdlDkIdsSrcTrg_FromTmpTbl);

                        sSequence = dataTable_DeckSegment.Rows[i][2].ToString().TrimEnd();
                        sLength = dataTable_DeckSegment.Rows[i][3].ToString().TrimEnd();
                        sSegmentValue = dataTable_DeckSegment.Rows[i][4].ToString().TrimEnd();

                        m_Model_DeckSegmentDataTable.Rows.Add(sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSegmentValue);

                        iMaxModelDeckSegmentId--;
                        i++;


                    }

                    // When no segments match, nothing is written and true is still returned.
                    if (m_Model_DeckSegmentDataTable.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Model.DeckSegment", m_Model_DeckSegmentDataTable, false);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_Corp_Model_DeckSegment().", ex);
                }

            }//Add_Corp_Model_DeckSegment


            /// <summary>
            /// Add Existing Model into Target DB DeckSegment
            /// </summary>
            public static bool Add_Corp_ExistModel_DeckSegment(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                    string sSourceServerDBName,
                                                    string sSRCMdlDkID,
                                                    string sTRGMdlDkID)
            {
                string sModelDeckSegmentId, sModelDeckId, sSequence, sLength, sSegmentValue;
                string sSqlStmt = "";

                try
                {

                    sModelDeckId = sSequence = sLength = sSegmentValue = "";
                    sModelDeckSegmentId = "";

                    int i = 0;

                    MergeCls.sMsg_CaseMerge = "";

                    DataTable dataTable_SRCMdlDeckSegment = new DataTable();

                    DataTable m_Model_DeckSegmentDataTable = new DataTable();
                    m_Model_DeckSegmentDataTable.Columns.Add("ModelDeckSegmentId", typeof(System.Int32));
                    m_Model_DeckSegmentDataTable.Columns.Add("ModelDeckId", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("Sequence", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("Length", typeof(System.String));
                    m_Model_DeckSegmentDataTable.Columns.Add("SegmentValue", typeof(System.String));

                    int iMaxModelDeckSegmentId = -1;

                    DataTable dataTable_DeckSegment = new DataTable();
                    // Reads every segment of one source deck through the source connection with no
                    // mapping join. sSRCMdlDkID is spliced unquoted and must be numeric text, and
                    // an empty result writes nothing but still returns true.
                    sSqlStmt = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue "
                                + " FROM " + sSourceServerDBName + "Model.DeckSegment where ModelDeckId = " + sSRCMdlDkID;
                    dataTable_DeckSegment = phdAdoSource.LoadDataTable(sSqlStmt, "Model.DeckSegment");


                    foreach (DataRow dr_x in dataTable_DeckSegment.Rows)
                    {
                        // Ids count down from -1 per row, the same scheme as the new-deck segment
                        // merge.
                        sModelDeckSegmentId = iMaxModelDeckSegmentId.ToString();
                        sSequence = dataTable_DeckSegment.Rows[i][2].ToString().TrimEnd();
                        sLength = dataTable_DeckSegment.Rows[i][3].ToString().TrimEnd();
                        sSegmentValue = dataTable_DeckSegment.Rows[i][4].ToString().TrimEnd();
                        // The source ModelDeckId is dropped, and every staged row takes the
                        // caller's target deck id.
                        m_Model_DeckSegmentDataTable.Rows.Add(sModelDeckSegmentId, sTRGMdlDkID, sSequence, sLength, sSegmentValue);
                        iMaxModelDeckSegmentId--;
                        i++;
                    }

                    if (m_Model_DeckSegmentDataTable.Rows.Count > 0)
                    {
                        phdAdoTarget.bulkInsert("Model.DeckSegment", m_Model_DeckSegmentDataTable, false);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in Add_Corp_ExistModel_DeckSegment().", ex);
                }

            }// Add_Corp_ExistModel_DeckSegment


            /// <summary>
            /// Doubles single quotes so a value can be placed inside a SQL string literal.
            /// </summary>
            private static string EscapeQuotes(string sValue)
            {
                // For example, O'Neil becomes O''Neil, and null becomes an empty string, so the
                // SQL receives '' for a null value.
                return sValue == null ? "" : sValue.Replace("'", "''");
            }

        }

        #endregion
    }
}
