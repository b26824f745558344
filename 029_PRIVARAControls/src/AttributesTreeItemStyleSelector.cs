/*
 * Picks a style for each tree node: category view models get the parent style and action view
 * models get the child style, each looked up by resource key from the container upward. Any other
 * item, or a container that is not a FrameworkElement, gets null.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels.GlobalEditor;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Class used to determine what style to use for each node in the Tree view
    /// </summary>
    public class AttributesTreeItemStyleSelector : StyleSelector
    {
        private const string ParentStyle = "CategoryTreeViewItemStyle";
        private const string ChildStyle = "ActionTreeViewItemStyle";

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;
            if (frameworkElement == null)
            {
                return null;
            }

            if (item is CategoryViewModel)
            {
                // TryFindResource returns null rather than throwing when the key cannot be found,
                // so a missing resource also ends in a null style.
                return frameworkElement.TryFindResource(ParentStyle) as Style;
            }
            if (item is ActionViewModel)
            {
                return frameworkElement.TryFindResource(ChildStyle) as Style;
            }

            return null;
        }
    }
}
