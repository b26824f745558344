/*
 * Copies case-level model deck data from a source database into the target during a case merge:
 * case product streams and their stream decks, model decks with their link dates and segments, and
 * per-case static variable overrides. Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck does its part
 * in one T-SQL batch on the target connection. That batch reads PhdMerge mapping tables filled
 * earlier in the merge and writes new source-to-target id maps of its own.
 * Add_TRG_CaseOverrideStaticVar runs the override path in a fixed order: copy the overrides while
 * recording a source-to-target deck id pair for each, read the pairs back, copy the decks, then
 * replace the segments. Status and errors go to the static MergeCls.sMsg_CaseMerge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.ViewModels.Classes;
using System.Linq;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Its public instance entry points catch their own errors, log them and return false. The
    /// static helpers instead wrap an error in a new Exception and throw it to the caller.
    /// </summary>
    public class CaseMerge_ModelDeck
    {
        MergeCls _mergeCls;

        /// <summary>
        /// The methods below report through MergeCls's static members rather than through the
        /// instance kept here.
        /// </summary>
        public CaseMerge_ModelDeck(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        /// <summary>
        /// Returns true once the whole batch has run and false on any exception, after logging it.
        /// sSourceServerDBName is pasted straight in front of names such as "Cases.ProductStream",
        /// so it must be empty or end in a period. The batch reads PhdMerge.TempMerge_CaseSrcTrgId,
        /// TempMergeCorp_Scenario, TempMergeCorp_Stream, TempMergeCorp_CorpProd and
        /// TempMerge_CorpQualifier but never creates them, so they must already hold this merge's
        /// id maps when it runs.
        /// </summary>
        public bool Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName,
            string sSourceScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs,
            string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs)
        {
            try
            {
                // Builds a quoted, comma-separated list of the qualifier labels the user chose.
                // For example, Prices and Shrinkage selected gives "'Prices','Shrinkage'". The
                // dictionary indexer throws KeyNotFoundException if any of the three keys is
                // absent, which the catch turns into a false return.
                string qualifierTypes = "";
                if (dictSelectedUserCaseAttbs[UIResources.Prices])
                {
                    qualifierTypes = "'Prices'";
                }
                if (dictSelectedUserCaseAttbs[UIResources.Expenses])
                {
                    if (qualifierTypes.Length > 0)
                    {
                        qualifierTypes += ",";
                    }
                    qualifierTypes += "'Expenses'";
                }
                if (dictSelectedUserCaseAttbs[UIResources.Shrinkage])
                {
                    if (qualifierTypes.Length > 0)
                    {
                        qualifierTypes += ",";
                    }
                    qualifierTypes += "'Shrinkage'";
                }

                // Choosing any qualifier type puts the batch in overwrite mode. In that mode,
                // existing target cases have their product streams of those types deleted and
                // copied again. With no choice only new cases are copied.
                int overwriteExisting = qualifierTypes.Length > 0 ? 1 : 0;

                // The list is filled with 'Prices' even when nothing was chosen. The batch is
                // compiled as a whole, so the IN lists in the unused overwrite branch must still
                // be valid SQL.
                if (overwriteExisting == 0)
                {
                    qualifierTypes = "'Prices'";
                }

                // In overwrite mode the batch deletes the target product streams of the chosen
                // types for every mapped case in the target scenario mapped from @inScenId. It
                // then inserts source streams for existing cases of the chosen types, and for new
                // cases of all three types when @newCases is 1. Otherwise it inserts only new
                // cases' streams. Each source stream is matched to its target row by case,
                // product, stream and qualifier, giving TempMerge_CaseProdStream. That map drives
                // the copy of Model.ProdStreamDeck rows, and the copied deck rows are matched back
                // by qualifier, deck type and Sequence.
                string sql_ADD_ProdStreamPrSt = @"
                    DECLARE @newCases int = " + (bAddorSkipNewCases?"1":"0") + @"
                    DECLARE @overwriteExisting int = " + overwriteExisting + @"
                    DECLARE @inScenId int = " + Convert.ToInt32(sSourceScenarioId) + @"

                    DECLARE @srcModelDeckId int;
                    DECLARE @trgModelDeckId int;
                    DECLARE @trgLinkDateId int;

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_CaseProdStream;
                    CREATE TABLE PhdMerge.TempMerge_CaseProdStream (SrcCaseProdStreamId int, TrgCaseProdStreamId int PRIMARY KEY (SrcCaseProdStreamId));

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelProdStreamDeck;
                    CREATE TABLE PhdMerge.TempMerge_ModelProdStreamDeck (SrcProdStreamDeckId int, TrgProdStreamDeckId int PRIMARY KEY (SrcProdStreamDeckId));

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelDeck;
                    CREATE TABLE PhdMerge.TempMerge_ModelDeck (SrcModelDeckId int, TrgModelDeckId int, PRIMARY KEY (SrcModelDeckId));

                    IF @overwriteExisting = 1
                    BEGIN
	                    DELETE cps FROM Cases.ProductStream cps 
	                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cps.CaseId = t.CaseCaseIdTrg
	                    INNER JOIN Corp.ScenarioQualifierLink csql ON cps.CorpQualifierId = csql.CorpQualifierId
	                    INNER JOIN Corp.QualifierType cqt ON csql.CorpQualifierTypeId = cqt.CorpQualifierTypeId AND cqt.Label in (" + qualifierTypes + @")
	                    INNER JOIN PhdMerge.TempMergeCorp_Scenario ts ON ts.CorpScenIdTrg = csql.CorpScenarioId  AND ts.CorpScenIdSrc = @inScenId

	                    INSERT INTO Cases.ProductStream (CaseId, CorpProductId, CorpStreamId, CorpQualifierId, AffectEcl, CombinedMode)
	                    SELECT DISTINCT t.CaseCaseIdTrg, tp.CorpProdIdTrg, tcs.CorpStreamIdTrg, tqt.TrgQualifierId, AffectEcl, CombinedMode
	                    FROM  " + sSourceServerDBName + @"Cases.ProductStream scps 
	                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scps.CaseId = t.CaseCaseIdSrc
		                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR t.IsNewCaseAdded = 0)
	                    INNER JOIN PhdMerge.TempMergeCorp_Stream tcs ON scps.CorpStreamId = tcs.CorpStreamIdSrc
	                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON scps.CorpProductId = tp.CorpProdIdSrc
	                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON scps.CorpQualifierId = tqt.SrcQualifierId
	                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scps.CorpQualifierId = scsql.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
	                    INNER JOIN Corp.QualifierType cqt ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId 
		                    AND ((@newCases = 1 AND t.IsNewCaseAdded = 1 AND cqt.Label in ('Prices','Expenses','Shrinkage')) OR cqt.Label in (" + qualifierTypes + @"))
                    END
                    ELSE
                    BEGIN
	                    INSERT INTO Cases.ProductStream (CaseId, CorpProductId, CorpStreamId, CorpQualifierId, AffectEcl, CombinedMode)
	                    SELECT DISTINCT t.CaseCaseIdTrg, tp.CorpProdIdTrg, tcs.CorpStreamIdTrg, tqt.TrgQualifierId, AffectEcl, CombinedMode
	                    FROM  " + sSourceServerDBName + @"Cases.ProductStream scps 
	                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scps.CaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = 1 AND @newCases = 1
	                    INNER JOIN PhdMerge.TempMergeCorp_Stream tcs ON scps.CorpStreamId = tcs.CorpStreamIdSrc
	                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON scps.CorpProductId = tp.CorpProdIdSrc
	                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON scps.CorpQualifierId = tqt.SrcQualifierId
	                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scps.CorpQualifierId = scsql.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
	                    INNER JOIN Corp.QualifierType cqt ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId AND @newCases = 1 AND cqt.Label in ('Prices','Expenses','Shrinkage')
                    END

                    INSERT INTO PhdMerge.TempMerge_CaseProdStream (SrcCaseProdStreamId, TrgCaseProdStreamId)
                    SELECT scps.CaseProductStreamId, cps.CaseProductStreamId
                    FROM  " + sSourceServerDBName + @"Cases.ProductStream scps 
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scps.CaseId = t.CaseCaseIdSrc 
	                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON scps.CorpProductId = tp.CorpProdIdSrc
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON scps.CorpQualifierId = tqt.SrcQualifierId
                    INNER JOIN PhdMerge.TempMergeCorp_Stream tcs ON scps.CorpStreamId = tcs.CorpStreamIdSrc
                    INNER JOIN Cases.ProductStream cps ON cps.CaseId = t.CaseCaseIdTrg AND cps.CorpQualifierId = tqt.TrgQualifierId 
	                    AND cps.CorpProductId = tp.CorpProdIdTrg AND cps.CorpStreamId = tcs.CorpStreamIdTrg

                    INSERT INTO Model.ProdStreamDeck (CaseProductStreamId, CorpQualifierId, Sequence, CorpDeckTypesId)
                    SELECT tcps.TrgCaseProdStreamId, tqt.TrgQualifierId, spsd.Sequence, spsd.CorpDeckTypesId
                    FROM  " + sSourceServerDBName + @"Model.ProdStreamDeck spsd
                    INNER JOIN PhdMerge.TempMerge_CaseProdStream tcps ON spsd.CaseProductStreamId = tcps.SrcCaseProdStreamId
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON spsd.CorpQualifierId = tqt.SrcQualifierId

                    INSERT INTO PhdMerge.TempMerge_ModelProdStreamDeck (SrcProdStreamDeckId, TrgProdStreamDeckId)
                    SELECT spsd.ProdStreamDeckId, psd.ProdStreamDeckId
                    FROM  " + sSourceServerDBName + @"Model.ProdStreamDeck spsd
                    INNER JOIN PhdMerge.TempMerge_CaseProdStream tcps ON spsd.CaseProductStreamId = tcps.SrcCaseProdStreamId
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON spsd.CorpQualifierId = tqt.SrcQualifierId
                    INNER JOIN Model.ProdStreamDeck psd ON psd.CaseProductStreamId = tcps.TrgCaseProdStreamId AND psd.CorpQualifierId = tqt.TrgQualifierId
	                    AND psd.CorpDeckTypesId = spsd.CorpDeckTypesId AND psd.Sequence = spsd.Sequence

                    DECLARE deckCursor CURSOR FOR
                    SELECT smd.ModelDeckId
                    FROM  " + sSourceServerDBName + @"Model.Deck smd
                    INNER JOIN  " + sSourceServerDBName + @"Model.MM_StreamDeckModelDeck smm ON smd.ModelDeckId = smm.ModelDeckId
                    INNER JOIN PhdMerge.TempMerge_ModelProdStreamDeck tpsd ON tpsd.SrcProdStreamDeckId = smm.ProdStreamDeckId
                    WHERE smd.IsPublished = 0

                    OPEN deckCursor
                    FETCH NEXT FROM deckCursor INTO @srcModelDeckId

                    WHILE @@FETCH_STATUS = 0
                    BEGIN

	                    INSERT INTO Corp.LinkDate (CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
	                    SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf
	                    FROM  " + sSourceServerDBName + @"Corp.LinkDate slk 
                        INNER JOIN  " + sSourceServerDBName + @"Model.Deck smd ON smd.LinkDateId = slk.LinkDateId AND smd.ModelDeckId = @srcModelDeckId
	                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON slk.CaseCaseId = t.CaseCaseIdSrc
	                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc

	                    SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;

	                    INSERT INTO Model.Deck (IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId)
	                    SELECT smd.IsPublished, smd.Action, smd.CapValue, smd.DoNotApplyCap, smd.CorpQualifierTypeId, @trgLinkDateId, smd.FixedEscalation, smd.UntilMajorCap, smd.UnitId, smd.DUnitId
	                    FROM  " + sSourceServerDBName + @"Model.Deck smd
	                    WHERE smd.ModelDeckId = @srcModelDeckId

	                    SET @trgModelDeckId = SCOPE_IDENTITY();

	                    INSERT INTO PhdMerge.TempMerge_ModelDeck (SrcModelDeckId, TrgModelDeckId)
	                    VALUES (@srcModelDeckId, @trgModelDeckId);

	                    FETCH NEXT FROM deckCursor INTO @srcModelDeckId
                    END

                    CLOSE deckCursor
                    DEALLOCATE deckCursor

                    INSERT INTO Model.MM_StreamDeckModelDeck (ProdStreamDeckId, ModelDeckId)
                    SELECT tmpsd.TrgProdStreamDeckId, tmd.TrgModelDeckId
                    FROM  " + sSourceServerDBName + @"Model.MM_StreamDeckModelDeck smm
                    INNER JOIN PhdMerge.TempMerge_ModelDeck tmd ON smm.ModelDeckId = tmd.SrcModelDeckId
                    INNER JOIN PhdMerge.TempMerge_ModelProdStreamDeck tmpsd ON smm.ProdStreamDeckId = tmpsd.SrcProdStreamDeckId

                    INSERT INTO Model.DeckSegment (ModelDeckId, Sequence, Length, SegmentValue)
                    SELECT tmd.TrgModelDeckId, smds.Sequence, smds.Length, smds.SegmentValue
                    FROM  " + sSourceServerDBName + @"Model.DeckSegment smds
                    INNER JOIN PhdMerge.TempMerge_ModelDeck tmd ON smds.ModelDeckId = tmd.SrcModelDeckId

                    IF EXISTS(SELECT 1 FROM sys.Tables WHERE  Name = N'TempMergeCorp_ModelDeckIDAdded' AND Type = N'U')
                    BEGIN
                        INSERT INTO Model.MM_StreamDeckModelDeck (ProdStreamDeckId, ModelDeckId)
                        SELECT tpsd.TrgProdStreamDeckId, tmda.ModelDeckIdTrg
                        FROM PhdMerge.TempMerge_ModelProdStreamDeck tpsd
                        INNER JOIN  " + sSourceServerDBName + @"Model.MM_StreamDeckModelDeck smm ON tpsd.SrcProdStreamDeckId = smm.ProdStreamDeckId
                        INNER JOIN PhdMerge.TempMergeCorp_ModelDeckIDAdded tmda ON tmda.ModelDeckIdSrc = smm.ModelDeckId
                    END
                ";

                // Clears parameters left on the shared target connection, since the batch carries
                // its values as literals.
                phdAdo.clearParameters();
                // The rest of the batch opens a cursor over the unpublished source decks linked to
                // copied stream decks. For each one it copies the deck's Corp.LinkDate rows whose
                // case and product are mapped. It takes SCOPE_IDENTITY only when @@ROWCOUNT shows
                // a row was inserted, otherwise leaving LinkDateId null. It then inserts the deck
                // and records the pair in TempMerge_ModelDeck. That map is then used to copy the
                // deck links and segments. If TempMergeCorp_ModelDeckIDAdded exists, copied stream
                // decks are also linked to the target decks listed there.
                phdAdo.ExecuteNonQuery(sql_ADD_ProdStreamPrSt);

                return true;
            }
            catch (Exception ex)
            {
                // The error text includes the full exception, so callers can show it without the
                // log.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck().", ex);
            }
            return false;
        }

        /// <summary>
        /// Does nothing but clear the status message and return true when bAddorSkipNewCases is
        /// false. Any exception from the static helpers is caught here, logged, and turned into a
        /// false return.
        /// </summary>
        public bool Add_TRG_CaseOverrideStaticVar(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName,
            string sSourceScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs,
            string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs, string[,] s2DArr_ALLTmpCaseIDs)
        {
            try
            {
                MergeCls.sMsg_CaseMerge = "";
                if (bAddorSkipNewCases)
                {
                    string sSelValNewExist = "New";
                    // Cell [0,0] is read as the first id of an array, and a value of zero or less
                    // counts as empty. Convert.ToInt32 maps a null string to 0, while a
                    // non-numeric cell throws. New cases take precedence: existing cases are
                    // copied only when the new-case array's first cell is not positive, so one
                    // call handles at most one of the two arrays.
                    if (Convert.ToInt32(s2DArr_NEWTmpCaseIDs[0, 0]) > 0)
                    {
                        Add_TRG_CaseOverrideStaticVarMethod(sSourceScenarioId, phdAdoSource, phdAdoTarget, sSelValNewExist, sSourceServerDBName, s2DArr_NEWTmpCaseIDs);
                    }
                    else if (Convert.ToInt32(s2DArr_EXISTTmpCaseIDs[0, 0]) > 0)
                    {
                        sSelValNewExist = "Existing";
                        Add_TRG_CaseOverrideStaticVarMethod(sSourceScenarioId, phdAdoSource, phdAdoTarget, sSelValNewExist, sSourceServerDBName, s2DArr_EXISTTmpCaseIDs);
                    }
                    string[,] s2DArr_TmpCaseModelDeckIDs = new string[3, 3];
                    // Reads back the deck id pairs recorded while copying overrides, in the order
                    // ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded. Both helpers below
                    // look them up by source id.
                    s2DArr_TmpCaseModelDeckIDs = MergeCorporateDataCls.Load2DArr_FromSQLQuery("SELECT Distinct ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded FROM PhdMerge.TempMergeCase_ModelDeckID Order By ModelDeckIdSrc", phdAdoTarget, "PhdMerge.TempMergeCase_ModelDeckID");
                    if (Convert.ToInt32(s2DArr_TmpCaseModelDeckIDs[0, 0]) > 0)
                    {
                        // Decks are copied before segments because the segment copy writes rows
                        // against the target deck ids in column 2 of these pairs.
                        Add_ModelDk_CaseOverdStaticVar(sSourceServerDBName, phdAdoSource, phdAdoTarget, s2DArr_TmpCaseModelDeckIDs, s2DArr_ALLTmpCaseIDs);
                        AddUpdate_ModelDkSeg_CaseOverdStaticVar(sSourceServerDBName, phdAdoSource, phdAdoTarget, s2DArr_TmpCaseModelDeckIDs);
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseOverrideStaticVar()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseOverrideStaticVar().", ex);
            }
            return false;
        }

        /// <summary>
        /// Copies the source scenario's Cases.OverrideStaticVar rows for the given cases into the
        /// target with one bulk insert. Each row is given a new target deck id, and the
        /// source/target deck pair is stored in PhdMerge.TempMergeCase_ModelDeckID for the deck and
        /// segment copies. sSelValNewExist must be exactly "Existing" to delete the old target
        /// overrides first; any other value only adds rows. Errors are rethrown wrapped, with the
        /// status message set.
        /// </summary>
        public static bool Add_TRG_CaseOverrideStaticVarMethod(string sSourceScenarioId, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSelValNewExist, string sSourceServerDBName,
                                                                string[,] s2DArr_TmpCaseIDs)
        {
            string strSql, strValue, strCSDId, strCaseIdTrg, strStaticVarIdSrc, nextMergeId;
            string strTempCaseId_Src;
            strSql = strValue = strCSDId = strCaseIdTrg = strStaticVarIdSrc = nextMergeId = "";

            try
            {
                // Prepares the PhdMerge.TempMergeCase_ModelDeckID table with the source id, target
                // id and added-flag columns that the loop below inserts pairs into. It runs on
                // every call, even when the case array is empty.
                MergeCorporateDataCls.Create_Drop_TempTableNew(phdAdoTarget, "TempMergeCase_ModelDeckID", "Model.Deck",
                    "ModelDeckId", "ModelDeckIdSrc", "ModelDeckIdTrg",
                    "IsNewModelDeckIdAdded");

                strCaseIdTrg = nextMergeId = "";
                strTempCaseId_Src = strCSDId = strStaticVarIdSrc = "";
                int count = 0,
                    corpScenarioIdTrg,
                    maxModelDeckIdInTrg,
                    corpStaticVariableIdTrg,
                    modelCashTemplateId,
                    strTempCaseId_SrcInt;
                corpScenarioIdTrg = maxModelDeckIdInTrg = corpStaticVariableIdTrg = modelCashTemplateId = strTempCaseId_SrcInt = 0;

                MergeCls.sMsg_CaseMerge = "";
                // Rows collected here go to Cases.OverrideStaticVar in a single bulk insert after
                // the loop, in this column order.
                DataTable dtNewData = new DataTable();
                dtNewData.Columns.Add("ScenarioId", typeof(int));
                dtNewData.Columns.Add("CaseId", typeof(int));
                dtNewData.Columns.Add("ModelCashTemplateId", typeof(int));
                dtNewData.Columns.Add("ModelDeckId", typeof(int));
                dtNewData.Columns.Add("CorpStaticVariableId", typeof(int));

                if (Convert.ToInt32(s2DArr_TmpCaseIDs[0, 0]) > 0)
                {
                  strCaseIdTrg = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpCaseIDs, 1);
                  // For existing cases, the overrides of the target cases in column 2 of the case
                  // array, in the matching target scenario, are deleted first. This makes the copy
                  // replace them rather than add to them.
                  if (sSelValNewExist == "Existing")
                  {
                    nextMergeId = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpCaseIDs, 2);
                    strSql = "Delete Cases.OverrideStaticVar where CaseId in(" + nextMergeId + ") AND ScenarioId in (Select CorpScenarioId from Corp.Scenario where Label in (Select Label from " + sSourceServerDBName + "Corp.Scenario where CorpScenarioId = " + Convert.ToInt32(sSourceScenarioId) + "))";
                    phdAdoTarget.ExecuteNonQuery(strSql);
                  }
                  // The source overrides are filtered by the source scenario id and by the ids
                  // from column 1 of the case array.
                  strSql = "SELECT ScenarioId,CaseId,ModelCashTemplateId,ModelDeckId,CorpStaticVariableId FROM " + sSourceServerDBName + "Cases.OverrideStaticVar" + " WHERE ScenarioId = " + Convert.ToInt32(sSourceScenarioId) + " AND CaseId in(" + strCaseIdTrg + ")";
                  DataTable dtOvrSV = new DataTable();
                  dtOvrSV = phdAdoSource.LoadDataTable(strSql, "Cases.OverrideStaticVar");
                  if (dtOvrSV.Rows.Count > 0)
                  {
                    count = 0;

                    // The target scenario is found by label, not by id. The source label has
                    // trailing spaces trimmed and single quotes doubled inside an N'...' literal,
                    // so Base's becomes N'Base''s'.
                    strSql = "Select Label from " + sSourceServerDBName + "Corp.Scenario where CorpScenarioId  = " + Convert.ToInt32(sSourceScenarioId);
                    strValue = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, strSql);
                    strValue = "N'" + strValue.TrimEnd().Replace("'", "''") + "'";
                    strSql = "Select CorpScenarioId from Corp.Scenario where Label = " + (strValue.TrimEnd());
                    corpScenarioIdTrg = Convert.ToInt32(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, strSql));

                    // Target deck ids are handed out from this value upward, one per override row.
                    maxModelDeckIdInTrg = MergeCorporateDataCls.Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
                    MergeCorporateDataCls.Get_MaxIDfromTable("CorpStaticVariableId", "Cases.OverrideStaticVar", phdAdoTarget);

                    foreach (System.Data.DataRow row in dtOvrSV.Rows)
                    {
                      // Rows are read by the running count, which matches the foreach position
                      // because both advance once per row.
                      strTempCaseId_Src = dtOvrSV.Rows[count][1].ToString().TrimEnd();

                      // The CaseId written to the target row is whatever
                      // GetStr_SearchedValFrom2DArr returns for the source case id from the case
                      // array, converted to int.
                      strTempCaseId_SrcInt = Convert.ToInt32(MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strTempCaseId_Src, s2DArr_TmpCaseIDs));

                      int mcId = Convert.ToInt32(dtOvrSV.Rows[count][2].ToString().TrimEnd());
                      modelCashTemplateId = 0;
                      // A zero from Import.MergedId ends the whole loop, not just this row. The
                      // remaining overrides are dropped, but rows collected so far are still bulk
                      // inserted below.
                      modelCashTemplateId = Import.MergedId(mcId);
                      if (modelCashTemplateId == 0)
                      {
                        break;
                      }

                      strCSDId = dtOvrSV.Rows[count][3].ToString().TrimEnd();
                      // The deck id used for this row is captured before the counter moves on. For
                      // example, with a starting value of 120 and three overrides whose source
                      // decks are 7, 9 and 7, the target ids are 120, 121 and 122, and the pairs
                      // stored are (7,120), (9,121) and (7,122).
                      nextMergeId = (maxModelDeckIdInTrg).ToString();
                      strStaticVarIdSrc = dtOvrSV.Rows[count][4].ToString().TrimEnd();

                      // The static variable is matched by label in the same way as the scenario,
                      // with quotes doubled and the target id taken from the label match.
                      strSql = "Select Label from " + sSourceServerDBName + "Corp.StaticVariable where CorpStaticVariableId = " + strStaticVarIdSrc;
                      strValue = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, strSql);
                      strValue = "N'" + strValue.TrimEnd().Replace("'", "''") + "'";
                      strSql = "Select CorpStaticVariableId from Corp.StaticVariable where Label = " + (strValue.TrimEnd());
                      corpStaticVariableIdTrg = Convert.ToInt32(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoTarget, strSql));

                      dtNewData.Rows.Add(new object[] { corpScenarioIdTrg, strTempCaseId_SrcInt, modelCashTemplateId, maxModelDeckIdInTrg, corpStaticVariableIdTrg });

                      maxModelDeckIdInTrg = maxModelDeckIdInTrg + 1;
                      count = count + 1;

                      // A null source deck id reads as an empty string, so no pair is stored for
                      // it. The override row is still added with the deck id it was given.
                      if (!string.IsNullOrEmpty(strCSDId) && !string.IsNullOrEmpty(strCSDId))
                      {
                        strSql = "Insert into PhdMerge.TempMergeCase_ModelDeckID(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) Values(" + strCSDId + "," + nextMergeId + "," + (0).ToString() + ")";
                        phdAdoTarget.ExecuteNonQuery(strSql);
                      }
                    }

                  }

                  // Nothing is written and the status stays empty if no rows were collected, for
                  // example when the first row's cash template maps to 0.
                  if (dtNewData.Rows.Count > 0)
                  { phdAdoTarget.bulkInsert("Cases.OverrideStaticVar", dtNewData, false);
                    MergeCls.sMsg_CaseMerge = "Cases Override Static Var  Data Merged.";
                  }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseOverrideStaticVarMethod()." + ex;
                throw new Exception("Error in Add_TRG_CaseOverrideStaticVarMethod().", ex);
            }

        }

        /// <summary>
        /// Copies the source Model.Deck rows whose ids are in column 1 of the deck pair array. Each
        /// copy carries the target id looked up from the pairs, and all copies go into the target
        /// in one bulk insert. Each deck's link date is copied through
        /// MergeCorporateDataCls.AddGetCases_LinkDate, and its result is stored as the new row's
        /// LinkDateId. Errors are rethrown wrapped.
        /// </summary>
        public static bool Add_ModelDk_CaseOverdStaticVar(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
                                                                string[,] s2DArr_TmpCaseModelDeckIDs, string[,] s2DArr_ALLTmpCaseIDs)
        {
            string strRefeId, modelDeckId, strIsPublished, strActVal, strCapVal, strDoNotApplyCap, strCQTId, strLinkDateId;
            string strFixedEscalation, strUntilMajorCap, strUnitId, strDUnitId, maxModelDeckId;
            strRefeId = modelDeckId = strIsPublished = strActVal = strCapVal = strDoNotApplyCap = strCQTId = strLinkDateId = "";
            strFixedEscalation = strUntilMajorCap = strUnitId = strDUnitId = maxModelDeckId = "";
            string strSql = "";
            try
            {
                int j = 0;
                string strIdList;
                DataTable dtNewData = new DataTable();
                dtNewData.Columns.Add("ModelDeckId", typeof(int));
                dtNewData.Columns.Add("IsPublished", typeof(int));
                dtNewData.Columns.Add("Action", typeof(string));
                dtNewData.Columns.Add("CapValue", typeof(string));
                dtNewData.Columns.Add("DoNotApplyCap", typeof(int));
                dtNewData.Columns.Add("CorpQualifierTypeId", typeof(string));
                dtNewData.Columns.Add("LinkDateId", typeof(string));
                dtNewData.Columns.Add("FixedEscalation", typeof(int));
                dtNewData.Columns.Add("UntilMajorCap", typeof(int));
                dtNewData.Columns.Add("UnitId", typeof(string));
                dtNewData.Columns.Add("DUnitId", typeof(string));

                if (Convert.ToInt32(s2DArr_TmpCaseModelDeckIDs[0, 0]) > 0)
                {
                  strIdList = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpCaseModelDeckIDs, 1);

                  DataTable dtTemp = new DataTable();
                  strSql = "SELECT distinct ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, UnitId, DUnitId FROM " + sSourceServerDBName + "Model.Deck where ModelDeckId in (" + strIdList + ") Order By ModelDeckId";
                  dtTemp = phdAdoSource.LoadDataTable(strSql, "Model.Deck");
                  maxModelDeckId = "";
                  if (dtTemp.Rows.Count > 0)
                  {
                    j = 0;
                    foreach (System.Data.DataRow row in dtTemp.Rows)
                    {
                      strRefeId = dtTemp.Rows[j][0].ToString().TrimEnd();
                      modelDeckId = "";
                      // Source decks for which the pair lookup returns an empty string are
                      // skipped, and nothing is written for them.
                      modelDeckId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strRefeId, s2DArr_TmpCaseModelDeckIDs);

                      if (!string.IsNullOrEmpty(modelDeckId))
                      {
                        modelDeckId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strRefeId, s2DArr_TmpCaseModelDeckIDs);
                        strIsPublished = dtTemp.Rows[j][1].ToString().TrimEnd();
                        // Bit columns come out of the DataRow as "True" or "False". Anything other
                        // than "True", including DBNull's empty string, becomes "0".
                        if (strIsPublished == "True")
                        { strIsPublished = "1"; }
                        else { strIsPublished = "0"; }

                        strActVal = dtTemp.Rows[j][2].ToString().TrimEnd();
                        strCapVal = dtTemp.Rows[j][3].ToString().TrimEnd();
                        strDoNotApplyCap = dtTemp.Rows[j][4].ToString().TrimEnd();

                        if (strDoNotApplyCap == "True")
                        { strDoNotApplyCap = "1"; }
                        else { strDoNotApplyCap = "0"; }

                        strCQTId = dtTemp.Rows[j][5].ToString().TrimEnd();
                        strLinkDateId = dtTemp.Rows[j][6].ToString().TrimEnd();
                        strFixedEscalation = dtTemp.Rows[j][7].ToString().TrimEnd();
                        if (strFixedEscalation == "True")
                        { strFixedEscalation = "1"; }
                        else { strFixedEscalation = "0"; }

                        strUntilMajorCap = dtTemp.Rows[j][8].ToString().TrimEnd();
                        if (strUntilMajorCap == "True")
                        { strUntilMajorCap = "1"; }
                        else { strUntilMajorCap = "0"; }

                        strUnitId = dtTemp.Rows[j][9].ToString().TrimEnd();
                        strDUnitId = dtTemp.Rows[j][10].ToString().TrimEnd();

                        // Despite its name, maxModelDeckId holds the link date id returned for
                        // this deck's source LinkDateId, and it fills the LinkDateId column of the
                        // new row.
                        maxModelDeckId = MergeCorporateDataCls.AddGetCases_LinkDate(phdAdoSource, phdAdoTarget, strLinkDateId, s2DArr_ALLTmpCaseIDs, sSourceServerDBName);

                        dtNewData.Rows.Add(new object[] { modelDeckId, strIsPublished, strActVal, strCapVal, strDoNotApplyCap, strCQTId, maxModelDeckId, strFixedEscalation, strUntilMajorCap, strUnitId, strDUnitId });


                      }
                      // The index advances for skipped rows too, keeping it in step with the
                      // foreach position.
                      j++;
                    }

                    if (dtNewData.Rows.Count > 0)
                    { phdAdoTarget.bulkInsert("Model.Deck", dtNewData, false);
                      MergeCls.sMsg_CaseMerge = "Model Deck Data Merged.";
                    }
                  }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_ModelDk_CaseOverdStaticVar()." + ex;
                throw new Exception("Error in Add_ModelDk_CaseOverdStaticVar().", ex);
            }
        }

        /// <summary>
        /// Replaces the segments of the target decks named in column 2 of the deck pair array with
        /// copies of the source decks' segments in column 1. The old target rows are deleted first,
        /// so running it again does not duplicate segments. Each copied segment is re-pointed to
        /// its target deck through the pair lookup. Errors are rethrown wrapped.
        /// </summary>
        public static bool AddUpdate_ModelDkSeg_CaseOverdStaticVar(string sSourceServerDBName, IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, 
                                                                    string[,] s2DArr_TmpCaseModelDeckIDs)
        {
            string strDeckIdVal, strCSDId, strStrIdList, strDelModelIdList;
            strDeckIdVal = strCSDId = strStrIdList = strDelModelIdList = "";
            try
            {
                string strSegSequenceVal, strSegLengthVal, strSegLengthValue;
                strSegSequenceVal = strSegLengthVal = strSegLengthValue = "";
                int count, segMergeId;
                count = segMergeId = 0;
                MergeCls.sMsg_CaseMerge = "";
                DataTable dtNewData = new DataTable();
                dtNewData.Columns.Add("ModelDeckSegmentId", typeof(int));
                dtNewData.Columns.Add("ModelDeckId", typeof(int));
                dtNewData.Columns.Add("Sequence", typeof(int));
                dtNewData.Columns.Add("Length", typeof(int));
                dtNewData.Columns.Add("SegmentValue", typeof(string));


                segMergeId = 0;
                if (Convert.ToInt32(s2DArr_TmpCaseModelDeckIDs[0, 0]) > 0)
                {
                  // ModelDeckSegmentId is filled with distinct negative values counting down from
                  // -1, so three source segments get -1, -2 and -3.
                  segMergeId = -1;
                  strStrIdList = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpCaseModelDeckIDs, 1);
                  strDelModelIdList = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(s2DArr_TmpCaseModelDeckIDs, 2);
                  strCSDId = "Delete Model.DeckSegment where ModelDeckId in(" + strDelModelIdList + ")";
                  // The delete runs even if the source has no segments, leaving those target decks
                  // with none.
                  phdAdoTarget.ExecuteNonQuery(strCSDId);

                  DataTable dtTemp = new DataTable();
                  strCSDId = "SELECT ModelDeckSegmentId, ModelDeckId , Sequence, Length, SegmentValue FROM " + sSourceServerDBName + "Model.DeckSegment where ModelDeckId in(" + strStrIdList + ")";
                  dtTemp = phdAdoSource.LoadDataTable(strCSDId, "Model.DeckSegment");

                  if (dtTemp.Rows.Count > 0)
                  {
                    count = 0;
                    foreach (System.Data.DataRow row in dtTemp.Rows)
                    {
                      // A null source deck id reads as empty, and that row is skipped. The segment
                      // id counter still decreases for it.
                      strDeckIdVal = dtTemp.Rows[count][1].ToString().TrimEnd();

                      if (!string.IsNullOrEmpty(strDeckIdVal))
                      {
                        // Convert.ToInt32 below throws if the lookup returns an empty or
                        // non-numeric value. The whole copy then fails before anything is bulk
                        // inserted.
                        strDeckIdVal = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(strDeckIdVal, s2DArr_TmpCaseModelDeckIDs);
                        strSegSequenceVal = dtTemp.Rows[count][2].ToString().TrimEnd();
                        strSegLengthVal = dtTemp.Rows[count][3].ToString().TrimEnd();
                        // strSegLengthValue holds the SegmentValue column, copied as text.
                        strSegLengthValue = dtTemp.Rows[count][4].ToString().TrimEnd();
                        dtNewData.Rows.Add(new object[] { segMergeId, Convert.ToInt32(strDeckIdVal), Convert.ToInt32(strSegSequenceVal), Convert.ToInt32(strSegLengthVal), strSegLengthValue });

                      }
                      count++;
                      segMergeId = segMergeId - 1;
                    }
                  }

                  if (dtNewData.Rows.Count > 0)
                  { phdAdoTarget.bulkInsert("Model.DeckSegment", dtNewData, false);
                    MergeCls.sMsg_CaseMerge = "Model Deck Segment Data Merged.";
                  }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_ModelDkSeg_CaseOverdStaticVar()." + ex;
                throw new Exception("Error in AddUpdate_ModelDkSeg_CaseOverdStaticVar().", ex);
            }
        }


    }


}
