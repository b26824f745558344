/*
 * Numbers graph template product columns explicitly from 0 to 14, with no event enum.
 */
namespace PRIVARA.PhdSql.Tables
{
	enum GraphTemplateProductColId
	{
		graphTemplateProductId = 0,
		graphTemplateId = 1,
		productOrder = 2,
		graphTimeStamp = 3,
		corpProductId = 4,
		graphLabel = 5,
		graphHistory = 6,
		graphForcast = 7,
		graphEndLabel = 8,
		plotMethod = 9,
		gYAttrib = 10,
		autoScale = 11,
		minY = 12,
		maxY = 13,
		plotDaily = 14
	}
}
