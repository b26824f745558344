using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        /// <summary>
        /// Gets or sets whether the graph is switching mode (handlers skip redraw work meanwhile).
        /// </summary>
        public static bool ChangingGraphMode { get; set; }

        /// <summary>
        /// Gets or sets whether an axis is being dragged.
        /// </summary>
        public static bool DraggingAxis { get; set; }

        /// <summary>
        /// Gets or sets the autofit mode the next fit of a new segment uses.
        /// </summary>
        public static AutoFitModeEnum ForceAutoFitMode { get; set; }

        /// <summary>
        /// Set when the case's begin-normalization, normalized-on or gather-until setting changed
        /// (normalized curve cases), so the normalized data is read again.
        /// </summary>
        public static bool BeginNormalizationChanged { get; set; }

        public static bool NormalizedOnChanged { get; set; }

        public static bool GatherUntilChanged { get; set; }

        /// <summary>
        /// The case type decides the products and group handling of every graph, so all graphs
        /// are rebuilt with their product definitions read again.
        /// </summary>
        private static bool OnCaseTypeChanged(object sender, PRIVARA.EventManager.PhdEventArgs<int> ea)
        {
            RebuildAllGraphs(true);
            return true;
        }

        public static void LogError(Exception ex)
        {
            LogCl.Instance.GraphLogError(ex);
        }

        public static void LogError(string message)
        {
            LogCl.Instance.GraphLogError(message);
        }

        /// <summary>
        /// Logs an error the graph cannot go on from and shows it to the user.
        /// </summary>
        public static void ShowFatalError(string message)
        {
            SetWaitCursor(false);
            LogCl.Instance.GraphLogError(message, false);
            DialogService.Instance.Error(message, "Graph Error");
        }

        /// <summary>
        /// Shows or clears the wait cursor; as a transaction the cursor stays until the
        /// transaction ends, whatever other calls set meanwhile.
        /// </summary>
        public static void SetWaitCursor(bool wait, bool transaction = false)
        {
            if (transaction)
            {
                if (wait)
                    MouseManager.StartTransaction();
                else
                    MouseManager.EndTransaction();
            }
            else
            {
                MouseManager.SetCursor(wait);
            }
        }

        /// <summary>
        /// Selects the first graph left open; with none left the active graph is cleared.
        /// </summary>
        public static void OnGraphSelected()
        {
            GraphViewModel next = Graphs?.FirstOrDefault();
            if (next == null)
            {
                ActiveGraph = null;
                return;
            }

            OnGraphSelected(next);
        }

        /// <summary>
        /// The reference line of the given type drawn on graphs of the given x-axis style.
        /// </summary>
        public static ReferenceLine GetReferenceLine(RTXAxisStyleEnum xAxisStyle, ReferenceLineType lineType)
        {
            return GraphReferenceLines?.FirstOrDefault(r => r.XAxisType == xAxisStyle && r.LineType == lineType);
        }

        /// <summary>
        /// The formula the economics engine holds for the product, empty when it has none.
        /// </summary>
        public static string GetFormulaString(ForecastProductViewModel product)
        {
            if (product == null)
                return string.Empty;

            return CaseEcoInstance.GetFormula(product.CaseId, product.ScenarioId, product.ProductId, out string formula) && formula != null
                ? formula
                : string.Empty;
        }

        /// <summary>
        /// Shows a new graph name on the graph's tab.
        /// </summary>
        public static void ChangeGraphPaneHeader(GraphViewModel graph, string label)
        {
            if (graph?.WindowContentPane != null)
            {
                graph.WindowContentPane.Header = label;
            }
        }

        /// <summary>
        /// Opens the graph properties dialog on the given tab; <paramref name="loaded"/> runs once
        /// its window has loaded.
        /// </summary>
        public static void OpenGraphPropertiesDialog(GraphPropertiesViewModelId initialTab, System.Windows.RoutedEventHandler loaded = null)
        {
            var view = new UcGraphProperties(initialTab);
            DialogService.Instance.Show(view, PRIVARA.Resources.Properties.UIResources.GraphProperties, loaded, view.OnGraphPropertiesClosing);
        }

        /// <summary>
        /// Opens the dialog that renames and deletes models (graph templates).
        /// </summary>
        public static void OpenManageModelsDialog()
        {
            DialogService.Instance.Show(new UcManageModels(), PRIVARA.Resources.Properties.UIResources.GraphManageModelsDialogTitle);
            RefreshActiveGraph();
        }
    }
}
