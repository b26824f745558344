using PRIVARA.Constants;
using PRIVARA.PhdSql.Accessory.Classes;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.TableSearchClasses;
using PRIVARA.PhdSql.TableSearchClasses.DefaultHandelers;

namespace PRIVARA.PhdSql.Tables.Corp
{
	/// <summary>
	/// Column ids of the id codes table.
	/// </summary>
	internal enum CorpIdCodesColId
	{
		corpIdCodeId,
		idCodeLevel,
		groupLabel,
		label,
		typeIdCode,
		doNotDelete
	}
}
