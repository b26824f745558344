/*
 * Gives 0-based column ids for graph product list rows, and mutable public position fields for
 * graph product data.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// caseProductId is 0 and label is 4.
	/// </summary>
	enum GraphProductListColId
	{
		caseProductId,
		caseCaseId,
		corpProductId,
		typeOf,
		label
	}
	/// <summary>Positions of the variables in the GraphProductConst</summary>
	public static class GraphProductsConst
	{
		/// <summary>
		/// Unlike the internal position fields elsewhere, these are public and writable, so any
		/// code that references the assembly can change a position for every reader. Each starts at
		/// 0.
		/// </summary>
		public static int gp_GraphIdPos;
		public static int gp_GraphProductIdPos;
		public static int gp_YPhasePos;
		public static int gp_CorpStreamIdPos;
		public static int gp_CorpStreamCategoryIdPos;
		public static int gp_StreamInterestPos;
		public static int gp_PlotCumPos;
		public static int gp_CompletionIdPos;
		public static int gp_NormalizeIdPos;
		public static int gp_NotinPhasePos;
		public static int gp_ProductOrderPos;
		public static int gp_TitlePositionPos;
		public static int gp_GraphEndLabelPos;
		public static int gp_GraphHistoryPos;
		public static int gp_GraphForcastPos;
		public static int gp_PlotDailyPos;
		public static int gp_YAttribPos;
		public static int gp_MinYPos;
		public static int gp_MaxYPos;
		public static int gp_NUnitPos;
		public static int gp_ScaledNPos;
		public static int gp_DUnitPos;
		public static int gp_ScaleddPos;
		public static int gp_DisplayDecPlacesPos;
		public static int gp_PlotMethodPos;
		public static int gp_AutoScalePos;
	}
}
