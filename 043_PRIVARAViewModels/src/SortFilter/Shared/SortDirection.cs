/*
 * Ascending, descending, or no sort order.
 */
namespace PRIVARA.ViewModels.SortFilter.Shared
{
    public enum SortDirection
    {
        Asc,
        Desc,
        None
    }
}
