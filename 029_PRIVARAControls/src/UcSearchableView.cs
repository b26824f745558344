using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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

            FlatListBox = new ListBox();
            FlatListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FlattenedNodes"));
            FlatListBox.SetBinding(VisibilityProperty, new Binding("InSearchMode") { Converter = new BooleanToVisibilityConverter() });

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
