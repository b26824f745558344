using System;
using BralaNor;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// The walk point is pressed or dragged: moves it to the date under the mouse (on a rate-cum
        /// graph the date at which the major phase reaches the cum under the mouse).
        /// </summary>
        private void OnWalkPointInteraction(FlexChartControl.MouseAction action, GraphProductViewModel product)
        {
            if (WalkData == null)
                return;
            double x = action.DataPt.X;
            DateTime walkDate = CurrentUser.DefaultDate;
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                var majorPhase = MajorPhaseProduct;
                if (majorPhase == null ||
                    !ProductsUtil.GetDateAtCumParametric(majorPhase, x * Math.Pow(1000d, GraphXUnits), majorPhase.ProjHasPrecedence, ref walkDate))
                    return;
            }
            else
            {
                if (!GraphData.GetGraphStartDate(out DateTime startDate))
                    return;
                walkDate = RTXPosToDate(x, startDate, GraphData.RtAxisStyle, IsXAxisLinear());
            }
            if (!GraphUtil.DateIsValid(walkDate))
                return;
            // On the active graph the walk tick is redrawn too, which also moves the walk point.
            if (this == GraphManager.ActiveGraph)
                GraphManager.DrawActiveWalkPoint(walkDate);
            else
                WalkData.WalkPoint(walkDate, -1, (product as ForecastProductViewModel) ?? SelectedProduct);
        }
    }
}
