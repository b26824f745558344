/*
 * Names seven category columns as enum members, valued 0 to 6 in declaration order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	internal enum CategoryColId
	{
		categoryId,
		classId,
		label,
		abbr,
		catSortNumber,
		doNotDelete,
		shutIn
	}
}
