using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VisualQueryBuilder.DesignerItems
{
    /// <summary>
    /// Line on the designer canvas joining two column connectors; its DataContext is the Relation
    /// it shows. It is redrawn whenever either connector moves.
    /// </summary>
    public class Connection : Control
    {
        public Connection(Connector source, Connector sink)
        {
            Source = source;
            Sink = sink;
            source.Connections.Add(this);
            sink.Connections.Add(this);
            source.PropertyChanged += Connector_PropertyChanged;
            sink.PropertyChanged += Connector_PropertyChanged;
        }

        public Connector Source { get; }

        public Connector Sink { get; }

        private void Connector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
                InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawLine(new Pen(Brushes.Gray, 1), Source.Position, Sink.Position);
        }
    }
}
