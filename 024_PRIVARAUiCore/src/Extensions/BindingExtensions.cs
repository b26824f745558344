/*
 * Extension methods that bind selector, combo box and button properties to a path on an explicitly
 * given source object instead of the control's DataContext.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace PRIVARA.UiCore.Extensions
{
    public static class BindingExtensions
    {
        /// <summary>
        /// Sets the display member directly but binds ItemsSource, so the list follows the source's
        /// property at bindingPath.
        /// </summary>
        public static void SetDataBinding(this ComboBox comboBox, string displayPath, string bindingPath, object bindingSource)
        {
            comboBox.DisplayMemberPath = displayPath;

            Binding bindItem = new Binding(bindingPath) { Source = bindingSource };
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, bindItem);
        }

        /// <summary>
        /// Binds SelectedItem; WPF registers that property to bind two-way by default, so user
        /// selections are written back to the source.
        /// </summary>
        public static void SetSelectedDataBinding(this Selector selector, string bindingPath, object bindingSource)
        {
            Binding bindItem = new Binding(bindingPath) { Source = bindingSource };
            selector.SetBinding(Selector.SelectedItemProperty, bindItem);
        }

        /// <summary>
        /// Selection is matched through SelectedValuePath, so the bound value is that member of the
        /// selected item, not the item itself.
        /// </summary>
        public static void SetSelectedDataBinding(this Selector selector, string selectedPath, string bindingPath, object bindingSource)
        {
            Binding bindItem = new Binding(bindingPath) { Source = bindingSource };
            selector.SelectedValuePath = selectedPath;
            selector.SetBinding(Selector.SelectedValueProperty, bindItem);
        }

        /// <summary>
        /// Binds Command to the source's property, so the button uses whatever command object the
        /// source exposes at that path.
        /// </summary>
        public static void SetCommandBinding(this ButtonBase button, string bindingPath, object bindingSource)
        {
            Binding bindCmd = new Binding(bindingPath) { Source = bindingSource };
            button.SetBinding(ButtonBase.CommandProperty, bindCmd);
        }
    }
}
