using BralaNor;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// A segment (or one deck of a type curve segment) was clicked: it becomes the selected
        /// segment.
        /// </summary>
        private void SelectSegment(GraphSegmentData segmentData, int? deckIndex)
        {
            var segment = (segmentData?.Product as ForecastProductViewModel)?.GetSegment(segmentData.SegmentIndex);
            if (segment == null)
                return;
            bool deckChanged = false;
            if (deckIndex.HasValue && segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection &&
                segment.SelectedDeckIndex != deckIndex.Value)
            {
                segment.SelectedDeckIndex = deckIndex.Value;
                deckChanged = true;
            }
            GraphManager.SelectSegment(segment, false, deckChanged);
        }

        /// <summary>
        /// Fits the product to the points gathered in cull or multi-point mode and redraws it.
        /// </summary>
        private void CallAutoFit(ForecastProductViewModel product)
        {
            ForecastProductViewModel cumXProduct = product.ProjectionBasis == ProjectionBasisEnum.CumBased
                ? product.GetMajorPhaseProduct(this)
                : null;
            string error = product.AutoFit(cumXProduct, this, GraphState == GraphStateEnum.CullDataMode,
                GraphState == GraphStateEnum.MultiPointMode);
            if (!string.IsNullOrEmpty(error))
            {
                DialogService.Instance.ShowMessage(error, "Autofit");
                return;
            }
            GraphManager.IsDirty = true;
            GraphManager.RedrawProjections(false, product.ProductId);
        }
    }
}
