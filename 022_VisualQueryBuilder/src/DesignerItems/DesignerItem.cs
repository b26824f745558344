/*
 * DesignerItem is a table box on the designer canvas, with a Guid identity, selection, grouping
 * and drag-over flags, and attached templates its content can supply. A mouse press updates the
 * selection through the first canvas's selection service. When loaded, the item takes its drag
 * thumb template from its content, then walks its table's columns to draw relation lines: each
 * foreign key to the item showing the referenced table, and each primary key to items whose
 * columns reference it. Connectors for each line are looked up in the shared registry by column,
 * table, alias and side, with DefinePosition choosing the side from the two items' horizontal
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using DiagramDesigner.Controls;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.DesignerItems
{
    /// <summary>
    /// Names the template parts the item expects; the Loaded handler looks up PART_ContentPresenter
    /// and PART_DragThumb by these names.
    /// </summary>
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(DragThumb))]
    [TemplatePart(Name = "PART_ResizeDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_ConnectorDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class DesignerItem : ContentControl, ISelectable, IGroupable
    {
        private Guid id;
        public Guid ID
        {
            get { return id; }
        }

        static DesignerItem()
        {
            // Points the default style key at this type so a style defined for DesignerItem is
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        public DesignerItem(System.Guid id)
        {
            this.id = id;
            this.Loaded += DesignerItem_Loaded;            
        }


        /// <summary>
        /// Gives every item built without an id a fresh Guid.
        /// </summary>
        public DesignerItem()
            : this(Guid.NewGuid())
        {
        }

        public static readonly DependencyProperty ParentIDProperty =
                DependencyProperty.Register("ParentID", typeof(System.Guid), typeof(DesignerItem));
        public Guid ParentID
        {
            get { return (Guid)this.GetValue(ParentIDProperty); }
            set { this.SetValue(ParentIDProperty, value); }
        }

        public static readonly DependencyProperty IsGroupProperty =
                    DependencyProperty.Register("IsGroup", typeof(bool), typeof(DesignerItem));
        public bool IsGroup
        {
            get { return (bool)this.GetValue(IsGroupProperty); }
            set { this.SetValue(IsGroupProperty, value); }
        }

        #region ISelectable Members

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        #endregion // ISelectable Members

        #region IControl Members

        public static readonly DependencyProperty DragThumbTemplateProperty =
               DependencyProperty.RegisterAttached("DragThumbTemplate", typeof(ControlTemplate), typeof(DesignerItem));
        /// <summary>
        /// Attached to the content's root visual; the Loaded handler copies it onto the
        /// PART_DragThumb template.
        /// </summary>
        public static ControlTemplate GetDragThumbTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(DragThumbTemplateProperty);
        }
        public static void SetDragThumbTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(DragThumbTemplateProperty, value);
        }

        public static readonly DependencyProperty ConnectorDecoratorTemplateProperty =
               DependencyProperty.RegisterAttached("ConnectorDecoratorTemplate", typeof(ControlTemplate), typeof(DesignerItem));
        public static ControlTemplate GetConnectorDecoratorTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(ConnectorDecoratorTemplateProperty);
        }
        public static void SetConnectorDecoratorTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(ConnectorDecoratorTemplateProperty, value);
        }

        #endregion // IControl Members

        #region IGroupable Members

        public static readonly DependencyProperty IsDragConnectionOverProperty =
            DependencyProperty.Register("IsDragConnectionOver", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));
        public bool IsDragConnectionOver
        {
            get { return (bool)this.GetValue(IsDragConnectionOverProperty); }
            set { this.SetValue(IsDragConnectionOverProperty, value); }
        }

        #endregion // IGroupable Members

        #region Protected Methods

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            DesignerCanvas designer = VisualQueryBuilder.Windows.UcVisualQueryBuilder._dc.First();
            if (designer != null)
            {
                // Ctrl or Shift toggles this item in or out of the selection; a plain click on an
                // unselected item makes it the only selection, and a plain click on a selected
                // item leaves the selection unchanged.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)
                {
                    if (this.IsSelected)
                        designer.SelectionService.RemoveFromSelection(this);
                    else
                        designer.SelectionService.AddToSelection(this);
                }
                else if (!this.IsSelected)
                {
                    designer.SelectionService.SelectItem(this);
                }
            }

            // Left unhandled so the press keeps routing to the drag thumb and other handlers.
            e.Handled = false;
        }

        #endregion // Protected Methods

        public void DesignerItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var mi = VisualQueryBuilder.Windows.GlobalAccess.MainUserInterface;
                for (int count = 0; count < mi.DSManager.Count(); count++)
                {
                    // Without an applied template the handler returns early and stays subscribed,
                    // so it runs again on a later Loaded event.
                    if (this.Template == null) return;
                    ContentPresenter contentPresenter =
                        this.Template.FindName("PART_ContentPresenter", this) as ContentPresenter;

                    if (contentPresenter != null)
                    {
                        try
                        {
                            // An empty presenter makes GetChild throw; the catch then ends the
                            // handler without unsubscribing.
                            UIElement contentVisual = VisualTreeHelper.GetChild(contentPresenter, 0) as UIElement;
                            if (contentVisual != null)
                            {
                                DragThumb thumb = Template.FindName("PART_DragThumb", this) as DragThumb;
                                if (thumb != null)
                                {
                                    ControlTemplate dragThumbTemplate = GetDragThumbTemplate(contentVisual);
                                    if (dragThumbTemplate != null)
                                        thumb.Template = dragThumbTemplate;
                                }
                            }
                        }
                        catch (Exception) { return; }
                    }

                    // Relation lines are drawn only for items whose direct visual parent is a
                    // designer canvas.
                    DesignerCanvas designer = VisualTreeHelper.GetParent(this) as DesignerCanvas;
                    if (designer == null) return;
                    if (mi.DSManager == null || mi.DSManager[count] == null) return;
                    // The content is expected to be a TableVisual bound to a TableEntity; the
                    // columns of that table drive both branches below.
                    foreach (ColumnEntity cE in ((this.Content as Controls.TableVisual).DataContext as TableEntity).Columns)
                    {
                        if (cE.IsForeignKey)
                        {
                            // The referenced column counts as present only if some data-source
                            // column has the same table name plus column name, e.g. "Orders" and
                            // "CustomerId" both give "OrdersCustomerId".
                            bool existsInRealDB = false;
                            foreach (ColumnEntity cRE in mi.DSManager[count].Columns)
                            {
                                if (cE.RefColumn != null)
                                {
                                    if (cRE.Table.Name + cRE.Name == cE.RefColumn.Table.Name + cE.RefColumn.Name)
                                    {
                                        existsInRealDB = true;
                                    }
                                }
                            }
                            if (existsInRealDB)
                            {
                                foreach (TableEntity tE in mi.DSManager[count].Tables)
                                {
                                    // An adorner layer is required on the canvas, since the
                                    // connection is built through a ConnectorAdorner.
                                    if (tE.Name == cE.RefColumn.Table.Name && AdornerLayer.GetAdornerLayer(designer) != null)
                                    {
                                        // for all designer items that currently in the designer
                                        List<UIElement> elements = new List<UIElement>();
                                        // Iterates a copy of the canvas children, so the loop is
                                        // unaffected if Children changes while connections are
                                        // being created.
                                        foreach (object elem in designer.Children)
                                            elements.Add(elem as UIElement);
                                        foreach (UIElement elem in elements)
                                        {
                                            DesignerItem di = elem as DesignerItem;
                                            // If designer item is the one we are looking for
                                            if (di != null && ((di.Content as Controls.TableVisual).DataContext as TableEntity).Name == tE.Name)
                                            {
                                                // Relations in both directions are added to the data
                                                // source on every pass, including when the check
                                                // below finds an existing connection.
                                                Relation near = new Relation(cE, cE.RefColumn);
                                                mi.DSManager[count].Relations.Add(near);
                                                Relation far = new Relation(cE.RefColumn, cE);
                                                mi.DSManager[count].Relations.Add(far);
                                                foreach (Connection conne in VisualQueryBuilder.Windows.UcVisualQueryBuilder._dc.First().Children.OfType<Connection>().ToArray())
                                                {
                                                    // A connection already exists when its destination
                                                    // and source keys, concatenated in either order,
                                                    // equal the new relation's: an existing line with
                                                    // destination B and source A gives "BA", which
                                                    // matches a relation from A to B. Every canvas
                                                    // Connection is expected to carry a Relation as
                                                    // DataContext.
                                                    if ((conne.DataContext as Relation).Destination.EntityKey + (conne.DataContext as Relation).Source.EntityKey == near.Destination.EntityKey + near.Source.EntityKey || (conne.DataContext as Relation).Destination.EntityKey + (conne.DataContext as Relation).Source.EntityKey == near.Source.EntityKey + near.Destination.EntityKey)
                                                    {
                                                        near = null;
                                                        break;
                                                    }
                                                }
                                                if (near != null)
                                                {
                                                    // Then create connection
                                                    var c = new ConnectorAdorner(designer, GetConnector(DefinePosition(this, di), cE), di.GetConnector(DefinePosition(di, this), cE.RefColumn), near);

                                                    if (c != null)
                                                    {
                                                        // Forces a synchronous layout pass and marks the
                                                        // Loaded event handled once a connection has been
                                                        // built.
                                                        UpdateLayout();
                                                        e.Handled = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (cE.IsPrimaryKey)
                        {
                            // In the primary key branch, other tables' columns that reference this
                            // key are sought instead, skipping references from this key's own
                            // table.
                            if (mi.DSManager[count] != null)
                            {
                                foreach (TableEntity tE in mi.DSManager[count].Tables)
                                {
                                    foreach (ColumnEntity cCE in tE.Columns)
                                    {
                                        // if this is relation not belonging to same table this primary key is in use
                                        if (cCE.RefColumn != null && cCE.RefColumn.EntityKey == cE.EntityKey && cCE.Table.EntityKey != cE.Table.EntityKey && AdornerLayer.GetAdornerLayer(designer) != null)
                                        {
                                            // for all designer items that currently in the designer
                                            List<UIElement> elements = new List<UIElement>();
                                            foreach (object elem in designer.Children)
                                                elements.Add(elem as UIElement);
                                            foreach (UIElement elem in elements)
                                            {
                                                DesignerItem di = elem as DesignerItem;
                                                // If designer item is the one we are looking for
                                                if (di != null && ((di.Content as Controls.TableVisual).DataContext as TableEntity).Name == tE.Name)
                                                {
                                                    // Mirrors the foreign key branch with the roles
                                                    // swapped: the referencing column lives on the other
                                                    // item, so that item provides the start connector
                                                    // and this item the end.
                                                    Relation near = new Relation(cCE.RefColumn, cCE);
                                                    mi.DSManager[count].Relations.Add(near);
                                                    Relation far = new Relation(cCE, cCE.RefColumn);
                                                    mi.DSManager[count].Relations.Add(far);
                                                    foreach (Connection conne in VisualQueryBuilder.Windows.UcVisualQueryBuilder._dc.First().Children.OfType<Connection>().ToArray())
                                                    {
                                                        if ((conne.DataContext as Relation).Destination.EntityKey + (conne.DataContext as Relation).Source.EntityKey == near.Destination.EntityKey + near.Source.EntityKey || (conne.DataContext as Relation).Destination.EntityKey + (conne.DataContext as Relation).Source.EntityKey == near.Source.EntityKey + near.Destination.EntityKey)
                                                        {
                                                            near = null;
                                                            break;
                                                        }
                                                    }
                                                    if (near != null)
                                                    {
                                                        // Then create connection
                                                        var c = new ConnectorAdorner(designer, di.GetConnector(DefinePosition(di, this), cCE), GetConnector(DefinePosition(this, di), cCE.RefColumn), near);

                                                        if (c != null)
                                                        {
                                                            UpdateLayout();
                                                            e.Handled = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Unsubscribing is reached only when no early return or exception occurred, so a
                // partial run is retried on the next Loaded event; the empty catch discards any
                // exception.
                this.Loaded -= DesignerItem_Loaded;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the first registered connector whose column name, table name and quote-stripped
        /// alias equal the column's, whose orientation equals orient, and whose table plus alias
        /// names a table of the first data source; returns null if none does. For column "Id" of
        /// table "Orders" with alias "\"o\"", both sides must concatenate to "IdOrderso".
        /// </summary>
        public Connector GetConnector(ConnectorOrientation orient, ColumnEntity column)
        {
            int count = 0;
            foreach (TableEntity tableEntity in VisualQueryBuilder.Windows.GlobalAccess.MainUserInterface.DSManager[count].Tables)
            {
                // A null alias on a table or a registry entry is replaced with an empty string
                // before matching, so the Replace calls below have a value to work on.
                if (tableEntity.TableAlias == null) tableEntity.TableAlias = "";
                foreach (KeyValuePair<Connector,TableEntity> ent in VisualQueryBuilder.Windows.UcVisualQueryBuilder.ConnectorsAlias[count])
                {
                    if (ent.Value.TableAlias == null) ent.Value.TableAlias="";
                    if (column != null && ((ent.Key.DataContext as ColumnEntity).Name + (ent.Key.DataContext as ColumnEntity).Table.Name + ent.Value.TableAlias.Replace("\"", "") == column.Name + column.Table.Name + column.Table.TableAlias.Replace("\"", "")) && ent.Key.Orientation == orient && ((ent.Key.DataContext as ColumnEntity).Table.Name + ent.Value.TableAlias.Replace("\"", "") == tableEntity.Name + tableEntity.TableAlias.Replace("\"", "")))
                    {
                        return ent.Key;
                    }
                }
            }
            return null;
        }

        private ConnectorOrientation DefinePosition(DesignerItem item1, DesignerItem item2)
        {
            if (item1 != null & item2 != null)
            {
                double left1 = Canvas.GetLeft(item1);
                double left2 = Canvas.GetLeft(item2);
                // Left when item1's right edge passes item2's left edge, otherwise Right: item1 at
                // 100 and 150 wide ends at 250, so item2 at 200 gives Left and item2 at 300 gives
                // Right. If either item is null, the result is Right.
                if (left1 + item1.ActualWidth > left2)
                    return ConnectorOrientation.Left;
                else
                    return ConnectorOrientation.Right;
            }
            else
                return ConnectorOrientation.Right;
        }
    }
}
