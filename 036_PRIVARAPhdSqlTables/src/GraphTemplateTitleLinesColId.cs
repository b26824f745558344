/*
 * Numbers graph template title line columns explicitly from 0 to 7.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphTemplateTitleLinesColId
	{
		graphTemplateTitleLinesId = 0,
		graphTemplateTitleId = 1,
		titleLocation = 2,
		titleOrder = 3,
		titleLabelFlag = 4,
		corpIdCodeId = 5,
		titleId = 6,
		titleCategory = 7
	}
}
