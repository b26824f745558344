using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder.DesignerItems
{
    /// <summary>
    /// Canvas of one query designer tab: tables dropped on it become designer items, and their
    /// tables go into the data source whose slot in UcVisualQueryBuilder._dc this canvas holds.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        public static readonly RoutedCommand SelectAll = new RoutedCommand();
        public static readonly RoutedCommand ResetWorkspace = new RoutedCommand();
        public static readonly RoutedCommand NewConnection = new RoutedCommand();
        public static readonly RoutedCommand Metadata = new RoutedCommand();
        public static readonly RoutedCommand OpenScript = new RoutedCommand();
        public static readonly RoutedCommand SaveScript = new RoutedCommand();
        public static readonly RoutedCommand RunScript = new RoutedCommand();
        public static readonly RoutedCommand SwitchBuilder = new RoutedCommand();
        public static readonly RoutedCommand SwitchOutput = new RoutedCommand();
        public static readonly RoutedCommand SQLEditor = new RoutedCommand();
        public static readonly RoutedCommand Help = new RoutedCommand();
        public static readonly RoutedCommand Windows = new RoutedCommand();

        public DesignerCanvas()
        {
            SelectionService = new SelectionService(this);
            LayoutTransform = new ScaleTransform();
            Background = Brushes.Transparent;
            AllowDrop = true;
            CommandBindings.Add(new CommandBinding(SelectAll, (s, e) => SelectionService.SelectAll()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, Delete_Executed));
        }

        public SelectionService SelectionService { get; }

        private int Index => Math.Max(0, Array.IndexOf(UcVisualQueryBuilder._dc, this));

        /// <summary>
        /// Renumbers the children's z-indexes 0, 1, 2... keeping their current order.
        /// </summary>
        public void UpdateZIndex()
        {
            var ordered = Children.OfType<UIElement>().OrderBy(GetZIndex).ToList();
            for (int i = 0; i < ordered.Count; i++)
                SetZIndex(ordered[i], i);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (e.Data.GetData(typeof(TableEntity)) is TableEntity table)
            {
                AddTable(table, e.GetPosition(this));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts a box for the table at the position and the table into this canvas's data source,
        /// which regenerates the SQL.
        /// </summary>
        public DesignerItem AddTable(TableEntity table, Point position)
        {
            var ui = GlobalAccess.MainUserInterface;
            // Connectors created by the new box read the table they belong to from these.
            ui.CurrentConnectorTableName = table.Name;
            ui.CurrentConnectorAlias = table.TableAlias;
            var item = new DesignerItem { Content = new TableVisual { DataContext = table } };
            SetLeft(item, position.X);
            SetTop(item, position.Y);
            SetZIndex(item, Children.Count);
            Children.Add(item);
            ui.bOnDrop = true;
            ui.DSManager[Index].Tables.Add(table);
            SelectionService.SelectItem(item);
            return item;
        }

        /// <summary>
        /// Removes the selected boxes, their tables with the relations and lines that touch them.
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = GlobalAccess.MainUserInterface.DSManager[Index];
            foreach (var item in SelectionService.CurrentSelection.OfType<DesignerItem>().ToList())
            {
                var table = (item.Content as TableVisual)?.DataContext as TableEntity;
                bool OnTable(ColumnEntity c) => table != null && c?.Table != null && c.Table.Name == table.Name
                                                && (c.Table.TableAlias ?? "") == (table.TableAlias ?? "");
                foreach (var relation in manager.Relations.Where(r => OnTable(r.Source) || OnTable(r.Destination)).ToList())
                    manager.Relations.Remove(relation);
                foreach (var connection in Children.OfType<Connection>().Where(c => c.DataContext is Relation r && (OnTable(r.Source) || OnTable(r.Destination))).ToList())
                    Children.Remove(connection);
                Children.Remove(item);
                manager.Tables.Remove(table);
            }
            SelectionService.ClearSelection();
            UpdateZIndex();
        }

        /// <summary>
        /// The design as XML: the query text and each table box with its alias and position.
        /// </summary>
        public string GetQueryMetadataAsString()
        {
            var metadata = new XElement("QueryMetadata", new XElement("Sql", GlobalAccess.MainUserInterface.queryText.Text));
            foreach (var item in Children.OfType<DesignerItem>())
            {
                if ((item.Content as TableVisual)?.DataContext is TableEntity table)
                    metadata.Add(new XElement("Table", new XAttribute("Name", table.Name), new XAttribute("Alias", table.TableAlias ?? ""),
                        new XAttribute("Left", GetLeft(item)), new XAttribute("Top", GetTop(item))));
            }
            return metadata.ToString();
        }

        public string GetTestVqbMetadata()
        {
            return GetQueryMetadataAsString();
        }

        /// <summary>
        /// Rebuilds a design written by GetQueryMetadataAsString on the loaded database; tables it
        /// no longer holds are skipped. Then moves the connection status on to SetQueryMetadata.
        /// </summary>
        public void SetQueryMetadataFromString(string metadata)
        {
            var ui = GlobalAccess.MainUserInterface;
            if (!string.IsNullOrEmpty(metadata) && ui._currentDataBase != null)
            {
                var root = XElement.Parse(metadata);
                foreach (var element in root.Elements("Table"))
                {
                    var table = ui._currentDataBase.Tables.FirstOrDefault(t => t.Name == (string)element.Attribute("Name"));
                    if (table == null)
                        continue;
                    table.TableAlias = (string)element.Attribute("Alias");
                    AddTable(table, new Point((double)element.Attribute("Left"), (double)element.Attribute("Top")));
                }
                ui.queryText.Text = (string)root.Element("Sql");
            }
            ui.StatusOfConnection = StatusOfConnectViaExternalInfo.SetQueryMetadata;
        }
    }
}
