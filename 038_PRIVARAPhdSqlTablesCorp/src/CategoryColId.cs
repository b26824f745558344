using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.TableSearchClasses;

namespace PRIVARA.PhdSql.Tables.Corp
{
	/// <summary>
	/// Column ids of the category table, in declared order.
	/// </summary>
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
