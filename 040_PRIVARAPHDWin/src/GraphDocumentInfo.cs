using PRIVARA.Common;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Describes a graph document of a view. A graph pane's ControlId is the graph's order.
    /// </summary>
    public class GraphDocumentInfo : IDocumentViewInfo
    {
        public GraphDocumentInfo(int graphOrder) : this(0, graphOrder, null)
        {
        }

        public GraphDocumentInfo(int graphId, int graphOrder, string label)
        {
            GraphId = graphId;
            ControlId = graphOrder;
            Label = label;
        }

        public int GraphId { get; }
        public int ControlId { get; }
        public FormTypeEnum FormType => FormTypeEnum.Graph;
        public string Label { get; }
        public string Description => Label;
        public string FormXaml => null;
    }
}
