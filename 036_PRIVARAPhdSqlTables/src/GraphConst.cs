/*
 * Holds, for Graph data sets, a mutable static int per field that gives the field's column
 * position, plus string constants that hold the column labels, so rows can be read by index
 * instead of by name. The Pos fields are neither const nor readonly. Each reads 0 until it is
 * assigned, and one assignment changes the position every reader in the process sees. Positions
 * and labels pair by name, but label text can differ from the field name, and some labels, such as
 * GraphStartTypeLbl and GraphTimeStampLbl, have no position field. A last group does the same for
 * graph product fields.
 */
namespace PRIVARA.PhdSql.Tables
{
	// ========================================================================
	//      private variables holding graph position numbers
	// ========================================================================
	/// <summary>Positions of fields in the data set of objects of type 'Graph'. </summary>
	static class GraphConst
	{
		/// <summary>
		/// Like every position here it starts at 0, which is also a valid index, so a position that
		/// was never assigned points at the first column instead of failing.
		/// </summary>
		internal static int GraphIdPos;
		internal static int GraphOrderPos;
		internal static int CaseCaseIdPos;
		internal static int UserIdPos;
		internal static int CorpScenarioIdPos;
		/// <summary>
		/// NumLogCyclesPos, NumberLogCyclesPos and XLogCyclesPos are three independent fields, each
		/// with its own label, so setting one leaves the others unchanged.
		/// </summary>
		internal static int NumLogCyclesPos;
		/// <summary>
		/// ComPsizePos and ComPSizePos further down are separate fields whose names differ only in
		/// the case of one letter. Their labels "ComPsize" and "ComPSize" differ the same way, so
		/// pick the pair that matches the column actually read.
		/// </summary>
		internal static int ComPsizePos;
		internal static int ComVsizePos;
		internal static int BlockEditPos;
		internal static int RCXProdPos;
		internal static int RCXMinPos;
		internal static int RCXMaxPos;
		internal static int RTNumberYearsPos;
		internal static int RTStartYearPos;
		internal static int TitleScenarioIdOnePos;
		internal static int TitleQualifierIdOnePos;
		internal static int TitleScenarioIdTwoPos;
		internal static int TitleQualifierIdTwoPos;
		internal static int ActiveGraphColorPos;
		/// <summary>
		/// RtAxisStylePos and RTAxisStylePos below are distinct fields with the labels
		/// "RtAxisStyle" and "RTAxisStyle".
		/// </summary>
		internal static int RtAxisStylePos;
		internal static int GraphOpacityPos;
		internal static int BackOpacityPos;
		internal static int GraphTemplateIdPos;
		internal static int LabelPos;
		/// <summary>
		/// The matching label text is "TempGraphLabel", not the field name.
		/// </summary>
		internal static int GraphTempLabelPos;
		internal static int BaseUnitPos;
		internal static int NumberLogCyclesPos;
		internal static int GraphTypePos;
		internal static int XProdPos;
		internal static int TitleBlockPos;
		internal static int ComPSizePos;
		internal static int ComVSizePos;
		internal static int PointSizePos;
		internal static int LegendsPos;
		internal static int BackStartColorPos;
		internal static int BackEndColorPos;
		internal static int GraphStartColorPos;
		internal static int GraphEndColorPos;
		internal static int GridColorPos;
		internal static int TopTitleQualifierIdPos;
		internal static int BottomTitleQualifierIdPos;
		internal static int BackBitMapIdPos;
		internal static int GraphBitMapIdPos;
		internal static int IsIpPlotPos;
		internal static int TemplateVersionPos;
		internal static int SpecialtyGraphIdPos;
		internal static int NumberDaysDailyPos;
		internal static int NumberDaysTestPos;
		internal static int XLogCyclesPos;
		internal static int ProtectionPos;
		/// <summary>
		/// Pairs with UserNameLbl, whose text is "User Label" with a space, so any lookup by that
		/// label must include the space.
		/// </summary>
		internal static int UserNamePos;
		internal static int BackAlignPos;
		internal static int GraphAlignPos;
		/// <summary>
		/// The label text capitalises the first letter as "IsModel", and dailyVolumeIndexPos below
		/// does the same with "DailyVolumeIndex".
		/// </summary>
		internal static int isModelPos;
		internal static int dailyVolumeIndexPos;
		/// <summary>
		/// The six rlst_ slope flags pair with labels whose text drops the prefix, for example
		/// "QuarterSlopeIsChecked". The quarter-slope label constant is spelled
		/// rslt_QuarterSlopeIsCheckedLbl, so search by that spelling.
		/// </summary>
		internal static int rlst_QuarterSlopeIsCheckedPos;
		internal static int rlst_HalfSlopeIsCheckedPos;
		internal static int rlst_UnitSlopeIsCheckedPos;
		internal static int rlst_QuarterSlopeShadeIsCheckedPos;
		internal static int rlst_HalfSlopeShadeIsCheckedPos;
		internal static int rlst_UnitSlopeShadeIsCheckedPos;
		internal static int rlst_IndicatorSourcePos;
		internal static int RTAxisStylePos;
		internal static int GraphStylePos;
		/// <summary>
		/// These four start/end rule positions pair with labels that reuse the field names without
		/// the Pos suffix.
		/// </summary>
		internal static int GraphTemplateStartEndIdPos;
		internal static int GraphRuleOffsetPos;
		internal static int GraphStartEndRulePos;
		internal static int GraphStartOrEndPos;
		/// <summary>
		/// Graph template title fields. The gtt_ prefix keeps gtt_GraphTemplateIdPos apart from
		/// GraphTemplateIdPos above, and it stays in the label text "gtt_GraphTemplateId".
		/// </summary>
		internal static int GraphTemplateTitleIdPos;
		internal static int gtt_GraphTemplateIdPos;
		internal static int TitlesConfigPos;
		internal static int TitleTypePos;
		internal static int TitlesTopFreeTextPos;
		internal static int TitlesBottomFreeTextPos;
		internal static int FontFamilyPos;
		internal static int FontSizePos;
		internal static int FontColorPos;
		/// <summary>
		/// Its label text ends in "Id", "GraphTemplateTitleLinesId", while the field name does not.
		/// </summary>
		internal static int GraphTemplateTitleLinesPos;
		/// <summary>
		/// The gttl_ prefix separates these title-line fields from the same-named template title
		/// and title fields, and it is kept in their label text.
		/// </summary>
		internal static int gttl_GraphTemplateTitleIdPos;
		internal static int TitleLocationPos;
		internal static int TitleOrderPos;
		internal static int TitleLabelFlagPos;
		internal static int gttl_TitleIdPos;
		internal static int TitleCategoryPos;
		internal static int CorpIdCodeIdPos;
		// ========================================================================
		//      Labels corresponding to fields in the Graph object.
		// ========================================================================
		internal const string GraphIdLbl = "GraphId";
		internal const string GraphOrderLbl = "GraphOrder";
		internal const string CaseCaseIdLbl = "CaseCaseId";
		internal const string GraphTemplateIdLbl = "GraphTemplateId";
		internal const string CorpScenarioIdLbl = "CorpScenarioId";
		internal const string LabelLbl = "Label";
		/// <summary>
		/// The text is "TempGraphLabel", so a search for "GraphTempLabel" finds no column.
		/// </summary>
		internal const string GraphTempLabelLbl = "TempGraphLabel";
		internal const string GraphStyleLbl = "GraphStyle";
		internal const string TitleBlockLbl = "TitleBlock";
		internal const string BaseUnitLbl = "BaseUnit";
		internal const string GraphTypeLbl = "GraphType";
		internal const string LegendsLbl = "Legends";
		/// <summary>
		/// Sits beside NumberLogCyclesLbl and XLogCyclesLbl further down. All three are different
		/// strings.
		/// </summary>
		internal const string NumLogCyclesLbl = "NumLogCycles";
		internal const string ComPsizeLbl = "ComPsize";
		internal const string ComVsizeLbl = "ComVsize";
		internal const string PointSizeLbl = "PointSize";
		internal const string BlockEditLbl = "BlockEdit";
		internal const string RCXProdLbl = "RCXProd";
		internal const string RCXMinLbl = "RCXMin";
		internal const string RCXMaxLbl = "RCXMax";
		internal const string RTNumberYearsLbl = "RTNumberYears";
		internal const string RTStartYearLbl = "RTStartYear";
		internal const string BackStartColorLbl = "BackStartColor";
		internal const string BackEndColorLbl = "BackEndColor";
		internal const string GraphStartColorLbl = "GraphStartColor";
		internal const string GraphEndColorLbl = "GraphEndColor";
		internal const string TitleScenarioIdOneLbl = "TitleScenarioIdOne";
		internal const string TitleQualifierIdOneLbl = "TitleQualifierIdOne";
		internal const string TitleScenarioIdTwoLbl = "TitleScenarioIdTwo";
		internal const string TitleQualifierIdTwoLbl = "TitleQualifierIdTwo";
		internal const string GridColorLbl = "GridColor";
		internal const string BackBitMapIdLbl = "BackBitMapId";
		internal const string BackAlignLbl = "BackAlign";
		internal const string GraphBitMapIdLbl = "GraphBitMapId";
		internal const string GraphAlignLbl = "GraphAlign";
		internal const string ActiveGraphColorLbl = "ActiveGraphColor";
		internal const string IsIpPlotLbl = "IsIpPlot";
		internal const string RtAxisStyleLbl = "RtAxisStyle";
		internal const string GraphOpacityLbl = "GraphOpacity";
		internal const string BackOpacityLbl = "BackOpacity";
		internal const string TemplateVersionLbl = "TemplateVersion";
		internal const string XLogCyclesLbl = "XLogCycles";
		internal const string isModelLbl = "IsModel";
		internal const string dailyVolumeIndexLbl = "DailyVolumeIndex";
		/// <summary>
		/// The prefix of this constant's name reads rslt_, while its position field is
		/// rlst_QuarterSlopeIsCheckedPos. The label text itself has no prefix.
		/// </summary>
		internal const string rslt_QuarterSlopeIsCheckedLbl = "QuarterSlopeIsChecked";
		internal const string rlst_HalfSlopeIsCheckedLbl = "HalfSlopeIsChecked";
		internal const string rlst_UnitSlopeIsCheckedLbl = "UnitSlopeIsChecked";
		internal const string rlst_QuarterSlopeShadeIsCheckedLbl = "QuarterSlopeShadeIsChecked";
		internal const string rlst_HalfSlopeShadeIsCheckedLbl = "HalfSlopeShadeIsChecked";
		internal const string rlst_UnitSlopeShadeIsCheckedLbl = "UnitSlopeShadeIsChecked";
		internal const string rlst_IndicatorSourceLbl = "IndicatorSource";
		internal const string ProtectionLbl = "Protection";
		internal const string UserIdLbl = "UserId";
		/// <summary>
		/// The only label here that contains a space.
		/// </summary>
		internal const string UserNameLbl = "User Label";
		internal const string NumberLogCyclesLbl = "NumberLogCycles";
		internal const string XProdLbl = "XProd";
		/// <summary>
		/// Compared case-sensitively, this differs from ComPsizeLbl by one letter, and ComVSizeLbl
		/// differs from ComVsizeLbl the same way.
		/// </summary>
		internal const string ComPSizeLbl = "ComPSize";
		internal const string ComVSizeLbl = "ComVSize";
		/// <summary>
		/// No GraphStartTypePos field exists in this class, so this label has no stored position.
		/// </summary>
		internal const string GraphStartTypeLbl = "GraphStartType";
		internal const string TopTitleQualifierIdLbl = "TopTitleQualifierId";
		internal const string BottomTitleQualifierIdLbl = "BottomTitleQualifierId";
		/// <summary>
		/// Differs from RtAxisStyleLbl only in the case of the second letter.
		/// </summary>
		internal const string RTAxisStyleLbl = "RTAxisStyle";
		internal const string SpecialtyGraphIdLbl = "SpecialtyGraphId";
		internal const string NumberDaysDailyLbl = "NumberDaysDaily";
		internal const string NumberDaysTestLbl = "NumberDaysTest";
		internal const string GraphTemplateStartEndIdLbl = "GraphTemplateStartEndId";
		internal const string GraphRuleOffsetLbl = "GraphRuleOffset";
		internal const string GraphStartEndRuleLbl = "GraphStartEndRule";
		internal const string GraphStartOrEndLbl = "GraphStartOrEnd";
		internal const string GraphTemplateTitleIdLbl = "GraphTemplateTitleId";
		internal const string gtt_GraphTemplateIdLbl = "gtt_GraphTemplateId";
		internal const string TitlesConfigLbl = "TitlesConfig";
		internal const string TitleTypeLbl = "TitleType";
		internal const string TitlesTopFreeTextLbl = "TitlesTopFreeText";
		internal const string TitlesBottomFreeTextLbl = "TitlesBottomFreeText";
		internal const string FontFamilyLbl = "FontFamily";
		internal const string FontSizeLbl = "FontSize";
		internal const string FontColorLbl = "FontColor";
		/// <summary>
		/// Carries an "Id" suffix that its position field's name lacks.
		/// </summary>
		internal const string GraphTemplateTitleLinesLbl = "GraphTemplateTitleLinesId";
		internal const string gttl_GraphTemplateTitleIdLbl = "gttl_GraphTemplateTitleId";
		internal const string TitleLocationLbl = "TitleLocation";
		internal const string TitleOrderLbl = "TitleOrder";
		internal const string TitleLabelFlagLbl = "TitleLabelFlag";
		internal const string gttl_TitleIdLbl = "gttl_TitleId";
		internal const string TitleCategoryLbl = "TitleCategory";
		internal const string CorpIdCodeIdLbl = "CorpIdCodeId";
		// ========================================================================
		//      Positions and labels of the graph product fields.
		// ========================================================================
		internal static int GraphTemplateProductIdPos;
		internal static int AutoScalePos;
		internal static int CorpProductIdPos;
		internal static int GraphEndLabelPos;
		/// <summary>
		/// The name and its label keep the spelling "Forcast" as it stands.
		/// </summary>
		internal static int GraphForcastPos;
		internal static int GraphHistoryPos;
		internal static int ShowLabelPos;
		/// <summary>
		/// The label text is "GYAttrib", while GraphProductConst uses "YAttrib" for its attribute
		/// label.
		/// </summary>
		internal static int GYAttribPos;
		internal static int MaxYPos;
		internal static int MinYPos;
		internal static int PlotDailyPos;
		internal static int PlotMethodPos;
		internal static int ProductOrderPos;
		internal static int ZoneIdPos;
		internal static int ProdTypePos;
		internal static int PlotCumPos;
		internal static int CorpStreamCategoryIdPos;
		internal static int CorpStreamIdPos;
		internal static int StreamInterestPos;
		internal static int TitlePositionPos;
		internal static int ProductLabelPos;
		internal static int StreamLabelPos;
		internal const string GraphTemplateProductIdLbl = "GraphTemplateProductId";
		internal const string AutoScaleLbl = "AutoScale";
		internal const string CorpProductIdLbl = "CorpProductId";
		internal const string GraphEndLabelLbl = "GraphEndLabel";
		internal const string GraphForcastLbl = "GraphForcast";
		internal const string GraphHistoryLbl = "GraphHistory";
		internal const string ShowLabelLbl = "ShowLabel";
		/// <summary>
		/// This label has no position field in this group.
		/// </summary>
		internal const string GraphTimeStampLbl = "GraphTimeStamp";
		internal const string GYAttribLbl = "GYAttrib";
		internal const string MaxYLbl = "MaxY";
		internal const string MinYLbl = "MinY";
		internal const string PlotDailyLbl = "PlotDaily";
		internal const string PlotMethodLbl = "PlotMethod";
		internal const string ProductOrderLbl = "ProductOrder";
		internal const string ZoneIdLbl = "ZoneId";
		internal const string ProdTypeLbl = "ProdType";
		internal const string PlotCumLbl = "PlotCum";
		internal const string CorpStreamCategoryIdLbl = "CorpStreamCategoryId";
		internal const string CorpStreamIdLbl = "CorpStreamId";
		internal const string StreamInterestLbl = "StreamInterest";
		internal const string TitlePositionLbl = "TitlePosition";
		internal const string ProductLabelLbl = "ProductLabel";
		/// <summary>
		/// The suffix on this constant's name is lower-case "lbl", unlike the other labels. Its
		/// text is "StreamLabel".
		/// </summary>
		internal const string StreamLabellbl = "StreamLabel";
	}
}
