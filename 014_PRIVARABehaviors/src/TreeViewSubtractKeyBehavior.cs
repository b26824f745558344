/*
 * Turns the numeric keypad minus key, pressed inside an Infragistics numeric editor in a tree
 * view, into a leading minus sign in the editor's text. Key handling is subscribed only while the
 * tree is loaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;

namespace PRIVARA.Behaviors
{
    public class TreeViewSubtractKeyBehavior : Behavior<TreeView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Key handling is hooked on Loaded. The handler unhooks itself, and Unloaded hooks it
            // again, so a reload subscribes once more.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject == null)
                return;
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }
        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Subtract) return;
            // Only presses whose original source is a SectionsList templated by exactly
            // XamNumericEditor are handled; a subclass of the editor fails the exact type check.
            if (!(e.OriginalSource is SectionsList sectionsList)) return;
            if (sectionsList.TemplatedParent.GetType() != typeof(XamNumericEditor)) return;
            var editor = (XamNumericEditor)sectionsList.TemplatedParent;
            // Example: text 12 becomes -12, while text that already holds a minus, such as -12, is
            // left as is. The key is marked handled either way, so the editor never processes it
            // itself.
            if (!editor.Text.Contains("-"))
            {
                editor.Text = editor.Text.Insert(0, "-");
            }
            e.Handled = true;
        }
    }
}
