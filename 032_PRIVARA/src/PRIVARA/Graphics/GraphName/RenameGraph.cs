using System;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.Graphics.GraphName;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        private static void OnEditGraphName(Tuple<int, string> graph)
        {
            if (graph != null)
            {
                EditGraphName(graph.Item1, graph.Item2);
            }
        }

        /// <summary>
        /// Asks for a new name for the graph; a changed, non-blank name is saved with the graph and
        /// shown on its pane.
        /// </summary>
        public static void EditGraphName(int graphId, string label)
        {
            GraphViewModel graph = Graphs.FirstOrDefault(g => g.GraphId == graphId);
            if (graph == null)
            {
                return;
            }
            var view = new UcRenameGraph();
            var model = new RenameGraphModel(label?.Trim() ?? string.Empty, view);
            view.DataContext = model;
            DialogService.Instance.Show(view, UIResources.RenameGraphTitle);
            string newName = model.GraphName?.Trim();
            if (!model.Accepted || string.IsNullOrEmpty(newName) || newName == graph.Label)
            {
                return;
            }
            graph.GraphData.Label = newName;
            graph.GraphData.SaveGraphDefinitionData(true);
            ChangeGraphPaneHeader(graph, newName);
            graph.UpdateTitles();
        }

        /// <summary>
        /// Data of the rename graph dialog.
        /// </summary>
        private class RenameGraphModel
        {
            public RenameGraphModel(string graphName, UcRenameGraph view)
            {
                GraphName = graphName;
                OkCommand = new DelegateCommand(() => { Accepted = true; DialogService.Instance.CloseDialogView(view); },
                    () => !string.IsNullOrWhiteSpace(GraphName));
                CancelCommand = new DelegateCommand(() => DialogService.Instance.CloseDialogView(view));
            }

            public string GraphName { get; set; }

            public bool Accepted { get; private set; }

            public DelegateCommand OkCommand { get; }

            public DelegateCommand CancelCommand { get; }
        }
    }
}
