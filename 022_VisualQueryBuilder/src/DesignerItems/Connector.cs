/*
 * Connector is a column's attachment point for relation lines. Each one registers itself, with the
 * table name and alias currently set on the main interface, in the shared registries at index 0
 * when it is built, and removes itself again when unloaded. On every layout pass it stores its
 * centre in designer-canvas coordinates as Position and raises a change notification.
 * ParentDesignerItem finds the owning table item lazily by matching that registered name and alias
 * against each canvas item's title, and GetInfo packs the parent's geometry with Position and
 * Orientation for whatever draws the line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VisualQueryBuilder.Entities;
using System.Xml.Linq;

namespace VisualQueryBuilder.DesignerItems
{
	/// <summary>
	/// Connector is the actual drag source and drop target of a drag operation.
	/// The user has to drag one connector to another to establish a connection.
	/// </summary>
	public class Connector : Control, INotifyPropertyChanged
	{
		public Connector()
		{            
            // The main interface's current connector table name and alias must be set before a
            // connector is built, because they are read only here and stored with this connector.
            var mi = VisualQueryBuilder.Windows.GlobalAccess.MainUserInterface;
            int count = 0;
            // Both registries are used at index 0 here, in the unload handler, in
            // ParentDesignerItem and in DesignerItem.GetConnector, so they stay in step.
            VisualQueryBuilder.Windows.UcVisualQueryBuilder.Connectors[count].Add(this);
            TableEntity tableEntity = new TableEntity();
            tableEntity.Name = mi.CurrentConnectorTableName;
            tableEntity.TableAlias = mi.CurrentConnectorAlias;
            // The table entity pairs this connector with a table name and alias;
            // DesignerItem.GetConnector and ParentDesignerItem match on it later.
            VisualQueryBuilder.Windows.UcVisualQueryBuilder.ConnectorsAlias[count].Add(this, tableEntity);
            LayoutUpdated += Connector_LayoutUpdated;
            Unloaded += Connector_Unloaded;
            Loaded += Connector_Loaded;
        }

		#region Public Members

		public ConnectorOrientation Orientation { get; set; }

		private Point position;
		public Point Position
		{
			get { return position; }
			set
			{
				// Notifies only on a real change, since the layout handler assigns Position on
				// every layout pass.
				if (position != value)
				{
					position = value;
					this.OnPropertyChanged("Position");
				}
			}
		}

		private DesignerItem parentDesignerItem;
		public DesignerItem ParentDesignerItem
		{
			get
			{
                // Scans the first canvas's children for the item whose title, with parentheses
                // removed, names this connector's table. The result is cached once found; while
                // nothing matches, the getter returns null and scans again on the next call.
                int count = 0;
                if (parentDesignerItem == null)
				{
					foreach (object elem in VisualQueryBuilder.Windows.UcVisualQueryBuilder._dc.First().Children)
					{
						DesignerItem di = elem as DesignerItem;
                        foreach (KeyValuePair<Connector,TableEntity> ent in VisualQueryBuilder.Windows.UcVisualQueryBuilder.ConnectorsAlias[count])
                        {
                            if (ent.Key == this)
                            {
                                if (!string.IsNullOrEmpty(ent.Value.TableAlias))
                                {
                                    // With an alias, the title must read name and alias separated
                                    // by one space, with quotes stripped from the alias: a title
                                    // "(Orders o)" becomes "Orders o" and matches Name "Orders"
                                    // with TableAlias "\"o\"".
                                    if (di != null && ((di.Content as Controls.TableVisual).TableName.Text.Replace("(", "").Replace(")", "") == ent.Value.Name.Trim() + " " + ent.Value.TableAlias.Replace("\"","")))
                                    {
                                        parentDesignerItem = di;
                                    }
                                }
                                else
                                {
                                    // Without an alias, the title is compared with the table name
                                    // of the column bound as this connector's DataContext.
                                    if(di != null && (di.Content as Controls.TableVisual).TableName.Text.Replace("(", "").Replace(")", "") == (ent.Key.DataContext as ColumnEntity).Table.Name)
                                        parentDesignerItem = di;
                                }
                            }
                            
                        }
					}
				}
				return parentDesignerItem;
			}
		}

		private List<Connection> connections;
		public List<Connection> Connections
		{
			get
			{
				if (connections == null)
					connections = new List<Connection>();
				return connections;
			}
		}

		#endregion // Public Members        

		#region Private Methods

		private void Connector_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

		/// <summary>
		/// Undoes the constructor's registration, but only while the main interface still exists.
		/// </summary>
		private void Connector_Unloaded(object sender, RoutedEventArgs e)
		{
			// remove connector from DesignerCanvas.Connectors
			if (VisualQueryBuilder.Windows.GlobalAccess.MainUserInterface != null)
			{
                int count = 0;
                VisualQueryBuilder.Windows.UcVisualQueryBuilder.Connectors[count].Remove(this);
                VisualQueryBuilder.Windows.UcVisualQueryBuilder.ConnectorsAlias[count].Remove(this);
			}
		}

		private void Connector_LayoutUpdated(object sender, EventArgs e)
		{
			// Position is the centre from Width and Height, mapped into the canvas's coordinates;
			// outside a designer canvas it is left unchanged.
			DesignerCanvas designerCanvas = GetDesignerCanvas(this);
			if (designerCanvas != null)
				Position = TransformToAncestor(designerCanvas).Transform(new Point(Width / 2, Height / 2));
		}

		internal ConnectorInfo GetInfo()
		{
			ConnectorInfo info = new ConnectorInfo();
			try
			{
				// If anything here fails, for example no parent item was found, the error is
				// reported as a message and the partly filled info is still returned.
				info.DesignerItemLeft = Canvas.GetLeft(ParentDesignerItem);
				info.DesignerItemTop = Canvas.GetTop(ParentDesignerItem);
				info.DesignerItemSize = new Size(ParentDesignerItem.ActualWidth, ParentDesignerItem.ActualHeight);
				info.Orientation = Orientation;
				info.Position = Position;            
            }
            catch (Exception e)
            {
                VisualQueryBuilder.Managers.MessagesManager.Create(Enums.MessageType.Error, "Reference: GetInfo()\n" + e.Message, string.Empty);
            }
            return info;
		}

		/// <summary>
		/// Get the DesignerCanvas visual parent of an elment
		/// </summary>        
		private DesignerCanvas GetDesignerCanvas(DependencyObject element)
		{
			// Walks up the visual tree and returns null when no DesignerCanvas ancestor exists.
			while (element != null && !(element is DesignerCanvas))
				element = VisualTreeHelper.GetParent(element);
			return element as DesignerCanvas;
		}

		#endregion // Private Methods

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Copying the handler first keeps an unsubscribe between the check and the call from
			// causing a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		#endregion // INotifyPropertyChanged Members
	}

	/// <summary>
	/// Value snapshot of the parent item's left, top and size plus the connector's position and
	/// orientation, as produced by GetInfo.
	/// </summary>
	internal struct ConnectorInfo
	{
		public double DesignerItemLeft { get; set; }
		public double DesignerItemTop { get; set; }
		public Size DesignerItemSize { get; set; }
		public Point Position { get; set; }
		public ConnectorOrientation Orientation { get; set; }
	}
}
