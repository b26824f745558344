/*
 * Whether a column is used for sorting or for filtering.
 */
namespace PRIVARA.ViewModels.SortFilter.Shared
{
    public enum ColumnType
    {
        Sort,
        Filter
    }
}
