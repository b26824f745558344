/*
 * Copies corporate models (decks, attributes, deck segments and link dates) from a source database
 * into the target, translating product ids through PhdMerge.TempMerge_CorpProd. It records each
 * source-to-target ModelDeckId pair in PhdMerge.TempMerge_CorpModelDeckId, and MergeCorpCleanup
 * later uses those pairs to repoint scenario inflation models. Each insert in the batch uses MERGE
 * with ON 1 = 0, so every source row is inserted and OUTPUT can pair the new identity with source
 * columns. Copied decks first get a placeholder LinkDateId of 1, which is replaced once the copied
 * link dates have their new ids. The instance methods report failure by returning false and
 * logging, while the static stored-procedure helpers throw.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Merge
{
	public partial class MergeCorporateDataCls
	{
		/// <summary>
		/// method merges the corp model and deck data.
		/// </summary>
		/// <param name="phdAdoSource"></param>
		/// <param name="objPhdAdoTarget"></param>
		/// <param name="sSourceServerDBName"></param>
		/// <returns>true when the merge succeeded</returns>
		private bool MergeCorpModelDeck(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
		{
			// tried using the @@identity and scope_identity but both failed to do what we wanted. reverted back to 
			// the output clause.
			// the output clause does not allow access to non-inserted colummns so fields to identify the model are added.
			// for the deck add deck sequence
			// for the link date add the model deck id to identify the model.
			string sSql = @"declare @hashAlgo varchar(15) = 'SHA2_256'; 
                    /* this table stores the models that match by the label these 
                    will be merged into the target if they do not match on one of the 
                    other tables in the model, attributes, deck, deck segment and link date */

                    declare @matchedByLabel table(ModelDeckId int not null, Label nchar(60) not null, ProductId int not null,
                    DeckTypeId int not null, deckSeq int not null, deckLabel nchar(60) not null,
                    primary key(Label, ProductId, DeckTypeId, deckSeq));

                    /* this table stores the models that do not match by the label these 
                    will be merged into the target */

                    declare @notMatchedByLabel table(ModelDeckId int not null, Label nchar(60) not null, ProductId int not null,
                                    DeckTypeId int not null, deckSeq int not null
                                    primary key(Label, ProductId, DeckTypeId, deckSeq));

                    /* this table stores the model deck id's of the models that match by label 
                    and also match on the additional tables.  these will not be merged  
                    the table is used to delete rows from the @matchedByLabel table */

                    declare @matchedModelIds table(ModelDeckId int not null primary key);

                    /* these two tables are primed from the sql merge statment output clause 
                    the values are used to update the model deck table with the link date id */

                    declare @deckOutput table(TrgModelDeckId int not null, SrcModelDeckId int not null, deckSeq int not null);
                    declare @linkDateOutput table(TrgModelDeckId int not null, TrgLinkDateId int not null);

                    drop table if exists PhdMerge.TempMerge_CorpModelDeckId;
                    create table PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc int not null, ModelDeckIdTrg int not null, IsTrgModelDeckIdAdded bit primary key(ModelDeckIdSrc, ModelDeckIdTrg));


                    /* Create a table of unique model names in case they are needed */
                    declare @newModelNames table(OrigLabel nchar(60) not null, NewLabel nchar(60) not null, ProductId int not null, DeckTypeId int not null);

                    declare @suffix int = 1;
                    declare @ExistingLabel nchar(60);
                    declare @EProductId int;
                    declare @EDeckTypeId int;
                    declare Label_Cursor CURSOR FOR
                    select Label, ProductId, DeckTypeId
                    from Model.Attributes;
                    OPEN Label_Cursor;
                    FETCH NEXT FROM Label_Cursor INTO @ExistingLabel, @EProductId, @EDeckTypeId;
                    WHILE @@FETCH_STATUS = 0
                    BEGIN
	                    SET @suffix = 1;
	                    WHILE (SELECT COUNT(*) FROM Model.Attributes WHERE Label = rtrim(rtrim(@ExistingLabel) + '_') + ltrim(str(@suffix)) AND ProductId = @EProductId AND DeckTypeId = @EDeckTypeId) > 0
	                    BEGIN 
		                    SET @suffix = @suffix + 1;
	                    END;

	                    INSERT INTO @newModelNames(OrigLabel, NewLabel, ProductId, DeckTypeId) VALUES(@ExistingLabel, rtrim(rtrim(@ExistingLabel) + '_') + ltrim(str(@suffix)), @EProductId, @EDeckTypeId);
	                    FETCH NEXT FROM Label_Cursor INTO @ExistingLabel, @EProductId, @EDeckTypeId;
                    END;
                    CLOSE Label_Cursor;
                    DEALLOCATE Label_Cursor;

                    /* ================================================================ 
                    find the labels that do not match and fill the table 
                    these will always be imported
                    =================================================================== */

                    with notmatchedLabels as (
                        select a.Label,  hashbytes(@hashAlgo, a.Label) srchash
                        from " + sSourceServerDBName + @"Model.Attributes a
                    except
                        select a.Label,  hashbytes(@hashAlgo, a.Label) desthash
                        from Model.Attributes a
                    )

                    insert into @notMatchedByLabel(ModelDeckId, Label, ProductId, DeckTypeId, deckSeq)
                    select a.ModelDeckId, a.Label, a.ProductId, a.DeckTypeId, ds.DeckSequence
                    from " + sSourceServerDBName + @"Model.Attributes a
                    inner join notMatchedLabels nml on
                    nml.srchash = hashbytes(@hashAlgo, a.Label)
                    inner join " + sSourceServerDBName + @"corp.DeckSet ds on
                    ds.DeckTypeId = a.DeckTypeId and ds.DeckSequence != 900
                    inner join " + sSourceServerDBName + @"model.MM_StreamDeckModelDeck msdmd on
                    msdmd.ModelDeckId = a.ModelDeckId
                    inner join " + sSourceServerDBName + @"model.ProdStreamDeck psd on
                    psd.ProdStreamDeckId = msdmd.ProdStreamDeckId and
                    psd.Sequence = ds.DeckSequence
                    group by a.ModelDeckId, a.Label, a.ProductId, a.DeckTypeId, ds.DeckSequence
                    order by a.ModelDeckId;
                    /* ================================================================ */

                    /* ================================================================ 
                    find the labels that match and fill the table 
                    =================================================================== */
                    with matchedLabels as (
                        select a.Label,  hashbytes(@hashAlgo, a.Label) srchash
                        from " + sSourceServerDBName + @"Model.Attributes a
                    intersect
                        select a.Label,  hashbytes(@hashAlgo, a.Label) desthash
                        from Model.Attributes a
                    )

                    insert into @MatchedByLabel(ModelDeckId, Label, ProductId, DeckTypeId, deckSeq, deckLabel)
                    select a.ModelDeckId, a.Label, a.ProductId, a.DeckTypeId, ds.DeckSequence, ds.lookupLabel
                    from " + sSourceServerDBName + @"Model.Attributes a
                    inner join MatchedLabels nml on
                    nml.srchash = hashbytes(@hashAlgo, a.Label)
                    inner join " + sSourceServerDBName + @"corp.DeckSet ds on
                    ds.DeckTypeId = a.DeckTypeId and ds.DeckSequence != 900
                    inner join " + sSourceServerDBName + @"model.MM_StreamDeckModelDeck msdmd on
                    msdmd.ModelDeckId = a.ModelDeckId
                    inner join " + sSourceServerDBName + @"model.ProdStreamDeck psd on
                    psd.ProdStreamDeckId = msdmd.ProdStreamDeckId and
                    psd.Sequence = ds.DeckSequence
                    group by a.ModelDeckId, a.Label, a.ProductId, a.DeckTypeId, ds.DeckSequence, ds.lookupLabel
                    order by a.ModelDeckId;

                    /* =================================================================================== */
                    /* using the table that contains the models matched by label, find all the models that */
                    /* are a complete match, attributes, deck, deck segment and link date                  */
                    /* once found remove from @MatchedByLabel table, they should not be merged.            */
                    /* =================================================================================== */
                    with matchModel as (
                    select a.Label, a.CurrencyId, tpc.CorpProdIdTrg, a.DeckTypeId, 
                        d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, d.FixedEscalation, d.UntilMajorCap, a.NUnitId, a.DUnitId,
                        ds.Sequence, ds.Length, ds.SegmentValue,
                        ld.CaseCaseId, ld.LinkDate, ld.LinkType, ld.Offset, ld.ProductId[ld_productI], ld.LinkSegment, ld.CumVal
                        from " + sSourceServerDBName + @"Model.Attributes a
                        inner join " + sSourceServerDBName + @"model.Deck d on
                        d.ModelDeckId = a.ModelDeckId
                        inner join " + sSourceServerDBName + @"model.DeckSegment ds on
                        ds.ModelDeckId = d.ModelDeckId
                        inner join " + sSourceServerDBName + @"corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId
                        inner join " + sSourceServerDBName + @"corp.DeckSet dks on
                        dks.DeckTypeId = a.DeckTypeId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = a.ProductId
                        where d.IsPublished = 1
                    intersect
                    select a.Label, a.CurrencyId, a.ProductId, a.DeckTypeId, 
                        d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, d.FixedEscalation, d.UntilMajorCap, a.NUnitId,a.DUnitId,
                        ds.Sequence, ds.Length, ds.SegmentValue,
                        ld.CaseCaseId, ld.LinkDate, ld.LinkType, ld.Offset, ld.ProductId[ld_productI], ld.LinkSegment, ld.CumVal
                        from Model.Attributes a
                        inner join model.Deck d on
                        d.ModelDeckId = a.ModelDeckId
                        inner join model.DeckSegment ds on
                        ds.ModelDeckId = d.ModelDeckId
                        inner join corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId
                        inner join corp.DeckSet dks on
                        dks.DeckTypeId = a.DeckTypeId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdTrg = a.ProductId
                        where d.IsPublished = 1
                    )
 
                    /* insert the model deck ids into the table, use group by we only need one id for each */
                    insert into @matchedModelIds(ModelDeckId)
                    select a.ModelDeckId
                    from matchModel
                    inner join " + sSourceServerDBName + @"Model.Attributes a on
                    a.Label = matchModel.Label and
                    a.ProductId in (select tpc.CorpProdIdSrc from PhdMerge.TempMerge_CorpProd tpc where tpc.CorpProdIdTrg = matchModel.CorpProdIdTrg) and
                    a.DeckTypeId = matchModel.DeckTypeId
                    group by a.ModelDeckId;


                    /* find models that have differences and remove them from @matchedModelIds */
                    with mismatchedModel as (
                    select a.Label, a.CurrencyId, tpc.CorpProdIdTrg, a.DeckTypeId, 
                        d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, d.FixedEscalation, d.UntilMajorCap, d.IsEnergy,
                        ds.Sequence, ds.Length, ds.SegmentValue,
                        ld.CaseCaseId, ld.LinkDate, ld.LinkType, ld.Offset, ld.ProductId[ld_productI], ld.LinkSegment, ld.CumVal
                        from " + sSourceServerDBName + @"Model.Attributes a
                        inner join " + sSourceServerDBName + @"model.Deck d on
                        d.ModelDeckId = a.ModelDeckId
                        inner join " + sSourceServerDBName + @"model.DeckSegment ds on
                        ds.ModelDeckId = d.ModelDeckId
                        inner join " + sSourceServerDBName + @"corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId
                        inner join " + sSourceServerDBName + @"corp.DeckSet dks on
                        dks.DeckTypeId = a.DeckTypeId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = a.ProductId
                        where d.IsPublished = 1
                    except
                    select a.Label, a.CurrencyId, a.ProductId, a.DeckTypeId, 
                        d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, d.FixedEscalation, d.UntilMajorCap, d.IsEnergy,
                        ds.Sequence, ds.Length, ds.SegmentValue,
                        ld.CaseCaseId, ld.LinkDate, ld.LinkType, ld.Offset, ld.ProductId[ld_productI], ld.LinkSegment, ld.CumVal
                        from Model.Attributes a
                        inner join model.Deck d on
                        d.ModelDeckId = a.ModelDeckId
                        inner join model.DeckSegment ds on
                        ds.ModelDeckId = d.ModelDeckId
                        inner join corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId
                        inner join corp.DeckSet dks on
                        dks.DeckTypeId = a.DeckTypeId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdTrg = a.ProductId
                        where d.IsPublished = 1
                    )
                    delete mi
                    from @matchedModelIds mi
                    inner join " + sSourceServerDBName + @"Model.Attributes a on a.ModelDeckId = mi.ModelDeckId 
                    inner join mismatchedModel mmi on a.Label = mmi.Label and
	                    a.ProductId in (select tpc.CorpProdIdSrc from PhdMerge.TempMerge_CorpProd tpc where tpc.CorpProdIdTrg = mmi.CorpProdIdTrg) and a.DeckTypeId = mmi.DeckTypeId;


                    /* insert the matched models into the temp model mapping table */
                    INSERT INTO PhdMerge.TempMerge_CorpModelDeckId
                    select sma.ModelDeckId, tma.ModelDeckId, 0
                    from Model.Attributes tma
                    inner join " + sSourceServerDBName + @"Model.Attributes sma on tma.Label = sma.Label AND tma.DeckTypeId = sma.DeckTypeId
                    inner join PhdMerge.TempMerge_CorpProd tpc on tpc.CorpProdIdSrc = sma.ProductId and tpc.CorpProdIdTrg = tma.ProductId
                    inner join @matchedModelIds ml on sma.ModelDeckId = ml.ModelDeckId;

                    /* delete the models that are complete matches from the table */
                    delete mbl 
                    from @MatchedByLabel mbl
                    inner join @matchedModelIds ml on
                    ml.ModelDeckId = mbl.ModelDeckId;
                    /* =================================================================================== */

                    /* =================================================================================== 
                    start the actual merge
                    the first block meges in the models that are matched by label but one or more 
                    of the additional tables have a different value. 
                    use 1 for the link date id, there is not FK constraint of the column so just a
                    place holder for the insert 
                    ====================================================================================== */

                    /* merge the model decks and store the new and original modelDeckId values */
                    merge model.Deck as target using
                        (select mbl.ModelDeckId, mbl.Label, tpc.CorpProdIdTrg, mbl.DeckTypeId,
                        d.IsPublished, d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, 1,
                        d.FixedEscalation, d.UntilMajorCap, d.IsEnergy, mbl.deckSeq
                        from " + sSourceServerDBName + @"model.Deck d
                        inner join  @MatchedByLabel mbl on
                        mbl.ModelDeckId = d.ModelDeckId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = mbl.ProductId) as
                        source(ModelDeckId, Label, ProductId, DeckTypeId,
                        IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, linkDateId,
                        FixedEscalation, UntilMajorCap, IsEnergy, deckSeq) 
                    on 1 = 0
                    when not matched then
                        insert(IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, linkDateId,
                        FixedEscalation, UntilMajorCap, IsEnergy)
                        values(source.IsPublished, source.Action, source.CapValue, source.DoNotApplyCap, source.CorpQualifierTypeId, source.linkDateId,
                        source.FixedEscalation, source.UntilMajorCap, source.IsEnergy)
                    output Inserted.ModelDeckId, source.ModelDeckId, source.deckSeq into @deckOutput(TrgModelDeckId, SrcModelDeckId, deckSeq);

                    /* --------------------------------------------------------------------------------------- */
                    /* merge the link date table and store the new model deck id and the new link date id 
                    the link dates could be done first the order does not matter as long as the deck table is updated */
                    merge corp.LinkDate as target using
                        (select ld.CaseCaseId, ld.LinkDate, ld.LinkTime, ld.LinkType, ld.Offset, ld.ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf,
                        do.SrcModelDeckId, do.TrgModelDeckId
                        from @deckOutput do
                        inner join " + sSourceServerDBName + @"Model.Deck d on
                        d.ModelDeckId = do.SrcModelDeckId
                        inner join " + sSourceServerDBName + @"corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId) as
                        source(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, SrcModelDeckId, newModleDeckId) 
                    on 1 = 0
                    when not matched then
                        insert(CaseCaseId, LinkDate, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                        values(source.CaseCaseId, source.LinkDate, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
                    output source.newModleDeckId, Inserted.LinkDateId into @linkDateOutput(TrgModelDeckId, TrgLinkDateId);

                    /* --------------------------------------------------------------------- */
                    /* update the model deck table with the link date ids */
                    update model.Deck
                    set LinkDateId = ldo.TrgLinkDateId
                    from model.Deck d
                    inner join @linkDateOutput ldo on
                    ldo.TrgModelDeckId = d.ModelDeckId;

                    /* ------------------------------------------------------------------------ */
                    /* merge the attributes table */
                    merge model.Attributes as target using
                        (select do.TrgModelDeckId, coalesce(nmn.NewLabel, a.Label), a.CurrencyId, tpc.CorpProdIdTrg, a.DeckTypeId, a.NUnitId, a.DUnitId
                        from " + sSourceServerDBName + @"model.Attributes a
                        inner join @MatchedByLabel mbl on mbl.Label = a.Label and mbl.ProductId = a.ProductId and mbl.DeckTypeId = a.DeckTypeId
	                    left join @newModelNames nmn on nmn.OrigLabel = a.Label and nmn.ProductId in (select CorpProdIdTrg from PhdMerge.TempMerge_CorpProd where CorpProdIdSrc = a.ProductId) and nmn.DeckTypeId = a.DeckTypeId
                        inner join " + sSourceServerDBName + @"corp.DeckSet ds on
                        ds.DeckTypeId = a.DeckTypeId
                        inner join @deckOutput do on
                        do.SrcModelDeckId = a.ModelDeckId and do.deckSeq = mbl.deckSeq
						inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = a.ProductId
                        where ds.DeckSequence = mbl.deckSeq) as
                        source(ModelDeckId, label, CurrencyId, ProductId, DeckTypeId,NUnitId,DUnitId) 
                    on 1 = 0
                    when not matched then
                        insert(ModelDeckId, label, CurrencyId, ProductId, DeckTypeId, NUnitId,DUnitId)
                        values(source.ModelDeckId, source.label, source.CurrencyId, source.ProductId, source.DeckTypeId, source.NUnitId,source.DUnitId);

                    /* --------------------------------------------------------------------------- */
                    /* merge the deck segments for the models just imported */
                    merge model.DeckSegment as target using
                        (select do.TrgModelDeckId, ds.Sequence, ds.Length, ds.SegmentValue
                        from " + sSourceServerDBName + @"model.DeckSegment ds
                        inner join @deckOutput do on
                        do.SrcModelDeckId = ds.ModelDeckId) as
                        source(ModelDeckId, Sequence, Length, SegmentValue) 
                    on 1 = 0
                    when not matched then
                        insert(ModelDeckId, Sequence, Length, SegmentValue)
                        values(source.ModelDeckId, source.Sequence, source.Length, source.SegmentValue);

                    /* empty the table for the second block */
                    INSERT INTO PhdMerge.TempMerge_CorpModelDeckId
                    SELECT SrcModelDeckId, TrgModelDeckId, 1
                    FROM @deckOutput;

                    delete from @deckOutput;

                    /* =============================================================================== */
                    /* end of the models that matched by label but were different in other tables      */
                    /* =============================================================================== */

                    /* ================================================================================ */
                    /* now merge in the models that did not match by label, this block is the same as   */
                    /* the one above but uses the @notMatchedByLabel table.                             */
                    /* ================================================================================ */
                    merge model.Deck as target using
                        (select nmbl.ModelDeckId, nmbl.Label, tpc.CorpProdIdTrg, nmbl.DeckTypeId,
                        d.IsPublished, d.Action, d.CapValue, d.DoNotApplyCap, d.CorpQualifierTypeId, 1,
                        d.FixedEscalation, d.UntilMajorCap, d.IsEnergy
                        from " + sSourceServerDBName + @"model.Deck d
                        inner join  @notMatchedByLabel nmbl on
                        nmbl.ModelDeckId = d.ModelDeckId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = nmbl.ProductId) as
                        source(ModelDeckId, Label, ProductId, DeckTypeId,
                        IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, linkDateId,
                        FixedEscalation, UntilMajorCap, IsEnergy) 
                    on 1 = 0
                    when not matched then
                        insert(IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, linkDateId,
                        FixedEscalation, UntilMajorCap, IsEnergy)
                        values(source.IsPublished, source.Action, source.CapValue, source.DoNotApplyCap, source.CorpQualifierTypeId, source.linkDateId,
                        source.FixedEscalation, source.UntilMajorCap, source.IsEnergy)
                    output Inserted.ModelDeckId, source.ModelDeckId, 22 into @deckOutput(TrgModelDeckId, SrcModelDeckId, deckSeq);

                    /* -------------------------------------------------------------- */
                    merge corp.LinkDate as target using
                        (select ld.CaseCaseId, ld.LinkDate, ld.LinkTime, ld.LinkType, ld.Offset, ld.ProductId, ld.LinkSegment, ld.CumVal, ld.TypeOf,
                        do.SrcModelDeckId, do.TrgModelDeckId
                        from @deckOutput do
                        inner join " + sSourceServerDBName + @"Model.Deck d on
                        d.ModelDeckId = do.SrcModelDeckId
                        inner join " + sSourceServerDBName + @"corp.LinkDate ld on
                        ld.LinkDateId = d.LinkDateId) as
                        source(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf, SrcModelDeckId, newModleDeckId) 
                    on 1 = 0
                    when not matched then
                        insert(CaseCaseId, LinkDate, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                        values(source.CaseCaseId, source.LinkDate, source.LinkType, source.Offset, source.ProductId, source.LinkSegment, source.CumVal, source.TypeOf)
                    output source.newModleDeckId, Inserted.LinkDateId into @linkDateOutput(TrgModelDeckId, TrgLinkDateId);

                    /* --------------------------------------------------------------------------- */
                    update model.Deck
                    set LinkDateId = ldo.TrgLinkDateId
                    from model.Deck d
                    inner
                    join @linkDateOutput ldo on
                    ldo.TrgModelDeckId = d.ModelDeckId;

                    /* ---------------------------------------------------------------------------- */
                    merge model.Attributes as target using
                        (select do.TrgModelDeckId, rtrim(a.Label), a.CurrencyId, tpc.CorpProdIdTrg, a.DeckTypeId, a.NUnitId, a.DUnitId
                        from " + sSourceServerDBName + @"model.Attributes a
                        inner join @notMatchedByLabel nmbl on
                        nmbl.Label = a.Label and
                        nmbl.ProductId = a.ProductId and
                        nmbl.DeckTypeId = a.DeckTypeId
                        inner join @deckOutput do on
                        do.SrcModelDeckId = a.ModelDeckId
                        inner join PhdMerge.TempMerge_CorpProd tpc on
                        tpc.CorpProdIdSrc = a.ProductId) as
                        source(ModelDeckId, label, CurrencyId, ProductId, DeckTypeId, NUnitId, DUnitId) 
                    on 1 = 0
                    when not matched then
                        insert(ModelDeckId, label, CurrencyId, ProductId, DeckTypeId, NUnitId, DUnitId)
                        values(source.ModelDeckId, source.label, source.CurrencyId, source.ProductId, source.DeckTypeId, source.NUnitId, source.DUnitId);

                    /* --------------------------------------------------------------------------- */
                    /* merge the segments */
                    merge model.DeckSegment as target using
                        (select do.TrgModelDeckId, ds.Sequence, ds.Length, ds.SegmentValue
                        from " + sSourceServerDBName + @"model.DeckSegment ds
                        inner join @deckOutput do on
                        do.SrcModelDeckId = ds.ModelDeckId
	                    inner join @notMatchedByLabel nmbl on
	                    nmbl.ModelDeckId = ds.ModelDeckId) as
                        source(ModelDeckId, Sequence, Length, SegmentValue) 
                    on 1 = 0
                    when not matched then
                        insert(ModelDeckId, Sequence, Length, SegmentValue)
                        values(source.ModelDeckId, source.Sequence, source.Length, source.SegmentValue);

                    /* insert the added models into the temp model mapping table */
                    INSERT INTO PhdMerge.TempMerge_CorpModelDeckId
                    SELECT SrcModelDeckId, TrgModelDeckId, 1
                    FROM @deckOutput;

                    delete from @deckOutput;";

			// The batch drops and recreates PhdMerge.TempMerge_CorpModelDeckId first, so each run
			// replaces the previous mapping. It then fills @newModelNames by trying suffixes 1, 2
			// and so on for each target label: if Oil_1 already exists for that product and deck
			// type, Oil maps to Oil_2. Source labels also present in the target go to
			// @matchedByLabel and the rest to @notMatchedByLabel, with one row per deck sequence
			// other than 900. Models whose published deck, segment and link date rows all occur in
			// the target are mapped with flag 0 and not copied. The others are inserted with flag
			// 1, and matched labels take their new name.
			try
			{
				// The whole batch runs as one command on the target connection, so the table
				// variables (@deckOutput, @linkDateOutput, @newModelNames and the label tables)
				// live only for this call. Splitting the batch into several calls would lose them
				// between steps.
				objPhdAdoTarget.ExecuteNonQuery(sSql);
				// True means only that the batch raised no error; it says nothing about how many
				// rows were merged.
				return true;
			}
			catch (Exception e)
			{
				// The message is reset before it is appended, so only this failure is kept in
				// sMsg_CaseMerge.
				MergeCls.sMsg_CaseMerge = "";
				// e.ToString() includes the exception type, its message, any inner exceptions and
				// the stack trace, so the stored text can be long. The whole batch runs as one
				// command, so the SQL error text inside it is what identifies the failing
				// statement.
				MergeCls.sMsg_CaseMerge += "Error in MergeCorpModelDeck()." + e.ToString();
				// The log entry repeats e.ToString() and also passes e itself. Its wording differs
				// from the text stored in sMsg_CaseMerge, so a search for this failure has to
				// match either phrase.
				MergeCls.MergeLogger("Error merging MergeCorpModelDeck table." + e.ToString(), e);
				// Failures are logged and reported through the return value rather than thrown, so
				// the caller must check the result.
				return false;
			}
		}

		/// <summary>
		/// This must run after MergeCorpModelDeck, because it reads the model id mapping that
		/// method builds. It also needs PhdMerge.TempMerge_CorpScenario to be filled already.
		/// </summary>
		private bool MergeCorpCleanup(IPhdAdo phdAdoSource, IPhdAdo objPhdAdoTarget, string sSourceServerDBName)
		{
			// Repoints the inflation model of each merged target scenario from its source
			// ModelDeckId to the target ModelDeckId. Scenarios whose InflationModelId has no row
			// in the mapping table are skipped by the inner join and keep their value.
			string sUpdate = @"update css set InflationModelId = md.ModelDeckIdTrg 
								from corp.ScenarioSettings css
								inner join PhdMerge.TempMerge_CorpScenario ts on ts.CorpScenIdTrg = css.CorpScenarioId
								inner join PhdMerge.TempMerge_CorpModelDeckId md on md.ModelDeckIdSrc = css.InflationModelId";

			// The update does not filter on IsTrgModelDeckIdAdded, so mapping rows for matched
			// models (flag 0) and for newly copied ones (flag 1) both qualify. One source
			// ModelDeckId can have several mapping rows, for example when a matched-label model is
			// copied once per deck sequence. In that case SQL Server takes the new value from only
			// one of them, with no defined choice.
			try
			{
				// Only the target connection is used; phdAdoSource and sSourceServerDBName are not
				// referenced in this statement.
				objPhdAdoTarget.ExecuteNonQuery(sUpdate);
				// True is also returned when no row is updated, for example when no merged
				// scenario uses a mapped inflation model.
				return true;
			}
			catch (Exception e)
			{
				// Here the message is assigned directly rather than cleared and appended, with the
				// same result: any earlier text in sMsg_CaseMerge is replaced by this failure.
				MergeCls.sMsg_CaseMerge = "Error in MergeCorpCleanup()." + e.ToString();
				// The log text is a fixed phrase, shorter than the stored message. The exception
				// passed with it carries the details.
				MergeCls.MergeLogger("Error cleaning corp data.", e);
			}

			// Reached only when the update throws, so false always means an error was logged.
			return false;
		}

		/// <summary>
		/// calls the local stored proc
		/// </summary>
		/// <param name="sSrcDB">source db <see cref="string"/></param>
		/// <param name="phdAdoTrg">adoPhd.NET library.</param>
		/// <returns></returns>
		public static int Add_CorpMergeQualifier(string sSrcDB, IPhdAdo phdAdoTrg, string sSrcScenarioIds)
		{
			// Unlike the instance methods above, these static helpers throw on failure instead of
			// returning false.
			try
			{
				// Parameters are cleared first because the same IPhdAdo object is reused, and
				// values left from an earlier call would otherwise be sent to this procedure.
				phdAdoTrg.clearParameters();
				// sSrcDB goes in as a named input parameter, not joined into command text the way
				// MergeCorpModelDeck joins its source database name into the batch.
				phdAdoTrg.AddInputParameter("srcDB", sSrcDB);
				// sSrcScenarioIds must hold exactly one integer. Convert.ToInt32 treats null as 0,
				// throws a FormatException on text such as "1,2", and throws an OverflowException
				// on values outside the Int32 range. Any of these exceptions is wrapped by the
				// catch below.
				phdAdoTrg.AddInputParameter("inCorpScenarioId", Convert.ToInt32(sSrcScenarioIds));
				// The procedure name includes its PhdMerge schema, so it resolves to the same
				// object whatever the connection's default schema is.
				phdAdoTrg.CmdText = "PhdMerge.Corp_UpsertCorpQualifier";
				// CommandType.StoredProcedure makes CmdText be read as a procedure name with the
				// named parameters bound to it. Left as text, the name alone would be sent as a
				// statement without the parameters.
				phdAdoTrg.CmdType = CommandType.StoredProcedure;
				// This parameterless ExecuteNonQuery runs the CmdText, CmdType and parameters set
				// just above, unlike the overload taking SQL text used by the instance methods.
				// Its row count is discarded.
				phdAdoTrg.ExecuteNonQuery();
				// Always returns 1 on success, whatever the procedure reports.
				return 1;
			}
			catch (Exception e)
			{
				// The inner exception text is added to the message and also passed as the inner
				// exception, so the details appear twice when the exception is logged.
				throw new Exception("Error in Add_CorpQualifier() SP PhdMerge.Corp_UpsertCorpQualifier." + e.ToString(), e);
			}
		}

		/// <summary>
		/// calls the local stored proc
		/// </summary>
		/// <param name="sSrcDB">source db <see cref="string"/></param>
		/// <param name="phdAdo">adoPhd.NET library.</param>
		/// <returns></returns>
		public static int Add_CorpCurrency(string sSrcDB, IPhdAdo phdAdo)
		{
			// This helper takes no scenario id, so the procedure receives only the source database
			// name; any narrowing of which currencies are upserted is left to the procedure.
			try
			{
				// The parameters are cleared before adding new ones, for the same reason as in
				// Add_CorpMergeQualifier.
				phdAdo.clearParameters();
				// srcDB is the only parameter here, so after clearParameters the procedure
				// receives exactly this one value.
				phdAdo.AddInputParameter("srcDB", sSrcDB);
				// As with the qualifier procedure, the schema-qualified name resolves the same
				// regardless of the connection's default schema.
				phdAdo.CmdText = "PhdMerge.Corp_UpsertCorpCurrency";
				// CmdType is set on every call rather than assumed, since the same object may have
				// run a text command before this one.
				phdAdo.CmdType = CommandType.StoredProcedure;
				// Returns the affected row count from ExecuteNonQuery. With SET NOCOUNT ON inside
				// the procedure this can be -1, so it should not be read as a success flag.
				return phdAdo.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// Only a fixed message is used here and the details stay in the inner exception.
				// Add_CorpMergeQualifier, by contrast, also copies e.ToString() into its message
				// text.
				throw new Exception("Error in SP Add_CorpCurrency().", e);
			}
		}
	}
}
