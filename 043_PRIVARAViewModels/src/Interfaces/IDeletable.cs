/*
 * Lets an item report whether it may be deleted right now.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDeletable
    {
        bool CanDelete();
    }
}
