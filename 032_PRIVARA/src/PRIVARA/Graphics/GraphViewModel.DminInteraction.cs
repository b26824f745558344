using System;
using BralaNor;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// The minimum decline marker of the selected Arps segment is dragged: the minimum decline
        /// becomes the hyperbolic decline reached at the date under the mouse, so the switch to
        /// exponential decline happens there.
        /// </summary>
        private void OnDminInteraction(FlexChartControl.MouseAction action, GraphProductViewModel product)
        {
            SegmentViewModel segment = SelectedSegment;
            // A mouse-down only starts the drag, so the minimum decline changes on drags and on
            // the release. Only Arps segments carry a minimum decline here.
            if (segment == null || MoveProjections == null || segment.SegmentType != Projection_TypesEnum.Proj_ARPS ||
                action.MousePosition == FlexChartControl.MouseActionPosition.DminMouseDown)
                return;
            double? x = action.XAxisDoubleToData(action.X);
            if (!x.HasValue)
                return;
            DateTime date = CurrentUser.DefaultDate;
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                var forecast = segment.ForecastProduct;
                // The cumulative axis is scaled by 1000 to the power GraphXUnits. With GraphXUnits
                // 2, an x of 3 becomes 3,000,000.
                if (forecast == null ||
                    !ProductsUtil.GetDateAtCumParametric(forecast, x.Value * Math.Pow(1000d, GraphXUnits), forecast.ProjHasPrecedence, ref date))
                    return;
            }
            else
            {
                if (!GraphData.GetGraphStartDate(out DateTime startDate))
                    return;
                date = RTXPosToDate(x.Value, startDate, GraphData.RtAxisStyle, IsXAxisLinear());
            }
            // The date must lie strictly inside the segment. At either end no decline is set.
            if (date <= segment.SegmentDate || date >= segment.SegmentEnd)
                return;
            double rate = 0;
            double decline = 0;
            // The rate is taken at the date, then the decline at that rate. If either step fails,
            // the minimum decline stays as it was.
            if (!ParametricFunctions.GetArpsQt(date, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, 0, ref rate) ||
                !ParametricFunctions.GetArpsIDecl(rate, segment.Decline, segment.BegQ, segment.BFactor, ref decline))
                return;
            segment.MinDecline = decline;
            // The flag is true only on the release, which ends the drag.
            MoveProjections.UpdateGraphAfterSegmentChange(segment, action.MousePosition == FlexChartControl.MouseActionPosition.DminMouseUp);
        }
    }
}
