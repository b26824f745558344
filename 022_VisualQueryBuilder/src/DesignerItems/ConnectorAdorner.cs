using System.Windows.Controls;
using System.Windows.Documents;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.DesignerItems
{
    /// <summary>
    /// Joins two connectors of the designer: the new Connection, showing the relation, is put on
    /// the canvas below the table items.
    /// </summary>
    public class ConnectorAdorner : Adorner
    {
        public ConnectorAdorner(DesignerCanvas designer, Connector sourceConnector, Connector sinkConnector, Relation relation)
            : base(designer)
        {
            Connection = new Connection(sourceConnector, sinkConnector) { DataContext = relation };
            Panel.SetZIndex(Connection, -1);
            designer.Children.Add(Connection);
        }

        public Connection Connection { get; }
    }
}
