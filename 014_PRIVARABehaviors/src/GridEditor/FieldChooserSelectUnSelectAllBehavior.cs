/*
 * Shows or hides the fields of one field chooser group when the attached check box is checked or
 * unchecked. On attach it takes the check box's DataContext as the group of chooser items and its
 * string Tag as a category filter. Each Checked or Unchecked event then walks the group's items
 * and sets the Visibility of matching fields to Visible or Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.GridEditor
{
    /// <summary>
    /// Behavior of a check box that shows or hides all fields of a field chooser group
    /// </summary>
    public class FieldChooserSelectUnSelectAllBehavior : Behavior<CheckBox>
    {
        private string _fieldCategory;
        private CollectionViewGroup _chooserItems;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null)
            {
                return;
            }

            // Gathered related objects at runtime.
            //Chooser Items
            _chooserItems = AssociatedObject.DataContext as CollectionViewGroup;

            AssociatedObject.Checked += OnAssociatedObjectChecked;
            AssociatedObject.Unchecked += OnAssociatedObjectUnchecked;

            // A Tag that is not a string leaves the category null, which makes every field in the
            // group eligible.
            if (AssociatedObject.Tag is string)
            {
                _fieldCategory = AssociatedObject.Tag.ToString();
            }
        }

        protected override void OnDetaching()
        {
            _chooserItems = null;
            _fieldCategory = null;
            if (AssociatedObject != null)
            {
                AssociatedObject.Checked -= OnAssociatedObjectChecked;
                AssociatedObject.Unchecked -= OnAssociatedObjectUnchecked;
            }

            base.OnDetaching();
        }

        #region --Handle Events--

        private void OnAssociatedObjectUnchecked(object sender, RoutedEventArgs e)
        {
            ToggleSelectAllFields(false);
        }

        private void OnAssociatedObjectChecked(object sender, RoutedEventArgs e)
        {
            ToggleSelectAllFields(true);
        }

        #endregion

        /// <summary>
        /// Toggle all fields to be visible or not
        /// </summary>
        /// <param name="toggle"></param>
        private void ToggleSelectAllFields(bool toggle)
        {
            // The DataContext is read only once, at attach; if it was not a CollectionViewGroup
            // then, the check box changes nothing.
            if (_chooserItems == null)
            {
                return;
            }

            foreach (var item in _chooserItems.Items)
            {
                var entry = item as FieldChooserEntry;
                // A field is changed when no category is set, when the field's Tag is not a
                // string, or when its Tag equals the category; with category "A", a field tagged
                // "B" is left alone while an untagged field is shown or hidden.
                if (entry != null && entry.Field != null && (string.IsNullOrEmpty(_fieldCategory)
                     || !(entry.Field.Tag is string) || entry.Field.Tag.ToString() == _fieldCategory))
                {
                    // Checking or unchecking the check box again simply reapplies the same
                    // visibility, so repeated events are harmless.
                    entry.Field.Visibility = toggle ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
