/*
 * A parent that is told when a group node's expansion changes.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface ITreenodeGroupParent
    {
        void GroupNodeExpansionChanged();
    }
}
