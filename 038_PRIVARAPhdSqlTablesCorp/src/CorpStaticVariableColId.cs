/*
 * Names four static-variable columns as enum members, numbered 0 to 3 in declaration order.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
	using PRIVARA.Constants;
	using PRIVARA.Common;
	using PRIVARA.EventManager;
	using PRIVARA.PhdSql.Framework.Dal;
	using PRIVARA.PhdSql.Tables.Base;

	internal enum CorpStaticVariableColId
	{
		CorpStaticVariableId,
		label,
		typeOf,
		isCashFormula
	}
}
