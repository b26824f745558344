/*
 * Describes graph product rows. An enum numbers their columns by declaration order, a class gives
 * their label strings, and a public enum names the events raised when the graph product list
 * gains, changes or loses entries.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Implicit numbering from 0 gives graphProductId 0, yPhase 10 and notInPhase 23, so casting a
	/// member to int yields a 0-based index across 24 members.
	/// </summary>
	enum GraphProductColId
	{
		graphProductId,
		graphId,
		graphTemplateProductId,
		graphViewProductId,
		productOrder,
		showLabel,
		graphHistory,
		graphForcast,
		graphEndLabel,
		plotMethod,
		yPhase,
		zoneId,
		autoScale,
		yAttrib,
		minY,
		maxY,
		plotDaily,
		prodType,
		plotCum,
		corpStreamCategoryId,
		corpStreamId,
		streamInterest,
		normalize,
		notInPhase
	}
	/// <summary>
	/// The class is public, but its members are internal, so only code in the same assembly can
	/// read the labels. There are no labels for normalize, notInPhase or corpStreamCategoryId.
	/// </summary>
	public static class GraphProductConst
	{
		internal const string GraphIdLbl = "GraphId";
		internal const string GraphProductIdLbl = "GraphProductId";
		internal const string GraphTemplateProductIdLbl = "GraphTemplateProductId";
		internal const string GraphViewProductIdLbl = "GraphViewProductId";
		internal const string ProductOrderLbl = "ProductOrder";
		internal const string ShowLabelLbl = "ShowLabel";
		internal const string GraphHistoryLbl = "GraphHistory";
		internal const string GraphForcastLbl = "GraphForcast";
		internal const string GraphEndLabelLbl = "GraphEndLabel";
		internal const string PlotMethodLbl = "PlotMethod";
		internal const string YPhaseLbl = "YPhase";
		internal const string ZoneIdLbl = "ZoneId";
		internal const string AutoScaleLbl = "AutoScale";
		internal const string YAttribLbl = "YAttrib";
		internal const string MinYLbl = "MinY";
		internal const string MaxYLbl = "MaxY";
		internal const string PlotDailyLbl = "PlotDaily";
		internal const string ProdTypeLbl = "ProdType";
		internal const string PlotCumLbl = "PlotCum";
		internal const string CorpStreamIdLbl = "CorpStreamId";
		internal const string StreamInterestLbl = "StreamInterest";
	}
	
	public enum GraphProductEvEnum
	{
		/// <summary>graphproduct added event name</summary>
		GraphProductListAdded,
		/// <summary>graphproduct changed event name</summary>
		GraphProductListChanged,
		/// <summary>graphproduct deleted event name</summary>
		GraphProductListDeleted,
	}
}
