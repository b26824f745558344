using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// A graph slot in the graphs list; Model holds its GraphStruc, or nothing when the slot is empty.
    /// </summary>
    public class GraphnodeViewModel : TreenodeViewModel
    {
        private bool _showGraphType;

        public GraphnodeViewModel()
        {
            EditGraphNameCommand = new DelegateCommand(() => (Application.Current?.MainWindow as IGraphLoader)?.EditGraphName(Model));
        }

        public override bool IsInFavList
        {
            get { return IsFav; }
            set { IsFav = value; }
        }

        /// <summary>A slot that holds no graph.</summary>
        public bool IsEmptySlot => !(Model is GraphStruc);

        public bool ShowGraphType
        {
            get { return _showGraphType; }
            set
            {
                _showGraphType = value;
                OnPropertyChanged("ShowGraphType");
            }
        }

        public ICommand EditGraphNameCommand { get; }

        /// <summary>Moves this graph to the place of the target graph in its list.</summary>
        public void MoveToTarget(GraphnodeViewModel target)
        {
            var list = Parent?.Children;
            if (list == null || target == null || target == this || !list.Contains(target))
                return;

            list.Move(list.IndexOf(this), list.IndexOf(target));
            SaveGraphOrder();
        }

        /// <summary>Moves this graph to the end of its list.</summary>
        public void MoveToEnd()
        {
            var list = Parent?.Children;
            if (list == null || !list.Contains(this))
                return;

            list.Move(list.IndexOf(this), list.Count - 1);
            SaveGraphOrder();
        }

        /// <summary>Numbers the graphs of the list in their shown order and saves those whose order changed.</summary>
        private void SaveGraphOrder()
        {
            var order = 0;
            foreach (var node in Parent.Children.OfType<GraphnodeViewModel>().Where(n => !n.IsEmptySlot))
            {
                var graph = (GraphStruc)node.Model;
                if (graph.GraphOrder != order)
                {
                    graph.GraphOrder = order;
                    graph.Status = RecordStatus.Change;
                    node.Model = GraphClass.GraphClassInstance.setById(graph);
                }
                order++;
            }
        }
    }
}
