/*
 * Numbers the graph product info columns by declaration order and names the three list events for
 * added, changed and deleted entries.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// 36 members, numbered from corpProductId = 0 to someInterest = 35.
	/// </summary>
	enum GraphProductInfoColId
	{
		corpProductId,
		prodType,
		caseCaseId,
		productColor,
		productLine,
		productPLine,
		productSymbol,
		unitsD,
		baseUnitsD,
		unitsN,
		baseUnitsN,
		projHasPrecedence,
		projOverHist,
		productLabel,
		histSym,
		projSym,
		cumXProd,
		lockMajEUR,
		typeHist,
		projectionBasis,
		streamType,
		minProjDate,
		maxProjDate,
		minFormDate,
		maxFormDate,
		origUlt,
		origCum,
		eurVol,
		decimalPoints,
		formulaStr,
		eop,
		sop,
		modelsProjectionId,
		isPublished,
		corpStreamId,
		someInterest
	}
		
	public enum GraphProductInfoEvEnum
	{
		/// <summary>graphProductInfo added event name</summary>
		GraphProductInfoListAdded,
		/// <summary>graphProductInfo changed event name</summary>
		GraphProductInfoListChanged,
		/// <summary>graphProductInfo deleted event name</summary>
		GraphProductInfoListDeleted,
	}
}
