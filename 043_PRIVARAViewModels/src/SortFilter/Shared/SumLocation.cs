/*
 * Places a sum at the top or bottom.
 */
namespace PRIVARA.ViewModels.SortFilter.Shared
{
    public enum SumLocation
    {
        Top,
        Bottom
    }
}
