using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        /// <summary>
        /// Autofits the forecast editor's selected product on the active graph in the given mode,
        /// using the culled or multi-point data when that mode is on; forceQi keeps the selected
        /// segment's starting rate. A fit error is shown to the user.
        /// </summary>
        public static void AutoFit(AutoFitModeEnum mode)
        {
            GraphViewModel graph = ActiveGraph;
            ForecastProductViewModel product = Editor.SelectedProduct;
            if (graph == null || product == null)
            {
                return;
            }

            ForecastProductViewModel cumXProduct = product.ProjectionBasis == ProjectionBasisEnum.CumBased
                ? product.GetMajorPhaseProduct(graph)
                : null;
            double forceQi = mode == AutoFitModeEnum.forceQi && Editor.SelectedSegment != null ? Editor.SelectedSegment.BegQ : 0;

            string error = product.AutoFit(cumXProduct, graph, Editor.IsCullDataMode, Editor.IsMultiPointMode,
                forceQi: forceQi,
                forceExp: mode == AutoFitModeEnum.forceExp,
                useLinCum: mode == AutoFitModeEnum.LinCum,
                useLogCum: mode == AutoFitModeEnum.LogCum,
                useSEDM: mode == AutoFitModeEnum.SEDM,
                useLinTime: mode == AutoFitModeEnum.LinTime);

            SetWaitCursor(false);

            if (!string.IsNullOrEmpty(error))
            {
                DialogService.Instance.ShowMessage(error, "Autofit");
                return;
            }

            IsDirty = true;
            RedrawProjections(false, product.ProductId);
        }
    }
}
