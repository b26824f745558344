/*
 * Code-behind for a table card on the query designer canvas, showing one row per column with a
 * checkbox and a draggable panel. Ticking a box adds or removes a clone of the column, re-tagged
 * with a table alias, in the SelectedColumns list of data source manager 0. Loading a checkbox
 * restores its tick from that same list. Dropping one column's panel onto another's creates a pair
 * of opposite Relation entries and a ConnectorAdorner between the two designer items. Both the
 * tick path and the drop path read the alias of the item currently selected on the first canvas
 * through GetTableEntityForCanvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;
using VisualQueryBuilder.DesignerItems;
using System.Windows.Documents;
using System.Windows.Media;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

namespace VisualQueryBuilder.Controls
{
    /// <summary>
    /// Interaction logic for TableVisual.xaml
    /// </summary>
    public partial class TableVisual : UserControl
    {
        /// <summary>
        /// Press position, taken relative to the root element because GetPosition is called with
        /// null.
        /// </summary>
        Point startPoint;

        public TableVisual()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The index argument is not used, and the entity always comes from the first selected item
        /// of the first canvas. An empty canvas sequence or a failed cast throws, and both callers
        /// catch this.
        /// </summary>
        private TableEntity GetTableEntityForCanvas(int index)
        {

            var connector = UcVisualQueryBuilder._dc.First().SelectionService.CurrentSelection[0];
            return ((TableVisual)((DesignerItem)connector).Content).DataContext as TableEntity;
        }


        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

            int index = 0;

            TableEntity table = null;

            string tablealias = string.Empty;

            CheckBox checkbox = sender as CheckBox;

            ColumnEntity cEntity = null;
            if (checkbox != null)
            {
                cEntity = checkbox.DataContext as ColumnEntity;
            }
            // If the selection cannot be read, the alias falls back to the column's own table;
            // table then stays null, so the block below changes nothing.
            try
            {
                table = GetTableEntityForCanvas(index);
                tablealias = table.TableAlias;
            }
            catch (Exception) { 
                tablealias = (checkbox.DataContext as ColumnEntity).Table.TableAlias;
            }

            // The stored entry is a clone holding its own cloned table, so setting its alias
            // leaves the entity bound to this row untouched.
            ColumnEntity cEntityClone = new ColumnEntity();
            TableEntity tableEntityClone = (TableEntity)cEntity.Table.Clone();
            cEntityClone = (ColumnEntity)cEntity.Clone();
            tableEntityClone.TableAlias = tablealias;
            cEntityClone.Table = tableEntityClone;

            if (table != null && cEntity != null)
            {
                bool isChecked = false;
                if (checkbox.IsChecked == true)
                {
                    GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.Add(cEntityClone);
                    isChecked = true;
                }
                else
                {
                    // Removal matches by alias, table name and column name, not by reference,
                    // because each tick stored a fresh clone.
                    var entity = GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.FirstOrDefault(r => r.Table.TableAlias == cEntityClone.Table.TableAlias && r.Table.Name == cEntityClone.Table.Name && r.Name == cEntityClone.Name);                    
                    if (entity != null)
                        GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.Remove(entity);
                }
                // Mirrors the new state onto the same-named column of the selected table's entity,
                // which can be a different object from this row's column.
                var columnEntity = table.Columns.FirstOrDefault(c => c.Name == cEntityClone.Name);
                if (columnEntity != null)
                    columnEntity.IsSelected = isChecked;
            }
        }


        /// <summary>
        /// Depth-first search that tests each child before descending into it, and returns the
        /// first descendant of type TChildItem, or null.
        /// </summary>
        private TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is TChildItem)
                    return (TChildItem)child;
                else
                {
                    TChildItem childOfChild = this.FindVisualChild<TChildItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private void DockPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Any move with the left button down starts a drag that carries the row's ColumnEntity
        /// under the key "myFormat". DoDragDrop blocks until the drop ends, and any exception from
        /// it is discarded.
        /// </summary>
        private void DockPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;
            if(e.LeftButton== MouseButtonState.Pressed)
            {
                DockPanel dockpanel = sender as DockPanel;
                if (dockpanel != null)
                {
                    ColumnEntity column = dockpanel.DataContext as ColumnEntity;
                    if (column != null)
                    {
                        DataObject dragData = new DataObject("myFormat", column);
                        try
                        {
                            DragDrop.DoDragDrop(dockpanel, dragData, DragDropEffects.Move);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree, starting with current itself, and returns the first element of
        /// type T, or null once past the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                    return (T)current;
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        private void DockPanel_Drop(object sender, DragEventArgs e)
        {
            // Drops that arrive while loading is in progress create nothing.
            if (UcVisualQueryBuilder.LoadingIsInProgress)
                return;
            if (e.Data.GetDataPresent("myFormat"))
            {
                int index = 0;
                if (index > -1)
                {

                    // ce is the dragged column, masterColumn is the column of the row that
                    // received the drop, and Master is the designer item that hosts this control.
                    ColumnEntity ce = e.Data.GetData("myFormat") as ColumnEntity;

                    ColumnEntity masterColumn = (sender as FrameworkElement).DataContext as ColumnEntity;

                    DesignerCanvas _designerCanvas = UcVisualQueryBuilder._dc.First();

                    AdornerLayer.GetAdornerLayer(_designerCanvas);

                    DesignerItem Master = this.Parent as DesignerItem;

                    DesignerItem slave = null;
                    try
                    {
                        // The dragged clone takes the selected item's alias and the target clone
                        // takes this control's alias. Each clone also gets a new Id, so neither
                        // shares identity with the bound columns.
                        string masterTableAlias = GetTableEntityForCanvas(index).TableAlias;
                        string slaveTableAlias = (((Master.Content as TableVisual).DataContext as TableEntity)).TableAlias;

                        ColumnEntity ceClone = new ColumnEntity();
                        TableEntity tableEntityClone = (TableEntity)ce.Table.Clone();
                        ceClone = (ColumnEntity)ce.Clone();
                        ceClone.Id = Guid.NewGuid();
                        ceClone.Table = tableEntityClone;
                        ceClone.Table.TableAlias = masterTableAlias;

                        ColumnEntity masterColumnClone = new ColumnEntity();
                        TableEntity masterTableEntityClone = (TableEntity)masterColumn.Table.Clone();
                        masterColumnClone = (ColumnEntity)masterColumn.Clone();
                        masterColumnClone.Id = Guid.NewGuid();
                        masterColumnClone.Table = masterTableEntityClone;
                        masterColumnClone.Table.TableAlias = slaveTableAlias;
                        // Compares alias plus table name on each side. For example, dropping onto
                        // the same table gives t1Orders on both sides, and that drop is rejected.
                        if (masterTableAlias + ceClone.Table.Name == slaveTableAlias + masterColumnClone.Table.Name)
                        {
                            MessagesManager.Create(MessageType.Informal, "Relation must be set between different tables.");
                            return;
                        }

                        // Only columns with equal DataType values can be related; otherwise a
                        // message is shown and nothing is added.
                        if (ceClone.DataType != masterColumnClone.DataType)
                        {
                            MessagesManager.Create(MessageType.Informal, "Data types are incompatible.");
                            return;
                        }



                        // The relation is stored in both directions. Both are added only once the
                        // item for the dragged column's table has been found.
                        Relation rel = new Relation(ceClone, masterColumnClone);

                        Relation revrel = new Relation(masterColumnClone, ceClone);

                        // Finds the canvas item whose table name plus alias equals the dragged
                        // clone's; if there is none, no relation or connector is created.
                        foreach (var des in _designerCanvas.Children)
                        {
                            DesignerItem item = des as DesignerItem;
                            if (item != null)
                            {
                                TableVisual tableVisual = item.Content as TableVisual;
                                if (tableVisual != null && (tableVisual.DataContext as TableEntity).Name + (tableVisual.DataContext as TableEntity).TableAlias == ceClone.Table.Name + ceClone.Table.TableAlias)
                                {
                                    slave = item;
                                    break;
                                }
                            }
                        }


                        if (slave == null)
                            return;

                        GlobalAccess.MainUserInterface.DSManager[index].Relations.Add(rel);
                        GlobalAccess.MainUserInterface.DSManager[index].Relations.Add(revrel);

                        Connector connectorMaster, connectorSlave;
                        // Each connector sits on the side of its item that faces the other item,
                        // as DefinePosition chooses, and is bound to that item's column clone.
                        connectorMaster = slave.GetConnector(DefinePosition(slave, Master), ceClone);
                        connectorSlave = Master.GetConnector(DefinePosition(Master, slave), masterColumnClone);
                        ConnectorAdorner adorner = new ConnectorAdorner(_designerCanvas, connectorMaster,
                                      connectorSlave, rel);
                        if (adorner != null)
                            e.Handled = true;

                    }
                    catch
                    { }
                }
            }
        }

        private void DockPanel_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // While a drag passes over a row, that row is selected to mark the drop target.
            row_list.SelectedItem = (sender as FrameworkElement).DataContext;
            e.Handled = true;
        }





        /// <summary>
        /// Returns Left when item1's right edge extends past item2's left edge, and Right
        /// otherwise. Example: item1 at left 100 with width 150 ends at 250, so item2 at 200 gives
        /// Left and item2 at 300 gives Right. An unset Canvas.Left is NaN, which makes the
        /// comparison false and returns Right, as a null item does.
        /// </summary>
        private ConnectorOrientation DefinePosition(DesignerItem item1, DesignerItem item2)
        {
            if (item1 != null && item2 != null)
            {
                double item1left = Canvas.GetLeft(item1);

                double item2left = Canvas.GetLeft(item2);

                if (item1left + item1.ActualWidth > item2left)
                {

                    return ConnectorOrientation.Left;
                }
                else
                {
                    return ConnectorOrientation.Right;
                }
            }
            return ConnectorOrientation.Right;
        }

        /// <summary>
        /// Setting IsChecked in code raises no Click, so SelectedColumns is left as it is, and
        /// CheckBox1_Loaded restores the tick on the next load.
        /// </summary>
        private void CheckBox1_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                checkbox.IsChecked = false;
            }
        }

        private void CheckBox1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            int index = 0;
            CheckBox checkbox = sender as CheckBox;
            ColumnEntity cEntity = null;
            // Quotes are stripped from the alias and written back into the bound column's table,
            // so an alias of "t1" in quotes becomes t1 for every later comparison.
            string tablealias = (checkbox.DataContext as ColumnEntity).Table.TableAlias;
            if (checkbox != null)
            {
                cEntity = checkbox.DataContext as ColumnEntity;
            }
            if (cEntity != null)
            {
                cEntity.Table.TableAlias = tablealias.Replace("\"", "");
                // Restores the tick if SelectedColumns already holds this column of this table
                // under the same unquoted alias.
                foreach (var column in GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns)
                {
                    if ((cEntity.Table.Name + cEntity.Table.TableAlias + cEntity.Name) ==
                                       (column.Table.Name + column.Table.TableAlias + column.Name) && tablealias.Replace("\"", "") == column.Table.TableAlias.Replace("\"", ""))
                    {
                        checkbox.IsChecked = true;
                        break;
                    }
                }

            }
            TableEntity tableEntityClone = (TableEntity)cEntity.Table.Clone();
            ColumnEntity cEntityClone = new ColumnEntity();
            cEntityClone = (ColumnEntity)cEntity.Clone();
            tableEntityClone.TableAlias = tablealias.Replace("\"", "");
            cEntityClone.Table = tableEntityClone;
            // A ticked row adds its clone only when no entry with the same column name, table name
            // and alias exists, which keeps one entry per column.
            if (checkbox.IsChecked==true)
            {
                cEntity.IsSelected = true;

                    if (!GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.Any(c => c.Name == cEntity.Name && c.Table.Name == cEntity.Table.Name && c.Table.TableAlias == cEntity.Table.TableAlias))
                    {
                        GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.Add(cEntityClone);
                    }
            }
            else
            {
                // After a drop, the first "*" row to load is ticked and stored; clearing bOnDrop
                // stops any later "*" row from doing the same.
                if (cEntity.Name == "*" && GlobalAccess.MainUserInterface.bOnDrop)
                {

                    cEntity.IsSelected = true;
                    GlobalAccess.MainUserInterface.DSManager[index].SelectedColumns.Add(cEntityClone);
                    checkbox.IsChecked = true;
                    GlobalAccess.MainUserInterface.bOnDrop = false;
                }
                
            }
            
        }

        /// <summary>
        /// Marking the request handled stops an enclosing ScrollViewer from scrolling to a row when
        /// it is focused or selected, for example by DragEnter.
        /// </summary>
        private void row_list_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
