using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using PRIVARA.Behaviors.Form;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A searchable list of forms or graphs: a search box over a tree of groups, and a flat list of
    /// the matches while a search is on. Its DataContext is the list's searchable tree view model.
    /// </summary>
    public class UcSearchableView : UserControl
    {
        public UcSearchableView()
        {
            SearchBox = new FilterTextBox();
            SearchBox.SetBinding(TextBox.TextProperty, new Binding("SearchText") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            DockPanel.SetDock(SearchBox, Dock.Top);

            TreeView = new TreeView();
            TreeView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ToplevelNodes"));
            TreeView.SetBinding(VisibilityProperty, new Binding("InSearchMode") { Converter = new InverseBooleanToVisibility() });
            var nodeText = new FrameworkElementFactory(typeof(TextBlock));
            nodeText.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            TreeView.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = nodeText };
            var treeItemStyle = new Style(typeof(TreeViewItem));
            treeItemStyle.Setters.Add(new EventSetter(LoadedEvent, new RoutedEventHandler(OnItemLoaded)));
            TreeView.Resources.Add(typeof(TreeViewItem), treeItemStyle);

            FlatListBox = new ListBox();
            FlatListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FlattenedNodes"));
            FlatListBox.SetBinding(VisibilityProperty, new Binding("InSearchMode") { Converter = new BooleanToVisibilityConverter() });
            FlatListBox.DisplayMemberPath = "Text";
            FlatListBox.ItemContainerStyle = new Style(typeof(ListBoxItem));
            FlatListBox.ItemContainerStyle.Setters.Add(new EventSetter(LoadedEvent, new RoutedEventHandler(OnItemLoaded)));

            var panel = new DockPanel();
            panel.Children.Add(SearchBox);
            var lists = new Grid();
            lists.Children.Add(TreeView);
            lists.Children.Add(FlatListBox);
            panel.Children.Add(lists);
            Content = panel;
        }

        public FilterTextBox SearchBox { get; }

        public TreeView TreeView { get; }

        /// <summary>
        /// The flat list of matches shown while searching.
        /// </summary>
        public ListBox FlatListBox { get; }

        /// <summary>
        /// Marks no item as used by the current case.
        /// </summary>
        public void ClearUsed()
        {
            foreach (TreenodeViewModel node in AllNodes())
            {
                node.IsUsed = false;
            }
        }

        /// <summary>
        /// Marks every item of the list used or not, by whether it is open in the view.
        /// </summary>
        public void RefreshUsed()
        {
            foreach (TreenodeViewModel node in AllNodes())
            {
                node.IsUsed = ViewManager.IsUsed(node);
            }
        }

        /// <summary>
        /// Marks the form or graph with the control id used or not, by whether it is open in the
        /// view (it was just added to or removed from the view).
        /// </summary>
        public void RefreshUsed(FormTypeEnum formType, int controlId)
        {
            foreach (TreenodeViewModel node in AllNodes())
            {
                if (node.Model is IDocumentViewInfo info && info.ControlId == controlId)
                {
                    node.IsUsed = ViewManager.IsUsed(node);
                }
            }
        }

        /// <summary>
        /// Attaches to a tree or list item, once, the behaviours that open its form or graph: a
        /// double-click or Enter, or a drag into the view (group nodes are not dragged).
        /// </summary>
        private static void OnItemLoaded(object sender, RoutedEventArgs e)
        {
            var item = (FrameworkElement)sender;
            BehaviorCollection behaviors = Interaction.GetBehaviors(item);
            if (behaviors.Count > 0)
            {
                return;
            }

            behaviors.Add(item is TreeViewItem ? (Behavior)new AddNewFormTreeNodeBehavior() : new AddNewFormListBoxBehavior());
            if (!(item.DataContext is TreenodeGroupsViewModel))
            {
                var dragSource = new DragSource { IsDraggable = true };
                Interaction.GetBehaviors(dragSource).Add(new DropFromDragSourceBehavior());
                DragDropManager.SetDragSource(item, dragSource);
            }
        }

        private IEnumerable<TreenodeViewModel> AllNodes()
        {
            if (!(DataContext is ISearchableViewModel viewModel) || viewModel.ToplevelList == null)
            {
                yield break;
            }

            var pending = new Stack<TreenodeViewModel>(viewModel.ToplevelList);
            while (pending.Count > 0)
            {
                TreenodeViewModel node = pending.Pop();
                yield return node;
                if (node.Children != null)
                {
                    foreach (TreenodeViewModel child in node.Children)
                    {
                        pending.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Shows an element while the bound value is false.
        /// </summary>
        private sealed class InverseBooleanToVisibility : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is bool b && b ? Visibility.Collapsed : Visibility.Visible;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return !(value is Visibility v && v == Visibility.Visible);
            }
        }
    }

    /// <summary>
    /// The searchable view of the saved views tree.
    /// </summary>
    public class UcSearchableTreeView : UcSearchableView
    {
    }
}
