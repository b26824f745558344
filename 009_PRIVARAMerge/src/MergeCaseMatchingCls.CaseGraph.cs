/*
 * Copies the graphs attached to merged cases from a source database into the target, together with
 * their products, comments, scenarios, start/end rules, titles, title lines and reference-line
 * settings, by running one T-SQL batch on the target connection. The batch depends on
 * PhdMerge.TempMerge_* tables, filled earlier in the merge, that pair each source id with its
 * target id. New graph ids are collected in a table variable, and every child copy joins through
 * it, so the graph insert has to come first. AddUpdate_CaseGraph is a separate entry point that
 * picks a mode and hands off to AddUpdate_CaseGraphMethod.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Merge
{
    public partial class MergeCaseMatchingCls
    {
        /// <summary>
        /// Builds the batch, runs it against phdAdoTarget, and returns true on success or false
        /// after logging a failure. The GraphMerge entry of dictSelectedUserCaseAttbs is read while
        /// the string is built, outside the try, so a missing key throws KeyNotFoundException to
        /// the caller instead of returning false. sSourceServerDBName is pasted directly in front
        /// of each schema name, so it must end with its own dot: "SrcDb." turns phdGrp.Graph into
        /// SrcDb.phdGrp.Graph. An empty string makes the batch read the target's own tables.
        /// </summary>
        public bool Add_TRG_CaseGraph(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName,
            string sSourceScenarioId, string sTRGScenarioId, bool bAddorSkipNewCases,
            Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            // As far as the project flex charts are concerned, they are independent of the cases
            string sqlCaseGraph = $@"DECLARE @addNewCases int = {(bAddorSkipNewCases ? "1" : "0")};
                DECLARE @overwriteExisting int = {(dictSelectedUserCaseAttbs[Resources.Properties.UIResources.GraphMerge] ? "1" : "0")};

                DECLARE @GraphTemplateMap table(GraphTemplateIdSrc int not NULL, GraphTemplateIdTrg int not NULL PRIMARY KEY (GraphTemplateIdSrc));
                DECLARE @CaseGraphMap table(GraphIdSrc int NOT NULL, GraphIdTrg int NOT NULL PRIMARY KEY(GraphIdSrc));
                DECLARE @GraphTitleMap table (GraphTitleIdSrc int NOT NULL, GraphTitleIdTrg int NOT NULL PRIMARY KEY(GraphTitleIdSrc));

                INSERT INTO PhdMerge.TempMerge_CorpProd
                SELECT scp.CorpProductId, cp.CorpProductId, 0
                FROM {sSourceServerDBName}Corp.Product scp
                INNER JOIN Corp.Product cp ON cp.Label = scp.Label AND scp.TypeOf = 5;

                INSERT INTO @GraphTemplateMap
                SELECT sgt.GraphTemplateId, gt.GraphTemplateId
                FROM {sSourceServerDBName}phdGrp.GraphTemplate sgt
                INNER JOIN phdGrp.GraphTemplate gt on gt.Label = sgt.Label;

                INSERT INTO @GraphTemplateMap
                SELECT 0, 0;

                DELETE tg
                FROM PhdGrp.Graph tg
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc on tc.CaseCaseIdTrg = tg.CaseCaseId AND @overwriteExisting = 1;

                -- CorpScenarioId is not used
                MERGE PhdGrp.Graph AS TARGET USING
                (SELECT GraphId, GraphOrder, tc.CaseCaseIdTrg, UserId, gtm.GraphTemplateIdTrg, 0 /*CorpScenarioId*/, Label, GraphStyle, TitleBlock, BaseUnit, GraphType, Legends, 
	                NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears, RTStartYear, BackStartColor, 
	                BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne, TitleScenarioIdTwo, TitleQualifierIdTwo, 
	                GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor, IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, 
	                TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, ShowIncrRecomp, DailyVolumeIndex
                FROM {sSourceServerDBName}phdGrp.Graph sg
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc on tc.CaseCaseIdSrc = sg.CaseCaseId 
                    AND ((@addNewCases = 1 AND tc.IsNewCaseAdded = 1 ) OR (@overwriteExisting = 1 AND tc.IsNewCaseAdded = 0))                
                INNER JOIN @GraphTemplateMap gtm on gtm.GraphTemplateIdSrc = sg.GraphTemplateId) 
                AS SOURCE (GraphId, GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit, GraphType, Legends, 
	                NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears, RTStartYear, BackStartColor, 
	                BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne, TitleScenarioIdTwo, TitleQualifierIdTwo, 
	                GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor, IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, 
	                TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, ShowIncrRecomp, DailyVolumeIndex)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (GraphOrder, CaseCaseId, UserId, GraphTemplateId, CorpScenarioId, Label, GraphStyle, TitleBlock, BaseUnit, GraphType, Legends, 
	                NumLogCycles, ComPsize, ComVsize, PointSize, BlockEdit, RCXProd, RCXMin, RCXMax, RTNumberYears, RTStartYear, BackStartColor, 
	                BackEndColor, GraphStartColor, GraphEndColor, TitleScenarioIdOne, TitleQualifierIdOne, TitleScenarioIdTwo, TitleQualifierIdTwo, 
	                GridColor, BackBitMapId, BackAlign, GraphBitMapId, GraphAlign, ActiveGraphColor, IsIpPlot, RtAxisStyle, GraphOpacity, BackOpacity, 
	                TemplateVersion, XLogCycles, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, ShowIncrRecomp, DailyVolumeIndex)
                VALUES (source.GraphOrder, source.CaseCaseId, source.UserId, source.GraphTemplateId, source.CorpScenarioId, source.Label, 
	                source.GraphStyle, source.TitleBlock, source.BaseUnit, source.GraphType, source.Legends, source.NumLogCycles, source.ComPsize, 
	                source.ComVsize, source.PointSize, source.BlockEdit, source.RCXProd, source.RCXMin, source.RCXMax, source.RTNumberYears, 
	                source.RTStartYear, source.BackStartColor, source.BackEndColor, source.GraphStartColor, source.GraphEndColor, source.TitleScenarioIdOne, 
	                source.TitleQualifierIdOne, source.TitleScenarioIdTwo, source.TitleQualifierIdTwo, source.GridColor, source.BackBitMapId, 
	                source.BackAlign, source.GraphBitMapId, source.GraphAlign, source.ActiveGraphColor, source.IsIpPlot, source.RtAxisStyle, 
	                source.GraphOpacity, source.BackOpacity, source.TemplateVersion, source.XLogCycles, source.SpecialtyGraphId, source.NumberDaysDaily, 
	                source.NumberDaysTest, source.ShowIncrRecomp, source.DailyVolumeIndex)
                OUTPUT source.GraphId, inserted.GraphId INTO @CaseGraphMap;

                -- DELETE tp
                -- FROM PhdGrp.Product tp
                -- INNER JOIN @CaseGraphMap cgm on cgm.GraphIdTrg = tp.GraphId AND @overwriteExisting = 1;

                MERGE PhdGrp.Product AS TARGET USING
                (SELECT cgm.GraphIdTrg, GraphProductId, GraphTemplateProductId, GraphViewProductId, ProductOrder, ShowLabel, 
	                GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, tcp.CorpProdIdTrg, ZoneId, AutoScale, YAttrib, MinY, MaxY, 
	                PlotDaily, ProdType, PlotCum, tcs.CorpStreamIdTrg, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId
                FROM {sSourceServerDBName}PhdGrp.Product sgp
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgp.GraphId
                INNER JOIN PhdMerge.TempMerge_CorpProd tcp on tcp.CorpProdIdSrc = sgp.YPhase
                INNER JOIN PhdMerge.TempMerge_CorpStream tcs on tcs.CorpStreamIdSrc = sgp.CorpStreamId)
                AS SOURCE (GraphId, GraphProductId, GraphTemplateProductId, GraphViewProductId, ProductOrder, ShowLabel, 
	                GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, 
	                PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId)
                ON 0 = 1
                WHEN NOT MATCHED THEN
                INSERT (GraphId, GraphTemplateProductId, GraphViewProductId, ProductOrder, ShowLabel, 
	                GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, YPhase, ZoneId, AutoScale, YAttrib, MinY, MaxY, 
	                PlotDaily, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, CorpStreamCategoryId)
                VALUES (source.GraphId, source.GraphTemplateProductId, source.GraphViewProductId, source.ProductOrder, source.ShowLabel, 
	                source.GraphHistory, source.GraphForcast, source.GraphEndLabel, source.PlotMethod, source.YPhase, source.ZoneId, 
	                source.AutoScale, source.YAttrib, source.MinY, source.MaxY, source.PlotDaily, source.ProdType, source.PlotCum, 
	                source.CorpStreamId, source.StreamInterest, source.NormalizeId, source.TitlePosition, source.CorpStreamCategoryId);

                -- ScenarioId is used now for flex chart comments and QualifierId and CaseId are not used
                MERGE PhdGrp.Comment AS TARGET USING
                (SELECT tc.CaseCaseIdTrg, cgm.GraphIdTrg, tcp.CorpProdIdTrg, IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, 
	                GridYPos, GridXPos, XAxisDate, AlignCode, TableStyle, TableWidth, TableHeight, PointerSym, Comment, ISNULL(tcsn.CorpScenIdTrg, sgc.ScenarioId), 
	                QualifierId, tcs.CorpStreamIdTrg, SomeInterest, Opacity
                FROM {sSourceServerDBName}phdGrp.Comment sgc
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgc.GraphId
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc on tc.CaseCaseIdSrc = sgc.CaseId
                INNER JOIN PhdMerge.TempMerge_CorpProd tcp on tcp.CorpProdIdSrc = sgc.CorpProductId
                INNER JOIN PhdMerge.TempMerge_CorpStream tcs on tcs.CorpStreamIdSrc = sgc.CorpStreamId
                LEFT JOIN PhdMerge.TempMerge_CorpScenario tcsn on tcsn.CorpScenIdSrc = sgc.ScenarioId)
                AS SOURCE (CaseId, GraphId, CorpProductId, IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, 
	                GridYPos, GridXPos, XAxisDate, AlignCode, TableStyle, TableWidth, TableHeight, PointerSym, Comment, 
	                ScenarioId, QualifierId, CorpStreamId, SomeInterest, Opacity)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (CaseId, GraphId, CorpProductId, IsTableComment, IsProductLinked, ProductType, ZoneId, IsHorizontal, 
	                GridYPos, GridXPos, XAxisDate, AlignCode, TableStyle, TableWidth, TableHeight, PointerSym, Comment, 
	                ScenarioId, QualifierId, CorpStreamId, SomeInterest, Opacity)
                VALUES (source.CaseId, source.GraphId, source.CorpProductId, source.IsTableComment, source.IsProductLinked, 
	                source.ProductType, source.ZoneId, source.IsHorizontal, source.GridYPos, source.GridXPos, source.XAxisDate, 
	                source.AlignCode, source.TableStyle, source.TableWidth, source.TableHeight, source.PointerSym, source.Comment, 
	                source.ScenarioId, source.QualifierId, source.CorpStreamId, source.SomeInterest, source.Opacity);

                MERGE PhdGrp.Scenario AS TARGET USING
                (SELECT tc.CaseCaseIdTrg, cgm.GraphIdTrg, tcs.CorpScenIdTrg, tcq.TrgQualifierId, IsBaseCaseProjection, tcs2.CorpScenIdTrg
                FROM {sSourceServerDBName}phdGrp.Scenario sgs
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgs.GraphId
                INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId tc on tc.CaseCaseIdSrc = sgs.CaseCaseId
                INNER JOIN PhdMerge.TempMerge_CorpScenario tcs on tcs.CorpScenIdSrc = sgs.CorpScenarioId
                INNER JOIN PhdMerge.TempMerge_CorpScenario tcs2 on tcs2.CorpScenIdSrc = sgs.CurrentScenarioId
                INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq on tcq.SrcQualifierId = sgs.CorpQualifierId)
                AS SOURCE (CaseCaseId, GraphId, CorpScenarioId, CorpQualifierId, IsBaseCaseProjection, CurrentScenarioId)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (CaseCaseId, GraphId, CorpScenarioId, CorpQualifierId, IsBaseCaseProjection, CurrentScenarioId)
                VALUES (source.CaseCaseId, source.GraphId, source.CorpScenarioId, source.CorpQualifierId, source.IsBaseCaseProjection, source.CurrentScenarioId);

                MERGE PhdGrp.StartEnd AS TARGET USING
                (SELECT cgm.GraphIdTrg, GraphStartOrEnd, GraphStartEndRule, GraphRuleOffset
                FROM {sSourceServerDBName}phdGrp.StartEnd sgse
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgse.GraphId)
                AS SOURCE (GraphId, GraphStartOrEnd, GraphStartEndRule, GraphRuleOffset)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (GraphId, GraphStartOrEnd, GraphStartEndRule, GraphRuleOffset)
                VALUES (source.GraphId, source.GraphStartOrEnd, source.GraphStartEndRule, source.GraphRuleOffset);

                MERGE PhdGrp.Title AS TARGET USING
                (SELECT GraphTitleId, cgm.GraphIdTrg, TitlesConfig, TitleType, TitlesTopFreeText, TitlesBottomFreeText, FontFamily, FonstSize, FontColor
                FROM {sSourceServerDBName}phdGrp.Title sgt
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgt.GraphId)
                AS SOURCE (GraphTitleId, GraphId, TitlesConfig, TitleType, TitlesTopFreeText, TitlesBottomFreeText, FontFamily, FonstSize, FontColor)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (GraphId, TitlesConfig, TitleType, TitlesTopFreeText, TitlesBottomFreeText, FontFamily, FonstSize, FontColor)
                VALUES (source.GraphId, source.TitlesConfig, source.TitleType, source.TitlesTopFreeText, source.TitlesBottomFreeText, 
	                source.FontFamily, source.FonstSize, source.FontColor)
                OUTPUT source.GraphTitleId, inserted.GraphTitleId INTO @GraphTitleMap;

                MERGE PhdGrp.TitleLines AS TARGET USING
                (SELECT gtm.GraphTitleIdTrg, TitleLocation, TitleOrder, TitleLabelFlag, tci.CorpIdCodeTrg, TitleId, TitleCategory
                FROM {sSourceServerDBName}phdGrp.TitleLines sgtl
                INNER JOIN @GraphTitleMap gtm on gtm.GraphTitleIdSrc = sgtl.GraphTitleId
                INNER JOIN PhdMerge.TempMerge_CorpId tci on tci.CorpIdCodeSrc = sgtl.CorpIdCodeId)
                AS SOURCE (GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (GraphTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory)
                VALUES (source.GraphTitleId, source.TitleLocation, source.TitleOrder, source.TitleLabelFlag, source.CorpIdCodeId, source.TitleId, source.TitleCategory);

                MERGE PhdGrp.ReferenceLinesState AS TARGET USING
                (SELECT cgm.GraphIdTrg, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource
                FROM {sSourceServerDBName}phdGrp.ReferenceLinesState sgrl
                INNER JOIN @CaseGraphMap cgm on cgm.GraphIdSrc = sgrl.GraphId)
                AS SOURCE (GraphId, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource)
                ON 1 = 0
                WHEN NOT MATCHED THEN
                INSERT (GraphId, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource)
                VALUES (source.GraphId, source.QuarterSlopeIsChecked, source.HalfSlopeIsChecked, source.UnitSlopeIsChecked, source.QuarterSlopeShadeIsChecked, 
	                source.HalfSlopeShadeIsChecked, source.UnitSlopeShadeIsChecked, source.IndicatorSource);
                ";
            // The batch first matches source products with TypeOf 5 to target products by Label
            // and appends the pairs to TempMerge_CorpProd, then matches graph templates by Label.
            // The extra 0,0 template row lets a source graph whose GraphTemplateId is 0 pass the
            // inner join and keep 0. With overwrite on, the graphs of every target case in
            // TempMerge_CaseSrcTrgId are deleted first. The graph MERGE uses ON 1 = 0, so every
            // source row is inserted. Unlike INSERT...SELECT, MERGE lets OUTPUT read
            // source.GraphId, and that is how @CaseGraphMap gets its old-to-new id pairs.
            try
            {
                // Each child MERGE also uses ON 1 = 0 and joins through @CaseGraphMap, so children
                // are copied only for graphs inserted by this batch, and they point at the new
                // GraphId. Inner joins to the product, stream, scenario, qualifier and id-code
                // maps skip any child row whose reference has no mapping. Comments use a LEFT JOIN
                // on scenario instead and keep the source ScenarioId when no mapping exists. Title
                // writes old-to-new title ids into @GraphTitleMap, and TitleLines joins on that
                // map, so Title must stay before TitleLines.
                phdAdoTarget.ExecuteNonQuery(sqlCaseGraph);
                // Graphs for new cases are copied only when bAddorSkipNewCases is true, and graphs
                // for existing cases only when GraphMerge is selected. With GraphMerge off,
                // existing cases' graphs are neither deleted nor copied. A batch that matches no
                // rows still returns true here.
                return true;
            }
            catch (Exception ex1)
            {
                MergeCls.sMsg_CaseMerge = "";
                // Concatenating the exception calls its ToString, so the stored text holds the
                // exception type, message and stack trace after the short prefix. It stays in the
                // shared MergeCls.sMsg_CaseMerge field until something resets it.
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseGraph()." + ex1;
                // Logging receives the short text and the exception object separately from the
                // message field.
                MergeCls.MergeLogger("Error in Add_TRG_CaseGraph().", ex1);
            }
            // Failure is signalled only through this false return, not by rethrowing. This differs
            // from AddUpdate_CaseGraph, which wraps the exception and rethrows it.
            return false;
        }

        /// <summary>
        /// Calls AddUpdate_CaseGraphMethod in "New" or "Existing" mode according to
        /// sSelValNewExist. It does so only when sSourceScenarioId is neither null nor empty, and
        /// otherwise returns without doing anything. The mode test is an exact, case-sensitive
        /// string comparison, so "new", "EXISTING" or any other value also does nothing. sLabel and
        /// the DataTable play no part in choosing the branch.
        /// </summary>
        public void AddUpdate_CaseGraph(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSelValNewExist, string sLabel, string sSourceServerDBName, string sSourceScenarioId)
        {
            var dtTemp = new DataTable();

            try
            {
                // Clears the shared message before the work. In this method only the catch block
                // below writes to the field.
                MergeCls.sMsg_CaseMerge = "";
                // With a null or empty scenario id, neither branch runs and no error is raised.
                if (!string.IsNullOrEmpty(sSourceScenarioId))
                {
                    // For example, "New" takes this branch and fails the next test, so at most one
                    // call runs per invocation, even though the two checks are independent if
                    // statements.
                    if (sSelValNewExist == "New")
                    {
                        AddUpdate_CaseGraphMethod(phdAdoSource, phdAdoTarget, sSourceServerDBName, "New");
                    }

                    // "Existing" reaches only this call. The same literal is passed on as the mode
                    // argument, so the called method receives exactly the value that was tested.
                    if (sSelValNewExist == "Existing")
                    {
                        AddUpdate_CaseGraphMethod(phdAdoSource, phdAdoTarget, sSourceServerDBName, "Existing");
                    }
                }

            }
            catch (Exception ex1)
            {
                MergeCls.sMsg_CaseMerge = "";
                // The full exception text is kept in the shared field before rethrowing, so it is
                // available even if the caller catches only the wrapped exception.
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseGraph()." + ex1;
                // The caught exception becomes InnerException of the new one. Callers see the
                // short text in Message and the underlying cause beneath it.
                throw new Exception("Error in AddUpdate_CaseGraph().", ex1);
            }
        }
    }
}
