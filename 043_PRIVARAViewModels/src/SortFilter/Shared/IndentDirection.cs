/*
 * Direction in which to change an item's indent level.
 */
namespace PRIVARA.ViewModels.SortFilter.Shared
{
    public enum IndentDirection
    {
        Increase,
        Decrease
    }
}
