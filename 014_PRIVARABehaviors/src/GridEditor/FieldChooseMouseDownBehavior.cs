using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.GridEditor
{
    /// <summary>
    /// Behavior to handle mouse click on a filed chooser field label
    /// </summary>
    public class FieldChooseMouseDownBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Guards against attaching with no element, in which case no handler is added.
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseDown += OnAssociatedObjectPreviewMouseDown;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                // The handler is removed before the base detach.
                AssociatedObject.PreviewMouseDown -= OnAssociatedObjectPreviewMouseDown;
            }

            base.OnDetaching();
        }

        #region --Event handling --

        /// <summary>
        /// Preview mouse down runs before the list item handles the click, so a label click can
        /// toggle the field.
        /// </summary>
        private void OnAssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // If it is a Select All label clicked, do nothing
            if (FieldChooserToggleAll(e.OriginalSource))
            {
                return;
            }

            // Toggle the check box if a field's label is clicked
            FieldChooserToggle(e.OriginalSource);
        }

        #endregion

        /// <summary>
        /// Toggle the field visibility when its name is clicked
        /// </summary>
        /// <param name="clickSource"></param>
        /// <returns>true if a label is clicked, false otherwise</returns>
        private bool FieldChooserToggle(object clickSource)
        {
            // We only process if we hit the clickable area of a chooser item, which is the label
            System.Windows.Controls.ListBoxItem chooserItem = PRIVARA.Utilities.PHDWinWPFHelper.GetVisualParent<System.Windows.Controls.ListBoxItem>(clickSource as System.Windows.Media.Visual);
            if (chooserItem != null)
            {
                // In this case, chooserItem is actually a chooser item, and we will toggle whether it is
                // selected.
                var entry = chooserItem.DataContext as FieldChooserEntry;
                // The command is executed only when its CanExecute allows it for this entry, with
                // the list item as target.
                if (entry != null && FieldChooserCommands.ToggleVisibility.CanExecute(entry, chooserItem))
                {
                    FieldChooserCommands.ToggleVisibility.Execute(entry, chooserItem);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Toggle the check box next to the Select All label when the label is clicked
        /// </summary>
        /// <param name="clickSource"></param>
        private bool FieldChooserToggleAll(object clickSource)
        {
            // The label is recognised only by its element name, so renaming it in the template
            // disables this toggle.
            if (clickSource is System.Windows.Controls.TextBlock && ((System.Windows.Controls.TextBlock)clickSource).Name == "SelectAllLabel")
            {
                var selector = clickSource as System.Windows.Controls.TextBlock;
                if (selector.Parent is System.Windows.Controls.Panel)
                {
                    // Only the first check box among the label's siblings is toggled.
                    foreach (var uiObj in (selector.Parent as System.Windows.Controls.Panel).Children)
                    {
                        if (uiObj != selector && uiObj is System.Windows.Controls.CheckBox)
                        {
                            var chkBox = (System.Windows.Controls.CheckBox)uiObj;
                            // An indeterminate or unset check box counts as unchecked and becomes
                            // checked.
                            chkBox.IsChecked = !chkBox.IsChecked.GetValueOrDefault();

                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
