/*
 * Copies graph templates whose Label does not yet exist in the target from a source database,
 * along with their products, titles, title lines and reference-line settings, all in one T-SQL
 * batch. New target IDs are matched to the old source IDs through two table variables that the
 * MERGE OUTPUT clauses fill, and each child MERGE joins through one of those maps. Product rows
 * also need PhdMerge.TempMerge_CorpProd to already map source corporate product IDs to target
 * ones, because the inner join drops any product without a mapping. The method returns true when
 * the batch runs and otherwise throws.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRIVARA.PhdSql.Framework.Dal;

// It has all the functions to Add New Corp Graphs

namespace PRIVARA.Merge
{
    public partial class MergeCorporateDataCls
    {
        /// <summary>
        /// Add_NewCorp_Graphs Function used to Add New Corp Graphs
        /// </summary>
        /// <returns></returns>
        public static bool MergeCorpGraphs(string sSourceServerDBName, IPhdAdo phdAdo)
        {
            // sSourceServerDBName is pasted directly in front of each source schema name, so it
            // must be empty or a prefix ending in a dot, such as "SrcDb." to give
            // SrcDb.phdGrp.GraphTemplate. The target tables are unqualified, so they resolve on
            // phdAdo's connection.
            try
            {
                // Templates are matched to the target only by Label. There is no WHEN MATCHED
                // clause, so a template whose label already exists is left untouched and adds no
                // OUTPUT row. Only newly inserted templates get a GraphTemplateIdSrc to
                // GraphTemplateIdTrg entry, so the child MERGEs below copy children only for those
                // templates. MERGE is used here because its OUTPUT clause may read Source columns,
                // which lets each old ID be paired with the ID the database generated on insert.
                string sSql = $@"
                DECLARE @GraphTemplateMap table(GraphTemplateIdSrc int not NULL, GraphTemplateIdTrg int not NULL PRIMARY KEY (GraphTemplateIdSrc));
                DECLARE @GraphTemplateTitleMap table(GraphTemplateTitleIdSrc int not NULL, GraphTemplateTitleIdTrg int not NULL PRIMARY KEY (GraphTemplateTitleIdSrc));

                MERGE phdGrp.GraphTemplate as Target Using 
                (Select GraphTemplateId, Label, GraphLabel, BaseUnit, NumberLogCycles, GraphType, XProd, TitleBlock, ComPSize, ComVSize, PointSize, Legends, BackStartColor, BackEndColor, 
                GraphStartColor, GraphEndColor, GridColor, TopTitleQualifierId, BottomTitleQualifierId, BackBitMapId, GraphBitMapId, IsIpPlot, BackAlign, GraphAlign, RTAxisStyle, GraphStyle, 
                TemplateVersion, SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, XLogCycles, GraphOpacity, BackOpacity, IsModel
                FROM {sSourceServerDBName}phdGrp.GraphTemplate) AS SOURCE
                (GraphTemplateId, Label, GraphLabel, BaseUnit, NumberLogCycles, GraphType, XProd, TitleBlock, ComPSize, ComVSize, PointSize, Legends, BackStartColor, BackEndColor, GraphStartColor, 
                GraphEndColor, GridColor, TopTitleQualifierId, BottomTitleQualifierId, BackBitMapId, GraphBitMapId, IsIpPlot, BackAlign, GraphAlign, RTAxisStyle, GraphStyle, TemplateVersion, 
                SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, XLogCycles, GraphOpacity, BackOpacity, IsModel)
                ON Target.Label = Source.Label 
                WHEN NOT MATCHED THEN
                INSERT(Label, GraphLabel, BaseUnit, NumberLogCycles, GraphType, XProd, TitleBlock, ComPSize, ComVSize, PointSize, Legends, BackStartColor, BackEndColor, GraphStartColor, 
                GraphEndColor, GridColor, TopTitleQualifierId, BottomTitleQualifierId, BackBitMapId, GraphBitMapId, IsIpPlot, BackAlign, GraphAlign, RTAxisStyle, GraphStyle, TemplateVersion, 
                SpecialtyGraphId, NumberDaysDaily, NumberDaysTest, XLogCycles, GraphOpacity, BackOpacity, IsModel)
                VALUES (Source.Label, Source.GraphLabel, Source.BaseUnit, Source.NumberLogCycles, Source.GraphType, Source.XProd, Source.TitleBlock, Source.ComPSize, 
                    Source.ComVSize, Source.PointSize, Source.Legends, Source.BackStartColor, Source.BackEndColor, Source.GraphStartColor, Source.GraphEndColor, Source.GridColor, 
                    Source.TopTitleQualifierId, Source.BottomTitleQualifierId, Source.BackBitMapId, Source.GraphBitMapId, Source.IsIpPlot, Source.BackAlign, Source.GraphAlign, Source.RTAxisStyle, 
                    Source.GraphStyle, Source.TemplateVersion, Source.SpecialtyGraphId, Source.NumberDaysDaily, Source.NumberDaysTest, Source.XLogCycles, Source.GraphOpacity, 
                    Source.BackOpacity, Source.IsModel)		
                OUTPUT Source.GraphTemplateId, Inserted.GraphTemplateId into @GraphTemplateMap;

                MERGE phdGrp.GraphTemplateProduct AS TARGET USING
                (SELECT tgt.GraphTemplateIdTrg, ProductOrder, tcp.CorpProdIdTrg, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, GYAttrib, AutoScale,
	                MinY, MaxY, PlotDaily, ZoneId, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, ShowLabel, CorpStreamCategoryId,
	                ProductLabel, StreamLabel
                FROM {sSourceServerDBName}phdGrp.GraphTemplateProduct gtp
                INNER JOIN @GraphTemplateMap tgt ON tgt.GraphTemplateIdSrc = gtp.GraphTemplateId
                INNER JOIN PhdMerge.TempMerge_CorpProd tcp ON tcp.CorpProdIdSrc = gtp.CorpProductId) 
                AS SOURCE (GraphTemplateId, ProductOrder, CorpProductId, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, GYAttrib, AutoScale,
	                MinY, MaxY, PlotDaily, ZoneId, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, ShowLabel, CorpStreamCategoryId,
	                ProductLabel, StreamLabel)
                ON target.GraphTemplateId = source.GraphTemplateId
                WHEN NOT MATCHED THEN
                INSERT (GraphTemplateId, ProductOrder, CorpProductId, GraphHistory, GraphForcast, GraphEndLabel, PlotMethod, GYAttrib, AutoScale,
	                MinY, MaxY, PlotDaily, ZoneId, ProdType, PlotCum, CorpStreamId, StreamInterest, NormalizeId, TitlePosition, ShowLabel, CorpStreamCategoryId,
	                ProductLabel, StreamLabel)
                VALUES (source.GraphTemplateId, source.ProductOrder, source.CorpProductId, source.GraphHistory, source.GraphForcast, source.GraphEndLabel, 
	                source.PlotMethod, source.GYAttrib, source.AutoScale, source.MinY, source.MaxY, source.PlotDaily, source.ZoneId, source.ProdType, 
	                source.PlotCum, source.CorpStreamId, source.StreamInterest, source.NormalizeId, source.TitlePosition, source.ShowLabel, 
	                source.CorpStreamCategoryId, source.ProductLabel, source.StreamLabel);

                MERGE phdGrp.GraphTemplateTitle AS TARGET USING
	                (SELECT tgt.GraphTemplateIdTrg, GraphTemplateTitleId, TitlesConfig, TitleType, TitlesTopFreeText, TitlesBottomFreeText, FontFamily, FontSize, FontColor
	                FROM {sSourceServerDBName}phdGrp.GraphTemplateTitle sgtt
	                Inner Join @GraphTemplateMap tgt ON tgt.GraphTemplateIdSrc = sgtt.GraphTemplateId) AS SOURCE
                ON target.GraphTemplateId = source.GraphTemplateIdTrg
                WHEN NOT MATCHED THEN
                INSERT (GraphTemplateId, TitlesConfig, TitleType, TitlesTopFreeText, TitlesBottomFreeText, FontFamily, FontSize, FontColor)
                VALUES (source.GraphTemplateIdTrg, source.TitlesConfig, source.TitleType, source.TitlesTopFreeText, source.TitlesBottomFreeText, 
	                source.FontFamily, source.FontSize, source.FontColor)
                OUTPUT source.GraphTemplateTitleId, inserted.GraphTemplateTitleId INTO @GraphTemplateTitleMap;

                MERGE phdGrp.GraphTemplateTitleLines AS TARGET USING
	                (SELECT tgtt.GraphTemplateTitleIdTrg, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory
	                FROM {sSourceServerDBName}phdGrp.GraphTemplateTitleLines sgttl
	                Inner Join @GraphTemplateTitleMap tgtt ON tgtt.GraphTemplateTitleIdSrc = sgttl.GraphTemplateTitleId) AS SOURCE
                ON target.GraphTemplateTitleId = source.GraphTemplateTitleIdTrg
                WHEN NOT MATCHED THEN
                INSERT (GraphTemplateTitleId, TitleLocation, TitleOrder, TitleLabelFlag, CorpIdCodeId, TitleId, TitleCategory)
                VALUES (source.GraphTemplateTitleIdTrg, source.TitleLocation, source.TitleOrder, source.TitleLabelFlag, source.CorpIdCodeId, 
	                source.TitleId, source.TitleCategory);

                MERGE PhdGrp.ReferenceLinesStateTemplate AS TARGET USING
                (SELECT tgt.GraphTemplateIdTrg, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource
                FROM {sSourceServerDBName}PhdGrp.ReferenceLinesStateTemplate sgrt
                Inner Join @GraphTemplateMap tgt ON tgt.GraphTemplateIdSrc = sgrt.GraphTemplateId)
                AS SOURCE(GraphTemplateId, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource)
                ON target.GraphTemplateId = source.GraphTemplateId
                WHEN NOT MATCHED THEN
                INSERT(GraphTemplateId, QuarterSlopeIsChecked, HalfSlopeIsChecked, UnitSlopeIsChecked, QuarterSlopeShadeIsChecked, HalfSlopeShadeIsChecked, UnitSlopeShadeIsChecked, IndicatorSource)
                VALUES(source.GraphTemplateId, source.QuarterSlopeIsChecked, source.HalfSlopeIsChecked, source.UnitSlopeIsChecked, source.QuarterSlopeShadeIsChecked,
                    source.HalfSlopeShadeIsChecked, source.UnitSlopeShadeIsChecked, source.IndicatorSource);";
                // The whole text goes in one call because table variables live only for the batch
                // that declares them, and separate calls would lose the ID maps. The statement
                // order matters for the same reason. The template MERGE fills @GraphTemplateMap
                // before the product, title and reference-line MERGEs read it, and the title MERGE
                // fills @GraphTemplateTitleMap before the title lines read it. In the product
                // MERGE the source column list renames GraphTemplateIdTrg and CorpProdIdTrg to the
                // target's column names, so the inserted rows carry translated IDs.
                phdAdo.ExecuteNonQuery(sSql);
                // Success is reported only as true; every failure leaves through the catch rather
                // than as a false return.
                return true;
            }
            catch (Exception ex)
            {
                // The original database or connection error is kept as InnerException under this
                // fixed message.
                throw new Exception("Error in Add_NewCorp_Graphs().", ex);
            }
        }
    }
}
