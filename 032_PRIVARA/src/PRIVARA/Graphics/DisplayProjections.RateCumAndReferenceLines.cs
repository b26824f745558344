using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {
        private bool CalculateCumShift(GraphProductViewModel product, int segNdx, ref List<double> XValues, ref List<double> YValues)
        {
            // Empty input has nothing to shift; this counts as success, not failure.
            if (XValues.Count == 0 || YValues.Count == 0)
                return true;

            int xAxisUnits = _graph.GetXAxisRCUnits(_graph.GraphData.RCXMax);
            // When diff falls strictly inside the X range and is not already a point, a point is
            // inserted at diff. That way the curve begins exactly at the shift origin instead of
            // jumping to the next sample after the shift.
            if ((!XValues.Contains(diff) && (diff > XValues.Min() && (XValues.Max() - diff) > 0)))
            {
                for (int i = 0; i < XValues.Count; i++)
                {
                    if (XValues[i] > diff)
                    {
                        DateTime dateVal = CurrentUser.DefaultDate;
                        // Turns the axis-scaled cum back into raw units. For example, with
                        // xAxisUnits 1, a diff of 2.5 becomes 2500.
                        double Cum = diff * Math.Pow(1000, xAxisUnits);
                        // Fails when no date is found or the lookup returns the default date.
                        // Either result means the cum lies outside the case's schedule, so no rate
                        // can be placed there.
                        if (!CaseEco.Instance.GetDateAtCum(product.CaseId, product.ScenarioId, 0,
                                _graph.MajorPhaseProductId, Cum, Precedence.Case, out dateVal) || (dateVal == CurrentUser.DefaultDate))
                        {
                            PRIVARA.Constants.LogCl.Instance.GraphLogError("DisplayProjections.DrawRCSegment Error finding date for 'diff' cum value.", true);
                            return false;
                        }
                        double yval = 0;
                        GetProjectionRateRC(CaseEco.Instance, dateVal, product.MinProjectionDate,
                            product.MaxProjectionDate, diff, false, segNdx, product, ref yval);
                        double graph_YValue = _graph.MonthlyRateToYPos(yval, product, true, ProdRoleEnum.projection);
                        // Insert before index i, so X stays in ascending order and Y stays aligned
                        // with X.
                        YValues.Insert(i, graph_YValue);
                        XValues.Insert(i, diff);
                        break;
                    }
                }
            }
            // Every point moves left by diff. Points that were before diff are clamped to 0 rather
            // than going negative, which is why there can be several zero points to remove below.
            for (int i = 0; i < XValues.Count; i++)
            {
                XValues[i] -= diff;
                if (XValues[i] < 0)
                    XValues[i] = 0;
            }

            // Removes all but the last zero-X point so the shifted curve starts at one point on
            // the Y axis. For example, X = [0, 0, 0, 5] has three zeros, so the loop removes
            // indices 1 and 0 and leaves [0, 5]. The matching Y entries are removed with them.
            for (int i = XValues.Count(x => x.NumberEqualsZero()) - 2; i >= 0; i--)
            {
                YValues.RemoveAt(i);
                XValues.RemoveAt(i);
            }
            return true;
        }

        public bool NextPlotDateRC(GraphProductViewModel product, ref double plotCum, double startPlotCum,
            double endPlotCum, ref bool last_Point, int segNdx, ref bool penUpNeededBeforeNextPlot, int numberOfPoints)
        {
            // The step is 1/1000 of the end cum but never smaller than _monthlyIncrement. For
            // example, an end cum of 500000 gives 500, unless _monthlyIncrement is larger.
            double increment = endPlotCum / 1000.0;

            if (increment < _monthlyIncrement)
                increment = _monthlyIncrement;

            bool penUpAtNextPoint = false;
            penUpNeededBeforeNextPlot = false;

            // Already at or past the end; the caller stops after this point.
            if (plotCum >= endPlotCum)
            {
                last_Point = true;
                return false;
            }

            // A linear segment is a straight line, so only its end point (or history edges) is
            // needed rather than stepping.
            if (isLinear(product, segNdx) && !product.NeedsSurrogate)
            {
                if (checkProjOverHist)
                {
                    // Jumps the pen over the history span from SOPCum to EOPCum, lifting it so no
                    // line is drawn across history.
                    if (plotCum < product.SOPCum)
                        plotCum = product.SOPCum;

                    if (plotCum >= product.SOPCum && plotCum < product.EOPCum)
                    {
                        penUpAtNextPoint = true;
                        plotCum = product.EOPCum;
                    }

                    if (plotCum >= product.EOPCum)
                        plotCum = endPlotCum;
                }
                else
                {
                    // With a single point requested, the midpoint is used; otherwise one step
                    // reaches the end.
                    if (numberOfPoints == 1)
                        plotCum = (plotCum + endPlotCum) / 2;
                    else
                        plotCum = endPlotCum;
                }
            }
            else if (product.NeedsSurrogate)
            {
                double nextPlot = plotCum + increment;

                // Don't cross zero. Log axes cannot calculate zero values. Fortran
                // trapped this by setting the number to 10E-10.
                if (_graph.IsXAxisLog() && startPlotCum <= 0.0)
                    startPlotCum = 0.0000000001;

                double xAxisMaxCum = _graph.RCXPosToXCum(_graph.ChartXAxisMax);
                double xAxisMinCum = _graph.RCXPosToXCum(_graph.ChartXAxisMin);
                double xAxisMidCum = xAxisMinCum > startPlotCum ? xAxisMinCum : startPlotCum;

                // Middle of the visible axis: arithmetic on a linear axis, geometric on a log
                // axis. For example, 100 and 10000 give 1000 on a log axis.
                double chartMid = (_graph.IsXAxisLinear())
                    ? (xAxisMidCum + xAxisMaxCum) / 2
                    : Math.Sqrt(xAxisMidCum * xAxisMaxCum);

                // lastPlotCum is -1 when no detour is pending. After a forced stop at the axis
                // minimum or the midpoint, stepping resumes from the cum before the detour, and
                // the sentinel is reset.
                if (plotCum == chartMid && lastPlotCum > 0.0 || plotCum == xAxisMinCum && lastPlotCum > 0.0)
                {
                    plotCum = lastPlotCum + increment;
                    lastPlotCum = -1;
                }
                else if (plotCum < xAxisMinCum && nextPlot > xAxisMinCum && lastPlotCum == -1)
                {
                    lastPlotCum = plotCum;
                    plotCum = xAxisMinCum;
                }
                else if (plotCum < chartMid && nextPlot > chartMid && lastPlotCum == -1)
                {
                    lastPlotCum = plotCum;
                    plotCum = chartMid;
                }
                else if (plotCum < xAxisMaxCum && nextPlot > xAxisMaxCum)
                {
                    plotCum = xAxisMaxCum;
                }
                else
                {
                    plotCum = plotCum + increment;
                }
            }
            else
            {
                plotCum = plotCum + increment;
            }

            // The history checks run after every step, so a step can never land inside the history
            // span.
            CheckProjOverHistAndForceHistCum(product, ref plotCum, ref penUpAtNextPoint);

            // The final point is clamped to the end cum and flagged as the last one.
            if (plotCum >= endPlotCum)
            {
                plotCum = endPlotCum;
                last_Point = true;
            }
            else
                last_Point = false;
            if (penUpAtNextPoint)
                penUpNeededBeforeNextPlot = true;

            return true;
        }

        // check for crossing the history, and for moving to history with the forecast
        public void CheckProjOverHistAndForceHistCum(GraphProductViewModel product, ref double plotCum, ref bool penUpNeeded)
        {
            var majorPhaseProduct = _graph.MajorPhaseProduct as GraphProductViewModel;
            if (majorPhaseProduct == null)
                return;

            // check for crossing the history (whether to draw or not that section of the projection)
            if (checkProjOverHist)
            {
                // A point inside history jumps to its end and lifts the pen, so the projection is
                // not drawn over history.
                if (plotCum >= product.SOPCum && plotCum < product.EOPCum)
                {
                    penUpNeeded = true;
                    plotCum = product.EOPCum;
                }
            }

            // force to history if necessary
            if (checkForceHistCum && plotCum < majorPhaseProduct.EOPCum)
                plotCum = majorPhaseProduct.EOPCum;
        }

        public bool isLinear(GraphProductViewModel product, int segNdx)
        {
            var majPhaseProd = _graph.MajorPhaseProduct;
            if (majPhaseProd == null)
                LogCl.Instance.GraphLogError("RCProjectionInfoClass.isLinear No major phase product found", true);

            // When shortcuts are not allowed, the segment is always stepped point by point, even
            // if it would plot as a straight line.
            if (!_graph.NormalizeRateHelper.AllowProjectionDrawingShortcuts(product))
                return false;
            return _graph.IsLinearRC(product, product.Segments[segNdx], majPhaseProd);
        }

        public bool SetStartPlotCumEndPlotCum(GraphProductViewModel product, int segNdx, ref double startPlotCum, ref double endPlotCum, ref DateTime startSegDate, ref DateTime endSegDate)
        {
            var cumXGraphProduct = _graph.CumXGraphProduct;
            var majPhaseProduct = _graph.MajorPhaseProduct;

            startPlotCum = -1;
            endPlotCum = -1;

            // An out-of-range index leaves both cums at -1 and returns false.
            if (segNdx < 0 || segNdx >= product.Segments.Count)
                return false;

            DateTime startDate = product.MinProjectionDate;
            DateTime endDate = product.MaxProjectionDate;

            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.CumBased:
                {
                    if (cumXGraphProduct == null)
                        return false;

                    ProductsUtil.GetDateAtCumParametric(cumXGraphProduct, product.Segments[segNdx].BegCum, true, ref startDate);
                    double eCum = product.Segments[segNdx].EndCum;
                    // An EndCum of -1 marks an open-ended segment, so it runs to the original
                    // ultimate and the projection's last date.
                    if (eCum == -1)
                    {
                        eCum = cumXGraphProduct.OrigUlt;
                        endDate = cumXGraphProduct.MaxProjectionDate;
                    }
                    else
                        ProductsUtil.GetDateAtCumParametric(cumXGraphProduct, eCum - 1, true, ref endDate);
                    break;
                }
                case ProjectionBasisEnum.TimeBased:
                    startDate = product.Segments[segNdx].SegmentDate;
                    endDate = product.Segments[segNdx].SegmentEnd;
                    break;
                case ProjectionBasisEnum.Formula:
                    startDate = product.MinProjectionDate;
                    endDate = product.MaxProjectionDate;
                    break;
                default:
                    return false;
            }
            startSegDate = startDate;
            endSegDate = endDate;

            if (product.ProductDataType == GraphProdTypeEnum.MonthlySched)
            {
                // For segment-type products without precedence, plotting starts after history when
                // history overlaps the projection.
                if (!product.ProjHasPrecedence && product.MaxHistoryDate > product.MinProjectionDate)
                    startDate = product.MaxHistoryDate;
            }

            if (majPhaseProduct == null || cumXGraphProduct == null)
                return false;

            // When the X axis is the major phase's own cum, the segment's cums are used directly
            // with no date lookup.
            if (product.ProductDataType != GraphProdTypeEnum.MonthlySched && product.ProjectionBasis == ProjectionBasisEnum.CumBased && cumXGraphProduct.ProductId == majPhaseProduct.ProductId)
            {
                startPlotCum = product.Segments[segNdx].BegCum;
                endPlotCum = product.Segments[segNdx].EndCum;
                if (endPlotCum == -1)
                    endPlotCum = cumXGraphProduct.OrigUlt;
            }
            else
            {
                if (majPhaseProduct == null)
                    return false;

                // get startCum and endCum
                bool hasPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(product, cumXGraphProduct);
                bool retval = ProductsUtil.GetCumVDateParametric(majPhaseProduct, SpecialDatesEnum.SpecifiedDate, startDate, hasPrecedence, ref startPlotCum);
                if (!retval)
                    return false;

                retval = ProductsUtil.GetCumVDateParametric(majPhaseProduct, SpecialDatesEnum.SpecifiedDate, endDate, hasPrecedence, ref endPlotCum);
                if (!retval)
                    return false;

                var startCum = 0.0;
                var endCum = 0.0;
                CaseEco.Instance.GetCumVDate(majPhaseProduct.CaseId, majPhaseProduct.ScenarioId, 0, majPhaseProduct.ProductId, startDate, Precedence.Case, out startCum);
                CaseEco.Instance.GetCumVDate(majPhaseProduct.CaseId, majPhaseProduct.ScenarioId, 0, majPhaseProduct.ProductId, endDate, Precedence.Case, out endCum);
            }

            // limit to min and max cum for graph point plotting
            // we are using EOF and min and max cum for display cut off
            // they should not be thought of the same thing
            if (startPlotCum < product.MinCum)
                startPlotCum = product.MinCum;
            if (endPlotCum > product.MaxCum)
                endPlotCum = product.MaxCum;

            // Force-to-history moves both ends up to EOPCum. Projection-over-history moves an end
            // that lies inside history to EOPCum.
            if (checkForceHistCum && startPlotCum < product.EOPCum)
                startPlotCum = product.EOPCum;
            if (checkForceHistCum && endPlotCum < product.EOPCum)
                endPlotCum = product.EOPCum;
            if (checkProjOverHist && startPlotCum >= product.SOPCum && startPlotCum <= product.EOPCum)
                startPlotCum = product.EOPCum;
            if (checkProjOverHist && endPlotCum >= product.SOPCum && endPlotCum <= product.EOPCum)
                endPlotCum = product.EOPCum;

            // An empty or inverted range is reported as -1/-1 and false. The caller must not plot
            // it.
            if (startPlotCum > endPlotCum)
            {
                startPlotCum = -1;
                endPlotCum = -1;
                return false;
            }

            // The step size is recomputed for every segment range.
            SetIncrement(startPlotCum, endPlotCum);

            startSegDate = startDate;
            endSegDate = endDate;
            return true;
        }

        private void SetIncrement(double startPlotCum, double endPlotCum)
        {
            // The base step is one sixtieth of the graph end cum. For example, 120000 gives 2000.
            _monthlyIncrement = (int)Math.Ceiling(GraphEndCum / 60.0);

            // If we have to many points, reduce the plotting points
            if (endPlotCum > startPlotCum)
            {
                double d1 = (endPlotCum - startPlotCum);
                // Caps the points at about 600. For example, a span of 3,000,000 at a step of 2000
                // is 1500 steps, so the step becomes ceil(3,000,000 / 600) = 5000.
                if (Math.Floor(d1 / _monthlyIncrement) > 600)
                {
                    _monthlyIncrement = (int)Math.Ceiling(d1 / 600);
                }
            }
        }

        public bool GetProjectionRateRC(CaseEco caseEco, DateTime plotDate, DateTime startSegDate, DateTime endSegDate, double xAxisCum, bool shortCutCum, int segNdx, GraphProductViewModel product, ref double yPos, double cumXValue = -1)
        {
            bool retVal = false;

            var majPhaseProduct = _graph.MajorPhaseProduct;
            var cumXGraphProduct = _graph.CumXGraphProduct;

            if (majPhaseProduct == null)
                return false;

            // For segment-type products the Y value is a cum, not a rate. The major phase uses the
            // X cum itself.
            if (product.ProductDataType == GraphProdTypeEnum.MonthlySched)
            {
                if (product.ProductId == majPhaseProduct.ProductId)
                    yPos = xAxisCum;
                else if (!ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.SpecifiedDate, plotDate, true, ref yPos))
                    return false;
                return true;
            }

            switch (product.Segments[segNdx].SegmentType)
            {
                case Projection_TypesEnum.Proj_SEDM:
                    // Before the segment start, an exponential segment holds its beginning rate;
                    // after the end, the date is clamped.
                    if (plotDate > endSegDate && GraphUtil.DateIsValid(endSegDate))
                        plotDate = endSegDate;
                    if (plotDate <= product.Segments[segNdx].SegmentDate && GraphUtil.DateIsValid(plotDate))
                    {
                        yPos = product.Segments[segNdx].BegQ;
                        retVal = true;
                    }
                    else
                        retVal = ParametricFunctions.GetSEDMQt(product.Segments[segNdx].BegQ, product.Segments[segNdx].SegmentDate, plotDate, product.Segments[segNdx].Decline, product.Segments[segNdx].BFactor, ref yPos);
                    break;
                case Projection_TypesEnum.Proj_ARPS:
                    if (plotDate > endSegDate && GraphUtil.DateIsValid(endSegDate))
                        plotDate = endSegDate;
                    // The date is clamped into the segment window, so the rate at the edges stays
                    // flat outside it.
                    if (plotDate < startSegDate && GraphUtil.DateIsValid(plotDate))
                        plotDate = startSegDate;
                    retVal = GraphUtil.GetArpRateVDate(plotDate, product.Segments[segNdx], ref yPos);

                    break;
                case Projection_TypesEnum.Proj_LinTim:
                    if (plotDate > endSegDate && GraphUtil.DateIsValid(endSegDate))
                        plotDate = endSegDate;
                    if (plotDate < startSegDate && GraphUtil.DateIsValid(plotDate))
                        plotDate = startSegDate;
                    retVal = GraphUtil.GetLinTimeRateVDate(plotDate, product.Segments[segNdx], ref yPos);
                    break;
                case Projection_TypesEnum.Proj_Formula:
                    double fArmaPart = 0;
                    if (plotDate > endSegDate && GraphUtil.DateIsValid(endSegDate))
                        plotDate = endSegDate;
                    if (plotDate < startSegDate && GraphUtil.DateIsValid(plotDate))
                        plotDate = startSegDate;
                    retVal = caseEco.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, product.StreamId, (int)product.StreamInterest, plotDate, CurrentUser.DefaultDate, Precedence.Case, out fArmaPart);
                    if (retVal)
                        yPos = fArmaPart;
                    break;
                case Projection_TypesEnum.Proj_LogCum:
                    if (cumXGraphProduct == null)
                        return false;
                    // Three sources for cum-based segments, in this order: the X cum when
                    // shortcutting, an explicit cumXValue when positive, and otherwise a date
                    // lookup. A negative lookup result counts as failure.
                    if (shortCutCum)
                        retVal = ProductsUtil.GetLogCumVCum_calcLCPoint(product, xAxisCum, cumXGraphProduct.OrigUlt, ref yPos);
                    else if (cumXValue > 0)
                        retVal = ProductsUtil.GetLogCumVCum_calcLCPoint(product, cumXValue, cumXGraphProduct.OrigUlt, ref yPos);
                    else
                    {
                        yPos = ProductsUtil.GetLogCumVDate(product, SpecialDatesEnum.SpecifiedDate, plotDate, true);
                        if (yPos < 0)
                            retVal = false;
                        else
                            retVal = true;
                    }
                    break;
                case Projection_TypesEnum.Proj_MatBal:
                case Projection_TypesEnum.Proj_LinCum:
                    if (cumXGraphProduct == null)
                        return false;
                    if (shortCutCum)
                        retVal = ProductsUtil.GetLinCumVCum_calcLCPoint(product, xAxisCum, cumXGraphProduct.OrigUlt, ref yPos);
                    else if (cumXValue > 0)
                        retVal = ProductsUtil.GetLinCumVCum_calcLCPoint(product, cumXValue, cumXGraphProduct.OrigUlt, ref yPos);
                    else
                    {
                        yPos = ProductsUtil.GetLinCumVDate(product, SpecialDatesEnum.SpecifiedDate, plotDate, cumXGraphProduct.ProjHasPrecedence);
                        if (yPos < 0)
                            retVal = false;
                        else
                            retVal = true;
                    }
                    break;
                case Projection_TypesEnum.Proj_ProjSched:
                    // This type clamps to the product's last projection date rather than the
                    // segment end.
                    if (plotDate > product.MaxProjectionDate)
                        plotDate = product.MaxProjectionDate;
                    if (plotDate < startSegDate)
                        plotDate = startSegDate;
                    yPos = GraphUtil.GetSegmentProjSched(product.Segments[segNdx], plotDate, plotDate, true);
                    if (yPos >= 0.0)
                        retVal = true;
                    else
                        retVal = false;
                    break;
                default:
                    retVal = false;
                    break;
            }

            if (retVal)
            {
                // Will convert *SCALED* rate into *NORMALIZED* rate before assigning to output parameter.
                yPos = _graph.NormalizeRateHelper.NormalizedRate(product, yPos, plotDate, out bool normalizedOk);
                if (!normalizedOk)
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        public void DrawReferenceLineHotPoints()
        {
            if (!_graph.CanDrawReferenceLines)
                return;

            // call GraphManager because the canvas for the reference line corners
            // is in GraphWindow
            GraphManager.DrawReferenceLineHotPoints();
        }

        public void MouseActionDrawReferenceLine(ReferenceLine referenceLine, bool drawHotPoints)
        {
            var majorPhaseProduct = _graph.MajorPhaseProduct as GraphProductViewModel;
            DrawReferenceLine(majorPhaseProduct, referenceLine, false, drawHotPoints);
            // redraw it on all the other graphs:
            foreach (var g in GraphManager.Graphs.Where(g => g != GraphManager.ActiveGraph && g.CanDrawReferenceLines).ToList())
                g.DisplayProjections.DrawReferenceLine(majorPhaseProduct, referenceLine, false, false);

            GraphManager.ShowHideReferenceLineIndicators();
        }

        /// <summary>
        /// first calls GetInitialYValue to get the initialY. For every reference line, it adds to reference line list
        /// after manipulating x values. it draws the reference line using GetYValue
        /// </summary>
        public bool DrawReferenceLine(GraphProductViewModel product, ReferenceLine referenceLine, bool initializing, bool drawHotPoints)
        {
            if (_graph == null || referenceLine == null)
                return false;

            ReferenceLine activeRefLine = referenceLine;

            // cross plot reference lines only use the Rate reference line values
            if (_graph.Output == GraphOutputMode.CrossPlot)
            {
                // Cross plots share the reference line for the current rate axis style. Only that
                // entry draws; others return false.
                activeRefLine = _graph.ReferenceLines.FirstOrDefault(r => r.LineType == referenceLine.LineType && r.XAxisType == _graph.GraphData.RtAxisStyle);
                if (activeRefLine != referenceLine)
                    return false;

                // An inactive line is still saved, so its state persists, but it is not drawn.
                if (!_graph.IsRefLineActiveOnGraph(activeRefLine.LineType))
                {
                    if (drawHotPoints)
                        DrawReferenceLineHotPoints();
                    GraphManager.SaveReferenceLineDataToDAL(activeRefLine, _graph.GraphData.RtAxisStyle, false);
                    return false;
                }
            }

            double majPhaseYConvFactor = 1.0;

            double xAxisMin = _graph.ChartXAxisMin;

            if (product != null && !product.YConversionFactor.NumberEqualsZero())
                majPhaseYConvFactor = product.YConversionFactor;

            List<double> xValues = activeRefLine.XValues;
            List<double> yValues = activeRefLine.YValues;

            // Points are rebuilt when initializing or when fewer than two points exist. Each line
            // type is anchored to a neighbouring active line so the set joins up.
            if (initializing || activeRefLine.XValues.Count < 2 || activeRefLine.YValues.Count < 2)
            {
                xValues.Clear();
                yValues.Clear();

                double initialY = 0;
                GetInitialYValue(product, majPhaseYConvFactor, out initialY);

                // Get all reference line objects once, using the only their data
                var rateLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Unit && r.XAxisType == _graph.GraphData.RtAxisStyle);
                var decLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Quarter && r.XAxisType == _graph.GraphData.RtAxisStyle);
                var expDecLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Half && r.XAxisType == _graph.GraphData.RtAxisStyle);

                // The X upper bound is 10^cycles. For example, 3 cycles gives 1000. Linear-log
                // graphs instead round the day count up to a power of ten; with 5 years of about
                // 365 days, that is 1826 days, giving 10000.
                double preGraphXUpperBound = Math.Pow(10, _graph.GraphData.XLogCycles);

                if (_graph.GraphData.XLogCycles == 0)   // For linear-log graphs.
                {
                    if (_graph.GraphData.RTNumberYears <= 0)
                        return false;

                    preGraphXUpperBound = Math.Pow(10, Math.Ceiling(Math.Log10(_graph.GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR)));
                }

                switch (activeRefLine.LineType)
                {
                    case ReferenceLineType.Unit:
                        if (_graph.IsRefLineActiveOnGraph(ReferenceLineType.Quarter) && decLine.HasData)
                        {
                            // Fetch starting point for the section in the bottom-right, and
                            // then use the x and y values as the graph minimum values to get
                            // the starting point for the upper left.
                            double minimumY;
                            // GetYValue reduces to yVal / d2 * (d3 / d1)^slope, independent of X.
                            // Here that is (10 / 10000)^0.25 / 0.1, which is about 1.78 times the
                            // Dec start Y. The rate line ends where the Dec line begins.
                            GetYValue(decLine.XValues[0], decLine.YValues[0], 10000, .1, 10, .25, out minimumY);
                            if (minimumY <= 0)
                                return false;

                            xValues.Add(decLine.XValues[0] / 10);
                            yValues.Add(minimumY);
                            xValues.Add(decLine.XValues[0]);
                            yValues.Add(decLine.YValues[0]);
                        }
                        else
                        {
                            // Similarly. but with hardcoded values
                            xValues.Add(xAxisMin);
                            yValues.Add(initialY);

                            double secondY;
                            // (0.1 / 1)^0.25 is about 0.562, so Y falls to 0.562 times its value
                            // over one decade in X.
                            GetYValue(xValues[0], yValues[0], 1, 1, 0.1, 0.25, out secondY);
                            if (secondY <= 0)
                                return false;

                            xValues.Add(xValues[0] * 10);
                            yValues.Add(secondY);
                        }
                        break;
                    case ReferenceLineType.Quarter:
                        if (_graph.IsRefLineActiveOnGraph(ReferenceLineType.Half) && expDecLine.HasData)
                        {
                            double firstY;
                            // (10 / 100)^0.5 / 0.1 is about 3.16, so the Dec line starts one
                            // decade left and above the ExpDec start.
                            GetYValue(expDecLine.XValues[0], expDecLine.YValues[0], 100, .1, 10, 0.5, out firstY);
                            if (firstY <= 0)
                                return false;

                            xValues.Add(expDecLine.XValues[0] / 10);
                            yValues.Add(firstY);
                            xValues.Add(expDecLine.XValues[0]);
                            yValues.Add(expDecLine.YValues[0]);
                        }
                        else if (_graph.IsRefLineActiveOnGraph(ReferenceLineType.Unit) && rateLine.HasData)
                        {
                            // The Dec line begins at the end point of the rate line.
                            xValues.Add(rateLine.XValues[1]);
                            yValues.Add(rateLine.YValues[1]);
                            double secondY;
                            // Slope 0.5 over one decade gives about 0.316 times the starting Y.
                            GetYValue(xValues[0], yValues[0], 1, 1, 0.1, 0.5, out secondY);
                            if (secondY <= 0)
                                return false;

                            xValues.Add(xValues[0] * 10);
                            yValues.Add(secondY);
                        }
                        else
                        {
                            xValues.Add(xAxisMin * 10);
                            yValues.Add(initialY);
                            double secondY;
                            GetYValue(xValues[0], yValues[0], 1, 1, 0.1, 0.5, out secondY);
                            if (secondY <= 0)
                                return false;

                            xValues.Add(xValues[0] * 10);
                            yValues.Add(secondY);
                        }
                        break;
                    case ReferenceLineType.Half:
                        if (_graph.IsRefLineActiveOnGraph(ReferenceLineType.Quarter) && decLine.HasData)
                        {
                            xValues.Add(decLine.XValues[1]);
                            yValues.Add(decLine.YValues[1]);
                            // Near the X upper bound, the end point is nudged inward (0.95 in X,
                            // 1.05 in Y) so the points are not drawn on the axis.
                            if (xValues[0] * 10 >= preGraphXUpperBound)
                            {
                                // If the points overlap the Y-axis, the pre-Rate slanted segment won't be drawn and at least one of the elements in
                                // yValues will be -NaN. Push them up along the y axis and over to the right of the x axis
                                xValues.Add(0.95 * xValues[0] * 10);
                                yValues.Add(1.05 * yValues[0] / 10);
                            }
                            else
                            {
                                xValues.Add(xValues[0] * 10);
                                yValues.Add(yValues[0] / 10);
                            }
                        }
                        else
                        {
                            // The offsets of 10 and 100 times the axis minimum place the Rate, Dec
                            // and ExpDec defaults one decade apart.
                            xValues.Add(xAxisMin * 100);
                            yValues.Add(initialY);
                            xValues.Add(xValues[0] * 10);
                            yValues.Add(yValues[0] / 10);
                        }
                        break;
                    default:
                        break;
                }
                GraphManager.SaveReferenceLineDataToDAL(activeRefLine, _graph.GraphData.RtAxisStyle, false);
            }

            if (activeRefLine.XValues.Count < 2 || activeRefLine.YValues.Count < 2)
                return false;

            // Stored points follow the units cached by UpdateCachedXAxisUnits. They are rescaled
            // by 1000 per step when the graph units differ. A negative cached value skips the
            // down-scaling.
            if (xAxisScale > _graph.GraphXUnits)
            {
                xValues[0] = xValues[0] * 1000;
                xValues[1] = xValues[1] * 1000;
            }

            if (xAxisScale < _graph.GraphXUnits && xAxisScale >= 0)
            {
                xValues[0] = xValues[0] / 1000;
                xValues[1] = xValues[1] / 1000;
            }

            if (xValues.Count != yValues.Count)
                return false;

            bool isXValue = false;
            bool isYValue = false;
            for (int i = 0; i < xValues.Count; i++)
            {
                // On a log axis, zero becomes NaN. If every X or every Y ends up NaN, nothing is
                // drawn.
                if (_graph.IsXAxisLog() && xValues[i].NumberEqualsZero())
                    xValues[i] = double.NaN;
                if (!double.IsNaN(xValues[i]))
                {
                    isXValue = true;
                    break;
                }
            }

            for (int i = 0; i < yValues.Count; i++)
            {
                if (_graph.IsYAxisLog() && yValues[i].NumberEqualsZero())
                    yValues[i] = double.NaN;
                if (!double.IsNaN(yValues[i]))
                {
                    isYValue = true;
                    break;
                }
            }

            if (!isXValue || !isYValue)
                return false;

            // get graph coordinates for the points
            List<double> graph_Y = new List<double>();
            for (int i = 0; i < yValues.Count; i++)
            {
                // The Y conversion factor is applied only for display; the stored Y values are
                // unchanged.
                double graphY = _graph.GetReferenceLineYValue(product, xValues[i], yValues[i] * majPhaseYConvFactor);
                graph_Y.Add(graphY);
            }

            if (drawHotPoints && activeRefLine.HasFocus)
                DrawReferenceLineHotPoints(xValues, graph_Y, referenceLine);

            // draw it
            _graph.FlexChartControl.AddReferenceLine(activeRefLine.Name, activeRefLine.LineType, product,
                activeRefLine.HasFocus, _graph.refLineBrush, xValues, graph_Y);

            return true;
        }

        public void MouseActionSetHistProjOpacity(bool isMouseUp)
        {
            if (!_graph.CanDrawReferenceLines)
                return;

            SetHistProjOpacity(isMouseUp);
            // With no dimming setting chosen, the other graphs follow this one.
            if (!_graph.ReferenceLineDimmingState.HasValue)
            {
                // redraw it on all the other graphs:
                foreach (var g in GraphManager.Graphs.Where(g => g != _graph && g.CanDrawReferenceLines).ToList())
                    g.DisplayProjections.SetHistProjOpacity(isMouseUp);
            }
        }

        // The alpha is reduced while the mouse button is down, unless dimming is switched off,
        // and after the mouse button is released only while dimming is switched on.
        public void SetHistProjOpacity(bool isMouseUp = true)
        {
            // Alpha is 65 (dimmed) or 255. On mouse-down, anything but explicit off dims. On
            // mouse-up, only explicit on dims.
            CachedAlpha = (isMouseUp ? _graph.ReferenceLineDimmingState == true : _graph.ReferenceLineDimmingState != false) && _graph.CanDrawReferenceLines ? (byte)65 : (byte)255;
        }

        public byte CachedAlpha
        {
            get;
            set;
        }

        // used for drawing reference lines
        public void UpdateCachedXAxisUnits()
        {
            xAxisScale = _graph.GraphXUnits;
        }

        public void DrawReferenceLineHotPoints(List<double> xValues, List<double> yValues, ReferenceLine referenceLine)
        {
            if (xValues.Count == 0 || yValues.Count == 0 || _graph.MajorPhaseProduct == null)
                return;

            // Batch printing and inactive graphs get no hot points.
            if (GraphManager.ProcessingBatchGraphPrint)
                return;

            if (_graph != GraphManager.ActiveGraph)
                return;

            for (int i = 0; i < 3; i++)
            {
                switch (i)
                {
                    case 0:
                        double x1 = xValues[0];
                        double y1 = yValues[0];
                        var yfactor1 = _graph.MajorPhaseProduct.YConversionFactor;
                        break;
                    case 1:
                        double x2 = Math.Sqrt(xValues[0] * xValues[1]);
                        double y2 = Math.Sqrt(yValues[0] * yValues[1]);
                        var yfactor2 = _graph.MajorPhaseProduct.YConversionFactor;
                        break;
                    case 2:
                        double x3 = xValues[1];
                        double y3 = yValues[1];
                        var yfactor3 = _graph.MajorPhaseProduct.YConversionFactor;
                        break;
                }
            }

            // Focus is exclusive: only the given line keeps it.
            foreach (ReferenceLine refLine in _graph.ReferenceLines)
            {
                refLine.HasFocus = false;
                if (refLine == referenceLine)
                    refLine.HasFocus = true;
            }
        }

        private void GetInitialYValue(GraphProductViewModel product, double majPhaseYConvFactor, out double initialY)
        {
            initialY = 0;
            // One cycle starts at the product's max Y. More cycles start at MinY times
            // 10^(cycles-1); two cycles gives 100 times MinY.
            switch (_graph.GraphData.NumLogCycles)
            {
                case 1:
                    initialY = product.MaxY;
                    break;
                case 2:
                    initialY = product.MinY * 100;
                    break;
                default:
                    initialY = product.MinY * Math.Pow(10, (_graph.GraphData.NumLogCycles - 1));
                    break;
            }
        }

        /// <summary>
        /// does actual conversion using the parameters to yValue
        /// </summary>
        private void GetYValue(double xVal, double yVal, double d1, double d2, double d3, double slope, out double y)
        {
            double d4 = Math.Pow(xVal / d1, slope) * yVal / d2;
            y = d4 / Math.Pow(xVal / d3, slope);
        }

        public bool IsSurrogateNeeded(GraphProductViewModel product, SegmentViewModel segment)
        {
            // Daily rates are compared against the Y range, except in case comparison, which uses
            // the segment's own Q values.
            double segBegQRate = ConvertMonthlyToDaily(product, segment.SegmentType, segment.SegmentDate, segment.BegQ);
            double segEndQRate = ConvertMonthlyToDaily(product, segment.SegmentType, segment.SegmentEnd, segment.EndQ);

            if (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                //The max/min on the x-axis are the full charting area
                double xAxisMin = _graph.FlexChartControl.IsZoomed ? _graph.FlexChartControl.XAxisMin * Math.Pow(1000, _graph.GraphXUnits) : _graph.XAxisMin;
                double xAxisMax = _graph.FlexChartControl.IsZoomed ? _graph.FlexChartControl.XAxisMax * Math.Pow(1000, _graph.GraphXUnits) : _graph.XAxisMax;

                return segment != null && (xAxisMin > segment.BegCum
                    || xAxisMax < segment.EndCum
                    || segment.BegQ > product.MaxY || segment.BegQ < product.MinY
                    || segment.EndQ > product.MaxY || segment.EndQ < product.MinY);
            }
            else
            {
                DateTime StartDate, EndDate;
                if (!_graph.GraphData.GetGraphStartEndDates(out StartDate, out EndDate))
                {
                    // Without graph dates, no surrogate is used.
                    return false;
                }

                return (segment != null && ((GraphUtil.DateIsValid(EndDate) && segment.SegmentEnd > EndDate)
                    || (GraphUtil.DateIsValid(StartDate) && segment.SegmentDate < StartDate)
                    || (segBegQRate > product.MaxY || segBegQRate < product.MinY
                    || segEndQRate > product.MaxY || segEndQRate < product.MinY)
                    || _graph.ZoomMode));
            }
        }
    }

    public static class EcoInfo
    {
        public static void GetFieldCutOffType(ref int fldCutOffType)
        {
            fldCutOffType = 0;
        }

        public static void GetGroupKillDate(ref DateTime groupKillDate)
        {
            groupKillDate = CurrentUser.DefaultDate;
        }

        public static void FindEarliestCutOffDateAndType(ref DateTime CutOffDate, ref int CutOffType)
        {
            CutOffDate = CurrentUser.DefaultDate;
            CutOffType = 0;
        }

        public static double GetYearsToPayout()
        {
            return 45.5;
        }

        public static double GetROI()
        {
            return 20.44;
        }

        public static double GetIRR()
        {
            return 0.2;
        }

        public static double GetDiscValue()
        {
            return 100000;
        }
    }
}
