/*
 * Event values for stream list additions, changes and deletions, numbered 0 to 2.
 */
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public enum CorpStreamEvEnum
	{
		CorpStreamListAdded,
		CorpStreamListChanged,
		CorpStreamListDeleted
	}
}
