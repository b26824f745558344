/*
 * Declares a six-member product column enum, numbered 0 to 5, and three product-list event values
 * for added, changed and deleted entries.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
	using PRIVARA.EventManager;
	using PRIVARA.PhdSql.Framework.Dal;
	using PRIVARA.PhdSql.Tables.Base;

	internal enum CorpProductColId
	{
		corpProductId,
		label,
		typeOf,
		doNotDelete,
		typeOfLabel,
		note
	}

	public enum CorpProductEvEnum
	{
		CorpProductListAdded,
		CorpProductListChanged,
		CorpProductListDeleted
	}
}
