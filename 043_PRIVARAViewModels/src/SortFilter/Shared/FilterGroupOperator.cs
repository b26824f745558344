/*
 * Whether a filter group needs any or all conditions to match.
 */
namespace PRIVARA.ViewModels.SortFilter.Shared
{
    public enum FilterGroupOperator
    {
        Any,
        All
    }
}
