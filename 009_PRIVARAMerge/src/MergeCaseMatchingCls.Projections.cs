/*
 * Copies case projection data from a source database into the target database as one step of a
 * case merge, using a single SQL batch sent over the target connection. Every insert in the batch
 * turns source ids into target ids by joining through mapping tables filled earlier:
 * PhdMerge.TempMerge_CaseSrcTrgId, TempMerge_CorpQualifier, TempMerge_CorpProd and
 * TempMerge_ModelPhaseConfig. The batch also builds two mapping tables of its own, for projection
 * qualifiers and product projections, and its later statements read them to attach model
 * projections, segments and link dates. On success it returns true; on an exception it stores the
 * message, logs it and returns false.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// sSourceServerDBName is pasted directly in front of schema names such as "Corp." and
        /// "Cases.", so when it is not empty it must end with its own dot separator.
        /// sSourceScenarioIds must hold exactly one integer. dictSelectedUserCaseAttbs must contain
        /// the Projections resource key, or the lookup throws and the method returns false.
        /// bAddorSkipNewCases decides whether newly added cases receive projections.
        /// </summary>
        public bool Add_TRG_CaseProjections(PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdoSource, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo
                , string sSourceServerDBName, string sSourceScenarioIds, string sTRGScenarioId
                , bool bAddorSkipNewCases
                , Dictionary<string, bool> dictSelectedUserCaseAttbs
                , string[,] s2DArr_ALLTmpCaseIDs
                )
        {
            // Parsing, the dictionary lookup and the database call all run inside this try, so any
            // of them failing ends in the catch and a false result instead of an exception
            // reaching the caller.
            try
            {
                #region MERGE CASE PROJECTIONS

                // Invariant culture keeps parsing the same on every machine. "12" becomes 12, but
                // a list such as "12,13" throws FormatException. Because the value is parsed, only
                // an integer is written into the @inScenId declaration.
                int iSourceScenarioId = int.Parse(sSourceScenarioIds, System.Globalization.CultureInfo.InvariantCulture);

                // The two mapping tables are dropped and recreated so rows from an earlier run
                // cannot join in. When @overwriteExisting is 1, target Projections-type qualifiers
                // of matched cases are deleted first. Qualifiers are then copied for new cases
                // only when @newCases is 1, and for existing cases only when @overwriteExisting is
                // 1. For example, a new case with bAddorSkipNewCases false gets nothing. New ids
                // are found again by joining on case and qualifier. The cursor then copies each
                // linked model projection, its link date, its links and its segments, and matches
                // schedule and deck rows to the new segments by Segment number.
                String sqlCaseProjections = @"
                    DROP TABLE IF EXISTS PhdMerge.TempMerge_CaseProjectionQual
                    CREATE TABLE PhdMerge.TempMerge_CaseProjectionQual (CaseProjectionQualIdSrc int, CaseProjectionQualIdTrg int, IsNewCaseProjectionQualAdded int);

                    DROP TABLE IF EXISTS PhdMerge.TempMerge_CaseProductProjection;
                    CREATE TABLE PhdMerge.TempMerge_CaseProductProjection (CaseProdProjIdSrc int, CaseProdProjIdTrg int, IsNewCaseProdProjIdAdded int);

                    DECLARE @inScenId int = " + iSourceScenarioId.ToString(System.Globalization.CultureInfo.InvariantCulture) + @";
                    DECLARE @newCases int = " + (bAddorSkipNewCases ? "1" : "0") + @";
                    DECLARE @overwriteExisting int = " + (dictSelectedUserCaseAttbs[PRIVARA.Resources.Properties.UIResources.Projections] ? "1" : "0") + @";

                    DECLARE @srcModelProjId int;
                    DECLARE @trgModelProjId int;
                    DECLARE @trgModelProjSegId int;

                    DECLARE @srcLinkDateId int;
                    DECLARE @trgLinkDateId int;

                    SET CONTEXT_INFO 0x01010101;

                    DELETE cpq FROM Cases.ProjectionQualifier cpq
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t on cpq.CaseCaseId = t.CaseCaseIdTrg AND @overwriteExisting = 1
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tq ON tq.TrgQualifierId = cpq.CorpQualifierId
                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = tq.SrcQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections';

                    INSERT INTO Cases.ProjectionQualifier(CaseCaseId, CorpQualifierId, ProjectionHasPrecedence, RecompletionOffset, ModelPhaseConfigurationId)
                    SELECT t.CaseCaseIdTrg, tcq.TrgQualifierId, scpq.ProjectionHasPrecedence, scpq.RecompletionOffset, mpc.TargetId
                    FROM " + sSourceServerDBName + @"Cases.ProjectionQualifier scpq
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON scpq.CaseCaseId = t.CaseCaseIdSrc 
	                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN Phdmerge.TempMerge_ModelPhaseConfig mpc ON scpq.ModelPhaseConfigurationId = mpc.SourceId
                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = scpq.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections'
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON tcq.SrcQualifierId = scpq.CorpQualifierId

                    INSERT INTO PhdMerge.TempMerge_CaseProjectionQual(CaseProjectionQualIdSrc, CaseProjectionQualIdTrg, IsNewCaseProjectionQualAdded)
                    SELECT scpq.CaseProjectionQualifierId, tcpq.CaseProjectionQualifierId, 1
                    FROM " + sSourceServerDBName + @"Cases.ProjectionQualifier scpq
                    INNER JOIN " + sSourceServerDBName + @"Corp.ScenarioQualifierLink scsql ON scsql.CorpQualifierId = scpq.CorpQualifierId AND scsql.CorpScenarioId = @inScenId
                    INNER JOIN Corp.QualifierType cqt ON cqt.CorpQualifierTypeId = scsql.CorpQualifierTypeId AND cqt.Label = N'Projections'
                    INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON tcq.SrcQualifierId = scpq.CorpQualifierId
                    INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON t.CaseCaseIdSrc = scpq.CaseCaseId
	                    AND ((t.IsNewCaseAdded = 1 AND @newCases = 1) OR (t.IsNewCaseAdded = 0 AND @overwriteExisting = 1))
                    INNER JOIN Cases.ProjectionQualifier tcpq ON tcpq.CaseCaseId = t.CaseCaseIdTrg AND tcpq.CorpQualifierId = tcq.TrgQualifierId

                    INSERT INTO Cases.ProductProjection(CaseProjectionQualifierId, ProductId, StartDateOffset, QiOffset, BeginCumOffset, LockMajorEUR)
                    SELECT tcpq.CaseProjectionQualIdTrg, tcp.CorpProdIdTrg, scpp.StartDateOffset, scpp.QiOffset, scpp.BeginCumOffset, scpp.LockMajorEUR
                    FROM " + sSourceServerDBName + @"Cases.ProductProjection scpp
                    INNER JOIN PhdMerge.TempMerge_CaseProjectionQual tcpq ON tcpq.CaseProjectionQualIdSrc = scpp.CaseProjectionQualifierId
                    INNER JOIN Cases.ProjectionQualifier cpq ON cpq.CaseProjectionQualifierId = tcpq.CaseProjectionQualIdTrg
                    INNER JOIN PhdMerge.TempMerge_CorpProd tcp ON scpp.ProductId = tcp.CorpProdIdSrc 

                    INSERT INTO PhdMerge.TempMerge_CaseProductProjection(CaseProdProjIdSrc, CaseProdProjIdTrg, IsNewCaseProdProjIdAdded)
                    SELECT scpp.CaseProductProjectionId, cpp.CaseProductProjectionId, 1
                    FROM Cases.ProductProjection cpp
                    INNER JOIN PhdMerge.TempMerge_CaseProjectionQual tpql ON tpql.CaseProjectionQualIdTrg = cpp.CaseProjectionQualifierId
                    INNER JOIN " + sSourceServerDBName + @"Cases.ProductProjection scpp ON scpp.CaseProjectionQualifierId = tpql.CaseProjectionQualIdSrc
                    INNER JOIN PhdMerge.TempMerge_CorpProd tp ON cpp.ProductId = tp.CorpProdIdTrg AND scpp.ProductId = tp.CorpProdIdSrc

                    DECLARE projCursor CURSOR FOR 
	                    SELECT DISTINCT smp.ModelProjectionId, smp.LinkDateId
	                    FROM " + sSourceServerDBName + @"Model.Projection smp
	                    INNER JOIN " + sSourceServerDBName + @"Model.MML_CaseProdModelLink smm ON smp.ModelProjectionId = smm.ModelProjectionId
	                    INNER JOIN " + sSourceServerDBName + @"Cases.ProductProjection scpp ON smm.CaseProductProjectionId = scpp.CaseProductProjectionId
	                    INNER JOIN PhdMerge.TempMerge_CaseProductProjection tcpp ON tcpp.CaseProdProjIdSrc = scpp.CaseProductProjectionId;

                    OPEN projCursor
                    FETCH NEXT FROM projCursor INTO @srcModelProjId, @srcLinkDateId

                    WHILE @@FETCH_STATUS = 0  
                    BEGIN
                        INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf)
                        SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf
                        FROM " + sSourceServerDBName + @"Corp.LinkDate sld
                        INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sld.CaseCaseId = t.CaseCaseIdSrc AND sld.LinkDateId = @srcLinkDateId
                        INNER JOIN PhdMerge.TempMerge_CorpProd tp ON sld.ProductId = tp.CorpProdIdSrc;
	
                        SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;

                        INSERT INTO Model.Projection(CumXProductId, IsPublished, Label, BeginCum, LinkDateId)
                        SELECT -1, IsPublished, Label, BeginCum, @trgLinkDateId
                        FROM " + sSourceServerDBName + @"Model.Projection smp
                        WHERE smp.ModelProjectionId = @srcModelProjId

                        SET @trgModelProjId = SCOPE_IDENTITY();

                        INSERT INTO Model.MML_CaseProdModelLink(ModelProjectionId, CaseProductProjectionId)
                        SELECT @trgModelProjId, tcpp.CaseProdProjIdTrg
                        FROM " + sSourceServerDBName + @"cases.ProductProjection scpp
	                    INNER JOIN PhdMerge.TempMerge_CaseProductProjection tcpp ON tcpp.CaseProdProjIdSrc = scpp.CaseProductProjectionId
	                    INNER JOIN " + sSourceServerDBName + @"Model.MML_CaseProdModelLink smm ON smm.CaseProductProjectionId = scpp.CaseProductProjectionId AND smm.ModelProjectionId = @srcModelProjId

	                    INSERT INTO Model.ProjSegment(ModelProjectionId, Segment, ProjectionType, SegmentLength, Qi, Qf, Decline, BFactor, SegmentCum, DMin, SolveFor, DeclineType, LockScheduledVolume) 
	                    SELECT @trgModelProjId, smps.Segment, smps.ProjectionType, smps.SegmentLength, smps.Qi, smps.Qf, smps.Decline, smps.BFactor, smps.SegmentCum, smps.DMin, smps.SolveFor, 
		                    smps.DeclineType, smps.LockScheduledVolume
	                    FROM " + sSourceServerDBName + @"Model.ProjSegment smps
	                    WHERE smps.ModelProjectionId = @srcModelProjId;

	                    INSERT INTO Model.ProjSchedSegment(ModelProjSegmentId, MonthOffset, ProductValue)
	                    SELECT tmps.ModelProjSegmentId, smpss.MonthOffset, smpss.ProductValue
	                    FROM " + sSourceServerDBName + @"Model.ProjSchedSegment smpss
	                    INNER JOIN " + sSourceServerDBName + @"Model.ProjSegment smps on smps.ModelProjSegmentId = smpss.ModelProjSegmentId 
		                    AND smps.ModelProjectionId = @srcModelProjId
	                    INNER JOIN Model.ProjSegment tmps on tmps.ModelProjectionId = @trgModelProjId AND tmps.Segment = smps.Segment;

	                    INSERT INTO Model.ProjDeckSegment(ModelProjSegmentId, Sequence, MonthOffset, ProductValue)
	                    SELECT tmps.ModelProjSegmentId, smpds.Sequence, smpds.MonthOffset, smpds.ProductValue
	                    FROM " + sSourceServerDBName + @"Model.ProjDeckSegment smpds
	                    INNER JOIN " + sSourceServerDBName + @"Model.ProjSegment smps on smps.ModelProjSegmentId = smpds.ModelProjSegmentId
		                    AND smps.ModelProjectionId = @srcModelProjId
	                    INNER JOIN Model.ProjSegment tmps ON tmps.ModelProjectionId = @trgModelProjId AND tmps.Segment = smps.Segment;

                        FETCH NEXT FROM projCursor INTO @srcModelProjId, @srcLinkDateId
                    END

                    CLOSE projCursor;
                    DEALLOCATE projCursor;
                ";
                // The whole batch runs in one call on the target connection, so unprefixed tables
                // resolve to the target database. Keeping it as one batch also keeps the cursor
                // variables and the SCOPE_IDENTITY() values in a single scope. If no link date row
                // is copied, @@ROWCOUNT is 0 and the projection's LinkDateId is set to NULL.
                phdAdo.ExecuteNonQuery(sqlCaseProjections);
                #endregion

                // True means only that the batch raised no error. It says nothing about the row
                // count, so a run where no case matches still returns true.
                return true;
            }
            catch (Exception ex)
            {
                // The shared message is reset before it is rebuilt, so the caller reads only this
                // failure's text.
                MergeCls.sMsg_CaseMerge = "";
                // The method name is stored together with the full exception text, including the
                // stack trace, so the caller can show where the merge stopped.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseProjections()." + ex?.ToString();
                // The logger gets the short method label and the exception object separately from
                // the stored message.
                MergeCls.MergeLogger("Error in Add_TRG_CaseProjections().", ex);
            }

            // This line is reached only through the catch block, after the error has been
            // recorded. Callers must check the result, because the failure is not rethrown.
            return false;
        }
    }
}
