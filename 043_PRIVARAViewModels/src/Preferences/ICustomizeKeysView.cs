/*
 * View operations for expanding, collapsing and selecting items in a key customization tree.
 */
namespace PRIVARA.ViewModels.Preferences
{
    public interface ICustomizeKeysView
    {
        void ExpandCollapseTreeItems(bool expandItems);
        void ExpandCollapseDataItem(object dataItem, bool expandItem);
        void SelectDataItem(object dataItem);
    }
}
