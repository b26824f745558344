/*
 * Names six id-code columns as enum members valued 0 to 5.
 */
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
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
