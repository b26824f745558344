using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A child case of a normalized curve (group) case drawn as one curve on the spaghetti plot.
    /// </summary>
    public class SpaghettiProjection
    {
        public enum SpaghettiProjectionEnum
        {
            Add,
            Delete
        }

        public SpaghettiProjection(int caseId)
        {
            CaseId = caseId;
        }

        public int CaseId { get; }
    }

    /// <summary>
    /// Shared state of the spaghetti plot: the products plotted, the normalized monthly rates of
    /// every child case by product, and the cases the user selected on the plot.
    /// </summary>
    public class SpaghettiPlotViewModel
    {
        private static SpaghettiPlotViewModel _instance;

        public static SpaghettiPlotViewModel Instance => _instance ?? (_instance = new SpaghettiPlotViewModel());

        /// <summary>
        /// True while the open case is a normalized curve case, whose graphs are spaghetti plots.
        /// </summary>
        public bool UseNormalizedCurveGraphs { get; private set; }

        /// <summary>
        /// Corp product ids whose normalized values are drawn.
        /// </summary>
        public List<int> ProductsToPlot { get; } = new List<int>();

        /// <summary>
        /// Product id to (case id to monthly normalized rates).
        /// </summary>
        public Dictionary<int, SortedDictionary<int, List<double>>> ProductDataToDraw { get; } =
            new Dictionary<int, SortedDictionary<int, List<double>>>();

        public List<SpaghettiProjection> SpaghettiProjections { get; } = new List<SpaghettiProjection>();

        public ObservableCollection<int> SelectedCases { get; } = new ObservableCollection<int>();

        public void Clear()
        {
            ProductsToPlot.Clear();
            ProductDataToDraw.Clear();
            SpaghettiProjections.Clear();
            SelectedCases.Clear();
        }

        public void CaseTypeChanged(bool isNormalizedCurveCase)
        {
            UseNormalizedCurveGraphs = isNormalizedCurveCase;
        }

        /// <summary>
        /// Keeps one projection per case id.
        /// </summary>
        internal void AddProjection(int caseId)
        {
            if (!SpaghettiProjections.Any(p => p.CaseId == caseId))
            {
                SpaghettiProjections.Add(new SpaghettiProjection(caseId));
            }
        }

        /// <summary>
        /// Cases were added to (or removed from) the group economic case list: load (or drop) their
        /// normalized values for every plotted product and redraw the plot.
        /// </summary>
        public void GroupEcoCaseListChanged(List<int> caseIds, SpaghettiProjection.SpaghettiProjectionEnum change)
        {
            if (caseIds == null || caseIds.Count == 0)
            {
                return;
            }
            if (change == SpaghettiProjection.SpaghettiProjectionEnum.Delete)
            {
                foreach (SortedDictionary<int, List<double>> data in ProductDataToDraw.Values)
                {
                    caseIds.ForEach(id => data.Remove(id));
                }
                SpaghettiProjections.RemoveAll(p => caseIds.Contains(p.CaseId));
            }
            else
            {
                foreach (int productId in ProductsToPlot.ToList())
                {
                    GraphManager.GetNormalizedValues(productId, new ObservableCollection<int>(caseIds));
                }
            }
            GraphManager.RefreshSpaghettiPlot();
        }

        /// <summary>
        /// The selection in the group economic case list changed: select the same cases on every
        /// spaghetti plot.
        /// </summary>
        public void GroupEcoCaseListSelectedCasesChanged(List<int> selectedCaseIds)
        {
            selectedCaseIds = selectedCaseIds ?? new List<int>();
            List<int> changed = SelectedCases.Except(selectedCaseIds).Union(selectedCaseIds.Except(SelectedCases)).ToList();
            SelectedCases.Clear();
            selectedCaseIds.ForEach(SelectedCases.Add);
            foreach (GraphViewModel graph in GraphManager.Graphs.Where(g => g.GraphStyle == GraphStyleEnum.spaghettiPlot))
            {
                GraphProductViewModel product = graph.Products.FirstOrDefault(p => p.ProductId != 4);
                if (product == null)
                {
                    continue;
                }
                foreach (int caseId in changed)
                {
                    graph.MarkCaseSelected(product, SelectedCases.Contains(caseId), caseId);
                }
            }
        }
    }
}
