/*
 * Numbers graph template columns explicitly from 0 to 26, with no gaps, and names their list
 * events.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// The explicit values match implicit numbering, so reordering members without editing the
	/// values would still keep each index fixed.
	/// </summary>
	enum GraphTemplateColId
	{
		graphTemplateId = 0,
		label = 1,
		baseUnit = 2,
		numberLogCycles = 3,
		graphType = 4,
		xProd = 5,
		titleBlock = 6,
		comPSize = 7,
		comVSize = 8,
		pointSize = 9,
		legends = 10,
		graphStartType = 11,
		backStartColor = 12,
		backEndColor = 13,
		graphStartColor = 14,
		graphEndColor = 15,
		gridColor = 16,
		topTitleQualifierId = 17,
		bottomTitleQualifierId = 18,
		backBitMapId = 19,
		graphBitMapId = 20,
		isIpPlot = 21,
		backAlign = 22,
		graphAlign = 23,
		rTAxisStyle = 24,
		graphStyle = 25,
		templateVersion = 26
	}
	
	public enum GraphTemplateEvEnum
	{
		GraphTemplateListAdded,
		GraphTemplateListChanged,
		GraphTemplateListDeleted,
	}
}
