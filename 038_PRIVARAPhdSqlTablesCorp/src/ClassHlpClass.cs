/*
 * Declares a six-member class column enum, valued 0 to 5, and three event values for
 * classification list additions, changes and deletions.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	internal enum ClassColId
	{
		classId,
		prmsSortNumber,
		abbr,
		label,
		classSortNumber,
		doNotDelete
	}

	public enum ClassificationEvEnum
	{
		ClassificationListAdded,
		ClassificationListChanged,
		ClassificationListDeleted
	}
}
