/*
 * Numbers graph title columns explicitly from 0 to 8 and names their list events.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphTitleColId
	{
		graphTitleId = 0,
		graphId = 1,
		titlesConfig = 2,
		titleType = 3,
		titlesTopFreeText = 4,
		titlesBottomFreeText = 5,
		fontFamily = 6,
		fonstSize = 7,
		fontColor = 8
	}
	
	public enum GraphTitleEvEnum
	{
		GraphTitleListAdded,
		GraphTitleListChanged,
		GraphTitleListDeleted,
	}
}
