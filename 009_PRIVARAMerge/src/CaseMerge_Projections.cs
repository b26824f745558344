/*
 * Copies the projection setup of merged cases from a source database into the target: projection
 * qualifiers, product projections, model projections with their link dates, their segments, and
 * the schedule or deck detail of segments. One T-SQL batch does all of it and relies on the
 * PhdMerge case, product, qualifier and model-phase-configuration mapping tables being filled
 * beforehand. The batch writes two more mapping tables, TempMergeCase_CaseProjectionQual and
 * TempMergeCase_CaseProductProjection, which its later steps join to turn source ids into target
 * ids. On an error the method stores the message in MergeCls.sMsg_CaseMerge, logs it and returns
 * false.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Keeps only the MergeCls passed in; its one method sends all SQL through the IPhdAdo named
    /// phdAdo.
    /// </summary>
    public class CaseMerge_Projections
    {
        /// <summary>
        /// Set once by the constructor; errors are reported through MergeCls static members, not
        /// through this instance.
        /// </summary>
        MergeCls _mergeCls;

        public CaseMerge_Projections(MergeCls mergeCls)
        {
            this._mergeCls = mergeCls;
        }

        #region public method

        /// <summary>
        /// This method performs a merge into the target db, it inserts projections into the Cases.ProjectionQualifier, Cases.ProductProjection, Model.Projection, Model.MML_CaseProdModelLink tables, and each Projection will have one or more records in a ProjSegment and ProductProjection table, and each projection gets a copy of its LinkDate.
        /// DECLARE projCursor CURSOR FOR creates a results set and stores the SourceId, as well as a linkDateID for each projection linked to a merged product projection. Each Model.Projection row can have one or more Model.ProjSegment rows. Segments of projection type 6 are copied to Model.ProjSchedSegment and those of type 10 to Model.ProjDeckSegment, which segCursor loops through.
        /// </summary>
        /// <returns>a boolean value</returns>
        public bool Add_TRG_CaseProjections(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName, string sSourceScenarioIds, string sTRGScenarioId, bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs, string[,] s2DArr_ALLTmpCaseIDs)
        {
            // sSourceScenarioIds must hold one integer; a list or other text makes Convert.ToInt32
            // throw before any SQL is sent. A missing Projections key in dictSelectedUserCaseAttbs
            // also throws, and both cases end in a false result.
            try
            {
                // The two mapping tables are dropped and recreated on each call, so ids from an
                // earlier run are not reused. With @overwriteExisting 1, the delete removes target
                // projection qualifiers of every mapped case, new or existing, whose qualifier
                // maps to a Projections qualifier of the source scenario. Source qualifiers whose
                // ModelPhaseConfigurationId has no mapping, or is NULL, are not copied, because an
                // inner join never matches NULL. Each mapping row is found by matching the new
                // target row on target case and target qualifier.
                string sSQL = $@"
                    DROP TABLE IF EXISTS PhdMerge.TempMergeCase_CaseProjectionQual;
                    CREATE TABLE PhdMerge.TempMergeCase_CaseProjectionQual (CaseProjectionQualIdSrc int, CaseProjectionQualIdTrg int, IsNewCaseProjectionQualAdded int);

                    DROP TABLE IF EXISTS PhdMerge.TempMergeCase_CaseProductProjection;
                    CREATE TABLE PhdMerge.TempMergeCase_CaseProductProjection (CaseProdProjIdSrc int, CaseProdProjIdTrg int, IsNewCaseProdProjIdAdded int);

                    DECLARE @inScenId int = {Convert.ToInt32(sSourceScenarioIds)};
                    DECLARE @newCases int = {(bAddorSkipNewCases ? 1 : 0)};
                    DECLARE @overwriteExisting int = {(dictSelectedUserCaseAttbs[UIResources.Projections] ? 1 : 0)};

                    DECLARE @srcModelProjId int;
                    DECLARE @trgModelProjId int;

                    DECLARE @srcProjType int;
                    DECLARE @srcModelProjSegId int;
                    DECLARE @trgModelProjSegId int;

                    DECLARE @srcLinkDateId int;
                    DECLARE @trgLinkDateId int;

                    SET CONTEXT_INFO 0x01010101;

                    DELETE cpq FROM Cases.ProjectionQualifier cpq
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cpq.CaseCaseId = t.CaseCaseIdTrg AND @overwriteExisting = 1
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tq ON tq.TrgQualifierId = cpq.CorpQualifierId
                    INNER JOIN  {sSourceServerDBName}Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = tq.SrcQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections';

                    INSERT INTO Cases.ProjectionQualifier(CaseCaseId, CorpQualifierId, ProjectionHasPrecedence, RecompletionOffset, ModelPhaseConfigurationId)
                    SELECT t.CaseCaseIdTrg, tcq.TrgQualifierId, scpq.ProjectionHasPrecedence, scpq.RecompletionOffset, mpc.TargetId
                    FROM  {sSourceServerDBName}Cases.ProjectionQualifier scpq
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scpq.CaseCaseId = t.CaseCaseIdSrc 
	                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN Phdmerge.TempMerge_ModelPhaseConfig mpc ON scpq.ModelPhaseConfigurationId = mpc.SourceId
                    INNER JOIN  {sSourceServerDBName}Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = scpq.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections'
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON tcq.SrcQualifierId = scpq.CorpQualifierId

                    INSERT INTO PhdMerge.TempMergeCase_CaseProjectionQual (CaseProjectionQualIdSrc, CaseProjectionQualIdTrg, IsNewCaseProjectionQualAdded)
                    SELECT scpq.CaseProjectionQualifierId, tcpq.CaseProjectionQualifierId, 1
                    FROM  {sSourceServerDBName}Cases.ProjectionQualifier scpq
                    INNER JOIN  {sSourceServerDBName}Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = scpq.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections'
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON tcq.SrcQualifierId = scpq.CorpQualifierId
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = scpq.CaseCaseId
	                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN Cases.ProjectionQualifier tcpq ON tcpq.CaseCaseId = t.CaseCaseIdTrg AND tcpq.CorpQualifierId = tcq.TrgQualifierId

                    INSERT INTO Cases.ProductProjection (CaseProjectionQualifierId, ProductId, StartDateOffset, QiOffset, BeginCumOffset, LockMajorEUR)
                    SELECT tcpq.CaseProjectionQualIdTrg, tcp.CorpProdIdTrg, scpp.StartDateOffset, scpp.QiOffset, scpp.BeginCumOffset, scpp.LockMajorEUR
                    FROM  {sSourceServerDBName}Cases.ProductProjection scpp
                    INNER JOIN PhdMerge.TempMergeCase_CaseProjectionQual tcpq ON tcpq.CaseProjectionQualIdSrc = scpp.CaseProjectionQualifierId
                    INNER JOIN Cases.ProjectionQualifier cpq ON cpq.CaseProjectionQualifierId = tcpq.CaseProjectionQualIdTrg
                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tcp ON scpp.ProductId = tcp.CorpProdIdSrc 

                    INSERT INTO PhdMerge.TempMergeCase_CaseProductProjection (CaseProdProjIdSrc, CaseProdProjIdTrg, IsNewCaseProdProjIdAdded)
                    SELECT scpp.CaseProductProjectionId, cpp.CaseProductProjectionId, 1
                    FROM Cases.ProductProjection cpp
                    INNER JOIN PhdMerge.TempMergeCase_CaseProjectionQual tpql ON tpql.CaseProjectionQualIdTrg = cpp.CaseProjectionQualifierId
                    INNER JOIN  {sSourceServerDBName}Cases.ProductProjection scpp ON scpp.CaseProjectionQualifierId = tpql.CaseProjectionQualIdSrc
                    INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON cpp.ProductId = tp.CorpProdIdTrg AND scpp.ProductId = tp.CorpProdIdSrc

                    DECLARE projCursor CURSOR FOR 
	                    SELECT DISTINCT smp.ModelProjectionId, smp.LinkDateId
	                    FROM  {sSourceServerDBName}Model.Projection smp
	                    INNER JOIN  {sSourceServerDBName}Model.MML_CaseProdModelLink smm ON smp.ModelProjectionId = smm.ModelProjectionId
	                    INNER JOIN  {sSourceServerDBName}Cases.ProductProjection scpp ON smm.CaseProductProjectionId = scpp.CaseProductProjectionId
	                    INNER JOIN PhdMerge.TempMergeCase_CaseProductProjection tcpp ON tcpp.CaseProdProjIdSrc = scpp.CaseProductProjectionId;

                    OPEN projCursor
                    FETCH NEXT FROM projCursor INTO @srcModelProjId, @srcLinkDateId

                    WHILE @@FETCH_STATUS = 0  
                    BEGIN
                        INSERT INTO Corp.LinkDate (CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                        SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf
                        FROM  {sSourceServerDBName}Corp.LinkDate sld
                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sld.CaseCaseId = t.CaseCaseIdSrc AND sld.LinkDateId = @srcLinkDateId
                        INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON sld.ProductId = tp.CorpProdIdSrc;
	
                        SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;

                        INSERT INTO Model.Projection (CumXProductId, IsPublished, Label, BeginCum, LinkDateId)
                        SELECT -1, IsPublished, Label, BeginCum, @trgLinkDateId
                        FROM  {sSourceServerDBName}Model.Projection smp
                        WHERE smp.ModelProjectionId = @srcModelProjId

                        SET @trgModelProjId = SCOPE_IDENTITY();

                        INSERT INTO Model.MML_CaseProdModelLink (ModelProjectionId, CaseProductProjectionId)
                        SELECT @trgModelProjId, tcpp.CaseProdProjIdTrg
                        FROM  {sSourceServerDBName}cases.ProductProjection scpp
	                    INNER JOIN PhdMerge.TempMergeCase_CaseProductProjection tcpp ON tcpp.CaseProdProjIdSrc = scpp.CaseProductProjectionId
	                    INNER JOIN  {sSourceServerDBName}Model.MML_CaseProdModelLink smm ON smm.CaseProductProjectionId = scpp.CaseProductProjectionId AND smm.ModelProjectionId = @srcModelProjId

                        INSERT INTO Model.ProjSegment (ModelProjectionId, Segment, ProjectionType, SegmentLength, Qi, Qf, Decline, BFactor, SegmentCum, DMin, SolveFor, DeclineType, LockScheduledVolume) 
                        SELECT @trgModelProjId, Segment, ProjectionType, SegmentLength, Qi, Qf, Decline, BFactor, SegmentCum, DMin, SolveFor, DeclineType, LockScheduledVolume
                        FROM  {sSourceServerDBName}Model.ProjSegment smps
                        WHERE smps.ModelProjectionId = @srcModelProjId

	                    DECLARE segCursor CURSOR FOR
		                    SELECT smps.ModelProjSegmentId, smps.ProjectionType FROM {sSourceServerDBName}Model.ProjSegment smps
		                    WHERE smps.ModelProjectionId = @srcModelProjId AND smps.ProjectionType IN (6, 10);

	                    OPEN segCursor;
	                    FETCH NEXT FROM segCursor INTO @srcModelProjSegId, @srcProjType;
	
	                    WHILE @@FETCH_STATUS = 0  
	                    BEGIN
		                    SELECT @trgModelProjSegId = tmps.ModelProjSegmentId
		                    FROM Model.ProjSegment tmps
		                    INNER JOIN {sSourceServerDBName}Model.ProjSegment smps ON smps.ModelProjSegmentId = @srcModelProjSegId
			                    AND tmps.ModelProjectionId = @trgModelProjId AND tmps.Segment = smps.Segment AND tmps.ProjectionType = smps.ProjectionType;

		                    IF @srcProjType = 6
		                    BEGIN
			                    INSERT INTO Model.ProjSchedSegment (ModelProjSegmentId, MonthOffset, ProductValue)
			                    SELECT @trgModelProjSegId, MonthOffset, ProductValue
			                    FROM  {sSourceServerDBName}Model.ProjSchedSegment mpss
			                    WHERE mpss.ModelProjSegmentId = @srcModelProjSegId
		                    END

		                    ELSE
		                    BEGIN
			                    INSERT INTO Model.ProjDeckSegment (ModelProjSegmentId, Sequence, MonthOffset, ProductValue)
			                    SELECT @trgModelProjSegId, Sequence, MonthOffset, ProductValue
			                    FROM  {sSourceServerDBName}Model.ProjDeckSegment mpds
			                    WHERE mpds.ModelProjSegmentId = @srcModelProjSegId
		                    END

		                    FETCH NEXT FROM segCursor INTO @srcModelProjSegId, @srcProjType;
	                    END

	                    CLOSE segCursor
	                    DEALLOCATE segCursor

                        FETCH NEXT FROM projCursor INTO @srcModelProjId, @srcLinkDateId
                    END

                    CLOSE projCursor
                    DEALLOCATE projCursor
                    ";

                // Product projections are copied under the mapped qualifiers, dropping those whose
                // product has no mapping, and each one is paired with its source row by qualifier
                // and mapped product. projCursor then takes each linked source Model.Projection
                // once because of DISTINCT. Example: a projection linked to product projections 20
                // and 21 is inserted once and gets two MML_CaseProdModelLink rows.
                phdAdo.clearParameters();
                // For each projection, the SET right after the LinkDate insert reads @@ROWCOUNT
                // before another statement resets it, leaving @trgLinkDateId NULL when no row was
                // copied; the new Model.Projection gets CumXProductId -1. segCursor is deallocated
                // at the end of each pass so the next DECLARE of that name succeeds. Each type 6
                // or 10 segment finds its copy by Segment and ProjectionType under the new
                // projection: type 6 feeds ProjSchedSegment, the other ProjDeckSegment. Source
                // tables are reached only through the sSourceServerDBName prefix, which must end
                // with the separator.
                phdAdo.ExecuteNonQuery(sSQL);
                // True also when no rows qualified at any step.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The stored message carries the full exception text; statements of the batch that
                // ran before the error are not undone by this method.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseProjections()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseProjections().", ex);
            }
            // Reached only through the catch block.
            return false;
        }
        #endregion
    }
}
