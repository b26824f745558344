/*
 * Commits the combo editor's value as soon as its selected item changes, instead of waiting for
 * the editor to leave edit mode.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;

namespace PRIVARA.Behaviors.IGEditors
{
    /// <summary>
    /// Behavior to accept changes when selected item changed in a combo editor
    /// </summary>
    public class AcceptChangeBehavior : Behavior<XamComboEditor>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Removing the handler first keeps it from being subscribed twice if OnAttached runs
            // again on the same editor, which would end edit mode twice per change.
            AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.SelectedItemChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectionChanged;
        }

        #region --Event handling --

        private void AssociatedObject_SelectionChanged(object sender,
                                                       RoutedPropertyChangedEventArgs<object> e)
        {
            // Accepts the changed value and forces edit mode to end, so the new selection is
            // committed at once.
            AssociatedObject.EndEditMode(true, true);
        }

        #endregion
    }
}
