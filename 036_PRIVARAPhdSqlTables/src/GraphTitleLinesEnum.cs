/*
 * Numbers graph title line columns and names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Values run from 9 to 16, directly after GraphTitleColId's 0 to 8, so casting
	/// graphTitleLinesId to int gives 9, not 0.
	/// </summary>
	enum GraphTitleLinesColId
	{
		graphTitleLinesId = 9,
		graphTitleId = 10,
		titleLocation = 11,
		titleOrder = 12,
		titleId = 13,
		titleLabelFlag = 14,
		corpIdCodeId = 15,
		titleCategory = 16
	}
	
	public enum GraphTitleLinesEvEnum
	{
		GraphTitleLinesListAdded,
		GraphTitleLinesListChanged,
		GraphTitleLinesListDeleted,
	}
}
