/*******************************************************************************************************************************************
 * Module Name    : MergeCaseMatchingCls
 * Description    : This is for case matching
 */

using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace PRIVARA.Merge
{
    /*******************************************************************
    	* CLASS NAME	: MergeCaseMatchingCls
    	* PURPOSE		: This is for case matching
    ******************************************************************/
    public partial class MergeCaseMatchingCls
    {

        /// <summary>
        /// Copies the source scenario's investments, with their link dates and custom interest
        /// rows, onto the target cases mapped in PhdMerge.TempMerge_CaseSrcTrgId. When
        /// isDel_ExistInvest is 1, investment rows on existing target cases are removed first and
        /// replaced; when it is 0, only new cases receive rows. All
        /// statements go to the server as one batch.
        /// </summary>
        public void ExecCaseInvestments(IPhdAdo phdAdoTarget, string sSRCServerDBName, string sSRCScenarioId, string sTRGScenarioId, int isDel_ExistInvest)
        {
            // Every failure here is rethrown wrapped with this method's name, keeping the original
            // as InnerException. That includes a FormatException from int.Parse on a non-numeric
            // scenario id, an ArgumentException from CheckNamePrefix, or an error from the SQL
            // batch.
            try
            {
                // The prefix is pasted directly before schema names, so "SrcDb." turns
                // "Cases.Investment" into "SrcDb.Cases.Investment". A null or empty prefix leaves
                // the source tables unqualified, so they resolve in the database that the target
                // connection is using.
                sSRCServerDBName = CheckNamePrefix(sSRCServerDBName);
                // The batch runs in a fixed order: copy link dates, delete old custom interest,
                // delete old investments, insert investments, insert custom interest. Each MERGE
                // uses ON 1 = 0 so that every source row is NOT MATCHED and gets inserted. Because
                // MERGE's OUTPUT can name source columns, it records each source id next to its
                // new identity in @LDMapTable or @InvMapTable. The investment MERGE reads
                // TrgLinkDateId from @LDMapTable and custom interest reads TrgInvId from
                // @InvMapTable, so moving a step ahead of the one that fills its map leaves it
                // with no rows.
                string strQry = @"
                DECLARE @srcCsInvestId int;
                DECLARE @trgCaseInvestId int;
                DECLARE @trgCorpLnkDtId int;
                DECLARE @srcCorpScenId int = " + int.Parse(sSRCScenarioId).ToString() + @";
                DECLARE @trgCorpScenId int = " + int.Parse(sTRGScenarioId).ToString() + @";
                DECLARE @overwriteExisting int = " + isDel_ExistInvest.ToString() + @";

                DECLARE @LDMapTable table(SrcLinkDateId int NOT null, TrgLinkDateId int NOT null
                    PRIMARY KEY(SrcLinkDateId));
                DECLARE @InvMapTable table(SrcInvId int NOT NULL, TrgInvId int NOT NULL PRIMARY KEY(SrcInvId));

                MERGE Corp.LinkDate AS TARGET USING 
	                (SELECT cld.LinkDateId, COALESCE(cit.CaseCaseIdTrg, 0), cld.LinkDate, cld.LinkTime, cld.LinkType, 
		                cld.Offset, tp.CorpProdIdTrg, cld.LinkSegment, cld.CumVal, cld.TypeOf
	                FROM " + sSRCServerDBName + @"Cases.Investment cinv
	                INNER JOIN " + sSRCServerDBName + @"Corp.LinkDate cld ON cld.LinkDateId = cinv.CorpLinkDateId
	                INNER JOIN PhdMerge.TempMerge_CorpProd tp ON tp.CorpProdIdSrc = cld.ProductId
	                INNER JOIN PhdMerge.TempMerge_CorpScenario cs ON cs.CorpScenIdSrc = @srcCorpScenId
	                LEFT JOIN PhdMerge.TempMerge_CaseSrcTrgId cit ON cit.CaseCaseIdSrc = cld.CaseCaseId)
	                AS SOURCE(LinkDateId, CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) 
	                ON 1 = 0
	                WHEN NOT MATCHED THEN
		                INSERT(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
		                VALUES(source.CaseCaseId, source.LinkDate, source.LinkTime, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
	                OUTPUT source.linkdateId, Inserted.LinkDateId INTO @LDMapTable;

                DELETE cci FROM Cases.CustomInterest cci
                inner join Cases.Investment ci on ci.CaseInvestmentId = cci.CaseInvestmentId
                inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON ci.CaseCaseId = tmpCaseIDs.CaseCaseIdTrg AND tmpCaseIDs.IsNewCaseAdded = 0 AND @overwriteExisting = 1
                inner join " + sSRCServerDBName + @"Cases.Investment srcCaseInvest ON srcCaseInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc
                inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink scql ON srcCaseInvest.CorpQualifierId = scql.CorpQualifierId AND scql.CorpScenarioId = @srcCorpScenId
                inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON scql.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId AND srcCorpQualType.Label = 'Investments'                    

                DELETE tcinv FROM Cases.Investment tcinv
                inner join phdmerge.TempMerge_CaseSrcTrgId tmpCaseIDs ON tcinv.CaseCaseId = tmpCaseIDs.CaseCaseIdTrg AND tmpCaseIDs.IsNewCaseAdded = 0 AND @overwriteExisting = 1
                inner join " + sSRCServerDBName + @"Cases.Investment srcCaseInvest ON srcCaseInvest.CaseCaseId = tmpCaseIDs.CaseCaseIdSrc
                inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink scql ON srcCaseInvest.CorpQualifierId = scql.CorpQualifierId AND scql.CorpScenarioId = @srcCorpScenId
                inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON scql.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId AND srcCorpQualType.Label = 'Investments'

            MERGE Cases.Investment AS TARGET USING
            (SELECT scinv.CaseInvestmentId, cit.CaseCaseIdTrg, cq.TrgQualifierId, scinv.DepreciationCatId, ldm.TrgLinkDateId, scinv.Label, scinv.EcoIndicators,
		            scinv.InService, scinv.IntangibleValue, scinv.TangibleValue, scinv.Sequence, scinv.InvestmentMultiplier
	            FROM " + sSRCServerDBName + @"Cases.Investment scinv
	            INNER JOIN " + sSRCServerDBName + @"Corp.LinkDate cld ON cld.LinkDateId = scinv.CorpLinkDateId
                inner join " + sSRCServerDBName + @"Corp.ScenarioQualifierLink scql ON scinv.CorpQualifierId = scql.CorpQualifierId AND scql.CorpScenarioId = @srcCorpScenId
                inner join " + sSRCServerDBName + @"Corp.QualifierType srcCorpQualType ON scql.CorpQualifierTypeId = srcCorpQualType.CorpQualifierTypeId AND srcCorpQualType.Label = 'Investments'
	            inner join PhdMerge.TempMerge_CorpQualifier cq ON cq.SrcQualifierId = scql.CorpQualifierId
	            INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId cit ON cit.CaseCaseIdSrc = scinv.CaseCaseId AND (cit.IsNewCaseAdded = 1 OR @overwriteExisting = 1)
	            INNER JOIN @LDMapTable ldm on ldm.SrcLinkDateId = scinv.CorpLinkDateId)
	            AS SOURCE (InvId, CaseId, QualifierId, DeprCatId, LinkDateId, Label, EcoInd, InService, InTanValue, TanValue, Seq, InvMult)
	            ON 1 = 0
	            WHEN NOT MATCHED THEN
	            INSERT (CaseCaseId, CorpQualifierId, DepreciationCatId, CorpLinkDateId, Label, EcoIndicators, InService, InTangibleValue,
                  TangibleValue, Sequence, InvestmentMultiplier)
	            VALUES (source.CaseId, source.QualifierId, source.DeprCatId, source.LinkDateId, source.Label, source.EcoInd, source.InService,
		            source.InTanValue, source.TanValue, source.Seq, source.InvMult)
	            OUTPUT source.InvId, inserted.CaseInvestmentId INTO @InvMapTable;

                INSERT INTO Cases.CustomInterest
                SELECT invm.TrgInvId, cqi.TrgQualifierId, cqo.TrgQualifierId, scci.CustomInterest, scci.CustomInterestEnabled
                FROM " + sSRCServerDBName + @"Cases.CustomInterest scci
                INNER JOIN @InvMapTable invm ON invm.SrcInvId = scci.CaseInvestmentId
                INNER JOIN PhdMerge.TempMerge_CorpQualifier cqi on cqi.SrcQualifierId = scci.InvestmentQualifierId
                INNER JOIN PhdMerge.TempMerge_CorpQualifier cqo on cqo.SrcQualifierId = scci.OwnershipQualifierId;";

                // The batch is sent through one ExecuteNonQuery call, which is why the table
                // variables survive from statement to statement; they vanish when the call ends.
                // The deletes touch only existing target cases (IsNewCaseAdded = 0), only when
                // @overwriteExisting is 1, and only where the source case has an investment whose
                // qualifier is linked to the source scenario under the 'Investments' type. Custom
                // interest is deleted first because it is found by joining through the investments
                // that the next delete removes.
                phdAdoTarget.ExecuteNonQuery(strQry);

            }
            catch (Exception e)
            {
                // Nothing is logged and no status is returned, so the caller has to catch this
                // exception to learn of the failure.
                throw new Exception($"Error in ExecCaseInvestments().", e);
            }
        }

        /// <summary>
        /// Copies case product streams, their stream decks, unpublished model decks with their link
        /// dates and segments, and the links between these from the source database onto the mapped
        /// target cases, replacing the matching target streams first. It expects
        /// PhdMerge.TempMerge_CaseSrcTrgId, TempMerge_CorpStream, TempMerge_CorpProd and
        /// TempMerge_CorpQualifier to already hold source-to-target id pairs, because every copy
        /// joins through them. It returns true when the batch completes and false after logging any
        /// failure, so callers must test the result instead of catching.
        /// </summary>
        public bool Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck(IPhdAdo phdAdoSource, IPhdAdo phdAdo,
            string sSourceServerDBName, string sSourceScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs
            , string[,] s2DArr_NEWTmpCaseIDs, string[,] s2DArr_EXISTTmpCaseIDs)
        {
            // Any exception in this block lands in the catch below and becomes a false return.
            // That includes a KeyNotFoundException when dictSelectedUserCaseAttbs lacks one of the
            // three keys, or a FormatException from int.Parse.
            try
            {
                sSourceServerDBName = CheckNamePrefix(sSourceServerDBName);
                // incomingAttrStr becomes a SQL IN list of the quoted qualifier type labels the
                // user selected. For example, selecting Prices and Shrinkage gives
                // 'Prices','Shrinkage'.
                string incomingAttrStr = "";

                // The indexer, not TryGetValue, is used, so each of the three UIResources keys
                // must be present in the dictionary.
                if (dictSelectedUserCaseAttbs[UIResources.Prices])
                {
                    incomingAttrStr = "'Prices'";
                }
                if (dictSelectedUserCaseAttbs[UIResources.Expenses])
                {
                    // A comma is added only when an earlier label is already present, so the list
                    // never starts or ends with a comma.
                    if (incomingAttrStr.Length > 0)
                        incomingAttrStr = incomingAttrStr + ",";
                    incomingAttrStr = incomingAttrStr + "'Expenses'";
                }
                if (dictSelectedUserCaseAttbs[UIResources.Shrinkage])
                {
                    if (incomingAttrStr.Length > 0)
                        incomingAttrStr = incomingAttrStr + ",";
                    incomingAttrStr = incomingAttrStr + "'Shrinkage'";
                }

                // Any selected attribute sets the flag to 1, so existing target cases get their
                // matching streams replaced. With none selected it is 0, and existing cases are
                // then excluded by the case join in both the delete and the merge.
                int isOverwriteExisting = incomingAttrStr.Length > 0 ? 1 : 0;
                // T-SQL rejects an empty IN (), so the list is given 'Prices' here. It admits no
                // extra rows: with @overwriteExisting at 0, only new cases pass the case join, and
                // only when @newCases is 1, where the first branch already allows all three
                // labels.
                if (isOverwriteExisting == 0)
                    incomingAttrStr = "'Prices'";

                // The batch first deletes the target product streams that will be replaced. It
                // then copies streams and stream decks through ON 1 = 0 MERGEs whose OUTPUT fills
                // the map tables, walks the linked decks in a cursor, and finally adds the deck
                // links and segments. The map tables are ordinary tables in the PhdMerge schema,
                // dropped and recreated on each call, so they start empty every run and remain
                // after the batch. A case passes when it is new and @newCases is 1, or existing
                // and @overwriteExisting is 1.
                string sql_COPYStreamDecks = @"
                    DECLARE @newCases int = " + (bAddorSkipNewCases ? "1" : "0") + @"
                    DECLARE @overwriteExisting int = " + isOverwriteExisting + @"
                    DECLARE @inScenId int = " + int.Parse(sSourceScenarioId) + @"

                    DECLARE @srcModelDeckId int;
                    DECLARE @trgModelDeckId int;
                    DECLARE @trgLinkDateId int;

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_CaseProdStream;
                    CREATE TABLE PhdMerge.TempMerge_CaseProdStream(SrcCaseProdStreamId int, TrgCaseProdStreamId int PRIMARY KEY(SrcCaseProdStreamId));

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelProdStreamDeck;
                    CREATE TABLE PhdMerge.TempMerge_ModelProdStreamDeck(SrcProdStreamDeckId int, TrgProdStreamDeckId int PRIMARY KEY(SrcProdStreamDeckId));

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelDeck
                    CREATE TABLE PhdMerge.TempMerge_ModelDeck(SrcModelDeckId int, TrgModelDeckId int, PRIMARY KEY(SrcModelDeckId));

                    DELETE cps 
                    FROM Cases.ProductStream cps
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON cps.CaseId = t.CaseCaseIdTrg
                        AND((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN PhdMerge.TempMerge_CorpStream tcs ON cps.CorpStreamId = tcs.CorpStreamIdTrg
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON cps.CorpProductId = tp.CorpProdIdTrg
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON cps.CorpQualifierId = tqt.TrgQualifierId
                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON tqt.SrcQualifierId = scsql.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN " + sSourceServerDBName + @"Corp.QualifierType scqt ON scsql.CorpQualifierTypeId = scqt.CorpQualifierTypeId
                        AND ((@newCases = 1 AND t.IsNewCaseAdded = 1 AND scqt.Label in ('Prices', 'Expenses', 'Shrinkage')) OR scqt.Label in (" + incomingAttrStr + @"))
                    INNER JOIN " + sSourceServerDBName + @"Corp.Stream scs ON scs.StreamId = tcs.CorpStreamIdSrc
                    INNER JOIN " + sSourceServerDBName + @"Corp.StreamCategory scsc ON scsc.CorpQualifierTypeId = scqt.CorpQualifierTypeId and scsc.StreamCategoryId = scs.StreamType

                    MERGE Cases.ProductStream AS TARGET USING
                    (SELECT t.CaseCaseIdTrg, tp.CorpProdIdTrg, tcs.CorpStreamIdTrg, tqt.TrgQualifierId, AffectEcl, CombinedMode, scps.CaseProductStreamId
                    FROM  " + sSourceServerDBName + @"Cases.ProductStream scps
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scps.CaseId = t.CaseCaseIdSrc
                        AND((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN PhdMerge.TempMerge_CorpStream tcs ON scps.CorpStreamId = tcs.CorpStreamIdSrc
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON scps.CorpProductId = tp.CorpProdIdSrc
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tqt ON scps.CorpQualifierId = tqt.SrcQualifierId
                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scps.CorpQualifierId = scsql.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN " + sSourceServerDBName + @"Corp.QualifierType scqt ON scsql.CorpQualifierTypeId = scqt.CorpQualifierTypeId
                        AND((@newCases = 1 AND t.IsNewCaseAdded = 1 AND scqt.Label in ('Prices', 'Expenses', 'Shrinkage')) OR scqt.Label in (" + incomingAttrStr + @"))
                    INNER JOIN " + sSourceServerDBName + @"Corp.Stream scs ON scs.StreamId = tcs.CorpStreamIdSrc
                    INNER JOIN " + sSourceServerDBName + @"Corp.StreamCategory scsc ON scsc.CorpQualifierTypeId = scqt.CorpQualifierTypeId and scsc.StreamCategoryId = scs.StreamType)
                    AS SOURCE (CaseId, ProductId, StreamId, QualifierId, AffectECL, CombinedMode, SrcProdStreamId)
                    ON 1 = 0
                    WHEN NOT MATCHED THEN
                    INSERT (CaseId, CorpProductId, CorpStreamId, CorpQualifierId, AffectEcl, CombinedMode)
                    VALUES (source.CaseId, source.ProductId, source.StreamId, source.QualifierId, source.AffectECL, source.CombinedMode)
                    OUTPUT source.SrcProdStreamId, inserted.CaseProductStreamId INTO PhdMerge.TempMerge_CaseProdStream;

                    MERGE Model.ProdStreamDeck AS TARGET USING
                    (SELECT tcps.TrgCaseProdStreamId, 0, spsd.Sequence, spsd.CorpDeckTypesId, spsd.ProdStreamDeckId
                    FROM " + sSourceServerDBName + @"Model.ProdStreamDeck spsd
                    INNER JOIN PhdMerge.TempMerge_CaseProdStream tcps ON spsd.CaseProductStreamId = tcps.SrcCaseProdStreamId)
                    AS SOURCE (CaseProdStreamId, CorpQualifierId, Sequence, CorpDeckTypesId, ProdStreamDeckId)
                    ON 1 = 0
                    WHEN NOT MATCHED THEN
                    INSERT (CaseProductStreamId, CorpQualifierId, Sequence, CorpDeckTypesId)
                    VALUES (source.CaseProdStreamId, 0, source.Sequence, source.CorpDeckTypesId)
                    OUTPUT source.ProdStreamDeckId, inserted.ProdStreamDeckId INTO PhdMerge.TempMerge_ModelProdStreamDeck;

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
                        INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                        SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf
                        FROM  " + sSourceServerDBName + @"Corp.LinkDate slk
                        INNER JOIN  " + sSourceServerDBName + @"Model.Deck smd ON smd.LinkDateId = slk.LinkDateId AND smd.ModelDeckId = @srcModelDeckId
                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON slk.CaseCaseId = t.CaseCaseIdSrc
                        INNER JOIN PhdMerge.TempMerge_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc
                        SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;
                        if @trgLinkDateId > 0
                        BEGIN
                        INSERT INTO Model.Deck(IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, IsEnergy)
                        SELECT smd.IsPublished, smd.Action, smd.CapValue, smd.DoNotApplyCap, smd.CorpQualifierTypeId, @trgLinkDateId, smd.FixedEscalation, smd.UntilMajorCap, IsEnergy
                        FROM  " + sSourceServerDBName + @"Model.Deck smd
                        WHERE smd.ModelDeckId = @srcModelDeckId

                        SET @trgModelDeckId = SCOPE_IDENTITY();

                        INSERT INTO PhdMerge.TempMerge_ModelDeck(SrcModelDeckId, TrgModelDeckId)
                        VALUES(@srcModelDeckId, @trgModelDeckId);
                        END
                        FETCH NEXT FROM deckCursor INTO @srcModelDeckId
                    END

                    CLOSE deckCursor
                    DEALLOCATE deckCursor

                    INSERT INTO Model.MM_StreamDeckModelDeck(ProdStreamDeckId, ModelDeckId)
                    SELECT tmpsd.TrgProdStreamDeckId, tmd.TrgModelDeckId
                    FROM  " + sSourceServerDBName + @"Model.MM_StreamDeckModelDeck smm
                    INNER JOIN PhdMerge.TempMerge_ModelDeck tmd ON smm.ModelDeckId = tmd.SrcModelDeckId
                    INNER JOIN PhdMerge.TempMerge_ModelProdStreamDeck tmpsd ON smm.ProdStreamDeckId = tmpsd.SrcProdStreamDeckId

                    INSERT INTO Model.DeckSegment(ModelDeckId, Sequence, Length, SegmentValue)
                    SELECT tmd.TrgModelDeckId, smds.Sequence, smds.Length, smds.SegmentValue
                    FROM  " + sSourceServerDBName + @"Model.DeckSegment smds
                    INNER JOIN PhdMerge.TempMerge_ModelDeck tmd ON smds.ModelDeckId = tmd.SrcModelDeckId

                    IF EXISTS(SELECT 1 FROM sys.Tables WHERE Name = N'TempMerge_CorpModelDeckId' AND Type = N'U')
                    BEGIN
                        INSERT INTO Model.MM_StreamDeckModelDeck(ProdStreamDeckId, ModelDeckId)
                        SELECT tpsd.TrgProdStreamDeckId, tmda.ModelDeckIdTrg
                        FROM PhdMerge.TempMerge_ModelProdStreamDeck tpsd
                        INNER JOIN  " + sSourceServerDBName + @"Model.MM_StreamDeckModelDeck smm ON tpsd.SrcProdStreamDeckId = smm.ProdStreamDeckId
                        INNER JOIN PhdMerge.TempMerge_CorpModelDeckId tmda ON tmda.ModelDeckIdSrc = smm.ModelDeckId
                    END
                ";
                // No parameters are used by this batch, since every value is spliced into its
                // text. Clearing the shared phdAdo object keeps parameters left by an earlier call
                // from being sent with it.
                phdAdo.clearParameters();
                // In the cursor, @trgLinkDateId is set to SCOPE_IDENTITY() only when the link-date
                // insert added a row, and to NULL otherwise. A deck whose link date has no mapped
                // case or product is therefore skipped instead of reusing an id from an earlier
                // pass. When several link rows are inserted, SCOPE_IDENTITY gives the last. Only
                // decks with IsPublished = 0 that are reached through a copied stream deck are
                // copied. The closing block links the new stream decks to decks listed in
                // PhdMerge.TempMerge_CorpModelDeckId, and only when that table exists.
                phdAdo.ExecuteNonQuery(sql_COPYStreamDecks);

                // true means only that the batch ran to the end; a run that matched no rows also
                // returns true.
                return true;
            }
            catch (Exception exp)
            {
                // The shared message is reset and then filled with the method name followed by the
                // exception's text, so the caller can display the failure after seeing false.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = $"Error in Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck()." + exp;
                // The exception is logged and not rethrown; control falls through to the false
                // return below.
                MergeCls.MergeLogger($"Error in Add_TRG_ModelDeck_CaseProdStreamProdStreamDeck().", exp);
            }
            // This line is reached only from the catch, because the try block always returns.
            return false;
        }
        //**********************************************************************************
        //********************** Fiscal use *********************
        public bool Add_TRG_CaseOverrideStaticVar(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sSourceScenarioId, string sTRGScenarioId,
            bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // This runs before the try, so an invalid prefix escapes as the raw ArgumentException
            // rather than the wrapped exception thrown below.
            sSourceServerDBName = CheckNamePrefix(sSourceServerDBName);
            // Static variables are paired by equal Label, so a source label that matches two
            // target rows repeats SrcStaticVarId and fails the map table's primary key. Overrides
            // on mapped target cases are deleted only when @overwriteExisting is 1 and their
            // qualifier is linked to the source scenario under the 'Fiscal Models' type; this
            // delete does not look at IsNewCaseAdded. The cursor copies each deck used by a source
            // override together with its link date. It uses the same NULL test on @trgLinkDateId
            // to skip decks whose link date has no mapped case and product.
            string strQry = @"
                DECLARE @inScenId int = " + int.Parse(sSourceScenarioId) + @"
                DECLARE @addNewCases int = " + (bAddorSkipNewCases ? 1 : 0) + @"
                DECLARE @overwriteExisting int = " + (dictSelectedUserCaseAttbs[UIResources.Fiscalmodellinks] ? 1 : 0) + @"
                DECLARE @srcModelDeckId int
                DECLARE @trgModelDeckId int
                DECLARE @trgLinkDateId int

                DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpStaticVariable;
                CREATE TABLE PhdMerge.TempMerge_CorpStaticVariable (SrcStaticVarId int, TrgStaticVarId int PRIMARY KEY(SrcStaticVarId));

                DROP TABLE IF EXISTS PhdMerge.TempMerge_StatVarDeck;
                CREATE TABLE PhdMerge.TempMerge_StatVarDeck (SrcDeckId int, TrgDeckId int PRIMARY KEY(SrcDeckId));

                INSERT INTO PhdMerge.TempMerge_CorpStaticVariable
                select scsv.CorpStaticVariableId as SrcStaticVarId, csv.CorpStaticVariableId as TrgStaticVarId
                from " + sSourceServerDBName + @"Corp.StaticVariable scsv
                inner join Corp.StaticVariable csv on csv.Label = scsv.Label

                DELETE cosv 
                FROM Cases.OverrideStaticVar cosv
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on t.CaseCaseIdTrg = cosv.CaseId AND @overwriteExisting = 1
                INNER JOIN PhdMerge.TempMerge_CorpQualifier cq ON cq.TrgQualifierId = cosv.QualifierId
                INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = cq.SrcQualifierId 
	                AND scsql.CorpScenarioId = @inScenId
                INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Fiscal Models';

                DECLARE deckCursor CURSOR FOR
                SELECT smd.ModelDeckId
                FROM  " + sSourceServerDBName + @"Model.Deck smd
                INNER JOIN " + sSourceServerDBName + @"Cases.OverrideStaticVar scosv on scosv.ModelDeckId = smd.ModelDeckId

                OPEN deckCursor
                FETCH NEXT FROM deckCursor INTO @srcModelDeckId

                WHILE @@FETCH_STATUS = 0
                BEGIN
                    INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                    SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf
                    FROM  " + sSourceServerDBName + @"Corp.LinkDate slk
                    INNER JOIN  " + sSourceServerDBName + @"Model.Deck smd ON smd.LinkDateId = slk.LinkDateId AND smd.ModelDeckId = @srcModelDeckId
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON slk.CaseCaseId = t.CaseCaseIdSrc AND (@overwriteExisting = 1 OR t.IsNewCaseAdded = 1)
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc
	                INNER JOIN " + sSourceServerDBName + @"Cases.OverrideStaticVar scosv on scosv.ModelDeckId = smd.ModelDeckId
                    SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;
                    if @trgLinkDateId > 0
                    BEGIN
                    INSERT INTO Model.Deck(IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, IsEnergy)
                    SELECT smd.IsPublished, smd.Action, smd.CapValue, smd.DoNotApplyCap, smd.CorpQualifierTypeId, @trgLinkDateId, smd.FixedEscalation, smd.UntilMajorCap, IsEnergy
                    FROM " + sSourceServerDBName + @"Model.Deck smd
                    WHERE smd.ModelDeckId = @srcModelDeckId

                    SET @trgModelDeckId = SCOPE_IDENTITY();

                    INSERT INTO PhdMerge.TempMerge_StatVarDeck(SrcDeckId, TrgDeckId)
                    VALUES(@srcModelDeckId, @trgModelDeckId);
                    END
                    FETCH NEXT FROM deckCursor INTO @srcModelDeckId
                END

                CLOSE deckCursor
                DEALLOCATE deckCursor

                INSERT INTO Model.DeckSegment(ModelDeckId, Sequence, Length, SegmentValue)
                SELECT tmd.TrgDeckId, smds.Sequence, smds.Length, smds.SegmentValue
                FROM " + sSourceServerDBName + @"Model.DeckSegment smds
                INNER JOIN PhdMerge.TempMerge_StatVarDeck tmd ON smds.ModelDeckId = tmd.SrcDeckId

                INSERT INTO Cases.OverrideStaticVar
                SELECT t.CaseCaseIdTrg, cq.TrgQualifierId, tfm.trgModelCashTemplateId, tmd.TrgDeckId, tsv.TrgStaticVarId
                FROM " + sSourceServerDBName + @"Cases.OverrideStaticVar scosv
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on t.CaseCaseIdSrc = scosv.CaseId
                INNER JOIN PhdMerge.TempMerge_CorpQualifier cq ON cq.SrcQualifierId = scosv.QualifierId
                INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = cq.SrcQualifierId 
	                AND scsql.CorpScenarioId = @inScenId
                INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Fiscal Models'
                INNER JOIN PhdMerge.TempMerge_ModelFiscal tfm ON tfm.srcModelCashTemplateId = scosv.ModelCashTemplateId
                INNER JOIN PhdMerge.TempMerge_StatVarDeck tmd ON tmd.SrcDeckId = scosv.ModelDeckId
                INNER JOIN PhdMerge.TempMerge_CorpStaticVariable tsv on tsv.SrcStaticVarId = scosv.CorpStaticVariableId";
            // Only the execution is guarded. int.Parse and the Fiscalmodellinks dictionary lookup,
            // both used while building strQry, throw their own FormatException or
            // KeyNotFoundException without wrapping.
            try
            {
                // The final insert has no column list, so its five selected columns must follow
                // the column order of Cases.OverrideStaticVar. Its inner joins keep only overrides
                // whose case, qualifier, cash template (through PhdMerge.TempMerge_ModelFiscal),
                // deck and static variable all have a mapping, so a deck skipped in the cursor
                // drops its overrides.
                phdAdoTarget.ExecuteNonQuery(strQry);
                // true is returned whenever the batch completes, including when it copied nothing.
                return true;
            }
            catch (Exception exp)
            {
                // The shared message is set before rethrowing, so the caller has both the text and
                // the wrapped exception; nothing is logged here.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = $"Error in Add_TRG_CaseOverrideStaticVarMethod()." + exp;
                throw new Exception($"Error in Add_TRG_CaseOverrideStaticVarMethod().", exp);
            }
        }//end of Add_TRG_CaseOverrideStaticVar

        // Accepts an empty prefix or a sequence of dot-terminated T-SQL identifiers (plain, [bracketed] or "quoted").
        private static string CheckNamePrefix(string sNamePrefix)
        {
            // Null or empty input comes back unchanged, which leaves source table names
            // unqualified in the queries that use this prefix.
            if (string.IsNullOrEmpty(sNamePrefix))
                return sNamePrefix;
            // Each segment is one of three forms, and every segment must end in a dot: a
            // [bracketed] name with ]] for a literal ], a "quoted" name with "" for a literal
            // quote, or a plain name. A plain name starts with a letter, _, @ or # and continues
            // with letters, digits, _, @, # or $. So "SrcDb.", "Srv.[My Db]." and "[x]]y]." pass,
            // while "SrcDb" without its trailing dot and "Db;x." fail.
            if (!Regex.IsMatch(sNamePrefix, @"^(?:(?:\[(?:[^\]]|\]\])+\]|""(?:[^""]|"""")+""|[\p{L}_@#][\p{L}\p{Nd}_@#$]*)\.)*$"))
                throw new ArgumentException("Invalid server/database name prefix.", nameof(sNamePrefix));
            // The prefix is returned as given, not bracketed or normalised, so callers must supply
            // the trailing dot themselves.
            return sNamePrefix;
        }
    }//end of class MergeCaseMatchingCls
}//end of namespace PRIVARA.Merge
