using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        /// <summary>
        /// Registers the product of every spaghetti plot graph of the case (its RCXProd) as a
        /// product to plot.
        /// </summary>
        private static void LoadSpaghettiProductsToPlot()
        {
            foreach (GraphStruc gs in CurrentCaseData.Graphs)
            {
                if ((GraphStyleEnum)gs.GraphStyle != GraphStyleEnum.spaghettiPlot || gs.RCXProd <= 0)
                {
                    continue;
                }
                if (!SpaghettiPlotViewModel.Instance.ProductsToPlot.Contains(gs.RCXProd))
                {
                    SpaghettiPlotViewModel.Instance.ProductsToPlot.Add(gs.RCXProd);
                }
            }
        }

        /// <summary>
        /// Reads the normalized values of all child cases for every product to plot. With
        /// clearData the values and projections read before are dropped first.
        /// </summary>
        private static void LoadSpaghettiData(bool clearData)
        {
            if (clearData)
            {
                SpaghettiPlotViewModel.Instance.ProductDataToDraw.Clear();
                SpaghettiPlotViewModel.Instance.SpaghettiProjections.Clear();
            }
            foreach (int productId in SpaghettiPlotViewModel.Instance.ProductsToPlot.ToList())
            {
                // -1 asks the engine for every child case of the group case.
                GetNormalizedValues(productId, new ObservableCollection<int>() { -1 });
            }
        }

        /// <summary>
        /// Reads the normalized monthly values of the given child cases (-1: all) for one product
        /// from the eco engine and stores them by case for drawing.
        /// </summary>
        internal static void GetNormalizedValues(int productId, ObservableCollection<int> childCaseIds)
        {
            if (!CaseEco.Instance.GetNormalizedValues(CurrentCaseData.CaseId, productId, childCaseIds,
                out SortedDictionary<int, List<double>> values))
            {
                LogCl.Instance.GraphLogError($"GetNormalizedValues failed. EcoEngine error: {CaseEco.Instance.LastError}", false);
                return;
            }
            if (!SpaghettiPlotViewModel.Instance.ProductDataToDraw.TryGetValue(productId, out SortedDictionary<int, List<double>> data))
            {
                data = new SortedDictionary<int, List<double>>();
                SpaghettiPlotViewModel.Instance.ProductDataToDraw.Add(productId, data);
            }
            foreach (KeyValuePair<int, List<double>> caseValues in values)
            {
                data[caseValues.Key] = caseValues.Value;
                SpaghettiPlotViewModel.Instance.AddProjection(caseValues.Key);
            }
        }

        /// <summary>
        /// Redraws the projections, and with them the spaghetti curves, of every spaghetti plot.
        /// </summary>
        internal static void RefreshSpaghettiPlot()
        {
            foreach (GraphViewModel graph in Graphs.Where(g => g.GraphStyle == GraphStyleEnum.spaghettiPlot).ToList())
            {
                RedrawGraphProducts(graph);
            }
        }
    }
}
