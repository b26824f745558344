using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VisualQueryBuilder.DesignerItems;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Managers;

namespace VisualQueryBuilder.Windows
{
    public partial class UcVisualQueryBuilder
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One tab per query designer canvas; it is hosted in QueryGrid by CreateQueryControl.
        /// </summary>
        private readonly VisualQueryBuilder.Wpf.Controls.TabControl tabControl = new VisualQueryBuilder.Wpf.Controls.TabControl();

        /// <summary>
        /// The designer area: the tab control with its first designer canvas.
        /// </summary>
        private UserControl CreateQueryControl()
        {
            tabControlItem_Add(true);
            return new UserControl { Content = tabControl };
        }

        /// <summary>
        /// Adds a designer tab headed "Query Designer N", N being the slot its canvas, data source
        /// and connector lists take in _dc, DSManager, Connectors and ConnectorsAlias.
        /// </summary>
        private void tabControlItem_Add(bool select)
        {
            int index = DesignerCount++;
            var canvas = new DesignerCanvas();
            canvas.MouseWheel += OnMouseWheel;
            _dc[index] = canvas;
            DSManager[index] = new DataSourcesManager();
            DSManager[index].Tables.CollectionChanged += TablesCollectionChanged;
            Connectors[index] = new Collection<Connector>();
            ConnectorsAlias[index] = new Dictionary<Connector, TableEntity>();
            if (index == 0)
                queryFields.ItemsSource = DSManager[index].QueryFieldRecords;

            _tb_drag[index] = new TextBlock
            {
                Text = "Drag tables from the database explorer here",
                Foreground = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };
            var content = new Grid();
            content.Children.Add(new ScrollViewer { Content = canvas, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            content.Children.Add(_tb_drag[index]);

            var tabItem = new VisualQueryBuilder.Wpf.Controls.TabItem
            {
                Header = new TextBlock { Text = "Query Designer " + index },
                Content = content
            };
            tabControl.Items.Add(tabItem);
            if (select)
                tabControl.SelectedItem = tabItem;
        }

        private void tabControl_TabItemAdded(object sender, VisualQueryBuilder.Wpf.Controls.TabItemEventArgs e)
        {
            tabControl.SelectedItem = e.TabItem;
        }

        /// <summary>
        /// The designer always keeps one tab: closing the last one opens a new one.
        /// </summary>
        private void tabControl_TabItemClosed(object sender, VisualQueryBuilder.Wpf.Controls.TabItemEventArgs e)
        {
            if (tabControl.Items.Count == 0)
                tabControlItem_Add(true);
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of controls inside the tabs bubble up to here as well.
            if (e.OriginalSource == tabControl)
                GenerateSQL();
        }

        private void SwitchBuilder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Output.Visibility = Visibility.Collapsed;
            tabControl.Visibility = Visibility.Visible;
        }

        private void SwitchBuilder_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tc.SelectedIndex == 0;
        }

        private void SwitchOutput_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            tabControl.Visibility = Visibility.Collapsed;
            Output.Visibility = Visibility.Visible;
        }

        private void SwitchOutput_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tc.SelectedIndex == 0;
        }

        /// <summary>
        /// Back to a plain select query with no target table.
        /// </summary>
        private void resetToSelectType()
        {
            SelTable = string.Empty;
            SelectedFieldsHeader = "Select Query";
        }

        /// <summary>
        /// Asks for the new or existing table and turns the query into a make-table query into it.
        /// </summary>
        private void MakeQuery()
        {
            var tableWindow = new MakeTableNameWindow();
            tableWindow.ShowDialog();
            if (string.IsNullOrEmpty(tableWindow.tableName))
                return;
            SelTable = tableWindow.tableName;
            SelectedFieldsHeader = "Make Table Query";
            GenerateSQL();
        }

        /// <summary>
        /// Asks for the existing table and turns the query into an append query into it.
        /// </summary>
        private void AppendQuery()
        {
            var tableWindow = new AppendTableNameWindow();
            tableWindow.ShowDialog();
            if (string.IsNullOrEmpty(tableWindow.tableName))
                return;
            SelTable = tableWindow.tableName;
            SelectedFieldsHeader = "Append Query";
            GenerateSQL();
        }

        /// <summary>
        /// Selects the named table under the database node of the explorer.
        /// </summary>
        private void dataBaseExplorer_selectTable(string tableName)
        {
            var dataBaseNode = dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]) as TreeViewItem;
            var table = _currentDataBase.Tables.FirstOrDefault(t => t.Name == tableName);
            if (table != null && dataBaseNode?.ItemContainerGenerator.ContainerFromItem(table) is TreeViewItem tableNode)
                tableNode.IsSelected = true;
        }
    }
}
