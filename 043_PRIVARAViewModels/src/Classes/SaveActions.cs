/*
 * Six possible outcomes of a save request, including declining and cancelling.
 */
namespace PRIVARA.ViewModels.Classes
{
    public enum SaveActions
    {
        Save,
        SaveAndRename,
        SaveCopy,
        Replace,
        No,
        Cancel
    }
}
