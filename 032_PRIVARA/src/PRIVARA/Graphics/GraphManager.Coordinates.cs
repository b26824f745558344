/*
 * Computes screen positions for the draggable handles of the selected forecast segment, and keeps
 * graph borders, hot points, walk-mode markers, report-date lines and product projection dates in
 * step with graph mode changes. GetXandYCoord turns a segment's stored dates, rates and
 * cumulatives into x and y plot values, using GetYValue for curve rates at a middle date.
 * ChangeGraphMode resets editing state, redraws projections inside a ChangingGraphMode window,
 * then draws the hot points, walk point or report lines the new mode needs. The date methods copy
 * the case's production dates into each product, while projection form dates are only ever
 * widened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using static PRIVARA.Graphics.GlobalConst;
using static PRIVARA.PHD.EcoEngine.CaseEco;
using Color = System.Windows.Media.Color;

namespace PRIVARA.Graphics;

/// <summary>
///   The graph manager.
/// </summary>
public static partial class GraphManager
{
    #region Methods
    /// <summary>
    /// Returns false when no position can be given; x and y may already hold part of a result then
    /// (for example x set before a failed rate lookup). On a log Y axis the rate handles are scaled
    /// by YConversionFactor for most segment types. The linear-axis block handles every other case.
    /// </summary>
    public static bool GetXandYCoord(HotPointPosition whichHotPoint, out double x, out double y)
    {
        // Outputs start at zero, so a segment type or handle that no case below handles returns
        // true with the point at the origin.
        x = 0;
        y = 0;

        if (ActiveGraph is null || ActiveGraph.SelectedSegment is null)
            return false;

        // startDate is only read from the graph for rate-time styles; otherwise DefaultDate is the
        // origin that DateToRTXPos measures from.
        var startDate = CurrentUser.DefaultDate;
        // Holds the segment or deck span whose half gives the middle-handle date.
        var projduration = new TimeSpan(0);
        var midDate = CurrentUser.DefaultDate;

        if (ActiveGraph.GraphStyle == GraphStyleEnum.rateTime || ActiveGraph.GraphStyle == GraphStyleEnum.rateTime)
            if (!ActiveGraph.GraphData.GetGraphStartDate(out startDate))
                return false;

        var activeSegment = ActiveGraph.SelectedSegment;
        double midQ;

        if (ActiveGraph.IsYAxisLog())
        {
            // Placeholder that GetYValue overwrites on success; it is only read after a successful
            // call.
            midQ = -1;

            switch (activeSegment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                case Projection_TypesEnum.Proj_LinTim:
                case Projection_TypesEnum.Proj_SEDM:
                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            // The left handle sits on the segment start date and its beginning
                            // rate, the right handle on the end date and end rate.
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentDate, startDate);
                            y = activeSegment.BegQ * ActiveProduct.YConversionFactor;
                            break;

                        case HotPointPosition.Middle:
                            // GetMidDate supplies the halfway date between start and end; an
                            // invalid result stops the lookup rather than plotting at a default
                            // date.
                            if (!activeSegment.SegmentDate.GetMidDate(activeSegment.SegmentEnd, out midDate))
                                return false;

                            if (!midDate.DateIsValid())
                                return false;

                            x = ActiveGraph.DateToRTXPos(midDate, startDate);

                            if (activeSegment.SegmentType == Projection_TypesEnum.Proj_ARPS)
                            {
                                // With a zero b-factor the middle rate is taken as the geometric
                                // mean of the end rates, which is the midpoint of a straight line
                                // on a log axis; for example BegQ 100 and EndQ 25 give sqrt(2500)
                                // = 50 before scaling.
                                if (activeSegment.BFactor.NumberEqualsZero())
                                {
                                    y = Math.Pow(activeSegment.EndQ * activeSegment.BegQ, 0.5) * ActiveProduct.YConversionFactor;
                                    break;
                                }

                                // The middle-date rate from GetYValue is scaled by
                                // YConversionFactor, like the end handles above.
                                if (!GetYValue(activeSegment.SegmentType,
                                               midDate,
                                               activeSegment.SegmentDate,
                                               CurrentUser.DefaultDate,
                                               activeSegment.BegQ,
                                               activeSegment.Decline,
                                               activeSegment.BFactor,
                                               activeSegment.MinDecline,
                                               ref midQ))
                                    return false;

                                y = midQ * ActiveProduct.YConversionFactor;
                            }
                            else if (activeSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                            {
                                // SEDM is evaluated at the middle date with no minimum decline, so
                                // -1 is passed in that slot.
                                if (!GetYValue(activeSegment.SegmentType,
                                               midDate,
                                               activeSegment.SegmentDate,
                                               activeSegment.SegmentEnd,
                                               activeSegment.BegQ,
                                               activeSegment.Decline,
                                               activeSegment.BFactor,
                                               -1,
                                               ref midQ))
                                    return false;

                                y = midQ;
                            }
                            else if (activeSegment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                            {
                                // Linear-time rates use only begQ and decline; both b-factor slots
                                // get -1.
                                if (!GetYValue(activeSegment.SegmentType,
                                               midDate,
                                               activeSegment.SegmentDate,
                                               CurrentUser.DefaultDate,
                                               activeSegment.BegQ,
                                               activeSegment.Decline,
                                               -1,
                                               -1,
                                               ref midQ))
                                    return false;

                                y = midQ;
                            }

                            break;

                        case HotPointPosition.Right:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentEnd, startDate);
                            y = activeSegment.EndQ * ActiveProduct.YConversionFactor;
                            break;
                    }

                    break;

                case Projection_TypesEnum.Proj_DeckProjection:
                    var deckDate = activeSegment.SegmentDate;
                    // SelectedDeck picks one step of a deck projection; when none is selected the
                    // handle covers the whole segment.
                    var deckDeclineProj = activeSegment.SelectedDeck;

                    if (deckDeclineProj is null)
                    {
                        // Midpoint is start plus half the span in seconds; a zero span or a
                        // midpoint equal to DefaultDate means the segment has no usable dates.
                        projduration = activeSegment.SegmentEnd.Subtract(activeSegment.SegmentDate);
                        midDate = activeSegment.SegmentDate.AddSeconds(projduration.TotalSeconds / 2);

                        if (projduration == TimeSpan.Zero || midDate == CurrentUser.DefaultDate)
                            return false;

                        x = ActiveGraph.DateToRTXPos(midDate, startDate);
                        // Uses the geometric mean of the scaled end rates, so it is not multiplied
                        // by YConversionFactor again.
                        y = Math.Pow(activeSegment.ScaledBegQ * activeSegment.ScaledEndQ, 0.5);
                    }
                    else
                    {
                        // Walks deckDate forward by the month offsets of every deck step before
                        // the selected one, skipping indexes beyond the list. Example: start 1
                        // January, DeckIndex 2, offsets 3 and 6 give 1 October; a selected offset
                        // of 12 then spans to the next 1 October, with the midpoint about six
                        // months later.
                        for (var i = 0; i < deckDeclineProj.DeckIndex; i++)
                            if (i < activeSegment.DeckProjectionList.Count)
                                deckDate = deckDate.AddMonths(activeSegment.DeckProjectionList[i].MonthOffset);

                        projduration = deckDate.AddMonths(deckDeclineProj.MonthOffset).Subtract(deckDate);
                        midDate = deckDate.AddSeconds(projduration.TotalSeconds / 2);

                        if (projduration == TimeSpan.Zero || midDate == CurrentUser.DefaultDate)
                            return false;

                        x = ActiveGraph.DateToRTXPos(midDate, startDate);
                        // A deck handle always shows the step's own value, scaled to the display
                        // unit.
                        y = deckDeclineProj.DeckValue * ActiveProduct.YConversionFactor;
                    }

                    break;

                case Projection_TypesEnum.Proj_ProjSched:
                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentDate, startDate);
                            y = activeSegment.BegQ;
                            break;

                        case HotPointPosition.Middle:
                            // Although there is mid-segment point for Level, there is no real hot point for hot point editing 
                            var mid = activeSegment.GraphProduct.GetSegmentMidpoint(activeSegment.SegmentIndex);

                            // A null midpoint means the product could not compute one for this
                            // segment index.
                            if (mid == null) return false;
                            x = mid.Value.X;
                            // also, convert the y to monthly if we are drawing monthly for the level segment.
                            // invert the conversion factor since this mid-segment point is not for ediiting.
                            y = mid.Value.Y / ActiveProduct.YConversionFactor;
                            if (ActiveGraph.GraphData.BaseUnit == (byte)GraphBaseUnitEnum.VolPerDay) // daily to monthly is days per month
                                y *= DAYS_PER_MONTH;
                            break;

                        case HotPointPosition.Right:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentEnd, startDate);
                            y = activeSegment.EndQ;
                            break;

                        default:
                            return false;
                    }

                    break;

                case Projection_TypesEnum.Proj_LinCum:
                case Projection_TypesEnum.Proj_LogCum:
                    if (ActiveGraph.MajorPhaseProduct is null || ActiveProduct is null)
                        return false;

                    // Applied before any cumulative is read, so the x axis precedence matches the
                    // active and major-phase products.
                    ProjectionDrawXAxisPrecedence(ActiveProduct, ActiveGraph.MajorPhaseProduct);

                    var begGorCum = activeSegment.BegCum;
                    var endGorCum = activeSegment.EndCum;
                    var _ = CurrentUser.DefaultDate;
                    // Middle handle x is the arithmetic mean of the cumulatives; BegCum 1000 and
                    // EndCum 3000 give 2000.
                    var mGor = endGorCum / 2 + begGorCum / 2;
                    double xVal = 0;

                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            xVal = activeSegment.BegCum;

                            // A zero beginning cumulative is allowed for the left handle, but the
                            // middle and right handles need a positive cumulative.
                            if (xVal < 0)
                                return false;

                            y = activeSegment.BegQ;
                            break;

                        case HotPointPosition.Middle:
                            xVal = mGor;

                            if (xVal <= 0)
                                return false;

                            if (activeSegment.SegmentType == Projection_TypesEnum.Proj_LinCum)
                            {
                                // The rate at the middle cumulative comes from the matching curve
                                // through the two end points, not from averaging the rates.
                                if (!ParametricFunctions.GetLinCumVCum(activeSegment.BegQ, activeSegment.EndQ, xVal, activeSegment.BegCum, activeSegment.EndCum, ref y))
                                    return false;
                            }
                            else if (activeSegment.SegmentType == Projection_TypesEnum.Proj_LogCum)
                            {
                                if (!ParametricFunctions.GetLogCumVCum(activeSegment.BegQ, activeSegment.EndQ, xVal, activeSegment.BegCum, activeSegment.EndCum, ref y))
                                    return false;
                            }
                            else
                            {
                                return false;
                            }

                            break;

                        case HotPointPosition.Right:
                            xVal = activeSegment.EndCum;

                            if (xVal <= 0)
                                return false;

                            y = activeSegment.EndQ;
                            break;
                    }

                    // The chosen cumulative becomes x for all three handles; in this branch the
                    // cumulative is used directly rather than through DateToRTXPos.
                    x = xVal;

                    break;

                case Projection_TypesEnum.Proj_MatBal:
                case Projection_TypesEnum.Proj_Formula:
                    // Material-balance and formula segments have no draggable handles on a log
                    // axis.
                    return false;
            }

            return true;
        }
        {
            switch (activeSegment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                case Projection_TypesEnum.Proj_LinTim:
                case Projection_TypesEnum.Proj_SEDM:
                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentDate, startDate);
                            y = activeSegment.BegQ;
                            break;

                        case HotPointPosition.Middle:
                            // Midpoint is half the span in seconds; a zero-length segment or one
                            // whose midpoint lands on DefaultDate cannot be edited from the
                            // middle.
                            projduration = activeSegment.SegmentEnd.Subtract(activeSegment.SegmentDate);
                            midDate = activeSegment.SegmentDate.AddSeconds(projduration.TotalSeconds / 2);

                            if (projduration == TimeSpan.Zero || midDate == CurrentUser.DefaultDate)
                                return false;

                            x = ActiveGraph.DateToRTXPos(midDate, startDate);

                            double tempY = 0;
                            // The middle rate comes from the segment's curve at midDate, so the
                            // handle sits on the drawn line.
                            if (!GetYValue(activeSegment.SegmentType,
                                           midDate,
                                           activeSegment.SegmentDate,
                                           CurrentUser.DefaultDate,
                                           activeSegment.BegQ,
                                           activeSegment.Decline,
                                           activeSegment.BFactor,
                                           activeSegment.MinDecline,
                                           ref tempY))
                                return false;

                            y = tempY;
                            break;

                        case HotPointPosition.Right:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentEnd, startDate);
                            y = activeSegment.EndQ;
                            break;

                        default:
                            return false;
                    }

                    break;

                case Projection_TypesEnum.Proj_LinCum:
                case Projection_TypesEnum.Proj_LogCum:
                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            x = activeSegment.BegCum;
                            y = activeSegment.BegQ;
                            break;

                        case HotPointPosition.Middle:

                                // The middle cumulative handle uses the geometric mean on a log X
                                // axis and the arithmetic mean otherwise, matching where the
                                // midpoint falls on screen.
                                if (ActiveGraph.IsXAxisLog())
                                    x = Math.Sqrt(activeSegment.BegCum * activeSegment.EndCum);
                                else
                                    x = (activeSegment.BegCum + activeSegment.EndCum) / 2;

                                if (ActiveGraph.IsYAxisLog())
                                    y = Math.Sqrt(activeSegment.BegQ * activeSegment.EndQ);
                                else
                                    y = (activeSegment.BegQ + activeSegment.EndQ) / 2;

                            break;

                        case HotPointPosition.Right:
                            x = activeSegment.EndCum;
                            y = activeSegment.EndQ;
                            break;
                    }

                    break;

                case Projection_TypesEnum.Proj_DeckProjection:
                    var deckDate = activeSegment.SegmentDate;
                    var deckDeclineProj = activeSegment.SelectedDeck;

                    if (deckDeclineProj is null)
                    {
                        projduration = activeSegment.SegmentEnd.Subtract(activeSegment.SegmentDate);
                        midDate = activeSegment.SegmentDate.AddSeconds(projduration.TotalSeconds / 2);
                        x = ActiveGraph.DateToRTXPos(midDate, startDate);
                        // On a linear axis the unselected deck handle uses the arithmetic mean of
                        // the scaled rates.
                        y = (activeSegment.ScaledBegQ + activeSegment.ScaledEndQ) / 2 * ActiveProduct.YConversionFactor;
                    }
                    else
                    {
                        for (var i = 0; i < deckDeclineProj.DeckIndex; i++)
                            if (i < activeSegment.DeckProjectionList.Count)
                                deckDate = deckDate.AddMonths(activeSegment.DeckProjectionList[i].MonthOffset);

                        projduration = deckDate.AddMonths(deckDeclineProj.MonthOffset).Subtract(deckDate);
                        midDate = deckDate.AddSeconds(projduration.TotalSeconds / 2);
                        x = ActiveGraph.DateToRTXPos(midDate, startDate);
                        y = deckDeclineProj.DeckValue;
                    }

                    // Unlike the log branch, the zero-span check runs after x and y are set, so a
                    // false return leaves them filled.
                    if (projduration == TimeSpan.Zero || midDate == CurrentUser.DefaultDate)
                        return false;

                    break;

                case Projection_TypesEnum.Proj_ProjSched:
                    switch (whichHotPoint)
                    {
                        case HotPointPosition.Left:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentDate, startDate);
                            y = activeSegment.BegQ;
                            break;

                        case HotPointPosition.Middle:
                            projduration = activeSegment.SegmentEnd.Subtract(activeSegment.SegmentDate);
                            midDate = activeSegment.SegmentDate.AddSeconds(projduration.TotalSeconds / 2);

                            if (projduration == TimeSpan.Zero || midDate == CurrentUser.DefaultDate)
                                return false;

                            x = ActiveGraph.DateToRTXPos(midDate, startDate);

                            // A scheduled segment's middle handle is the plain average of its end
                            // rates.
                            y = (activeSegment.EndQ + activeSegment.BegQ) / 2;
                            break;

                        case HotPointPosition.Right:
                            x = ActiveGraph.DateToRTXPos(activeSegment.SegmentEnd, startDate);
                            y = activeSegment.EndQ;
                            break;

                        default:
                            return false;
                    }

                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the rate at the given date for an Arps, linear time or stretched exponential segment.
    /// </summary>
    /// <param name="segmentType"></param>
    /// <param name="midDate"></param>
    /// <param name="segmentDate"></param>
    /// <param name="segmentEnd"></param>
    /// <param name="begQ"></param>
    /// <param name="decline"></param>
    /// <param name="bFactor"></param>
    /// <param name="minDecline"></param>
    /// <returns></returns>
    public static bool GetYValue(Projection_TypesEnum segmentType,
                                 DateTime midDate,
                                 DateTime segmentDate,
                                 DateTime segmentEnd,
                                 double begQ,
                                 double decline,
                                 double bFactor,
                                 double minDecline,
                                 ref double yVal)
    {
        // Chooses the curve by segment type; any other type returns false and leaves yVal
        // unchanged.
        switch (segmentType)
        {
            case Projection_TypesEnum.Proj_ARPS:
                // The Arps rate depends on elapsed time from segmentDate to midDate together with
                // decline, b-factor and minimum decline.
                if (!ParametricFunctions.GetArpsQt(midDate, segmentDate, begQ, decline, bFactor, minDecline, ref yVal))
                    return false;

                break;

            case Projection_TypesEnum.Proj_LinTim:
                if (!ParametricFunctions.GetLinTimQt(midDate, segmentDate, begQ, decline, ref yVal))
                    return false;

                break;

            case Projection_TypesEnum.Proj_SEDM:
                // Note the argument order: the beginning rate comes first and the start date
                // before the target date.
                if (!ParametricFunctions.GetSEDMQt(begQ, segmentDate, midDate, decline, bFactor, ref yVal))
                    return false;

                break;

            default:
                return false;
        }

        return true;
    }

    private static void VisuallyActivateDeactivateGraph(GraphViewModel graph, bool activate)
    {
        if (graph is null)
            return;

        // The strings are resource key names for the border brush: accent for the active graph,
        // the plain input background otherwise.
        graph.FlexChartControl.SetGraphBorder(activate ? "MainAccentBrush" : "GraphMainInputBackgroundBrushSolid");
    }

    private static void ResetGraphBorderVisualHighlights()
    {
        // Only the graph equal to ActiveGraph gets the accent border; all others are reset.
        foreach (var graph in Graphs)
            VisuallyActivateDeactivateGraph(graph, graph == ActiveGraph);
    }

    /// <summary>
    ///   Clears the reportAsOfEclDisplayed of the FlexChart graph flags.
    /// </summary>
    public static void ClearAllAsOfEclLines()
    {
        // Null entries in Graphs are skipped.
        for (var i = 0; i < Graphs.Count; i++)
            if (Graphs[i] is not null)
                Graphs[i].HideRptEclLines();
    }

    public static void ShowAsOfEclOnAllGraphs()
    {
        // Graphs not currently visible are only marked dirty instead of having their report lines
        // drawn now.
        foreach (var graph in Graphs)
            if (graph is not null)
                if (!graph.IsVisible)
                    graph.MakeDirty();
                else
                    graph.DrawReportEclLines();
    }

    /// <summary>
    ///   Clears the hot points in all of the graphs.
    /// </summary>
    public static void ClearAllHotPoints()
    {
        foreach (var graph in Graphs)
            graph.ClearHotPoints();
    }
    /// <summary>
    /// this routine will draw all of the hotpoints for active segments, not just the proj segment.
    /// the Projection 'DrawXXXXProjection' routines only draw hotpoints for the proj (indexNum)
    /// segment.
    /// </summary>
    public static void DrawSegmentHotPoints()
    {
        // Hot points stay only on the active graph; every other graph is cleared first.
        foreach (var graph in Graphs)
            if (!graph.IsActiveGraph)
                graph.ClearHotPoints();

        if (ActiveGraph == null)
            return;

        // When reference lines can be drawn, the focused reference line's hot points replace the
        // segment's hot points.
        if (!ActiveGraph.CanDrawReferenceLines)
        {
            if (HasActiveGraphWithSelectedProductSegment)
                ActiveGraph.DrawHotPoints(ActiveGraph.SelectedSegment);
        }
        else
        {
            // Takes the first reference line that has focus, is enabled on this graph and matches
            // its rate-time axis style.
            var activeRefLine = GraphReferenceLines.FirstOrDefault(r => r.HasFocus &&
                                                                        ActiveGraph.IsRefLineActiveOnGraph(r.LineType) &&
                                                                        r.XAxisType == ActiveGraph.GraphData.RtAxisStyle);

            // A line needs both X and Y values before its handles can be drawn.
            if (activeRefLine != null && activeRefLine.XValues.Count > 0 && activeRefLine.YValues.Count > 0)
                ActiveGraph.DisplayProjections.DrawReferenceLineHotPoints(activeRefLine.XValues, activeRefLine.YValues, activeRefLine);
        }
    }

    /// <summary>
    /// this routine is acutally drawing the walk mode tic mark, not the walk points
    /// </summary>
    public static void DrawActiveWalkPoint()
    {
        if (GraphMode != GraphModeEnum.Walk)
            return;

        if (!HasActiveGraphWithSelectedProductSegment)
            return;

        // A walk date at or before DefaultDate counts as unset, so it defaults from the case
        // report date; if that is also unset nothing is drawn.
        if (ActiveGraph.WalkData.WalkDate <= CurrentUser.DefaultDate)
        {
            if (ActiveGraph.CaseData.ReportDate <= CurrentUser.DefaultDate)
                return;

            // the following code ensures that the report date the walk date defaults to is within the graph range. if not
            // it will fallback to either graph start OR graph end
            if (ActiveGraph.GraphData.GetGraphStartDate(out var graphStart) &&
                ActiveGraph.GraphData.GetGraphEndDate(out var graphEnd))
                if (ActiveGraph.CaseData.ReportDate < graphStart)
                    ActiveGraph.WalkData.WalkDate = graphStart;
                else if (ActiveGraph.CaseData.ReportDate > graphEnd)
                    ActiveGraph.WalkData.WalkDate = graphEnd;
                else
                    ActiveGraph.WalkData.WalkDate = ActiveGraph.CaseData.ReportDate;
            else
                ActiveGraph.WalkData.WalkDate = ActiveGraph.CaseData.ReportDate;
        }

        // Hands the resolved date to the overload, which repeats the mode and selection checks.
        DrawActiveWalkPoint(ActiveGraph.WalkData.WalkDate);
    }

    public static void DrawActiveWalkPoint(DateTime newDate)
    {
        if (GraphMode != GraphModeEnum.Walk)
            return;

        if (!HasActiveGraphWithSelectedProductSegment)
            return;

        // Places the walk marker at newDate for the selected product, with -1 in the second slot.
        ActiveGraph.WalkData.WalkPoint(newDate, -1, ActiveGraph.SelectedProduct);
    }

    /// <summary>
    ///   Changes the graph mode, and calls the underlying calls for changing graph behavior.
    /// </summary>
    /// <param name="newMode">The new mode.</param>
    public static void ChangeGraphMode(GraphModeEnum newMode,
                                       GraphModeEnum previousMode)
    {
        // The finally block syncs the chart's walk flag with newMode even if a reset step throws.
        try
        {
            // Any cull or multi-point state is turned off unless the new mode is Forecast.
            if (ActiveGraph != null && newMode != GraphModeEnum.Forecast && ActiveGraph.GraphState != GraphStateEnum.Normal)
                ActiveGraph.CullOrMultiPointModeOff(true, true);

            // The constant-decline lock is cleared outside Forecast mode, but only when the
            // default segment editor is shown.
            if (newMode != GraphModeEnum.Forecast && Editor.SelectedSegmentEditorType == ProjectionSegmentEditorType.Default &&
                Editor.SelectedSegmentEditor is SegmentEditorViewModel segEditor)
                segEditor.ConstDeclineLockIsChecked = false;

            if (ActiveGraph != null)
                ActiveGraph.BetaBendMode = false;

            #region mode determined reset

            // Normal mode clears report-date lines unless the setting keeps them shown, removes
            // all hot points and resets any walk state to DefaultDate.
            if (newMode == GraphModeEnum.Normal)
            {
                if (!GraphSettingsViewModel.Instance.DispRptECLIsChecked)
                    GraphManager.ClearAllAsOfEclLines();

                // related to HIP segments and editor ensure HIP points are drawn even select another graph that is not active
                GraphManager.ClearAllHotPoints();

                if (ActiveGraph != null && ActiveGraph.SelectedSegment != null)
                {
                    ActiveGraph.WalkData.ClearWalkPoint();
                    ActiveGraph.WalkData.WalkDate = CurrentUser.DefaultDate;
                }

                // in the toggle redraw projections routine, if false projOverHist, but segment is visually
                // disable, it will reenable it and we always want to draw the projections in normal mode
                GraphManager.ChangingGraphMode = true;
                // ChangingGraphMode is true only for the duration of this redraw.
                GraphManager.ReDrawProjectionsIfProjOverHistFalse();
                GraphManager.ChangingGraphMode = false;
            }
            else
            {
                // else the previous mode is walk, and newMode is not walk; so, clean up walk
                if (newMode == GraphModeEnum.Walk && ActiveGraph != null && HasActiveGraphWithSelectedProductSegment)
                    Editor.WalkPrecedenceSelectedIndex = ActiveProduct.ProjHasPrecedence ? 1 : 0;
                else if (previousMode == GraphModeEnum.Walk && ActiveGraph != null && ActiveGraph.SelectedSegment != null)
                    ActiveGraph.WalkData.ClearWalkPoint();

                GraphManager.ChangingGraphMode = true;
                GraphManager.ReDrawProjectionsIfProjOverHistFalse();
                GraphManager.ChangingGraphMode = false;

                // Walk mode is initialised only after the redraw, so the walk point is placed on
                // freshly drawn projections.
                if (HasActiveGraphWithSelectedProductSegment && newMode == GraphModeEnum.Walk && ActiveGraph != null)
                    ActiveGraph.WalkData.InitWalkMode(ActiveGraph.SelectedSegment);

                // Segment hot points are drawn only in Forecast mode; report-date lines are
                // refreshed for every non-Normal mode.
                if (newMode == GraphModeEnum.Forecast)
                    GraphManager.DrawSegmentHotPoints();

                GraphManager.ShowAsOfEclOnAllGraphs();
            }

            #endregion
        }
        finally
        {
            // Reached on every exit path, including the early exceptions above.
            if (ActiveGraph != null) ActiveGraph.FlexChartControl.InWalkMode = newMode == GraphModeEnum.Walk;
        }
    }

    /// <summary>
    /// there are cases where the displayProjections Initializes the calling of toggle redraw (initial case load)
    /// and others where the user is changing projecftions that we need to toggle redraws, but only those projections
    /// that do not have projOverHist set (IP should have reset it to false). this routine will fre the GraphMade -> FC ActionEvent
    /// in the FC VM that it will control behaviors in overrides, specifically, toggle redraw
    /// </summary>
    private static void ReDrawProjectionsIfProjOverHistFalse()
    {
        // having the flag 'ForceRedrawProducts' so we don't ever get infinite loop between Editor and this
        ForceRedrawProducts = true;
        // Both flags stay set only while this loop runs; the finally block resets them even if a
        // draw throws.
        RedrawAllQualifiers = true;

        try
        {
            // A graph is redrawn in full if any one of its products has projOverHist false; a
            // graph where every product has it true is left untouched.
            foreach (var graph in Graphs)
                if (graph.Products.Any(p => !p.GetProjOverHist()))
                    graph.DisplayProjections.DrawProjections(ActiveScenario, 0, true, ActiveProduct, true, DateTime.Now, false);
        }
        finally
        {
            ForceRedrawProducts = false;
            RedrawAllQualifiers = false;
        }
    }

    public static void UpdateActiveProductEcoInfoDates()
    {
        // Does nothing when no product is active.
        if (ActiveProduct != null)
            ActiveProduct.UpdateProductEcoInfoDates();
    }

    /// <summary>
    /// Updates the product's projection dates from the case's production dates.
    /// </summary>
    /// <param name="product"></param>
    public static void UpdateProductEcoInfoDates(this ForecastProductViewModel product)
    {
        // Prefers production dates cached on the case data and asks the eco engine only when this
        // product has no cached entry.
        GraphsCaseDataModel caseDataModel = GetCaseData(product); // AllBaseProdDates set from CalcEngineVM

        ProdDates prodDates;
        if (caseDataModel.AllBaseProdDates.ContainsKey(product.ProductId))
        {
            prodDates = caseDataModel.AllBaseProdDates[product.ProductId];
        }
        else if (!CaseEcoInstance.GetProdDates(product.CaseId, product.ScenarioId, 0, product.ProductId, false, out prodDates))
        {
            // The error is shown, and execution still goes on to use the prodDates that the failed
            // call returned.
            GraphManager.ShowFatalError($"Eco Engine GetProdDates error: {CaseEcoInstance.LastError}");
        }

        GraphManager.UpdateProdInfoDates(product, prodDates.minProjDate, prodDates.maxProjDate);
    }

    public static void UpdateProdInfoDates(ForecastProductViewModel product,
                                           DateTime minDate,
                                           DateTime maxDate)
    {
        // Invalid dates are ignored, so a missing bound never overwrites the product's current
        // value.
        if (minDate.DateIsValid())
        {
            // Projection dates follow the engine exactly, and are only assigned when they differ.
            if (product.MinProjectionDate != minDate)
                product.MinProjectionDate = minDate;

            // Form dates only widen: with MinFormDate in March, a January minDate moves it to
            // January, but a June minDate leaves it in March. An invalid form date is always
            // replaced.
            if (minDate < product.MinFormDate || !product.MinFormDate.DateIsValid())
                product.MinFormDate = minDate;
        }

        if (maxDate.DateIsValid())
        {
            if (product.MaxProjectionDate != maxDate)
                product.MaxProjectionDate = maxDate;

            if (maxDate > product.MaxFormDate || !product.MaxFormDate.DateIsValid())
                product.MaxFormDate = maxDate;
        }
    }

    /// <summary>
    /// Returns whether the case needs to be recalcualted
    /// False - no recalc
    /// True - recalc
    /// </summary>
    /// <param name="forecastProduct"></param>
    /// <returns></returns>
    public static bool ProjectionChanged(ForecastProductViewModel forecastProduct)
    {
        // When the eco engine is not to be notified, the answer is always that a recalculation is
        // needed.
        if (!NotifyEcoEngine)
            return true;

        if (forecastProduct == null)
            return false;

        // Segments are copied into an IGraphInfo list because the engine call takes its list by
        // reference.
        IList<IGraphInfo> refList = forecastProduct.ForecastData.Segments.Cast<IGraphInfo>().ToList();
        if (!ProjectionChanged(forecastProduct, ref refList))
            return false;

        return true;
    }


    private static bool ProjectionChanged(ForecastProductViewModel forecastProduct, ref IList<IGraphInfo> refList)
    {

        // Packs the product's projection start link (hard date, link type, offset, linked product
        // and segment) in the shape the eco engine expects.
        var projLinkDate = new ProjLinkDate
        {
            hardDate = forecastProduct.ProjectionStartDate.LinkDate,
            linkType = forecastProduct.ProjectionStartDate.LinkType,
            offset = forecastProduct.ProjectionStartDate.Offset,
            corpProductId = forecastProduct.ProjectionStartDate.ProductId,
            segment = forecastProduct.ProjectionStartDate.LinkSegment
        };

        var productChanged = CaseEcoInstance.ProjectionChanged(forecastProduct.ProductId, ref projLinkDate, ref refList);

        // On a change the case's production dates and global titles are refreshed before
        // returning, so callers see updated dates.
        if (productChanged)
        {
            var caseModel = GetCaseData(forecastProduct);
            UpdateAllProdDates(caseModel);
            caseModel.UpdateGlobalTitles(-1);
        }
        return productChanged;
    }

    public static void UpdateProductInfoDates(this ForecastProductViewModel product)
    {
        // Products without segments keep their current dates.
        if (!product.HasSegments)
            return;

        // Formula products take their dates from the engine for the current case and active
        // scenario; if that lookup fails the dates stay unchanged.
        if (product.ProjectionBasis == ProjectionBasisEnum.Formula)
        {
            if (GetProdDates(CurrentCaseData, ActiveScenario, 0,
                             product.ProductId, false, out var prodDates, false))
                UpdateProdInfoDates(product, prodDates.minProjDate, prodDates.maxProjDate);

            return;
        }

        // Other products take their range from their own segments' start and end dates.
        GraphManager.UpdateProdInfoDates(product, product.GetStartDate(), product.GetEndDate());
    }
    #endregion
}
