/*
 * Position fields and label constants for graph template titles and their title lines. Every
 * member is public, and the positions are writable statics that start at 0. They are separate from
 * the same-named fields in GraphConst, so assigning one does not update the other.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>Positions of the variables in the GraphTemplateTitleConst</summary>
	public static class GraphTempConst
	{
		public static int GraphTemplateTitleIdPos;
		public static int GraphTemplateIdPos;
		public static int TitlesConfigPos;
		public static int TitleTypePos;
		public static int TitlesTopFreeTextPos;
		public static int TitlesBottomFreeTextPos;
		public static int FontFamilyPos;
		public static int FontSizePos;
		public static int FontColorPos;
		
		public const string GraphTemplateTitleIdLbl = "GraphTemplateTitleId";
		public const string GraphTemplateIdLbl = "GraphTemplateId";
		public const string TitlesConfigLbl = "TitlesConfig";
		public const string TitleTypeLbl = "TitleType";
		public const string TitlesTopFreeTextLbl = "TitlesTopFreeText";
		public const string TitlesBottomFreeTextLbl = "TitlesBottomFreeText";
		public const string FontFamilyLbl = "FontFamily";
		public const string FontSizeLbl = "FontSize";
		public const string FontColorLbl = "FontColor";

		public static int GraphTemplateTitleLinesIdPos;
		/// <summary>
		/// The Lines prefix separates this title-line link from GraphTemplateTitleIdPos above, and
		/// the label text "LinesGraphTemplateTitleId" keeps the prefix.
		/// </summary>
		public static int LinesGraphTemplateTitleIdPos;
		public static int TitleLocationPos;
		public static int TitleOrderPos;
		public static int TitleLabelFlagPos;
		public static int CorpIdCodeIdPos;
		public static int TitleIdPos;
		public static int TitleCategoryPos;

		/// <summary>
		/// The label text is "TileLineId", which does not follow the field name, so column lookups
		/// must use this exact string.
		/// </summary>
		public const string GraphTemplateTitleLinesIdLbl = "TileLineId";
		public const string LinesGraphTemplateTitleIdLbl = "LinesGraphTemplateTitleId";
		public const string TitleLocationLbl = "TitleLocation";
		public const string TitleOrderLbl = "TitleOrder";
		public const string TitleLabelFlagLbl = "TitleLabelFlag";
		public const string CorpIdCodeIdLbl = "CorpIdCodeId";
		public const string TitleIdLbl = "TitleId";
		public const string TitleCategoryLbl = "TitleCategory";
	}
}
