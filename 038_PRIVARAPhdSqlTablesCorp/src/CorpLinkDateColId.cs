/*
 * Names eleven link-date columns as enum members, numbered 0 to 10 in declaration order.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
	using PRIVARA.Constants;

	using PRIVARA.Common;
	using PRIVARA.EventManager;
	using PRIVARA.PhdSql.Framework.Dal;
	using PRIVARA.PhdSql.Tables.Base;

	internal enum CorpLinkDateColId
	{
		corpLinkDateId,
		caseCaseId,
		linkDate,
		linkType,
		offset,
		corpProductId,
		linkSegment,
		cumVal,
		typeOf,
		productLabel,
		typeLabel
	}
}
