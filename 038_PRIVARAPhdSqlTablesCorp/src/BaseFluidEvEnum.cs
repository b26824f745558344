
/*
 * Event values for base-fluid list additions, changes and deletions, numbered 0, 1 and 2.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
	public enum BaseFluidEvEnum
	{
		BaseFluidListAdded,
		BaseFluidListChanged,
		BaseFluidListDeleted
	}
}
