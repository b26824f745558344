/*
 * Draws shaded x-axis regions for quarter-, half- and unit-slope reference lines, and draws
 * rate-cum projection segments for scenarios and qualifiers. The shading methods turn each
 * two-point reference line into two dates in one of two ways: by adding its X values as day
 * offsets to a start date, or by asking CaseEco for the date at a cumulative value built from X
 * and Y. They then map those dates to chart positions and add a shaded marker keyed by the line
 * name. Along the way they write GraphManager.QuarterDates, HalfDates and BdfStartDate, so those
 * hold the dates of the last line shaded. The projection methods walk ScenarioList. Each entry
 * other than the active scenario with qualifier 0 is opened in CaseEco, has its cumulative
 * segments removed and redrawn as non-editable series, and goes through CloseCase in a finally
 * block. The active unqualified entry is drawn segment by segment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using PRIVARA.Behaviors;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.Utility;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources.Properties;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.UiCore;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {   
        /// <summary>
        /// Rebuilds the reference-line shades from _graph.ReferenceLines and the graph's check
        /// state. Outside Report output the old shades are removed first, by line name, so a call
        /// with hideIndicators true only clears them. The method then picks a start date and keeps
        /// lines on the indicator source axis that have data and exactly two X and two Y values. It
        /// shades each of those whose quarter, half or unit shade is checked. Any exception is
        /// logged rather than thrown.
        /// </summary>
        public void DrawReferenceLineIndicators(bool hideIndicators = false)
        {
            try
            {
                // Report output skips this removal step.
                if (_graph.Output != GraphOutputMode.Report)
                {
                    //remove all reference line shades whether or not showing indicators
                    foreach (ReferenceLine line in _graph.ReferenceLines)
                    {
                        _graph.FlexChartControl.RemoveShadedMarker(line.Name);
                    }
                }

                //Hide indicators
                if (hideIndicators)
                    return;

                //Determine which xAxis type to draw the indicators
                RTXAxisStyleEnum axisStyle = _graph.GetIndicatorSourceAxis();
                // Shades come only from the delta-time or the material-balance-time lines. Any
                // other indicator source draws nothing.
                if (axisStyle != RTXAxisStyleEnum.DaysOfs && axisStyle != RTXAxisStyleEnum.MatBalTime)
                    return;

                //Pick the min history date of products using the phase visibility as priority.
                //If the phase is not shown, use the activeGraphPhase instead but only if the
                //product is a forecastProduct.
                DateTime graphStartDate = CurrentUser.DefaultDate;
                // Start date priority is the major phase product's minimum history date, then its
                // minimum projection date, then the active scenario's start LinkDate. A candidate
                // is taken only when DateIsValid accepts it.
                var product = _graph.MajorPhaseProduct;

                if (product != null)
                {
                    if (GraphUtil.DateIsValid(product.MinHistoryDate))
                        graphStartDate = product.MinHistoryDate;
                    else if (GraphUtil.DateIsValid(product.MinProjectionDate))
                        graphStartDate = product.MinProjectionDate;
                    else
                        graphStartDate = _graph.CaseData.ActiveScenario.StartDate.LinkDate;
                }
                else
                {
                    // Without a product view model, the same priority is applied to dates fetched
                    // from GraphManager. A failed fetch ends the call with no shades drawn, and
                    // outside Report output the old shades are already gone.
                    ProdDates prodDates;
                    //Get product vertical axis from report GraphStruc
                    //which may not match the tree setup by the user.
                    if (_graph.Output == GraphOutputMode.Report)
                    {
                        // Report output passes the case data's active CorpScenarioId, while the
                        // other outputs pass GraphManager.ActiveScenario. Both pass qualifier 0.
                        if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                                       _graph.MajorPhaseProductId, false,
                                                       out prodDates, false))
                            return;
                    }
                    else
                    {
                        // A false result here ends the call before any line is looked at.
                        if (!GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0,
                                                       _graph.MajorPhaseProductId, false,
                                                       out prodDates, false))
                            return;
                    }

                    // The fetched dates follow the same history, then projection, then
                    // scenario-start order as the product branch above.
                    if (GraphUtil.DateIsValid(prodDates.minHistDate))
                        graphStartDate = prodDates.minHistDate;
                    else if (GraphUtil.DateIsValid(prodDates.minProjDate))
                        graphStartDate = prodDates.minProjDate;
                    else
                        graphStartDate = _graph.CaseData.ActiveScenario.StartDate.LinkDate;
                }

                // Even the scenario start fallback can fail DateIsValid, and then nothing is
                // drawn.
                if (!GraphUtil.DateIsValid(graphStartDate))
                    return;

                //Draw shades based on output mode and shade selection.
                if (_graph.Output == GraphOutputMode.Report)
                {
                    //Use all reference lines instead of remainingRefLines since we need to draw the shades with respect to_graph.CheckState.
                    foreach (ReferenceLine refline in _graph.ReferenceLines.Where(r => r.XAxisType == _graph.GetIndicatorSourceAxis()).ToList())
                    {
                        // Only lines whose XAxisType equals the indicator source axis reach this
                        // point, and GetIndicatorSourceAxis is called again for each line inside
                        // the filter. Exactly two X and two Y values are required because the date
                        // helpers read indexes 0 and 1, and AddNewReferenceLineIndicator draws
                        // only from a two-date list.
                        if (refline.HasData && refline.XValues.Count == 2 && refline.YValues.Count == 2)
                        {
                            // Each case stores its dates in a GraphManager property and adds one
                            // shade. A continue inside this switch skips straight to the next
                            // reference line.
                            switch (refline.LineType)
                            {
                                case ReferenceLineType.Quarter:
                                    // An unchecked quarter shade skips the line entirely.
                                    if (!_graph.ReferenceLineCheckState.QuarterSlopeShadeIsChecked)
                                        continue;

                                    List<DateTime> quarterDatesReport;
                                    // On the delta-time axis the X values are day offsets from
                                    // graphStartDate.
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // A null list means a point could not be turned into a
                                        // date or clamped to the graph's range.
                                        quarterDatesReport = GetIndicatorDates(graphStartDate, refline.XValues);
                                        if (quarterDatesReport == null)
                                            continue;

                                        // QuarterDates is overwritten by every quarter line that
                                        // yields dates, so after the loop it holds the last one's.
                                        GraphManager.QuarterDates = quarterDatesReport;
                                        AddNewReferenceLineIndicator(refline, quarterDatesReport);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        // On the material-balance-time axis the dates come from
                                        // cumulative values. A false result skips the line and
                                        // leaves QuarterDates as it was.
                                        if (!GetIndicatorDates(refline, out quarterDatesReport))
                                            continue;

                                        GraphManager.QuarterDates = quarterDatesReport;
                                        AddNewReferenceLineIndicator(refline, quarterDatesReport);
                                    }
                                    else
                                        continue;

                                    break;

                                // Half lines follow the quarter case exactly but write
                                // GraphManager.HalfDates.
                                case ReferenceLineType.Half:
                                    if (!_graph.ReferenceLineCheckState.HalfSlopeShadeIsChecked)
                                        continue;

                                    List<DateTime> halfDatesReport;
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // Same delta-time date rule as the quarter case, with null
                                        // skipping the line.
                                        halfDatesReport = GetIndicatorDates(graphStartDate, refline.XValues);
                                        if (halfDatesReport == null)
                                            continue;

                                        GraphManager.HalfDates = halfDatesReport;
                                        AddNewReferenceLineIndicator(refline, halfDatesReport);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        // A false result leaves HalfDates unchanged and moves to
                                        // the next line.
                                        if (!GetIndicatorDates(refline, out halfDatesReport))
                                            continue;

                                        GraphManager.HalfDates = halfDatesReport;
                                        AddNewReferenceLineIndicator(refline, halfDatesReport);
                                    }
                                    else
                                        continue;

                                    break;

                                // Unit lines store only their first date, in BdfStartDate. An
                                // unchecked unit shade breaks out of the switch, which ends this
                                // iteration just as continue would.
                                case ReferenceLineType.Unit:
                                    if (_graph.ReferenceLineCheckState.UnitSlopeShadeIsChecked)
                                    {
                                        List<DateTime> unitDatesReport;
                                        if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                        {
                                            // A null list leaves BdfStartDate unchanged and adds
                                            // no shade.
                                            unitDatesReport = GetIndicatorDates(graphStartDate, refline.XValues);
                                            if (unitDatesReport != null)
                                            {
                                                // The delta-time branch indexes [0] only after the null
                                                // check. GetIndicatorDates returns a two-item list
                                                // whenever it is not null.
                                                GraphManager.BdfStartDate = unitDatesReport[0];
                                                AddNewReferenceLineIndicator(refline, unitDatesReport);
                                            }
                                        }
                                        else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                        {
                                            // On the material-balance-time axis, a true result means one
                                            // date per X value was produced, so [0] exists for the
                                            // two-point lines reaching here.
                                            if (!GetIndicatorDates(refline, out unitDatesReport))
                                                continue;

                                            // Index 0 is the date of the first point, the one
                                            // computed from its cumulative value.
                                            GraphManager.BdfStartDate = unitDatesReport[0];
                                            AddNewReferenceLineIndicator(refline, unitDatesReport);
                                        }
                                    }
                                    break;

                                // Line types other than quarter, half and unit draw nothing.
                                default:
                                    continue;
                            }
                        }
                    }
                }
                else //RTX modes (Active, Indicator, and Forecast)
                {
                    //Use all reference lines instead of remainingRefLines since we need to draw the shades with respect to_graph.CheckState.
                    foreach (ReferenceLine line in _graph.ReferenceLines.Where(r => r.XAxisType == _graph.GetIndicatorSourceAxis()).ToList())
                    {
                        // The non-Report branch applies the same filters, date rules and
                        // GraphManager writes as the Report branch above, line for line, so a
                        // change to one branch needs the same change in the other.
                        if (line.HasData && line.XValues.Count == 2 && line.YValues.Count == 2)
                        {
                            switch (line.LineType)
                            {
                                case ReferenceLineType.Quarter:
                                    if (!_graph.ReferenceLineCheckState.QuarterSlopeShadeIsChecked)
                                        continue;

                                    List<DateTime> quarterDates;
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // Delta-time dates come from graphStartDate plus each X
                                        // value. A null list skips the line.
                                        quarterDates = GetIndicatorDates(graphStartDate, line.XValues);
                                        if (quarterDates == null)
                                            continue;

                                        GraphManager.QuarterDates = quarterDates;
                                        AddNewReferenceLineIndicator(line, quarterDates);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        // Material-balance-time dates come from cumulative values.
                                        // A false result skips the line.
                                        if (!GetIndicatorDates(line, out quarterDates))
                                            continue;

                                        GraphManager.QuarterDates = quarterDates;
                                        AddNewReferenceLineIndicator(line, quarterDates);
                                    }
                                    else
                                        continue;
                                    
                                    break;

                                case ReferenceLineType.Half:
                                    if (!_graph.ReferenceLineCheckState.HalfSlopeShadeIsChecked)
                                        continue;

                                    List<DateTime> halfDates;
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // Same delta-time rule for half lines, writing HalfDates
                                        // on success.
                                        halfDates = GetIndicatorDates(graphStartDate, line.XValues);
                                        if (halfDates == null)
                                            continue;

                                        GraphManager.HalfDates = halfDates;
                                        AddNewReferenceLineIndicator(line, halfDates);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        // A false result leaves HalfDates unchanged.
                                        if (!GetIndicatorDates(line, out halfDates))
                                            continue;

                                        GraphManager.HalfDates = halfDates;
                                        AddNewReferenceLineIndicator(line, halfDates);
                                    }
                                    else
                                        continue;
                                    
                                    break;

                                case ReferenceLineType.Unit:
                                    if (_graph.ReferenceLineCheckState.UnitSlopeShadeIsChecked)
                                    {
                                        List<DateTime> unitDates;
                                        if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                        {
                                            // The list is either null or holds two dates, so index
                                            // 0 is read only after the null check.
                                            unitDates = GetIndicatorDates(graphStartDate, line.XValues);
                                            if (unitDates != null)
                                            {
                                                // Only the first date is kept in BdfStartDate. The
                                                // second is used just to bound the shade.
                                                GraphManager.BdfStartDate = unitDates[0];
                                                AddNewReferenceLineIndicator(line, unitDates);
                                            }
                                        }
                                        else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                        {
                                            if (!GetIndicatorDates(line, out unitDates))
                                                continue;

                                            // A true result gives one date per X value, so index 0
                                            // exists.
                                            GraphManager.BdfStartDate = unitDates[0];
                                            AddNewReferenceLineIndicator(line, unitDates);
                                        }
                                    }
                                    break;

                                default:
                                    continue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failure partway through leaves the
                // shades already added in place.
                LogCl.Instance.GraphLogError(ex);
            }
        }

        /// <summary>
        /// Shades reference lines for a Report graph from a case data model instead of
        /// _graph.ReferenceLines. The check state and indicator source come from the model's
        /// GraphStruc for this graph id. Unlike DrawReferenceLineIndicators, it removes no old
        /// shades and does not filter lines by XAxisType or HasData. It also needs both a valid
        /// start and a valid end history date, with no fallback to projection or scenario dates.
        /// </summary>
        public void DrawBatchReferenceLineIndicators(GraphsCaseDataModel caseDataModel)
        {
            try
            {
                // Outputs other than Report return at once.
                if (_graph.Output != GraphOutputMode.Report)
                    return;

                GraphStruc graphStruc = caseDataModel.Graphs.FirstOrDefault(g => g.GraphId == _graph.GraphId);
                // A GraphId of 0 or a missing ReflineCheckedState ends the call.
                if (graphStruc.GraphId == 0 || graphStruc.ReflineCheckedState == null)
                    return;

                // DeltaDays maps to the delta-time axis and MBT to material balance time. Any
                // other indicator source returns without drawing.
                RTXAxisStyleEnum axisStyle = RTXAxisStyleEnum.DaysOfs;
                switch(graphStruc.ReflineCheckedState.IndicatorSource)
                {
                    case ReferenceLineIndicatorEnum.DeltaDays:
                        axisStyle = RTXAxisStyleEnum.DaysOfs;
                        break;
                    case ReferenceLineIndicatorEnum.MBT:
                        axisStyle = RTXAxisStyleEnum.MatBalTime;
                        break;
                    default:
                        return;
                }

                if (axisStyle != RTXAxisStyleEnum.DaysOfs && axisStyle != RTXAxisStyleEnum.MatBalTime)
                    return;

                DateTime graphStartDate = CurrentUser.DefaultDate;
                DateTime graphEndDate = CurrentUser.DefaultDate;
                // Start and end come as a pair from one source: either the product's history range
                // or the fetched ProdDates history range.
                var product = _graph.MajorPhaseProduct;

                if (product != null)
                {
                    graphStartDate = product.MinHistoryDate;
                    graphEndDate = product.MaxHistoryDate;
                }
                else
                {
                    ProdDates prodDates;
                    if (_graph.Output == GraphOutputMode.Report)
                    {
                        // As in DrawReferenceLineIndicators, Report output passes the case data's
                        // active CorpScenarioId. A failed fetch returns.
                        if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0,
                                                       _graph.MajorPhaseProductId, false,
                                                       out prodDates, false))
                            return;
                    }
                    else
                    {
                        if (!GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0,
                                                       _graph.MajorPhaseProductId, false,
                                                       out prodDates, false))
                            return;
                    }

                    graphStartDate = prodDates.minHistDate;
                    graphEndDate = prodDates.maxHistDate;
                }

                // Both ends must pass DateIsValid. graphEndDate is only tested here, and the
                // shading itself uses graphStartDate alone.
                if (GraphUtil.DateIsValid(graphStartDate) && GraphUtil.DateIsValid(graphEndDate))
                {
                    foreach (var line in caseDataModel.ReferenceLines)
                    {
                        // The name and type default to quarter slope and are replaced for half and
                        // unit lines. Lines with an unchecked shade, or of any other type, are
                        // skipped before a copy is built.
                        string referenceLineName = UIResources.GraphReferenceLineQuarterSlope;
                        ReferenceLineType referenceLineType = ReferenceLineType.Quarter;
                        switch (line.LineType)
                        {
                            case ReferenceLineType.Quarter:
                                if (!graphStruc.ReflineCheckedState.QuarterSlopeShadeIsChecked)
                                    continue;
                                break;

                            case ReferenceLineType.Half:
                                if (!graphStruc.ReflineCheckedState.HalfSlopeShadeIsChecked)
                                    continue;

                                referenceLineName = UIResources.GraphReferenceLineHalfSlope;
                                referenceLineType = ReferenceLineType.Half;
                                break;

                            case ReferenceLineType.Unit:
                                if (!graphStruc.ReflineCheckedState.UnitSlopeShadeIsChecked)
                                    continue;

                                referenceLineName = UIResources.GraphReferenceLineUnitSlope;
                                referenceLineType = ReferenceLineType.Unit;
                                break;

                            default:
                                continue;
                        }

                        // The copy carries the resource name, so the marker added for it is keyed
                        // by that name rather than by the model line's own. It also carries the
                        // model line's values and XAxisType into the material-balance-time date
                        // lookup.
                        var tempReferenceLine = new ReferenceLine(referenceLineName, referenceLineType, line.XValues,
                                                                 line.YValues) { XAxisType = line.XAxisType };

                        //if 2 data points exist, show the shade
                        if (line.XValues.Count == 2 && line.YValues.Count == 2)
                        {
                            // Lines without exactly two X and two Y values get no shade. The
                            // delta-time branches read X values from the model line, and the
                            // material-balance-time branches read them from the copy built from
                            // it.
                            switch (line.LineType)
                            {
                                case ReferenceLineType.Quarter:
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // Each quarter line that yields dates overwrites
                                        // GraphManager.QuarterDates, and a null list skips the
                                        // line.
                                        List<DateTime> quarterDates = GetIndicatorDates(graphStartDate, line.XValues);
                                        if (quarterDates == null)
                                            continue;

                                        GraphManager.QuarterDates = quarterDates;
                                        AddNewReferenceLineIndicator(tempReferenceLine, quarterDates);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        // A false result leaves QuarterDates unchanged and moves
                                        // to the next line.
                                        List<DateTime> quarterDates;
                                        if (!GetIndicatorDates(tempReferenceLine, out quarterDates))
                                            continue;

                                        GraphManager.QuarterDates = quarterDates;
                                        AddNewReferenceLineIndicator(tempReferenceLine, quarterDates);
                                    }
                                    else
                                        continue;

                                    break;

                                case ReferenceLineType.Half:
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        // The half line mirrors the quarter line, writing
                                        // GraphManager.HalfDates.
                                        List<DateTime> halfDates = GetIndicatorDates(graphStartDate, line.XValues);
                                        if (halfDates == null)
                                            continue;

                                        GraphManager.HalfDates = halfDates;
                                        AddNewReferenceLineIndicator(tempReferenceLine, halfDates);
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        List<DateTime> halfDates;
                                        if (!GetIndicatorDates(tempReferenceLine, out halfDates))
                                            continue;

                                        GraphManager.HalfDates = halfDates;
                                        AddNewReferenceLineIndicator(tempReferenceLine, halfDates);
                                    }
                                    else
                                        continue;

                                    break;

                                case ReferenceLineType.Unit:
                                    if (axisStyle == RTXAxisStyleEnum.DaysOfs)
                                    {
                                        List<DateTime> unitDates = GetIndicatorDates(graphStartDate, line.XValues);
                                        if (unitDates != null)
                                        {
                                            // Only the first unit-slope date is kept in
                                            // BdfStartDate.
                                            GraphManager.BdfStartDate = unitDates[0];
                                            AddNewReferenceLineIndicator(tempReferenceLine, unitDates);
                                        }
                                    }
                                    else if (axisStyle == RTXAxisStyleEnum.MatBalTime)
                                    {
                                        List<DateTime> unitDates;
                                        // A true result means the list holds one date per point,
                                        // so index 0 below exists.
                                        if (!GetIndicatorDates(tempReferenceLine, out unitDates))
                                            continue;

                                        GraphManager.BdfStartDate = unitDates[0];
                                        AddNewReferenceLineIndicator(tempReferenceLine, unitDates);
                                    }
                                    
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, leaving the shades already added in place.
                LogCl.Instance.GraphLogError(ex);
            }
        }

        /// <summary>
        /// Calculates dates corresponding to each value.
        /// Only called when indicators are rendered and axis == DaysOfs (delta time).
        /// The list is added to and subtracted from the minHistoryDate. 
        /// If values are out of range, then the graphStartDate and graphEndDate will be used.
        /// </summary>
        private List<DateTime> GetIndicatorDates(DateTime date, List<double> values)
        {
            // Needs at least two values, and only indexes 0 and 1 are read. Without a graph start
            // date no clamping is possible, so null is returned.
            DateTime graphStartDate;
            if (!_graph.GraphData.GetGraphStartDate(out graphStartDate))
                return null;

            // When TryAddDays gives no date for the first offset, the start clamps to
            // graphStartDate if the base date is before it or the offset is negative. For example,
            // an offset of -5 clamps, but an offset of 5 from a base date on or after
            // graphStartDate returns null.
            DateTime? pointOneDate = GraphUtil.TryAddDays(date, values[0]);
            if (!pointOneDate.HasValue)
            {
                if (date < graphStartDate || values[0] < 0)
                    pointOneDate = graphStartDate;
                else
                    return null;
            }

            // The second point clamps the same way to graphEndDate, when the base date is after it
            // or the offset is positive. The end date is only fetched when this clamp is needed.
            DateTime? pointTwoDate = GraphUtil.TryAddDays(date, values[1]);
            if (!pointTwoDate.HasValue)
            {
                DateTime graphEndDate;
                if (!_graph.GraphData.GetGraphEndDate(out graphEndDate))
                    return null;

                if (date > graphEndDate || values[1] > 0)
                    pointTwoDate = graphEndDate;
                else
                    return null;
            }

            // Both points are set by this point, so the result has exactly two dates, with point
            // one first and no reordering.
            if (pointOneDate.HasValue && pointTwoDate.HasValue)
            {
                return new List<DateTime>()
                {
                    pointOneDate.Value,
                    pointTwoDate.Value
                };
            }

            return null;
        }

        /// <summary>
        /// Calculates dates corresponding to each value.
        /// Only called when indicators are rendered and axis == MatBalTime
        /// </summary>
        public bool GetIndicatorDates(ReferenceLine line, out List<DateTime> DateList)
        {
            // A null line or unequal X and Y counts logs an error and returns false with an empty
            // list. Otherwise each point gets one date. The first point that fails returns false,
            // with DateList holding only the dates added before it.
            if (line != null && line.XValues.Count == line.YValues.Count)
            {
                DateList = new List<DateTime>();
                for (int i = 0; i < line.XValues.Count; i++)
                {
                    // Without a major phase product no date can be computed, so the result is
                    // false.
                    var prod = _graph.MajorPhaseProduct;

                    if (prod != null)
                    {
                        if (i > 0 && line.LineType == ReferenceLineType.Unit) // for the last point of a bdf line, use maxHistoryDate so we aren't testing for time == the end of the case
                            DateList.Add(prod.MaxHistoryDate);
                        else
                        {
                            // calculate cum value based on the LineType's xValue and XYCrossOverPoint
                            // cum = slope * Yvalue * XValue
                            double yValue = line.YValues[i];
                            double xValue = line.XValues[i];
                            // For X 60 and Y 100 the cum is 1 / DAYS_PER_MONTH times 6000.
                            double cum = 1 / GlobalConst.DAYS_PER_MONTH * yValue * xValue;

                            // Change the cum value to a date
                            DateTime date = CurrentUser.DefaultDate;
                            // GetDateAtCum is asked for the date at this cum in
                            // GraphManager.ActiveScenario, with qualifier 0 and
                            // Precedence.Projection. If it finds no date, or the date falls after
                            // MaxHistoryDate, the whole line fails.
                            if (CaseEco.Instance.GetDateAtCum(_graph.CaseId, GraphManager.ActiveScenario, 0, _graph.MajorPhaseProductId, cum, Precedence.Projection, out date))
                            {
                                if (date <= prod.MaxHistoryDate)
                                    DateList.Add(date);
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                    }
                    else
                        return false;
                }

                // True means one date per X value, so two-point lines yield the two dates that
                // AddNewReferenceLineIndicator requires.
                return true;
            }
            else
            {
                LogCl.Instance.GraphLogError("Display Projections.GetIndicatorDates Y-value and X-value counts do not match");
            }

            DateList = new List<DateTime>();
            return false;
        }

        /// <summary>
        /// Turns two dates into chart x positions relative to the graph start date, then adds a
        /// shaded marker keyed by the line's name. A list of any other length, or no graph start
        /// date, adds nothing.
        /// </summary>
        void AddNewReferenceLineIndicator(ReferenceLine line, List<DateTime> unitDates)
        {
            if (unitDates.Count != 2)
                return;

            double xmin = 0;
            double xmax = 0;
            DateTime graphStartDate;
            if (!_graph.GraphData.GetGraphStartDate(out graphStartDate))
                return;

            for (int i = 0; i < unitDates.Count; i++)
            {
                //Calculate distance between selected segment date and start date
                var date = unitDates[i];
                // Negative positions clamp to 0, so dates mapping to -3 and 120 shade from 0 to
                // 120.
                double pos = _graph.DateToRTXPos(date, graphStartDate, false);
                if (pos < 0)
                    pos = 0;

                // The first date sets xmin and the second sets xmax, with no reordering between
                // them.
                if (i == 0)
                    xmin = pos;
                else
                    xmax = pos;
            }

            // Quarter, half and unit lines get fixed short labels and resource display names. Any
            // other type falls back to the line's own name with a null display name.
            string xref = "";
            string tempName;
            switch (line.LineType)
            {
                case ReferenceLineType.Quarter:
                    xref = "B";
                    tempName = UIResources.GraphReferenceLineBiLinearRegion;
                    break;

                case ReferenceLineType.Half:
                    xref = "L";
                    tempName = UIResources.GraphReferenceLineLinearRegion;
                    break;

                case ReferenceLineType.Unit:
                    xref = "BDF";
                    tempName = UIResources.GraphReferenceLineBoundDomFlowRegion;
                    break;

                default:
                    xref = line.Name;
                    tempName = null;
                    break;
            }

            // The same refLineBrush is passed for both brush arguments, and the fill comes from
            // the line's IndicatorFill.
            _graph.FlexChartControl.AddShadedMarker(line.Name, xref, tempName, xmin, xmax, _graph.refLineBrush,
                                                   _graph.refLineBrush, line.IndicatorFill);
        }

        /// <summary>
        /// Draws rate-cum projections for every ScenarioList entry matching the requested scenario
        /// or qualifier id, or for all entries when allScenarios is set. Entries other than the
        /// active scenario with qualifier 0 are redrawn as non-editable qualifier segments between
        /// OpenCase and CloseCase. The active unqualified entry draws editable segments for the
        /// given product, or for all products when allProducts is set. Returns false only when the
        /// major phase product is missing; OpenCase and CloseCase failures are only logged.
        /// </summary>
        public bool DrawRCProjections(GraphProductViewModel product, int CorpScenarioIdToDraw, int CorpQualifierIdToDraw, bool allScenarios, bool allProducts, DateTime operationTimeStamp)
        {
            int requestedScenarioId = CorpScenarioIdToDraw;
            int requestedQualifierId = CorpQualifierIdToDraw;
            if (_graph.Output == GraphOutputMode.Report)
            {
                for (var i = 0; i < this.ScenarioList.Count; i++)
                {
                    // A match on the qualifier id alone also selects an entry. Both ids are then
                    // overwritten from the list, so the filter uses the requested ids kept above.
                    if (allScenarios || requestedScenarioId == this.ScenarioList[i].corpScenarioId || requestedQualifierId == this.ScenarioList[i].corpQualifierId)
                    {
                        var tempscenario = this.ScenarioList[i];
                        CorpScenarioIdToDraw = this.ScenarioList[i].corpScenarioId;
                        // A qualifier is kept only for the active scenario. Every other scenario
                        // is drawn with qualifier 0.
                        CorpQualifierIdToDraw = CorpScenarioIdToDraw == GraphManager.ActiveScenario ? this.ScenarioList[i].corpQualifierId : 0;
                        // Anything other than the active scenario with qualifier 0 is opened in
                        // the engine. If OpenCase fails, the failure is logged and the drawing
                        // still runs.
                        if (CorpScenarioIdToDraw != GraphManager.ActiveScenario || CorpQualifierIdToDraw != 0)
                        {
                            if (!CaseEco.Instance.OpenCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw, false))
                                LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                            try
                            {
                                // Every product has its segments for this scenario and qualifier
                                // removed, but only forecast products get new ones. Non-forecast
                                // products therefore end up with no segment for this pair.
                                foreach (GraphProductViewModel product1 in _graph.Products)
                                {
                                    _graph.RemoveCumScenQualSegments(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw);
                                    if (product1.GraphForecast)
                                    {
                                        DrawQualifiersRCSegment(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw, tempscenario);
                                    }
                                }
                            }
                            finally
                            {
                                // In Report output the case is closed only when the pair differs
                                // from the case data's active scenario with qualifier 0, or when
                                // the graph's case id differs from the case data's. The finally
                                // block runs even if drawing throws.
                                if ((CorpScenarioIdToDraw != _graph.CaseData.ActiveScenario.CorpScenarioId) || (CorpQualifierIdToDraw != 0) || (_graph.CaseId != _graph.CaseData.CaseId))
                                {
                                    if (!CaseEco.Instance.CloseCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw))
                                        LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                                }
                            }
                            // continue skips the editable drawing below for this entry.
                            continue;
                        }
                        foreach (GraphProductViewModel graphProduct in _graph.Products)
                        {
                            if (allProducts || graphProduct == product)
                            {
                                // Only forecast products that are base products and not normalized
                                // get editable segments.
                                if (graphProduct.GraphForecast && !graphProduct.IsNonBaseProduct && !graphProduct.IsNormalized)
                                {
                                    // checkProjOverHist, checkForceHistCum, GraphStartCum,
                                    // GraphEndCum and ShortCutCum are instance fields, set here
                                    // for each product ahead of the DrawRCSegment calls.
                                    checkProjOverHist = UseProjOverHist(graphProduct);
                                    checkForceHistCum = false;
                                    if (forceHistCum && (!AdjustedForProjOverHist))
                                        checkForceHistCum = true;

                                    var cumPhaseProduct = _graph.MajorPhaseProduct;
                                    if (cumPhaseProduct == null)
                                    {
                                        // A missing major phase product ends the whole call with
                                        // false, leaving later entries and products undrawn.
                                        return false;
                                    }
                                    // The cum range for the curve comes from the graph data's
                                    // RCXMin and RCXMax.
                                    GraphStartCum = _graph.GraphData.RCXMin;
                                    GraphEndCum = _graph.GraphData.RCXMax;
                                    ShortCutCum = false;
                                    //if CumX phase chosen, set way to get rc curve without reg iterations
                                    //1/10/2017 however, if proj basis by cumphase, the cums might not match cumx phase of graph
                                    if (graphProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
                                    {
                                        if (graphProduct.CumXProd == cumPhaseProduct.ProductId)
                                        {
                                            ShortCutCum = true;
                                        }
                                    }
                                    bool overNormal = false;
                                    // Segments are drawn in order. The first one DrawRCSegment
                                    // refuses stops that product's remaining segments, and
                                    // overNormal is not read afterwards.
                                    for (var segNo = 0; segNo < graphProduct.Segments.Count; segNo++)
                                    {
                                        if (!DrawRCSegment(graphProduct, segNo, CorpQualifierIdToDraw, CorpScenarioIdToDraw, out overNormal))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Same as the Report branch, except that CloseCase is always called and product
                // titles are refreshed before the segments are drawn.
                for (var i = 0; i < this.ScenarioList.Count; i++)
                {
                    if (allScenarios || (requestedScenarioId == this.ScenarioList[i].corpScenarioId) || (requestedQualifierId == this.ScenarioList[i].corpQualifierId))
                    {
                        CorpScenarioIdToDraw = this.ScenarioList[i].corpScenarioId;
                        CorpQualifierIdToDraw = CorpScenarioIdToDraw == GraphManager.ActiveScenario ? this.ScenarioList[i].corpQualifierId : 0;
                        var tempscenario = this.ScenarioList[i];
                        if ((CorpScenarioIdToDraw != GraphManager.ActiveScenario) || (CorpQualifierIdToDraw != 0))
                        {
                            if (!CaseEco.Instance.OpenCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw, false))
                                LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                            try
                            {
                                foreach (GraphProductViewModel product1 in _graph.Products)
                                {
                                    _graph.RemoveCumScenQualSegments(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw);
                                    if (product1.GraphForecast)
                                    {
                                        DrawQualifiersRCSegment(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw, tempscenario);
                                    }
                                }
                            }
                            finally
                            {
                                {
                                    // Every pair opened above is closed here, without the
                                    // Report-mode test.
                                    if (!CaseEco.Instance.CloseCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw))
                                        LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                                }
                            }
                            continue;
                        }
                        foreach (GraphProductViewModel graphProduct in _graph.Products)
                        {
                            if (allProducts || (graphProduct == product))
                            {
                                if (graphProduct.GraphForecast && !graphProduct.IsNonBaseProduct && !graphProduct.IsNormalized)
                                {
                                    // The same per-product instance fields are set as in the
                                    // Report branch.
                                    checkProjOverHist = UseProjOverHist(graphProduct);
                                    checkForceHistCum = false;
                                    if ((forceHistCum) && (!AdjustedForProjOverHist))
                                        checkForceHistCum = true;

                                    var cumPhaseProduct = _graph.MajorPhaseProduct;
                                    if (cumPhaseProduct == null)
                                    {
                                        return false;
                                    }
                                    GraphStartCum = _graph.GraphData.RCXMin;
                                    GraphEndCum = _graph.GraphData.RCXMax;
                                    ShortCutCum = false;
                                    //if CumX phase chosen, set way to get rc curve without reg iterations
                                    //1/10/2017 however, if proj basis by cumphase, the cums might not match cumx phase of graph
                                    if (graphProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
                                    {
                                        if (graphProduct.CumXProd == cumPhaseProduct.ProductId)
                                        {
                                            ShortCutCum = true;
                                        }
                                    }
                                    // Titles are refreshed with the caller's operationTimeStamp
                                    // before any segment is drawn.
                                    _graph.Titles.UpdateProductTitles(graphProduct, operationTimeStamp);
                                    bool overNormal = false;
                                    for (var segNo = 0; segNo < graphProduct.Segments.Count; segNo++)
                                    {
                                        // The first segment DrawRCSegment refuses stops the rest
                                        // for this product.
                                        if (!DrawRCSegment(graphProduct, segNo, CorpQualifierIdToDraw, CorpScenarioIdToDraw, out overNormal))
                                        {
                                            break;
                                        }
                                    }
                        
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one non-editable cumulative series for a product in the given scenario and
        /// qualifier, over that pair's projection date range, and appends it to
        /// product.NonEditableSegments. It returns without adding anything if the projection dates
        /// cannot be fetched or are invalid, or if GetCumXAndYValues or VerifyXYValues fails. Where
        /// the caller removed the old segments first, such a failure leaves the product with none
        /// for that pair.
        /// </summary>
        public void DrawQualifiersRCSegment(GraphProductViewModel product,int qualifierId,int scenarioId,ScenarioInfoStruct? scenarioInfoStruct)
        {
            BralaNor.CaseSeriesData seriesData = new BralaNor.CaseSeriesData(product, product.CaseId, false, 1.0, false,
                false, false, null, true, false);

            seriesData.ScenarioId = scenarioId;
            seriesData.QualifierId = qualifierId;

            if (scenarioInfoStruct != null)
            {
                // A product label of " Gas " with abbreviations BASE and Q1 becomes "Gas
                // {BASE/Q1}". With no scenario info, no label is set here.
                seriesData.EndPointLabel = product.Label.Trim() + " {" + scenarioInfoStruct.Value.scenarioAbbr + "/" + scenarioInfoStruct.Value.qualifierAbbr + "}";
            }
            ProdDates prodDates;
            // Projection dates are fetched for this exact scenario and qualifier.
            if(!GraphManager.GetProdDates(_graph.CaseData, scenarioId, qualifierId, product.ProductId, true, out prodDates,false))
            {
                return;
            }
            DateTime forecastStart = prodDates.minProjDate;
            DateTime forecastEnd = prodDates.maxProjDate;
            // Both the projection start and end must be valid dates, or nothing is drawn.
            if (!GraphUtil.DateIsValid(forecastStart) || !GraphUtil.DateIsValid(forecastEnd))
                return;

            List<DateTime> dateList = new List<DateTime>();
            // dateList is filled from the forecast range and then handed to GetCumXAndYValues to
            // produce the X and Y values.
            FillCumPlotDates(forecastStart, forecastEnd, ref dateList);

            //Get new dataset
            var xValues = new List<double>();
            var yValues = new List<double>();

            if (!GetCumXAndYValues(product, qualifierId, scenarioId, dateList, ref xValues, ref yValues, ref seriesData))
            {
                return;
            }
            // VerifyXYValues can reject the values, and then nothing is added.
            if (!VerifyXYValues(ref xValues, ref yValues)) return;

            // The series is added to the product before the end-point label, which is given the
            // same seriesData.
            product.NonEditableSegments.Add(seriesData);

            //Label
            if (product.ShowEndPointLabel)
            {
                _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, seriesData);
            }

        }
        /// <summary>
        /// Redraws qualifier segments for every ScenarioList entry, with no id filter. Entries that
        /// are not the active scenario, or carry a qualifier, are opened, cleared and redrawn for
        /// every product, forecast or not, and then closed. The active scenario with qualifier 0 is
        /// drawn only when includingActive is true, with no OpenCase, CloseCase or segment removal
        /// around it.
        /// </summary>
        public void RedrawCumQualifiers(bool includingActive = true)
        {
            for (var i = 0; i < this.ScenarioList.Count; i++)
            {
                int CorpScenarioIdToDraw = this.ScenarioList[i].corpScenarioId;
                // As in DrawRCProjections, only the active scenario keeps its qualifier, and every
                // other scenario uses 0.
                int CorpQualifierIdToDraw = CorpScenarioIdToDraw == GraphManager.ActiveScenario ? this.ScenarioList[i].corpQualifierId : 0;
                var tempscenario = this.ScenarioList[i];
                if ((CorpScenarioIdToDraw != GraphManager.ActiveScenario) || (CorpQualifierIdToDraw != 0))
                {
                    // An OpenCase failure is only logged, and the products are still cleared and
                    // redrawn.
                    if (!CaseEco.Instance.OpenCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw, false))
                        LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                    try
                    {
                        foreach (GraphProductViewModel product1 in _graph.Products)
                        {
                            _graph.RemoveCumScenQualSegments(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw);
                            // Unlike DrawRCProjections, no GraphForecast test guards this draw.
                            DrawQualifiersRCSegment(product1, CorpQualifierIdToDraw, CorpScenarioIdToDraw, tempscenario);
                        }
                    }
                    finally
                    {
                        {
                            // CloseCase is always called for an opened pair, even if drawing
                            // throws.
                            if (!CaseEco.Instance.CloseCase(_graph.CaseId, CorpScenarioIdToDraw, CorpQualifierIdToDraw))
                                LogCl.Instance.GraphLogError("DisplayProjections.DrawRCProjections CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                        }
                    }
                    continue;
                }
                // With includingActive false, the active unqualified entry is skipped entirely.
                if (!includingActive)
                    continue;
                foreach (GraphProductViewModel product in _graph.Products)
                {
                    // CorpQualifierIdToDraw is 0 here, since only the active scenario with
                    // qualifier 0 reaches this loop. Segments are appended to NonEditableSegments
                    // without a prior RemoveCumScenQualSegments call.
                    DrawQualifiersRCSegment(product, CorpQualifierIdToDraw, CorpScenarioIdToDraw, tempscenario);
                }

            }
        }
    }
}
