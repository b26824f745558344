using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A small keyboard-driven pick list (opened from graph hot keys): arrows move, Enter or a
    /// double click picks, Escape closes without a pick.
    /// </summary>
    public static class KeyItemsSelector
    {
        /// <summary>
        /// Shows the items and returns the one picked, or null. Items at the positions in
        /// <paramref name="itemsToIgnore"/> are left out.
        /// </summary>
        public static object ShowDialog(string title, IEnumerable items, object selectedItem, string displayMemberPath, List<int> itemsToIgnore)
        {
            var shown = items.Cast<object>().Where((item, index) => itemsToIgnore == null || !itemsToIgnore.Contains(index)).ToList();
            return ShowDialog(title, shown, selectedItem, displayMemberPath);
        }

        /// <summary>
        /// Shows the items and returns the one picked, or null. The optional member paths name the
        /// item properties giving the text, whether the item can be picked and its tool tip.
        /// </summary>
        public static object ShowDialog(string title, IEnumerable items, object selectedItem, string displayMemberPath = null,
            string isEnabledMemberPath = null, string toolTipMemberPath = null)
        {
            var list = new ListBox { ItemsSource = items, SelectedItem = selectedItem, DisplayMemberPath = displayMemberPath, MinWidth = 200 };
            if (isEnabledMemberPath != null || toolTipMemberPath != null)
            {
                var style = new Style(typeof(ListBoxItem));
                if (isEnabledMemberPath != null)
                    style.Setters.Add(new Setter(UIElement.IsEnabledProperty, new Binding(isEnabledMemberPath)));
                if (toolTipMemberPath != null)
                    style.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, new Binding(toolTipMemberPath)));
                list.ItemContainerStyle = style;
            }

            var window = new Window
            {
                Title = title,
                Content = list,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = Application.Current?.MainWindow
            };

            object picked = null;
            list.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter && list.SelectedItem != null)
                {
                    picked = list.SelectedItem;
                    window.DialogResult = true;
                }
                else if (e.Key == Key.Escape)
                {
                    window.DialogResult = false;
                }
            };
            list.MouseDoubleClick += (sender, e) =>
            {
                if (list.SelectedItem == null)
                    return;
                picked = list.SelectedItem;
                window.DialogResult = true;
            };
            window.Loaded += (sender, e) =>
            {
                list.Focus();
                if (list.SelectedItem != null)
                    (list.ItemContainerGenerator.ContainerFromItem(list.SelectedItem) as ListBoxItem)?.Focus();
            };

            return window.ShowDialog() == true ? picked : null;
        }
    }
}
