/*
 * Event values for unit list additions, changes and deletions, numbered 0 to 2.
 */
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public enum CorpUnitEvEnum
	{
		CorpUnitListAdded,
		CorpUnitListChanged,
		CorpUnitListDeleted
	}
}
