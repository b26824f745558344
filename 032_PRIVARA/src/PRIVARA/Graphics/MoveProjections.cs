/*
 * Turns mouse drags on the left, middle and right hot points of the selected forecast segment into
 * new segment dates, rates, cumulative volumes and declines, then redraws and saves.
 * MouseDownMoveProjection records the grabbed handle and the drag origin in the shared HotSpotData
 * and caches mouse-down segment values. MouseMoveMoveProjection repeats the move on every pointer
 * step, and MouseUpMoveProjection applies the final move if the pointer moved, clears HotSpotData
 * and undims the graphs. Show_Coordinates turns axis positions into a date or cumulative X and a
 * clamped Y, and MoveProjection dispatches by handle, segment type and graph style. Reference-line
 * dragging is a separate path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BralaNor;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.Utility;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
	/// <summary>
	/// Represents MoveProjections.
	/// </summary>
    public class MoveProjections
    {
        /// <summary>
        /// The graph.
        /// </summary>
        private readonly GraphViewModel _graph;
		/// <summary>
		/// The unit string.
		/// </summary>
		private string _unitString;
		/// <summary>
		/// The max start cum.
		/// </summary>
		private double _maxStartCum;
		/// <summary>
		/// The seg cum list.
		/// </summary>
		private List<SegCumInfoStruct> _segCumList = new List<SegCumInfoStruct>();
		/// <summary>
		/// The max start date.
		/// </summary>
		private DateTime _maxStartDate = CurrentUser.DefaultDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveProjections"/> class.
        /// </summary>
        /// <param name="graphViewModel">The graph view model.</param>
        public MoveProjections(GraphViewModel graphViewModel)
        {
            // Instance methods reach the selected segment, its product, the axes and the cached
            // mouse-down values through this graph view model, so each instance acts on one graph;
            // the static helpers further down take their segment or product as arguments instead.
            _graph = graphViewModel;
        }

        /// <summary>
        /// Mouse down move projection.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="whichHotSpot">The which hot spot.</param>
        /// <param name="isSurrogate">If true, is surrogate.</param>
        /// <param name="ignoreMinMax">If true, ignore min max.</param>
        public void MouseDownMoveProjection(double x, double y, HotPointPosition whichHotSpot, bool isSurrogate, bool ignoreMinMax = false)
        {
	        //Debug
	        GraphManager.DebugText = string.Empty;

            // Returns before HotSpotData is initialised when no segment is selected, the segment
            // has no graph product, or it is not drawn on this graph; nothing about the drag is
            // recorded in that case.
            if (_graph.SelectedSegment == null || _graph.SelectedSegment.GraphProduct == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return;

            GraphProductViewModel graphProduct = _graph.SelectedSegment.GraphProduct;

            // The unit label is kept in _unitString and handed by ref to every Show_Coordinates
            // call of the drag, which only replaces it with an empty string when it is null or
            // blank.
            _unitString = _graph.YAxisLabelsData.UnitString(graphProduct, false, 0, ProdRoleEnum.projection, false);

            HotEventTypeEnum eventMgr;
            // Each handle maps to its own event type; any other position ends the call before
            // HotSpotData is touched, so this call records nothing for it.
            switch (whichHotSpot)
            {
                case HotPointPosition.Left:
                    eventMgr = HotEventTypeEnum.LeftProjectionPt;
                    break;
                case HotPointPosition.Middle:
                    eventMgr = HotEventTypeEnum.MidProjectionPt;
                    break;
                case HotPointPosition.Right:
                    eventMgr = HotEventTypeEnum.RightProjectionPt;
                    break;
                default:
                    return;
            }

			// HotSpotData is shared drag state: the move and mouse-up handlers compare its
			// EventType with the handle they are given and return without acting on a mismatch, so
			// a drag continues only on the handle that started it.
			HotSpotData.Initialize(eventMgr, graphProduct);

			// Copies are passed because Show_Coordinates clamps its position arguments by ref to
			// the axis limits unless ignoreMinMax is set.
			double xPos = x;
			double yPos = y;

			Show_Coordinates(ref xPos, ref yPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord, ref _unitString, ignoreMinMax);
            // Records the starting date or cumulative X and the Y as the drag origin, or as
            // surrogate handle values; moveDays and moveQ in the movers are measured from these,
            // and MoveProjectionDraw records them again after every accepted step.
            UpdateHotSpotData(yCoord, xCoordDate, xCoordCum, isSurrogate);

            // Left and right drags snapshot the segment's decline-minimum date, start, decline and
            // BegQ so GetConstDeclineQiOnDrag can rebuild the curve from its mouse-down state; the
            // middle handle does not use that snapshot.
            if (whichHotSpot != HotPointPosition.Middle)
                CacheMouseDownSegVals();
        }

        /// <summary>
        /// Cache mouse down seg vals.
        /// </summary>
        private void CacheMouseDownSegVals()
        {
            // The snapshot lives on the graph and stays fixed for the whole drag while the segment
            // itself changes on each move; ClearCachedMouseDownSegVals resets it after mouse-up.
            _graph.MouseDownDminDate = _graph.SelectedSegment.DMinDate;
            _graph.MouseDownSegStart = _graph.SelectedSegment.SegmentDate;
            _graph.MouseDownDi = _graph.SelectedSegment.Decline;
            _graph.MouseDownQi = _graph.SelectedSegment.BegQ;
        }

        /// <summary>
        /// Clear cached mouse down seg vals.
        /// </summary>
        private void ClearCachedMouseDownSegVals()
        {
            // GetConstDeclineQiOnDrag compares di and qi with -999 and tests the start date with
            // DateIsValid before using them, so these values mark the snapshot as unset;
            // MoveProjectionLeftPtTimeBasedRT also tests the decline-minimum date before taking
            // the snapshot path.
            _graph.MouseDownDminDate = CurrentUser.DefaultDate;
            _graph.MouseDownSegStart = CurrentUser.DefaultDate;
            _graph.MouseDownDi = -999;
            _graph.MouseDownQi = -999;
        }

        /// <summary>
        /// Dim projections and history.
        /// </summary>
        /// <param name="dim">The dim.</param>
        public void DimProjectionsAndHistory(bool dim)
        {
            // When dimming is disabled globally, or the current case is a qualifier-value case,
            // neither dimming nor undimming happens, so the call with false at mouse-up is skipped
            // as well.
            if (!GraphManager.DimmingAllowed) return;
            if (GraphManager.CurrentCaseData.CaseType == PRIVARA.PhdSql.Tables.GroupTypesEnum.Cases_QualifierVal) return;

            // Every open graph is walked, not only this one, so projections and history dim
            // together across all windows during a drag.
            foreach (GraphViewModel graph in GraphManager.Graphs)
            {
                if (graph == null) continue;

                // With no active product the id -1 is used, so a product then counts as active
                // only if its own ProductId is -1.
                int activeProductId = GraphManager.ActiveProduct == null ? -1 : GraphManager.ActiveProduct.ProductId;
                bool isActiveGraph = graph == GraphManager.ActiveGraph;

                foreach (GraphProductViewModel product in graph.Products)
                {
                    bool isActiveProduct = product.ProductId == activeProductId;
                    // The chart control receives both flags so it can draw the active product on
                    // the active graph differently from the rest; passing dim as false restores
                    // normal drawing.
                    graph.FlexChartControl.DimProjectionsAndHistory(dim, product, isActiveProduct, isActiveGraph);
                }
            }
        }
		#region LinearRegression
		/// <summary>
		/// Linear-regression drags only move the regression window: the left handle sets its start
		/// date and the right handle its end date from the mouse X, the mouse Y is not used, and
		/// the middle handle is refused with false.
		/// </summary>
		public bool MouseMoveMoveProjectionLinearRegression(double x, double y, HotPointPosition whichHotSpot, bool isMouseUp)
		{
			if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
				return false;

			GraphProductViewModel graphProduct = _graph.SelectedSegment.GraphProduct;

			// Moving is set before the handle check so MouseUpHandlerLinearRegression knows the
			// pointer moved after mouse-down and applies the final date there.
			HotSpotData.Moving = true;

			// The handle must match the event type stored at mouse-down; a mismatch returns false
			// without moving anything.
			switch (whichHotSpot)
			{
				case HotPointPosition.Left:
					if (HotSpotData.EventType != HotEventTypeEnum.LeftProjectionPt)
						return false;
					break;
				case HotPointPosition.Right:
					if (HotSpotData.EventType != HotEventTypeEnum.RightProjectionPt)
						return false;
					break;
				default:
					return false;
			}

			double tempXPos = x;
			double tempYPos = y;

			// ignoreMinMax keeps its default of false, so the X position is clamped inside the
			// axis range before it becomes a date; only xCoordDate is used afterwards.
			Show_Coordinates(ref tempXPos, ref tempYPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord, ref _unitString);

			return MoveLinearRegression(whichHotSpot, graphProduct, xCoordDate, isMouseUp);
		}

		/// <summary>
		/// Accepts a new date only if the window stays non-empty: a left date must lie before the
		/// current end and a right date after the current start. Example: with the window ending at
		/// month 24, dragging the left handle to month 30 is refused and false returned.
		/// </summary>
		public bool MoveLinearRegression(HotPointPosition whichHotSpot, GraphProductViewModel product, DateTime newDate, bool isMouseUp)
		{
			var returnValue = false;

			switch (whichHotSpot)
			{
				case HotPointPosition.Left:
					if (newDate < product.LinearRegressionEndDate)
					{
						product.LinearRegressionStartDate = newDate;
						// Each accepted date redraws the regression line straight away, both
						// during the drag and on mouse-up.
						_graph.DrawLinearRegression(product);
						returnValue = true;
					}
					break;
				case HotPointPosition.Right:
					if (newDate > product.LinearRegressionStartDate)
					{
						product.LinearRegressionEndDate = newDate;
						_graph.DrawLinearRegression(product);
						returnValue = true;
					}
					
					break;
			}
			
			// False means no date changed, which is also the result for any handle other than left
			// or right.
			return returnValue;
		}
		#endregion
		/// <summary>
		/// Mouse move move projection.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="whichHotSpot">The which hot spot.</param>
		/// <param name="isMouseUp">If true, is mouse up.</param>
		/// <param name="ignoreMinMax">If true, ignore min max.</param>
		/// <param name="isSurrogate">If true, is surrogate.</param>
		/// <param name="xRatio">The x ratio.</param>
		/// <param name="yRatio">The y ratio.</param>
		/// <returns>The bool</returns>
		public bool MouseMoveMoveProjection(double x, double y, HotPointPosition whichHotSpot, bool isMouseUp, bool ignoreMinMax, bool isSurrogate, double xRatio = -1, double yRatio = -1)
        {
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;
            // Linear-regression products are handed off before Moving is set here; that path sets
            // Moving itself and only moves the regression dates.
            if(_graph.SelectedSegment.GraphProduct.LinearRegression)
				return MouseMoveMoveProjectionLinearRegression(x, y, whichHotSpot, isMouseUp);

			HotSpotData.Moving = true;

            // When both ratios keep their -1 default this is an ordinary drag and the handle must
            // match the event type recorded at mouse-down; when either ratio is supplied the check
            // is skipped and the move follows whatever HotSpotData.EventType holds.
            if (Utils.NumberEquals(xRatio, -1) && Utils.NumberEquals(yRatio, -1))
            {
                switch (whichHotSpot)
                {
                    case HotPointPosition.Left:
                        if (HotSpotData.EventType != HotEventTypeEnum.LeftProjectionPt)
                            return false;
                        break;
                    case HotPointPosition.Middle:
                        if (HotSpotData.EventType != HotEventTypeEnum.MidProjectionPt)
                            return false;
                        break;
                    case HotPointPosition.Right:
                        if (HotSpotData.EventType != HotEventTypeEnum.RightProjectionPt)
                            return false;
                        break;
                    default:
                        return false;
                }
            }

			double tempXPos = x;
			double tempYPos = y;

			// A positive ratio scales the position and forces ignoreMinMax, so scaled moves may
			// land outside the axis range. Example: a Y of 200 with yRatio 1.1 becomes 220. Zero
			// or negative ratios, including the -1 default, leave the position as given.
			if (yRatio > 0.0)
			{
				tempYPos = tempYPos * yRatio;
				ignoreMinMax = true;
			}

			if (xRatio > 0.0)
			{
				tempXPos = tempXPos * xRatio;
				ignoreMinMax = true;
			}

			Show_Coordinates(ref tempXPos, ref tempYPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord, ref _unitString, ignoreMinMax);

            // Marks this graph as mid-drag; MouseUpMoveProjection sets it back to false after the
            // final move.
            _graph.DraggingSegment = true;
            
            // The result is whatever MoveProjection reports for this step; false means the step
            // was refused or produced no change.
            return MoveProjection(xCoordDate, xCoordCum, yCoord, isMouseUp, ignoreMinMax, isSurrogate);
        }
		#region LinearRegression
		public bool MouseUpHandlerLinearRegression(double x, double y, HotPointPosition whichHotSpot)
		{
			if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
				return false;

			GraphProductViewModel graphProduct = _graph.SelectedSegment.GraphProduct;

			// Same handle check as the move path: only a left or right drag begun on the same
			// handle is finished here; otherwise HotSpotData is left as it is and false returned.
			switch (whichHotSpot)
			{
				case HotPointPosition.Left:
					if (HotSpotData.EventType != HotEventTypeEnum.LeftProjectionPt)
						return false;
					break;
				case HotPointPosition.Right:
					if (HotSpotData.EventType != HotEventTypeEnum.RightProjectionPt)
						return false;
					break;
				default:
					return false;
			}

			var returnValue = false;

			// The final date is applied only if the pointer moved after mouse-down, so a click
			// without a drag changes nothing.
			if (HotSpotData.Moving)
			{
				double tempXPos = x;
				double tempYPos = y;

				Show_Coordinates(ref tempXPos, ref tempYPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord, ref _unitString);
				returnValue = MoveLinearRegression(whichHotSpot, graphProduct, xCoordDate, true);
			}

			// HotSpotData is cleared whether or not a date changed, ending the recorded drag state
			// for this handle.
			HotSpotData.Clear();
			
			return returnValue;
		}
		#endregion

		/// <summary>
		/// Mouse up move projection.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="whichHotSpot">The which hot spot.</param>
		/// <param name="isSurrogate">If true, is surrogate.</param>
		/// <param name="ignoreMinMax">If true, ignore min max.</param>
		public void MouseUpMoveProjection(double x, double y, HotPointPosition whichHotSpot, bool isSurrogate, bool ignoreMinMax = false)
        {
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return;

			// Regression products are finished by their own handler, and this method returns
			// before the undimming, the DraggingSegment reset and the snapshot clearing done at
			// its end.
			if (_graph.SelectedSegment.GraphProduct.LinearRegression)
			{
				MouseUpHandlerLinearRegression(x, y, whichHotSpot);
				return;
			}
			bool isMouseUp = true;
            // As on mouse move, the handle must match the event type recorded at mouse-down;
            // otherwise nothing is cleared, saved or undimmed.
            switch (whichHotSpot)
            {
                case HotPointPosition.Left:
                    if (HotSpotData.EventType != HotEventTypeEnum.LeftProjectionPt)
                        return;
                    break;
                case HotPointPosition.Middle:
                    if (HotSpotData.EventType != HotEventTypeEnum.MidProjectionPt)
                        return;
                    break;
                case HotPointPosition.Right:
                    if (HotSpotData.EventType != HotEventTypeEnum.RightProjectionPt)
                        return;
                    break;
                default:
                    return;
            }

            // Moving has to be read before HotSpotData.Clear in the finally block resets the
            // shared state.
            bool WasMoving = HotSpotData.Moving;

			if (WasMoving)
			{
				// The wait cursor is shown only when a final recalculation and save will actually
				// run.
				GraphManager.SetWaitCursor(true, true);
			}

			try
			{
				// Perform the adjustment
				if (WasMoving)
				{
					double xPos = x;
					double yPos = y;

					Show_Coordinates(ref xPos, ref yPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord, ref _unitString, ignoreMinMax);
					// The final move runs with isMouseUp true, which makes MoveProjection save the
					// segment and UpdateGraphAfterSegmentChange run its full mouse-up update
					// across graphs.
					MoveProjection(xCoordDate, xCoordCum, yCoord, isMouseUp, ignoreMinMax, isSurrogate);
				}
			}
			finally
			{
				// The finally block clears HotSpotData and restores the cursor even when the final
				// move throws.
				HotSpotData.Clear();

				if (WasMoving)
				{
					GraphManager.SetWaitCursor(false, true);
				}
			}

			// These steps follow the try/finally, so they run only when the final move returns
			// normally: all graphs are undimmed, this graph leaves drag mode and the mouse-down
			// snapshot is reset.
			DimProjectionsAndHistory(false);
            _graph.DraggingSegment = false;
            ClearCachedMouseDownSegVals();
        }

        /// <summary>
        /// Clear cached sched list.
        /// </summary>
        private void ClearCachedSchedList()
        {
            // The schedule values are collected once per drag in MoveProjection and dropped only
            // here on mouse-up, so each step rescales from the values present at drag start rather
            // than from the previous step's result.
            _originalSchedList.Clear();
        }

	    /// <summary>
	    /// The original sched list.
	    /// </summary>
	private List<double> _originalSchedList = new List<double>();

        /// <summary>
        /// Gets the sched seg point list.
        /// </summary>
        /// <param name="newCount">The new count.</param>
        /// <returns>The IList.SchedSegPoint.</returns>
        private List<SchedSegPoint> GetSchedSegPointList(int newCount)
        {
            // Returns null when no schedule values have been cached; MoveProjection treats null as
            // a refused move.
            if (!_originalSchedList.Any())
                return null;

            List<SchedSegPoint> graphPtList = new List<SchedSegPoint>();

            // Point i pairs the index i with the i-th cached monthly value.
            for (int i = 0; i < _originalSchedList.Count; i++)
            {
                SchedSegPoint p = new SchedSegPoint { x = i, y = _originalSchedList[i] };
                graphPtList.Add(p);
            }

            // oldCount is the number of intervals between cached values, and ratio stretches the
            // index axis so the last cached point lands at newCount. Example: 5 values (4
            // intervals) and newCount 8 give ratio 2 and x positions 0, 2, 4, 6 and 8.
            int oldCount = _originalSchedList.Count - 1;

            double ratio = newCount / ((double)oldCount);

            for (int p = 0; p < graphPtList.Count; p++)
            {
                // The point is copied out, changed and written back, which keeps the change
                // whether SchedSegPoint is a struct or a class.
                SchedSegPoint pt = graphPtList[p];
                double X = graphPtList[p].x;
                X = X * ratio;
                pt.x = X;
                graphPtList[p] = pt;
            }

            return graphPtList;
        }

        /// <summary>
        /// Gets the sched seg point prod value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="graphPtList">The graph pt list.</param>
        /// <returns>The double.</returns>
        private double GetSchedSegPointProdValue(int index, List<SchedSegPoint> graphPtList)
        {
            // A null or empty list yields 0 as the value.
            if (graphPtList == null || !graphPtList.Any())
                return 0;

            int X1Ndx = -1;
            int X2Ndx = -1;
            // Finds the first pair of neighbouring points whose x range contains the index; an
            // index equal to a shared x matches the lower pair first.
            for (int x = 0; x < (graphPtList.Count - 1); x++)
            {
                if (index >= graphPtList[x].x && index <= graphPtList[x + 1].x)
                {
                    X1Ndx = x;
                    X2Ndx = x + 1;
                    break;
                }
            }

            // When no pair brackets the index, because it lies past the last x, the last two
            // points are used so the value is extrapolated along the final interval; a one-point
            // list uses that point for both ends.
            if (X1Ndx == -1)
            {
                if (graphPtList.Count == 1)
                {
                    X1Ndx = (graphPtList.Count - 1);
                }
                else
                {
                    X1Ndx = (graphPtList.Count - 2);
                }
                X2Ndx = (graphPtList.Count - 1);
            }

            // The value comes from an exponential through the two bracketing points rather than a
            // straight line. Example: points (0, 100) and (2, 400) at index 1 give m = ln 4 / 2
            // and 100 × e^(ln 4 / 2) = 200, the geometric mean of the two.
            double deltaX = index - graphPtList[X1Ndx].x;
            double y2 = graphPtList[X2Ndx].y;
            double y1 = graphPtList[X1Ndx].y;
            double x2 = graphPtList[X2Ndx].x;
            double x1 = graphPtList[X1Ndx].x;
            double b = graphPtList[X1Ndx].y;
            return GetYVal(deltaX, y2, y1, x2, x1, b);
        }

	    /// <summary>
	    /// Moves the projection.
	    /// </summary>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="isMouseUp">If true, is mouse up.</param>
	    /// <param name="ignoreMinMax">If true, ignore min max.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjection(DateTime xCoordDate, double xCoordCum, double yCoord, bool isMouseUp, bool ignoreMinMax, bool isSurrogate)
        {
            // One step of a drag, run on every mouse move and once more on mouse-up. Scheduled
            // segments moved by an end handle are handled wholly in the first block; everything
            // else is dispatched below to a mover chosen by handle, segment type and graph style,
            // then drawn by MoveProjectionDraw and saved on mouse-up.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            bool retValue = false;

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            if (product == null)
                return false;

            // A fresh cumulative list is built on each step; on rate-cum graphs it holds start and
            // end cumulatives per segment, indexed by segment index, and ResolveArpCums reads and
            // updates it.
            _segCumList = new List<SegCumInfoStruct>();
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
	            ForecastProductViewModel majorPhaseProduct;
	            // Cumulative X positions are measured on the major phase product, which is the
	            // selected product itself when their ids match.
	            if (product.ProductId == _graph.MajorPhaseProductId)
                    majorPhaseProduct = product;
                else
                    majorPhaseProduct = _graph.MajorPhaseProduct;

                ForecastProductViewModel cumXProduct = GraphManager.GetCumXForecastData(product);

                // Without a major phase product or a cumulative-X forecast the rate-cum move
                // cannot be placed, so it is refused.
                if (majorPhaseProduct == null || cumXProduct == null)
                    return false;

                // A segment that FillSegCums marks as invalid cannot be moved. If the fill itself
                // fails the check is skipped; a list left without an entry for the segment makes
                // ResolveArpCums refuse the move later.
                if (ProductsUtil.FillSegCums(product, majorPhaseProduct, cumXProduct, ref _segCumList) && !_segCumList[_graph.SelectedSegment.SegmentIndex].segmentValid)
                    return false;
            }

            // These deltas are filled by the movers and read by MoveProjectionDraw: moveDays is a
            // date shift, moveQ a rate shift on the current axis scale and moveProjSchedMonths a
            // whole-month shift for schedules.
            double moveDays = 0.0;
            int moveProjSchedMonths = 0;
            double moveQ = 0.0;

            // The event type is copied once so the dispatch and post-processing below use the
            // value recorded at mouse-down.
            HotEventTypeEnum eventTypeToMove = HotSpotData.EventType;

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                // Scheduled segments moved by an end handle change length by adding or removing
                // monthly values and are then reshaped; every path of this block returns, so only
                // the middle handle of a schedule continues below.
                if (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt || HotSpotData.EventType == HotEventTypeEnum.LeftProjectionPt)
                {
                    try
                    {
                        SegmentViewModel schedSegment = _graph.SelectedSegment;
                        ObservableCollection<ScheduledSegmentViewModel> ssegments = schedSegment.ScheduledSegmentList;

                        // The values present at drag start are cached on the first step only;
                        // ClearCachedSchedList empties the list on mouse-up.
                        if (!_originalSchedList.Any())
                        {
                            foreach (ScheduledSegmentViewModel s in ssegments)
                            {
                                _originalSchedList.Add(s.ProductValue);
                            }
                        }

                        // The reference date for the grabbed end: the surrogate handle date, the
                        // month after the last scheduled value for the right handle, or the
                        // segment start for the left handle.
                        DateTime newLastProductDate = isSurrogate
                            ? HotSpotData.SurrogateHandleDate
                            : (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt
                                ? ssegments.Last().ProductDate.AddMonths(1)
                                : schedSegment
                                    .SegmentDate);

                        TimeSpan monthDif = xCoordDate - newLastProductDate;
                        moveDays = monthDif.TotalDays;

                        // The day offset is rounded to whole 30-day months. Example: 44 days give
                        // 1.47, so 1 month; 14 days give 0, and moveDays is then zeroed so a small
                        // wobble leaves dates alone. Math.Round rounds halves to even, so 45 and
                        // 75 days both give 2.
                        moveProjSchedMonths = Convert.ToInt16(Math.Round(moveDays / 30.0));
                        if (moveProjSchedMonths == 0)
                            moveDays = 0.0;

                        if (HotSpotData.EventType != HotEventTypeEnum.RightProjectionPt)
                        {
                            // A left-handle move with the EUR locked or a linked projection start
                            // may not shift time, so both shifts are zeroed; the zero month count
                            // then leads to the early return further down.
                            if ((product.LockMajEUR) || (product.ProjectionStartDate.LinkType != Link_DatesEnum.None))
                            {
                                moveProjSchedMonths = 0;
                                moveDays = 0.0;
                            }
                        }

                        // lastValue is the stored value at the grabbed end, or the surrogate
                        // handle Y; it is the base for the vertical ratio.
                        double lastValue = isSurrogate
                            ? HotSpotData.SurrogateHandleYCoord
                            : (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt
                                ? ssegments.Last().ProductValue
                                : ssegments.First().ProductValue);

                        double ratio = 0.0;
                        if (Utils.NumberNotEquals(lastValue, 0.0))
                        {
                            // ratio compares the mouse Y with the end value after both conversion
                            // factors. Example: a last value of 100 with factors multiplying to 1
                            // and a mouse Y of 150 give ratio 1.5. A zero last value leaves ratio
                            // at 0.
                            ratio = yCoord / (lastValue * GraphManager.GetRatioYConvFactor(product) * product.YConversionFactor);
                        }

                        // The schedule is reshaped only when the ratio is positive and not exactly
                        // 1; adding values further down switches reshaping on as well.
                        bool resizePointGraphAtEnd = ((ratio > 0.0) && (Math.Abs(ratio - 1.0) > Double.Epsilon));

                        DateTime tempDate = schedSegment.SegmentDate;
                        if (eventTypeToMove == HotEventTypeEnum.LeftProjectionPt)
                        {
                            // Moving the left end re-dates the schedule from a start shifted by
                            // the month count; a right move keeps the current start.
                            tempDate = tempDate.AddMonths(moveProjSchedMonths);
                        }

                        // The cached curve is stretched over the new number of intervals. Example:
                        // 12 values and a right drag of 3 months give newCount 14, so the 11
                        // cached intervals are spread over 14 and resampled into 15 values.
                        List<SchedSegPoint> graphPtList = GetSchedSegPointList((ssegments.Count() - 1) + moveProjSchedMonths);
                        if (graphPtList == null)
                            return false;

                        // With no whole-month change the step returns false here, so a purely
                        // vertical drag of a scheduled end does nothing; the finally block still
                        // clears the cache on mouse-up.
                        if (moveProjSchedMonths == 0)
                            return false;

                        if (moveProjSchedMonths < 0)
                        {
                            // Negative months mean the end moved earlier: the left handle then
                            // adds values and the right handle removes them. The count is capped
                            // at one less than the number of values.
                            moveProjSchedMonths = Math.Abs(moveProjSchedMonths);
                            if (moveProjSchedMonths >= ssegments.Count())
                                moveProjSchedMonths = ssegments.Count() - 1;

                            if (HotSpotData.EventType == HotEventTypeEnum.LeftProjectionPt)
                            {
                                while (moveProjSchedMonths > 0)
                                {
                                    // Each added value copies the current first value; the
                                    // resampling below replaces it when the curve is reshaped,
                                    // which adding turns on.
                                    schedSegment.AddScheduledSegment(new PRIVARA.PhdSql.Tables.GraphSchedSegmentInfoStruc { ProductValue = ssegments.First().ProductValue, Status = RecordStatus.Insert });
                                    moveProjSchedMonths--;
                                    resizePointGraphAtEnd = true;
                                }
                            }
                            else
                            {
                                while (moveProjSchedMonths > 0)
                                {
                                    // At least two scheduled values are kept; reaching that limit
                                    // refuses the step, with the values removed so far already
                                    // gone.
                                    if (ssegments.Count() <= 2)
                                        return false;

                                    ScheduledSegmentViewModel lastSeg = ssegments[ssegments.Count() - 1];
                                    schedSegment.DeleteScheduledSegment(lastSeg);
                                    moveProjSchedMonths--;
                                }
                            }
                        }
                        else
                        {
                            if (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt)
                            {
                                // Positive months mean the end moved later: the right handle adds
                                // values copying the last one, and the left handle removes values
                                // from the front.
                                while (moveProjSchedMonths > 0)
                                {
                                    schedSegment.AddScheduledSegment(new PRIVARA.PhdSql.Tables.GraphSchedSegmentInfoStruc { ProductValue = ssegments.Last().ProductValue, Status = RecordStatus.Insert });
                                    moveProjSchedMonths--;
                                    resizePointGraphAtEnd = true;
                                }
                            }
                            else
                            {
                                while (moveProjSchedMonths > 0)
                                {
                                    if (ssegments.Count() <= 2)
                                        return false;

                                    ScheduledSegmentViewModel firstSeg = ssegments[0];
                                    schedSegment.DeleteScheduledSegment(firstSeg);
                                    moveProjSchedMonths--;
                                }
                            }
                        }

                        // Provisional dates follow the new value count: a right move keeps the
                        // start, a left move keeps the end and counts back one month per value.
                        if (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt)
                            schedSegment.SetSegmentDates(schedSegment.SegmentDate, schedSegment.SegmentDate.AddMonths(ssegments.Count()));
                        else if (HotSpotData.EventType == HotEventTypeEnum.LeftProjectionPt)
                            schedSegment.SetSegmentDates(schedSegment.SegmentEnd.AddMonths(-ssegments.Count()), schedSegment.SegmentEnd);

                        for (int x = 0; x < ssegments.Count(); x++)
                        {
                            ScheduledSegmentViewModel thisSegment = ssegments[x];

                            // When reshaping, each value is resampled from the stretched
                            // drag-start curve before it gets its month offset and a date one
                            // month after the previous value.
                            if (resizePointGraphAtEnd)
                            {
                                thisSegment.ProductValue = GetSchedSegPointProdValue(x, graphPtList);
                            }

                            thisSegment.MonthOffset = x;
                            thisSegment.ProductDate = tempDate;
                            tempDate = tempDate.AddMonths(1);
                        }

                        if (resizePointGraphAtEnd)
                        {
                            // The curve is then tilted in log space so the grabbed end meets the
                            // mouse Y. For the right end, value i is divided by
                            // (last/target)^(i/(n-1)): with 5 values, a last value of 200 and a
                            // target of 100 the factors are 1, 0.84, 0.71, 0.59 and 0.5.
                            if (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt)
                            {
                                // Walking forward leaves the last value untouched until the final
                                // step, so every exponent is computed with the same last value.
                                for (int i = 0; i < ssegments.Count(); i++)
                                {
                                    ScheduledSegmentViewModel mySeg = ssegments[i];

                                    mySeg.ProductValue = Math.Exp(Math.Log(mySeg.ProductValue) - ((Math.Log(ssegments.Last().ProductValue) - Math.Log(yCoord / GraphManager.GetRatioYConvFactor(product))) *
                                                                                                  (i / (ssegments.Count() - 1.0))));
                                }
                            }
                            else
                            {
                                // For the left end the tilt is mirrored and the loop runs from the
                                // last index down, so the first value stays unchanged until the
                                // final step and every exponent uses it.
                                for (int i = ssegments.Count() - 1; i >= 0; i--)
                                {
                                    ScheduledSegmentViewModel mySeg = ssegments[i];

                                    mySeg.ProductValue = Math.Exp(Math.Log(mySeg.ProductValue) - ((Math.Log(ssegments.First().ProductValue) - Math.Log(yCoord / GraphManager.GetRatioYConvFactor(product))) *
                                                                                                  ((ssegments.Count() - 1 - (double)i) / (ssegments.Count() - 1.0))));
                                }
                            }
                        }

                        // The segment dates are reset from the month of the first value to the
                        // month after the last.
                        schedSegment.SetSegmentDates(ssegments.First().ProductDate, ssegments.Last().ProductDate.AddMonths(1));

                        #region Save

                        // BegQ and EndQ are kept equal to the two ends of the schedule.
                        schedSegment.BegQ = ssegments.First().ProductValue;
                        schedSegment.EndQ = ssegments.Last().ProductValue;
                        // DateShift snaps the segment ends to month starts when moveDays is
                        // non-zero; the graphs are then synchronised with the segment list,
                        // product dates refreshed and the graph redrawn or saved according to
                        // isMouseUp.
                        DateShift(schedSegment, eventTypeToMove, moveDays);
                        GraphManager.SynchGraphsWithSegmentListChanges(_graph, product, true);
                        MoveSchedProjectionRightPtTimeBasedRT(schedSegment, isMouseUp);

                        // With lock points on, the neighbouring segments are tied to this
                        // segment's new end points.
                        if (GraphManager.Editor.LockPoints)
                        {
                            SegmentUtils.LockDown(product, eventTypeToMove, _graph.SelectedSegment.SegmentIndex);
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed; the step still reports true below.
                        LogCl.Instance.GraphLogError(ex, true);
                    }
                    finally
                    {
                        // The drag-start values are dropped only on mouse-up, so every earlier
                        // step resamples from the same curve.
                        if (isMouseUp)
                        {
                            ClearCachedSchedList();
                        }
                    }
                    return true;
                }
            }

            // Only the middle handle of a schedule reaches this point, so the left-handle test is
            // true here; with the EUR locked the shifts start at zero.
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched && HotSpotData.EventType != HotEventTypeEnum.LeftProjectionPt && product.LockMajEUR)
            {
                moveProjSchedMonths = 0;
                moveDays = 0.0;
            }

            var message = string.Empty;
            // Refreshes _maxStartDate and _maxStartCum; _maxStartCum limits where a
            // cumulative-based left move may put the start and caps water-flood shifts.
            GraphManager.GetStartLimits(product, product.ProjectionBasis, ref _maxStartDate, ref _maxStartCum, ref message);

			// Time-based segment types use date movers on rate-time graphs and
			// cumulative-resolving movers on rate-cum graphs; any other type uses the
			// cumulative-based movers whatever the style. A time-based type on a graph of neither
			// style leaves retValue false.
			switch (eventTypeToMove)
            {
                case HotEventTypeEnum.LeftProjectionPt:

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM|| _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection|| _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    retValue = MoveProjectionLeftPtTimeBasedRT(ref xCoordDate, ref yCoord, GraphManager.ForecastDeclineMode, ref moveDays, ref moveQ, isSurrogate);
                }
                        else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                {
                    retValue = MoveProjectionLeftPtTimeBasedRC(ref xCoordCum, ref yCoord, out moveDays, out moveQ);
                }
            }
            else
                    {
                        retValue = MoveProjectionLeftPtCumBasedRC(ref xCoordCum, yCoord, _maxStartCum, isSurrogate);
                    }
                    break;

                case HotEventTypeEnum.MidProjectionPt:

            // The middle handle also accepts scheduled segments here, because only their
            // end-handle moves were handled above.
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                    {
                        if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                        {
                            retValue = MoveProjectionMidPtTimeBasedRT(ref xCoordDate, ref yCoord, ref moveDays, ref moveQ, ref moveProjSchedMonths, isMouseUp, ignoreMinMax, isSurrogate);
                        }
                        else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                        {
                            retValue = MoveProjectionMidPtTimeBasedRC(ignoreMinMax, ref xCoordCum, ref yCoord, out moveDays, out moveQ);
                        }
                    }
                    else
                    {
                        retValue = MoveProjectionMidPtCumBasedRC(ref xCoordCum, yCoord, isSurrogate);
                    }
                    break;

                case HotEventTypeEnum.RightProjectionPt:
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    retValue = MoveProjectionRightPtTimeBasedRT(ref xCoordDate, ref yCoord, GraphManager.ForecastDeclineMode, ref moveDays, ref moveQ, isSurrogate);
                }
                        else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                {
                        retValue = MoveProjectionRightPtTimeBasedRC(ref xCoordCum, ref yCoord, ref moveDays, ref moveQ);
                    }
                    }
                    else
                    {
                        retValue = MoveProjectionRightPtCumBasedRC(ref xCoordCum, yCoord, isSurrogate);
                    }
                    break;
            }

            // Post-processing runs only when the mover accepted the step.
            if (retValue)
            {
                // With the EUR locked, middle and right moves keep their dates when
                // MoveProjectionDraw runs.
                if (product.LockMajEUR)
                {
                    if (eventTypeToMove == HotEventTypeEnum.MidProjectionPt || eventTypeToMove == HotEventTypeEnum.RightProjectionPt)
                        moveDays = 0.0;
                }

				// MoveProjectionDraw applies any deck or schedule scaling, date snapping and
				// lock-down, redraws, and records HotSpotData again at the current coordinates, so
				// the next step is measured from here rather than from mouse-down.
				retValue = MoveProjectionDraw(eventTypeToMove, moveDays, moveQ, isMouseUp, xCoordDate, yCoord, xCoordCum, isSurrogate);

                if (_graph.BetaBendMode)
                {
                    // In beta-bend mode the bend marker is kept at the time midpoint of the
                    // segment. Example: a 100-day segment puts it 50 days after the start.
                    var start = _graph.SelectedSegment.SegmentDate;
                    var end = _graph.SelectedSegment.SegmentEnd;

                    var dur = end.Subtract(start);

                    var bendDate = start.AddMinutes(dur.TotalMinutes / 2);

                    _graph.BetaBend.UpdateBetaBendDate(bendDate);
                }

                // On mouse-up a deck segment moved at its left end resets the editor's start date,
                // editing on the active graph ends and the segment is saved.
                if (isMouseUp)
                {
                    if (eventTypeToMove == HotEventTypeEnum.LeftProjectionPt && _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                    {
                        DeckSegmentEditorViewModel deckEditor = GraphManager.Editor.SelectedSegmentEditor as DeckSegmentEditorViewModel;
                        if (deckEditor != null)
                            deckEditor.ResetSegmentStartDate(_graph.SelectedSegment.SegmentDate);
                    }

                    GraphManager.Editor.SegmentEditOnActiveGraph = false;

                    _graph.SelectedSegment.SaveSegment(false);
                }

                // After any accepted step the segment editor's decline-minimum date is refreshed
                // to match the changed curve.
                SegmentEditorViewModel segmentEditor = GraphManager.Editor.SelectedSegmentEditor as SegmentEditorViewModel;
                if (segmentEditor != null)
                    segmentEditor.UpdateDeclineMinDate();
            }

            return retValue;
        }

        /// <summary>
        /// Gets the y val.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y2">The y2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="b">The </param>
        /// <returns>The double.</returns>
        private double GetYVal(double x, double y2, double y1, double x2, double x1, double b)
        {
            // An exponential through (x1, y1) and (x2, y2): m is the log slope per unit x and the
            // result is b·e^(m·x), where x is the offset from x1 and b is y1. Both y values must
            // be positive for the logarithms to be defined.
            double m = (Math.Log(y2) - Math.Log(y1)) / (x2 - x1);
            return b * Math.Exp(m * x);
        }

        /// <summary>
        /// Move sched projection right pt time based rt.
        /// </summary>
        /// <param name="currentSegment">The current segment.</param>
        /// <param name="isMouseUp">If true, is mouse up.</param>
        private void MoveSchedProjectionRightPtTimeBasedRT(SegmentViewModel currentSegment, bool isMouseUp)
        {
            // Called for both left and right scheduled moves: the forecast product's info dates
            // are refreshed before the graph update so redraws and saves see the new span.
            GraphManager.UpdateProductInfoDates(currentSegment.ForecastProduct);

            UpdateGraphAfterSegmentChange(currentSegment, isMouseUp);
        }

	    /// <summary>
	    /// Moves the projection left pt time based rt.
	    /// </summary>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="forecastDeclMode">The forecast decline mode.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjectionLeftPtTimeBasedRT(ref DateTime xCoordDate, ref double yCoord, bool forecastDeclMode, ref double moveDays, ref double moveQ, bool isSurrogate)
        {
            // Moves the start of a time-based segment on a rate-time graph. It may rewrite
            // xCoordDate and yCoord to a constrained point, sets the segment start, BegQ and
            // Decline itself, and reports moveDays and moveQ for MoveProjectionDraw; false refuses
            // the step.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            // In forecast decline mode a drag locked to one axis cannot slide the start along the
            // curve, so it is refused.
            if (forecastDeclMode)
            {
                if (GraphManager.Editor.VertMoveOnly || GraphManager.Editor.HorzMoveOnly)
                    return false;
            }

            SegmentViewModel segment = _graph.SelectedSegment;
            GraphProductViewModel product = segment.GraphProduct;

            DateTime tempSegStart = segment.SegmentDate;
            DateTime tempSegEnd = segment.SegmentEnd;
            moveDays = 0.0;
            bool tempValue = true;
            double testMinDeclineOnDrag = 0.0;
            bool gotYCoord = false;

            if (isSurrogate)
            {
                // For a surrogate handle the Y to use is derived from the curve through the handle
                // position, and the step stops if that fails.
                gotYCoord = GetSurrogateYCoord(segment, HotEventTypeEnum.LeftProjectionPt, ref yCoord);
                if (!gotYCoord)
                    return false;
            }

            // origYCoord keeps the Y before any constraint; in decline mode with a surrogate it is
            // handed back at the end so the handle follows the mouse.
            double origYCoord = yCoord;

            // Recompleted or linked cases, and products whose projection start is linked, keep the
            // start date: xCoordDate is pinned to the current start or the surrogate handle date,
            // so only the rate may change.
            if (_graph.CaseData.IsRecompletionOrLinked)
            {
                if (isSurrogate)
                    xCoordDate = HotSpotData.SurrogateHandleDate;
                else
                    xCoordDate = segment.SegmentDate;
            }
            else if (GraphManager.ActiveProduct.ProjectionStartDate.LinkType != Link_DatesEnum.None)
            {
                if (isSurrogate)
                    xCoordDate = HotSpotData.SurrogateHandleDate;
                else
                    xCoordDate = segment.SegmentDate;
            }
            else
            {
                if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                {
                    // Deck segments only report how far the start moved; the deck is rescaled
                    // later in MoveProjectionDraw through ScaleDeckSeg. A vertical-only drag
                    // reports success with no shift.
                    moveQ = 0.0;
                    if (GraphManager.Editor.VertMoveOnly)
                        return true;
                    
                    if (isSurrogate)
                        moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                    else
	                    moveDays = (xCoordDate - HotSpotData.OrigStartXDate).TotalDays;

                    return true;
                }
                else if (forecastDeclMode)
                {
                    // In decline mode the start slides along the existing curve and yCoord is
                    // replaced by the curve's rate at the new date; with a surrogate the handle's
                    // displacement is applied to the current start.
                    DateTime tmpMoveDate = xCoordDate;
                    if (isSurrogate)
                    {
                        moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                        tmpMoveDate = segment.SegmentDate.AddDays(moveDays);
                    }

                    if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS)
                    {
                        // The start may not reach the end of an Arps segment.
                        if (tmpMoveDate >= segment.SegmentEnd)
                            return false;

                        if (GraphUtil.IsExponential(segment.BFactor))
                        {
                            // For an exponential curve qi is back-calculated at the new start from
                            // the fixed end rate. If it would exceed MaxYValue the start is pulled
                            // forward to where the curve reaches MaxYValue: the end minus years ×
                            // DAYS_PER_YEAR.
                            double qi = 0;
                            ParametricFunctions.GetArpsQi(tmpMoveDate, segment.SegmentEnd, segment.EndQ, segment.BFactor, segment.Decline, segment.MinDecline, ref qi);
                            if (qi > GraphConst.MaxYValue)
                            {
                                double years = 0;
                                if (!ParametricFunctions.GetArpsYears(GraphConst.MaxYValue, segment.EndQ, segment.BFactor, segment.Decline, segment.MinDecline, ref years))
                                    return false;

                                xCoordDate = segment.SegmentEnd.AddDays(-1.0 * years * GlobalConst.DAYS_PER_YEAR);
                                if (!GraphUtil.DateIsValid(xCoordDate))
                                    return false;

                                yCoord = GraphConst.MaxYValue;
                            }
                            else
                            {
                                if (qi > 0.0)
                                    yCoord = qi;
                            }
                        }
                        else
                        {
                            // For a hyperbolic curve with a mouse-down snapshot,
                            // GetConstDeclineQiOnDrag supplies qi; the decline checked later is
                            // MinDecline once the new start is on or after the snapshot's
                            // decline-minimum date, otherwise the current Decline.
                            double testQi = 0.0;
                            if (GraphUtil.DateIsValid(_graph.MouseDownDminDate))
                            {
                                if (!this.GetConstDeclineQiOnDrag(segment, tmpMoveDate, ref xCoordDate, ref testQi) || (testQi < 0.0)) // This is where the decline shifting takes place
                                    return false;

                                yCoord = testQi;

                                if (tmpMoveDate >= _graph.MouseDownDminDate)
                                    testMinDeclineOnDrag = segment.MinDecline;
                                else
                                    testMinDeclineOnDrag = segment.Decline;
                            }
                            else
                            {
                                // Without a snapshot, a later start reads the rate off the current
                                // curve and computes the decline at that point; an earlier start
                                // extrapolates backwards through GetConstantArpsQi, which also
                                // returns the decline.
                                if (tmpMoveDate > segment.SegmentDate)
                                {
                                    if (!ParametricFunctions.GetArpsQt(tmpMoveDate, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, segment.MinDecline, ref testQi) || testQi < 0.0)
                                        return false;

                                    yCoord = testQi;

                                    if (!ParametricFunctions.GetArpsIDecl(testQi, segment.Decline, segment.BegQ, segment.BFactor, ref testMinDeclineOnDrag))
                                        return false;
                                }
                                else
                                {
                                    if (!ParametricFunctions.GetConstantArpsQi(tmpMoveDate, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, ref testQi, ref testMinDeclineOnDrag)) // This does the x axis of decline shifting
                                        return false;

                                    yCoord = testQi;
                                }
                            }
                        }
                    }
                    else if (segment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                    {
                        double Qi = 0.0;
                        // SEDM qi is back-calculated from the fixed end; a failed or non-positive
                        // result leaves the mouse Y in place.
                        if (ParametricFunctions.GetSEDMQi(segment.EndQ, tmpMoveDate, segment.SegmentEnd, segment.Decline, segment.BFactor, ref Qi))
                        {
                            if (Qi > 0.0)
                                yCoord = Qi;
                        }
                    }
                    else if (segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                    {
                        double Qi = 0.0;
                        // LinTim qi comes from the fixed end; if the line would already be at or
                        // below zero at the new start, the start is moved to where the line
                        // reaches 1e-15 and BegQ and yCoord become 0.
                        ParametricFunctions.GetLinTimQi(segment.SegmentEnd, tmpMoveDate, segment.EndQ, segment.Decline, ref Qi);
                        if (Qi > 0.0)
                        {
                            yCoord = Qi;
                        }
                        else
                        {
                            int kick = 0;
                            double y = 0;
                            if (ParametricFunctions.GetLinTimYears(1e-15, segment.EndQ, segment.Decline, ref y))
                            {
                                xCoordDate = segment.SegmentEnd.AddDays(-(y * GlobalConst.DAYS_PER_YEAR));
                                segment.SetSegmentDates(xCoordDate, _graph.SelectedSegment.SegmentEnd);

                                segment.BegQ = kick;
                                yCoord = kick;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if (!isSurrogate)
            {
                // A direct drag is refused unless the new start lies more than one day before the
                // end and is a valid date.
                if (segment.SegmentEnd.AddDays(-1) <= xCoordDate || !GraphUtil.DateIsValid(xCoordDate))
                {
                    moveDays = 0.0;
                    moveQ = 0.0;
                    tempValue = false;
                    return tempValue;
                }
            }

            if (isSurrogate)
            {
                // Surrogate drags in decline mode move the start by the moveDays already found.
                // Otherwise Arps, SEDM and LinTim starts move only if more than 30 days remain
                // before the end: a new start 25 days before the end gives 0.83 and is ignored.
                if (forecastDeclMode)
                {
                    DateTime xCoordDateNew = segment.SegmentDate.AddDays(moveDays);
                    if (segment.SegmentDate != xCoordDateNew)
                        segment.SetSegmentDates(xCoordDateNew, segment.SegmentEnd);
                }
                else
                {
                    if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                    {
                        int forMoveProjSchedMonths = 0;
                        ForceToStartOfNearestMonth(ref xCoordDate, xCoordDate, out forMoveProjSchedMonths);
                    }
                    moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                    if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS
                        || segment.SegmentType == Projection_TypesEnum.Proj_SEDM
                        || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                    {
                        DateTime xCoordDateNew = segment.SegmentDate.AddDays(moveDays);
                        if ((segment.SegmentEnd - xCoordDateNew).TotalDays / 30.0 > 1.0)
                            segment.SetSegmentDates(xCoordDateNew, segment.SegmentEnd);
                    }
                }
            }
            else
            {
                // Direct drags measure moveDays from OrigStartXDate, which MoveProjectionDraw
                // records again after every accepted step, and set the start of Arps, SEDM and
                // LinTim segments to the mouse date unless the drag is vertical-only.
                if (segment.SegmentDate != xCoordDate)
                {
                    if (!GraphManager.Editor.VertMoveOnly)
                    {
                        if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                        {
                            int forMoveProjSchedMonths = 0;
                            ForceToStartOfNearestMonth(ref xCoordDate, xCoordDate, out forMoveProjSchedMonths);
                        }
                        moveDays = (xCoordDate - HotSpotData.OrigStartXDate).TotalDays;
                        if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS
                            || segment.SegmentType == Projection_TypesEnum.Proj_SEDM
                            || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                        {
                            if (segment.SegmentDate != xCoordDate)
                                segment.SetSegmentDates(xCoordDate, segment.SegmentEnd);
                        }
                    }
                }
            }

            if (!gotYCoord & isSurrogate)
            {
                if (forecastDeclMode)
                {
                    if (!GraphManager.Editor.HorzMoveOnly)
                        segment.BegQ = segment.BegQ;
                }

                else if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS
                         || segment.SegmentType == Projection_TypesEnum.Proj_SEDM
                         || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                {
                    if (GraphManager.Editor.HorzMoveOnly)
                        moveQ = 0.0;
                    else if (!gotYCoord)
                    {
                        double oldBegQ = segment.BegQ;
                        moveQ = CalcMoveQ(origYCoord / GraphManager.GetRatioYConvFactor(product), HotSpotData.SurrogateHandleYCoord);
                        if (_graph.IsYAxisLinear())
                        {
                            double deltaQ = origYCoord - HotSpotData.SurrogateHandleYCoord;
                            oldBegQ = oldBegQ + deltaQ;
                        }
                        else
                        {
                            double moveMult = GraphUtil.GetMoveMult(moveQ);
                            oldBegQ = oldBegQ * moveMult;
                        }

                        if (segment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                        {
                            if (oldBegQ < (segment.EndQ * product.YConversionFactor * GraphManager.GetRatioYConvFactor(product) * 0.999))
                                oldBegQ = (segment.EndQ * product.YConversionFactor * GraphManager.GetRatioYConvFactor(product) * 0.999);
                        }
                        segment.BegQ = oldBegQ;
                    }
                }
            }
            else
            {
                // Deck segments and horizontal-only drags keep the rate. Otherwise BegQ takes the
                // Y directly for non-ratio products on a volume-per-day graph, and the Y divided
                // by the ratio conversion factor in other cases.
                if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection || GraphManager.Editor.HorzMoveOnly)
                {
                    moveQ = 0.0;
                }
                else
                {
                    if (_graph.SelectedProduct.ProductType != Product_TypesEnum.Ratio
                        && _graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay)
                    {
                        segment.BegQ = yCoord;
                    }
                    else
                    {
                        if (Utils.NumberNotEquals(segment.BegQ, yCoord / product.YConversionFactor))
                        {
                            // An SEDM start must stay above its end: Y is raised to EndQ / 0.999
                            // when it comes within 0.1% of the end. Example: EndQ 100 and Y 99.95
                            // give Y of about 100.1.
                            if (segment.SegmentType == Projection_TypesEnum.Proj_SEDM
                                && segment.EndQ >= yCoord * 0.999)
                            {
                                yCoord = segment.EndQ / 0.999;
                            }
                            segment.BegQ = yCoord / GraphManager.GetRatioYConvFactor(product);
                        }
                    }
                    // moveQ is measured against the BegQ just written.
                    moveQ = CalcMoveQ(yCoord / GraphManager.GetRatioYConvFactor(product), segment.BegQ);
                }
            }

            // With lock points on and an SEDM segment before this one, this start must stay below
            // 0.999 × that segment's BegQ; otherwise BegQ is clamped there, the start is set back
            // to the origin X date and the step refused.
            if (GraphManager.Editor != null && GraphManager.Editor.LockPoints && segment.SegmentIndex > 0)
            {
                SegmentViewModel lockSeg = product.Segments[segment.SegmentIndex - 1];
                if (lockSeg.SegmentType == Projection_TypesEnum.Proj_SEDM)
                {
                    if (segment.BegQ > (lockSeg.BegQ * 0.999))
                    {
                        segment.BegQ = (lockSeg.BegQ * 0.999);
                        segment.SetSegmentDates(HotSpotData.OrigXCoordDate, segment.SegmentEnd);
                        moveDays = 0.0;
                        moveQ = 0.0;
                        return false;
                    }
                }
            }

            // The decline is recomputed to match the new start point: Arps from the start and end
            // dates and rates (in decline mode an exponential curve keeps its decline), SEDM from
            // its tau and LinTim from its line.
            if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS)
            {
                if (forecastDeclMode)
                {
                    if (GraphUtil.IsExponential(segment.BFactor))
                        testMinDeclineOnDrag = segment.Decline;
                    else
                        ParametricFunctions.GetArpsDi(segment.SegmentEnd, segment.SegmentDate, segment.BegQ, segment.EndQ, segment.BFactor, segment.MinDecline, ref testMinDeclineOnDrag);
                }
                else
                {
                    ParametricFunctions.GetArpsDi(segment.SegmentEnd, segment.SegmentDate, segment.BegQ, segment.EndQ, segment.BFactor, segment.MinDecline, ref testMinDeclineOnDrag); // This appears to recalculate the decline
                }
            }
            else if (segment.SegmentType == Projection_TypesEnum.Proj_SEDM)
            {
                if (forecastDeclMode)
                {
                    testMinDeclineOnDrag = segment.Decline;
                }
                else
                {
                    // An SEDM end at or above its start cannot be fitted, so -1 marks the result
                    // invalid, as does a failed tau fit.
                    if (segment.EndQ >= segment.BegQ)
                        testMinDeclineOnDrag = -1.0;
                    else
                    {
                        if (!ParametricFunctions.GetSEDMTau(segment.BegQ, segment.EndQ, segment.SegmentDate, segment.SegmentEnd, segment.BFactor, ref testMinDeclineOnDrag))
                            testMinDeclineOnDrag = -1.0;
                    }
                }

            }
            else if (segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                if (forecastDeclMode)
                    testMinDeclineOnDrag = segment.Decline;
                else
                {
                    double bqCum = segment.EndQ;
                    // The LinTim end rate is floored at MinYValue before the decline is computed.
                    if (bqCum <= 0.0)
                        bqCum = GraphConst.MinYValue;
                    ParametricFunctions.GetLinTimDi(segment.SegmentEnd, segment.SegmentDate, segment.BegQ, bqCum, ref testMinDeclineOnDrag);
                }
            }

            if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                // Arps declines must lie between MIN_VALID_DECL and MAX_VALID_DECL; LinTim
                // declines only need to reach the minimum. Outside that range BegQ returns to the
                // origin Y and the start to the origin X date, and the step is refused.
                if (testMinDeclineOnDrag >= GlobalConst.MIN_VALID_DECL && ((testMinDeclineOnDrag <= GlobalConst.MAX_VALID_DECL) || segment.SegmentType != Projection_TypesEnum.Proj_ARPS))
                {
                    segment.Decline = testMinDeclineOnDrag;
                }
                else
                {
                    segment.BegQ = HotSpotData.OrigYCoord;
                    segment.SetStartDate(HotSpotData.OrigXCoordDate);
                    moveDays = 0.0;
                    moveQ = 0.0;
                    tempValue = false;
                }
            }
            if (segment.SegmentType == Projection_TypesEnum.Proj_SEDM)
            {
                // An SEDM tau above 45000 or below zero restores BegQ to the recorded origin and
                // both dates to their values at the start of this call; a positive tau is kept as
                // the decline; exactly zero resets BegQ only.
                if (testMinDeclineOnDrag > 45000 || testMinDeclineOnDrag < 0.0)
                {
                    segment.BegQ = isSurrogate ? HotSpotData.OriginalQi : HotSpotData.OrigYCoord;
                    segment.SetSegmentDates(tempSegStart, tempSegEnd);
                    moveDays = 0.0;
                    moveQ = 0.0;
                    tempValue = false;
                }
                else if (testMinDeclineOnDrag > 0)
                {
                    segment.Decline = testMinDeclineOnDrag;
                }
                else
                {
                    segment.BegQ = HotSpotData.OrigYCoord / product.YConversionFactor;
                    moveQ = 0.0;
                    tempValue = false;
                }
            }

            if (GraphManager.ActiveProduct != null)
            {
                // A time-based active product whose start is linked keeps its dates, so moveDays
                // is cleared before MoveProjectionDraw runs.
                if (GraphManager.ActiveProduct.ProjectionBasis == ProjectionBasisEnum.TimeBased
                    && GraphManager.ActiveProduct.ProjectionStartDate != null
                    && GraphManager.ActiveProduct.ProjectionStartDate.LinkType == Link_DatesEnum.Link_Start)
                {
                    moveDays = 0.0;
                }
            }

            // Any linked start date also clears the shift, whatever the projection basis.
            if (GraphManager.ActiveProduct.ProjectionStartDate.LinkType != Link_DatesEnum.None)
            {
                moveDays = 0.0;
            }

            // When no segment drag is flagged globally and the previous segment is a schedule or
            // deck, the start is rounded to the first of a month and the end moved by the same
            // shift from the origin dates.
            if (!GraphManager.DraggingSegment)
            {
                bool forceToFirst = ForceToFirstOfMonth(HotPointPosition.Left);
                if (forceToFirst)
                {
                    _graph.ForceToFirst = true;
                    DateTime lftDate = segment.RoundDate(HotSpotData.OrigStartXDate.AddDays(moveDays), forceToFirst: forceToFirst);
                    DateTime rtDate = HotSpotData.OrigEndXDate.AddDays(moveDays);
                    segment.SetSegmentDates(lftDate, rtDate);
                    _graph.ForceToFirst = false;
                }
            }

            // In decline mode with a surrogate the mouse Y is handed back so the handle keeps
            // following the pointer.
            if ((forecastDeclMode & isSurrogate))
            {
                yCoord = origYCoord;
            }

            return tempValue;
        }

	    /// <summary>
	    /// Gets the const decline qi on drag.
	    /// </summary>
	    /// <param name="segment">The segment.</param>
	    /// <param name="findDate">The find date.</param>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="testQi">The test qi.</param>
	    /// <returns>The bool</returns>
	private bool GetConstDeclineQiOnDrag(SegmentViewModel segment, DateTime findDate, ref DateTime xCoordDate, ref double testQi)
        {
            // Only Arps segments have a constant-decline shift; other types are refused.
            if (segment.SegmentType != Projection_TypesEnum.Proj_ARPS)
                return false;

            DateTime mouseDownDminDate = _graph.MouseDownDminDate;
            double seg_di_min = segment.MinDecline;

            // On or after the mouse-down decline-minimum date the curve is treated as exponential
            // at MinDecline (b and minimum decline passed as 0): back-calculated from the end if
            // the new date is before the start, otherwise read forward from BegQ.
            if (findDate >= mouseDownDminDate)
            {
                if (findDate < segment.SegmentDate)
                {
                    if (!ParametricFunctions.GetArpsQi(findDate, segment.SegmentEnd, segment.EndQ, 0.0, seg_di_min, 0.0, ref testQi)) // This is where the x axis dmin line is calculated
                        return false;
                }
                else
                {
                    if (!ParametricFunctions.GetArpsQt(findDate, segment.SegmentDate, segment.BegQ, seg_di_min, 0.0, 0.0, ref testQi))
                        return false;
                }
            }
            else
            {
                // Before that date the curve is rebuilt from the mouse-down snapshot; an unset
                // snapshot (-999 values or an invalid start) refuses the shift.
                double di = _graph.MouseDownDi;
                double qi = _graph.MouseDownQi;
                DateTime mouseDownSegmentStart = _graph.MouseDownSegStart;

                if (Utils.NumberEquals(di, -999) || Utils.NumberEquals(qi, -999) || !GraphUtil.DateIsValid(mouseDownSegmentStart))
                    return false;

                // If the snapshot curve cannot give a rate at the date, or no decline fits the
                // fixed end, ResetOriginalValues decides the outcome.
                if (!ParametricFunctions.GetArpsQt(findDate, mouseDownSegmentStart, qi, di, segment.BFactor, segment.MinDecline, ref testQi))
                    return ResetOriginalValues(findDate, mouseDownSegmentStart, qi, di, ref xCoordDate, ref testQi, ref segment);

                double returnDi = 0.0;
                // The new decline is the one that carries the new start rate to the unchanged end
                // rate.
                if (!ParametricFunctions.GetArpsDi(segment.SegmentEnd, findDate, testQi, segment.EndQ, segment.BFactor, segment.MinDecline, ref returnDi))
                    return ResetOriginalValues(findDate, mouseDownSegmentStart, qi, di, ref xCoordDate, ref testQi, ref segment);

                segment.Decline = returnDi;
            }
            return true;
        }

	    /// <summary>
	    /// Resets the original values.
	    /// </summary>
	    /// <param name="findDate">The find date.</param>
	    /// <param name="mouseDownSegmentStart">The mouse down segment start.</param>
	    /// <param name="mouseDownQi">The mouse down qi.</param>
	    /// <param name="mouseDownDi">The mouse down di.</param>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="testQi">The test qi.</param>
	    /// <param name="segment">The segment.</param>
	    /// <returns>The bool</returns>
	private bool ResetOriginalValues(DateTime findDate, DateTime mouseDownSegmentStart, double mouseDownQi, double mouseDownDi, ref DateTime xCoordDate, ref double testQi, ref SegmentViewModel segment)
        {
            // Only when the snapshot start lies before the current start are the snapshot rate,
            // decline and start restored, with xCoordDate set to that start; the step then counts
            // as accepted. Otherwise false refuses it.
            if (mouseDownSegmentStart < segment.SegmentDate)
            {
                testQi = mouseDownQi;
                segment.Decline = mouseDownDi;
                segment.SetSegmentDates(mouseDownSegmentStart, segment.SegmentEnd);
                xCoordDate = mouseDownSegmentStart;
                return true; // This will return true if there is a constant decline shift
            }
            return false;
        }

	    /// <summary>
	    /// Moves the projection mid pt time based rt.
	    /// </summary>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <param name="moveProjSchedMonths">The move proj sched months.</param>
	    /// <param name="isMouseUp">If true, is mouse up.</param>
	    /// <param name="ignoreMinMax">If true, ignore min max.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjectionMidPtTimeBasedRT(ref DateTime xCoordDate, ref double yCoord, ref double moveDays, ref double moveQ, ref int moveProjSchedMonths, bool isMouseUp, bool ignoreMinMax, bool isSurrogate)
        {
            try
            {
                // MidPointDrag is true while the drag is in progress and is reset in the finally
                // block whatever the outcome.
                GraphManager.MidPointDrag = !isMouseUp;
                bool forceToFirst = ForceToFirstOfMonth(HotPointPosition.Middle);
                if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                    return false;

                SegmentViewModel segment = _graph.SelectedSegment;
                GraphProductViewModel product = segment.GraphProduct;

                // Recompleted or linked cases and vertical-only drags keep the position:
                // xCoordDate becomes the middle of the origin span and moveDays 0. Example: a
                // 120-day span puts it 60 days after the origin start.
                if (_graph.CaseData.IsRecompletionOrLinked || GraphManager.Editor.VertMoveOnly)
                {
                    moveDays = 0.0;
                    TimeSpan segSpan = HotSpotData.OrigEndXDate.Subtract(HotSpotData.OrigStartXDate);
                    xCoordDate = HotSpotData.OrigStartXDate.AddDays(segSpan.TotalDays / 2);
                }
                else if (product.LockMajEUR)
                {
                    // A locked EUR, like a linked start date below, keeps the date at the drag
                    // origin.
                    moveDays = 0.0;
                    xCoordDate = HotSpotData.OrigXCoordDate;
                }
                else if (product.ProjectionStartDate.LinkType != Link_DatesEnum.None)
                {
                    moveDays = 0.0;
                    xCoordDate = HotSpotData.OrigXCoordDate;
                }
                else
                {
                    // Otherwise moveDays is the X displacement from the surrogate handle or from
                    // the drag origin.
                    if (isSurrogate)
                    {
                        moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                    }
                    else
                    {
                        moveDays = (xCoordDate - HotSpotData.OrigXCoordDate).TotalDays;
                    }
                }

                if (isSurrogate)
                {
                    moveQ = CalcMoveQ(yCoord, HotSpotData.SurrogateHandleYCoord);
                }
                else
                {
                    moveQ = CalcMoveQ(yCoord, HotSpotData.OrigYCoord);
                }

                // The shifted span is checked so it cannot invert; an inverted span refuses the
                // step with both shifts zeroed.
                DateTime tempBegDate = HotSpotData.OrigStartXDate.AddDays(moveDays);
                DateTime tempEndDate = HotSpotData.OrigEndXDate.AddDays(moveDays);

                if (tempBegDate > tempEndDate)
                {
                    moveDays = 0.0;
                    moveQ = 0.0;
                    return false;
                }

                double origCurrentSegQi = 0.0;
                // A horizontal-only drag resets Y to the origin so no rate change follows.
                if (GraphManager.Editor.HorzMoveOnly)
                    yCoord = isSurrogate ? HotSpotData.SurrogateHandleYCoord : HotSpotData.OrigYCoord;

                double tmpOrigYCoord = isSurrogate ? HotSpotData.SurrogateHandleYCoord : HotSpotData.OrigYCoord;
                // The vertical move depends on the segment type: Arps and SEDM scale both rates by
                // Y divided by the origin Y, which keeps the curve's shape (origin 100 and Y 120
                // multiply by 1.2); LinTim adds the difference; schedules add or multiply
                // according to the axis scale.
                if (Utils.NumberNotEquals(yCoord, tmpOrigYCoord))
                {
                    GraphManager.GetRatioYConvFactor(product);

                    double testQi = 0;
                    double testQf = 0;

                    switch (segment.SegmentType)
                    {
                        case Projection_TypesEnum.Proj_ARPS:

                            // A non-positive origin Y cannot form a ratio, so the step is refused.
                            if (tmpOrigYCoord <= 0.0)
                                return false;

                            origCurrentSegQi = (yCoord / tmpOrigYCoord);

                            segment.BegQ *= origCurrentSegQi;
                            segment.EndQ *= origCurrentSegQi;

                            break;

                        case Projection_TypesEnum.Proj_LinTim:
                            // The LinTim offset is clamped so neither end goes negative. Example:
                            // EndQ 10 and an offset of -15 give -10, so EndQ becomes 0.
                            double yDif = yCoord - tmpOrigYCoord;
                            if (((segment.EndQ + yDif) < 0))
                            {
                                //If we crossed into negative yDif we cannot allow it
                                yDif = 0.0 - segment.EndQ;
                            }
                            else
                            {
                                if ((segment.BegQ + yDif) < 0)
                                    yDif = 0.0 - segment.BegQ;
                            }

                            testQi = segment.BegQ + yDif;
                            testQf = segment.EndQ + yDif;

                            if (testQi < 0 || testQf < 0)
                            {
                                moveDays = 0.0;
                                moveQ = 0.0;
                                return false;
                            }
                            else
                            {
                                segment.BegQ = testQi;
                                segment.EndQ = testQf;
                            }
                            break;

                        case Projection_TypesEnum.Proj_ProjSched:
                            ProjSchedShiftMode moveParams;
                            // On a linear axis schedule rates shift by moveQ; on a log axis they
                            // are multiplied by GetMoveMult(moveQ).
                            if (_graph.IsYAxisLinear())
                                moveParams = ProjSchedShiftMode.Linear;
                            else
                                moveParams = ProjSchedShiftMode.Log;

                            switch (moveParams)
                            {
                                case ProjSchedShiftMode.Linear:
                                    segment.BegQ = segment.BegQ + moveQ;
                                    segment.EndQ = segment.EndQ + moveQ;
                                    break;

                                case ProjSchedShiftMode.Log:
                                    double moveMult = GraphUtil.GetMoveMult(moveQ);
                                    segment.BegQ = segment.BegQ * moveMult;
                                    segment.EndQ = segment.EndQ * moveMult;
                                    break;
                            }
                            break;

                        case Projection_TypesEnum.Proj_SEDM:
                            if (tmpOrigYCoord <= 0.0)
                                return false;

                            origCurrentSegQi = (yCoord / tmpOrigYCoord);

                            segment.BegQ *= origCurrentSegQi;
                            segment.EndQ *= origCurrentSegQi;
                            break;
                    }
                }
                else
                {
                    moveQ = 0.0;
                }

                // A horizontal move shifts the dates: schedules and decks snap to month starts and
                // move by whole months, other types move both ends by moveDays from the origin
                // span.
                if (xCoordDate != HotSpotData.OrigXCoordDate)
                {
                    if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched && (!product.LockMajEUR))
                    {
                        if (isSurrogate)
                        {
                            ForceToStartOfNearestMonth(ref xCoordDate, HotSpotData.SurrogateHandleDate, out moveProjSchedMonths);
                            moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                        }
                        else
                        {
                            ForceToStartOfNearestMonth(ref xCoordDate, HotSpotData.OrigXCoordDate, out moveProjSchedMonths);
                            moveDays = (xCoordDate - HotSpotData.OrigXCoordDate).TotalDays;
                        }


                        // A linked start cancels the month shift.
                        if ((product.LockMajEUR) || (product.ProjectionStartDate.LinkType != Link_DatesEnum.None))
                        {
                            moveProjSchedMonths = 0;
                            moveDays = 0.0;
                        }

                        // Both ends move by the same number of whole months from the origin span.
                        if (moveProjSchedMonths != 0)
                            segment.SetSegmentDates(HotSpotData.OrigStartXDate.AddMonths(moveProjSchedMonths), HotSpotData.OrigEndXDate.AddMonths(moveProjSchedMonths));
                    }
                    else if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && (!product.LockMajEUR) && !GraphManager.Editor.VertMoveOnly)
                    {
                        if (isSurrogate)
                        {
                            ForceToStartOfNearestMonth(ref xCoordDate, HotSpotData.SurrogateHandleDate, out moveProjSchedMonths);
                            moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                        }
                        else
                        {
                            ForceToStartOfNearestMonth(ref xCoordDate, HotSpotData.OrigXCoordDate, out moveProjSchedMonths);
                            moveDays = (xCoordDate - HotSpotData.OrigXCoordDate).TotalDays;
                        }

                        if (moveProjSchedMonths != 0)
                        {
                            //Updating the decline segments manually here
                            DateTime startDate = segment.SegmentDate.AddMonths(moveProjSchedMonths);
                            // The deck's new span is the sum of its pieces' MonthOffset values,
                            // counted from the shifted start. Example: offsets 3, 6 and 12 give 21
                            // months; each piece is then told the segment dates changed.
                            int monthCount = 0;
                            bool hasDecline = (segment.DeckProjectionList != null && segment.DeckProjectionList.Count > 0);
                            if (hasDecline)
                            {
                                foreach (DeckSegmentViewModel dSeg in segment.DeckProjectionList)
                                {
                                    monthCount += dSeg.MonthOffset;
                                }
                            }

                            segment.SetSegmentDates(startDate, startDate.AddMonths(monthCount));
                            if (hasDecline)
                            {
                                foreach (DeckSegmentViewModel dSeg in segment.DeckProjectionList)
                                {
                                    dSeg.OnSegmentDateChanged();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other types shift both origin dates by moveDays when it is non-zero.
                        if (Utils.NumberNotEquals(moveDays, 0))
                        {
                            DateTime newBegDate = HotSpotData.OrigStartXDate.AddDays(moveDays);
                            DateTime newEndDate = HotSpotData.OrigEndXDate.AddDays(moveDays);
                            segment.SetSegmentDates(newBegDate, newEndDate);
                        }
                    }
                }
                else
                {
                    // Without a horizontal move, mouse-up rounds both ends to month starts when a
                    // neighbour is a schedule or deck, then aligns schedule and deck starts across
                    // the product.
                    moveDays = 0.0;
                    if (isMouseUp)
                    {
                        if (forceToFirst)
                        {
                            DateTime lftDate = segment.RoundDate(HotSpotData.OrigStartXDate, forceToFirst: true);
                            DateTime rtDate = segment.RoundDate(HotSpotData.OrigEndXDate, forceToFirst: true);
                            segment.SetSegmentDates(lftDate, rtDate);
                            _graph.ForceToFirst = false;
                        }

                        AlignSchedFlatAfterMove();
                    }
                }
                return true;
            }
            finally
            {
                GraphManager.MidPointDrag = false;
            }
        }

        /// <summary>
        /// Align sched flat after move.
        /// </summary>
        private void AlignSchedFlatAfterMove()
        {
            // Products with fewer than three segments are left alone.
            if (_graph.SelectedProduct == null || _graph.SelectedProduct.Segments.Count <= 2)
                return;

            // Each segment before the last that is a schedule or deck has its start rounded to the
            // first of a month.
            for (int x = 0; x < (_graph.SelectedProduct.Segments.Count - 1); x++)
            {
                SegmentViewModel seg = _graph.SelectedProduct.Segments[x];
                if (seg.SegmentType == Projection_TypesEnum.Proj_ProjSched || seg.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                {
                    DateTime newSegStart = seg.RoundDate(seg.SegmentDate, forceToFirst: true);
                    seg.SetStartDate(newSegStart);
                }
            }
        }

        /// <summary>
        /// Force to first of month for projections.
        /// </summary>
        /// <param name="whichHotPoint">The which hot point.</param>
        public bool ForceToFirstOfMonth(HotPointPosition whichHotPoint)
        {
            // Returns true when the neighbour on the moved side is a schedule or deck: the
            // previous segment for the left handle, the next for the right, either one for the
            // middle. Null neighbours count as no.
            if (_graph == null || _graph.SelectedProduct == null)
                return false;

            SegmentViewModel prevSeg = _graph.SelectedSegment.ForecastProduct.GetSegment(_graph.SelectedSegment.SegmentIndex - 1);
            SegmentViewModel nextSeg = _graph.SelectedSegment.ForecastProduct.GetSegment(_graph.SelectedSegment.SegmentIndex + 1);
            switch (whichHotPoint)
            {
                case HotPointPosition.Left:
                    if (prevSeg != null)
                    {
                        if (prevSeg.SegmentType == Projection_TypesEnum.Proj_ProjSched || prevSeg.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                            return true;
                    }
                    break;
                case HotPointPosition.Middle:
                    if (prevSeg != null)
                    {
                        if (prevSeg.SegmentType == Projection_TypesEnum.Proj_ProjSched || prevSeg.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                            return true;
                    }
                    if (nextSeg != null)
                    {
                        if (nextSeg.SegmentType == Projection_TypesEnum.Proj_ProjSched || nextSeg.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                            return true;
                    }
                    break;
                case HotPointPosition.Right:
                    if (nextSeg != null)
                    {
                        if (nextSeg.SegmentType == Projection_TypesEnum.Proj_ProjSched || nextSeg.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                            return true;
                    }
                    break;
                default:
                    return false;
            }
            
            return false;
        }

	    /// <summary>
	    /// Moves the projection right pt time based rt.
	    /// </summary>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="forecastDeclMode">The forecast decline mode.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjectionRightPtTimeBasedRT(ref DateTime xCoordDate, ref double yCoord, bool forecastDeclMode, ref double moveDays, ref double moveQ, bool isSurrogate)
        {
            // Moves the end of a time-based segment on a rate-time graph, mirroring the left-point
            // mover: it may rewrite xCoordDate and yCoord, sets the end date, EndQ and Decline
            // itself and reports moveDays and moveQ; false refuses the step.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            SegmentViewModel segment = _graph.SelectedSegment;
            GraphProductViewModel product = segment.GraphProduct;
            if (product == null || segment == null) return false;

            moveDays = 0.0;
            bool tempValue = true;
            double testMinDeclineOnDrag = 0.0;
            // Deck segments only report how far the end moved, measured from the surrogate handle
            // or the origin end date; rescaling happens in MoveProjectionDraw.
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                moveQ = 0.0;
                if (GraphManager.Editor.VertMoveOnly)
                    return true;

                if (isSurrogate)
                    moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                else
                    moveDays = (xCoordDate - HotSpotData.OrigEndXDate).TotalDays;

                return true;
            }

            // A horizontal-only drag with the EUR locked has nothing to change and reports
            // success.
            if (GraphManager.Editor.HorzMoveOnly && product.LockMajEUR)
                return tempValue;

            bool gotYCoord = false;
            if (isSurrogate)
            {
                // For a surrogate handle the end value comes from the curve through the handle
                // position; failure refuses the step.
                gotYCoord = GetSurrogateYCoord(segment, HotEventTypeEnum.RightProjectionPt, ref yCoord);
                if (!gotYCoord)
                    return false;
            }

            double origYCoord = yCoord;
            // In decline mode the end slides along the curve and yCoord is replaced by the curve's
            // rate at the new date; an axis-locked drag is accepted without change.
            if (forecastDeclMode)
            {
                if (GraphManager.Editor.VertMoveOnly || GraphManager.Editor.HorzMoveOnly)
                    return true;

                DateTime tmpMoveDate = xCoordDate;
                if (isSurrogate)
                {
                    moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                    tmpMoveDate = segment.SegmentEnd.AddDays(moveDays);
                }

                if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS)
                {
                    // With beta bend enabled the end rate stays at the mouse Y and the b-factor is
                    // searched instead, seeded with the current b scaled by 0.9 or 1.1; a result
                    // outside -1 to 6 leaves the b-factor unchanged.
                    if (GraphManager.BetaBendModeEnabled)
                    {
                        // move the yCoord up or down 10%
                        var offset = HotSpotData.OrigYCoord - yCoord < HotSpotData.OrigYCoord ? 0.9 : 1.1;

                        var newBFactor = CalculateBFactor(_graph.SelectedSegment.BegQ, yCoord, segment.Decline, segment.MinDecline, segment.SegmentDate, segment.SegmentEnd, segment.BFactor * offset);

                        if (newBFactor >= -1 && newBFactor <= 6)
                        {
                            segment.BFactor = newBFactor;
                        }
                    }
                    else
                    {
                        // Otherwise the rate comes off the current curve; if it cannot be computed
                        // the date returns to the current end and the step is refused.
                        double testQt = 0.0;
                        if (ParametricFunctions.GetArpsQt(tmpMoveDate, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, segment.MinDecline, ref testQt))
                            yCoord = testQt;
                        else
                        {
                            xCoordDate = segment.SegmentEnd;
                            tempValue = false;
                            return tempValue;
                        }
                    }
                }
                else if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                {
                    double testEndQ = 0.0;
                    // SEDM reads the end rate forward from BegQ at the mouse date; failure refuses
                    // the step in the same way.
                    if (ParametricFunctions.GetSEDMQt(_graph.SelectedSegment.BegQ, segment.SegmentDate, xCoordDate, segment.Decline, segment.BFactor, ref testEndQ))
                    {
                        yCoord = testEndQ;
                    }
                    else
                    {
                        xCoordDate = segment.SegmentEnd;
                        tempValue = false;
                        return tempValue;
                    }
                }
                else if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                {
                    // LinTim reads the end rate forward; if the line would be at or below zero,
                    // the end moves to where it reaches 1e-15 and EndQ and yCoord become 0.
                    double testEnd = -1.0;
                    ParametricFunctions.GetLinTimQt(xCoordDate, segment.SegmentDate, segment.BegQ, segment.Decline, ref testEnd);
                    if (testEnd > 0.0)
                    {
                        yCoord = testEnd;
                    }
                    else
                    {
                        int kick = 0;
                        double x = 0;
                        if (ParametricFunctions.GetLinTimYears(segment.BegQ, 1e-15, segment.Decline, ref x))
                        {
                            xCoordDate = segment.SegmentDate.AddDays(x * GlobalConst.DAYS_PER_YEAR);
                            segment.SetSegmentDates(_graph.SelectedSegment.SegmentDate, xCoordDate);

                            segment.EndQ = kick;
                            yCoord = kick;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

            }
            // An SEDM end stays below 0.999 × BegQ. Example: BegQ 100 caps Y at 99.9.
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
            {
                if (yCoord >= segment.BegQ * 0.999)
                    yCoord = segment.BegQ * 0.999;
            }

            if (!isSurrogate)
            {
                // A direct drag may not put the end before the start or on an invalid date.
                if ((xCoordDate < segment.SegmentDate) || !GraphUtil.DateIsValid(xCoordDate))
                {
                    moveDays = 0.0;
                    moveQ = 0.0;
                    tempValue = false;
                    return tempValue;
                }
            }

            // moveDays is zero with beta bend in decline mode, and with vertical-only drags or a
            // locked EUR, which also pin the date to the current end; otherwise it is the
            // displacement from the surrogate handle or the origin end date.
            if (forecastDeclMode && GraphManager.BetaBendModeEnabled)
            {
                moveDays = 0.0;
            }
            else if (GraphManager.Editor.VertMoveOnly || product.LockMajEUR)
            {
                moveDays = 0.0;
                xCoordDate = segment.SegmentEnd;
            }
            else
            {
                if (isSurrogate)
                    moveDays = (xCoordDate - HotSpotData.SurrogateHandleDate).TotalDays;
                else
                    moveDays = (xCoordDate - HotSpotData.OrigEndXDate).TotalDays;
            }

            // The end date and rate before this step are kept so a failed decline fit can restore
            // them.
            DateTime origXCoordDate = segment.SegmentEnd;
            double origCurrentSegQf = segment.EndQ;

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || segment.SegmentType == Projection_TypesEnum.Proj_SEDM || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                // Surrogate steps shift the current end by moveDays; direct steps use the mouse
                // date.
                DateTime tmpRightSide = xCoordDate;
                if (isSurrogate)
                    tmpRightSide = origXCoordDate.AddDays(moveDays);

                if (_graph.SelectedSegment.SegmentEnd != tmpRightSide)
                    segment.SetSegmentDates(_graph.SelectedSegment.SegmentDate, tmpRightSide);
            }

            if (GraphManager.Editor.HorzMoveOnly)
            {
                moveQ = 0.0;
            }
            else
            {
                double ratioYConvFactor = GraphManager.GetRatioYConvFactor(product);

                if (!gotYCoord & isSurrogate)
                {
                    if (forecastDeclMode)
                    {
                        segment.EndQ = yCoord;
                    }
                    else
                    {
                        moveQ = CalcMoveQ(origYCoord / ratioYConvFactor, HotSpotData.SurrogateHandleYCoord);
                        if (_graph.IsYAxisLinear())
                        {
                            double deltaQ = origYCoord - HotSpotData.SurrogateHandleYCoord;
                            segment.EndQ = segment.EndQ + deltaQ;
                        }
                        else
                        {
                            double moveMult = GraphUtil.GetMoveMult(moveQ);
                            segment.EndQ = segment.EndQ * moveMult;
                        }
                    }
                }
                else
                {
                    // moveQ is measured against EndQ before it is overwritten; volume-per-day
                    // graphs of non-ratio products take the Y directly, other cases divide it by
                    // the ratio conversion factor.
                    moveQ = CalcMoveQ(yCoord / ratioYConvFactor, segment.EndQ);
                    if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay
                        && _graph.SelectedProduct.ProductType != Product_TypesEnum.Ratio)
                        segment.EndQ = yCoord;
                    else
                        segment.EndQ = yCoord / GraphManager.GetRatioYConvFactor(product);
                }
            }

            // With lock points on and an SEDM segment after this one, this end must stay at or
            // above that segment's EndQ / 0.999; otherwise EndQ is clamped there, the end is set
            // back to the origin X date and the step refused.
            if (GraphManager.Editor != null && GraphManager.Editor.LockPoints && segment.SegmentIndex + 1 < product.Segments.Count)
            {
                SegmentViewModel lockSeg = product.Segments[segment.SegmentIndex + 1];
                if (lockSeg.SegmentType == Projection_TypesEnum.Proj_SEDM)
                {
                    if (segment.EndQ < (lockSeg.EndQ / 0.999))
                    {
                        segment.EndQ = (lockSeg.EndQ / 0.999);
                        segment.SetSegmentDates(segment.SegmentDate, HotSpotData.OrigXCoordDate);
                        moveDays = 0.0;
                        moveQ = 0.0;
                        return false;
                    }
                }
            }

            tempValue = true;
            // In decline mode the decline is kept; otherwise it is refitted to the new end point.
            if (forecastDeclMode || (forecastDeclMode && GraphManager.BetaBendModeEnabled))
            {
                testMinDeclineOnDrag = segment.Decline;
            }
            else
            {
                if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS)
                {
                    double seg_b = segment.BFactor;
                    double seg_dMin = segment.MinDecline;

                    // The Arps decline must fall between MIN_VALID_DECL and MAX_VALID_DECL for the
                    // fit to count.
                    tempValue = ParametricFunctions.GetArpsDi(_graph.SelectedSegment.SegmentEnd, segment.SegmentDate, segment.BegQ, segment.EndQ, seg_b, seg_dMin, ref testMinDeclineOnDrag); // This is where the constant decline can change in Arps
                    if (tempValue)
                    {
                        if (testMinDeclineOnDrag < GlobalConst.MIN_VALID_DECL || testMinDeclineOnDrag > GlobalConst.MAX_VALID_DECL)
                            tempValue = false;
                    }

                    // For nominal declines with a minimum decline set, a direct drag whose decline
                    // rounds to MAX_VALID_NOM_DECL or more is capped there and EndQ recomputed
                    // from the capped decline.
                    if ((_graph.SelectedSegment.DeclineType == DeclineDisplayFormatEnum.Nominal) && (segment.MinDecline > 0.0))
                    {
                        if (Math.Round(testMinDeclineOnDrag, 3) >= GlobalConst.MAX_VALID_NOM_DECL && !isSurrogate)
                        {
                            testMinDeclineOnDrag = GlobalConst.MAX_VALID_NOM_DECL;

                            double qiTmp = 0.0;
                            if (ParametricFunctions.GetArpsQt(_graph.SelectedSegment.SegmentEnd, segment.SegmentDate, segment.BegQ, testMinDeclineOnDrag, segment.BFactor,
                                segment.MinDecline, ref qiTmp))
                            {
                                segment.EndQ = qiTmp;
                            }
                            else
                            {
                                tempValue = false;
                            }
                        }
                    }
                }

                if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                {
                    // SEDM needs the end below the start and a positive tau.
                    if (_graph.SelectedSegment.EndQ >= segment.BegQ)
                        tempValue = false;
                    else
                    {
                        tempValue = ParametricFunctions.GetSEDMTau(_graph.SelectedSegment.BegQ, segment.EndQ, segment.SegmentDate, segment.SegmentEnd, segment.BFactor, ref testMinDeclineOnDrag);

                        if (tempValue && testMinDeclineOnDrag <= 0.0)
                            tempValue = false;
                    }
                }
                // LinTim refits its decline from the two end points.
                if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim)
                    tempValue = ParametricFunctions.GetLinTimDi(_graph.SelectedSegment.SegmentEnd, segment.SegmentDate, segment.BegQ, segment.EndQ, ref testMinDeclineOnDrag);
            }

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || segment.SegmentType == Projection_TypesEnum.Proj_SEDM || segment.SegmentType == Projection_TypesEnum.Proj_LinTim)
            {
                // Outside decline mode a good fit sets the decline; a failed one restores the end
                // date and rate and refuses the step.
                if (!forecastDeclMode)
                {
                    if (tempValue)
                    {
                        segment.Decline = testMinDeclineOnDrag;
                    }
                    else
                    {
                        segment.EndQ = origCurrentSegQf;
                        segment.SetSegmentDates(_graph.SelectedSegment.SegmentDate, origXCoordDate);
                        moveDays = 0.0;
                        moveQ = 0.0;
                        tempValue = false;
                    }
                }
            }

            // When no segment drag is flagged globally and the next segment is a schedule or deck,
            // the end is rounded to the first of a month.
            if (!GraphManager.DraggingSegment)
            {
                bool forceToFirst = ForceToFirstOfMonth(HotPointPosition.Right);
                if (forceToFirst)
                {
                    _graph.ForceToFirst = true;
                    DateTime lftDate = HotSpotData.OrigStartXDate.AddDays(moveDays);
                    DateTime rtDate = segment.RoundDate(HotSpotData.OrigEndXDate.AddDays(moveDays), forceToFirst: forceToFirst);
                    segment.SetSegmentDates(lftDate, rtDate);
                    _graph.ForceToFirst = false;
                }
            }

            // As in the left-point mover, decline mode with a surrogate hands the mouse Y back so
            // the handle follows the pointer.
            if (isSurrogate & forecastDeclMode)
            {
                yCoord = origYCoord;
            }

            return tempValue;
        }

	    /// <summary>
	    /// Gets the surrogate y coord.
	    /// </summary>
	    /// <param name="segment">The segment.</param>
	    /// <param name="whichHotPoint">The which hot point.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <returns>The bool</returns>
	private bool GetSurrogateYCoord(SegmentViewModel segment, HotEventTypeEnum whichHotPoint, ref double yCoord)
        {
            // For a handle dragged along the curve, finds the decline that passes the curve
            // through the handle position with the opposite end fixed, and replaces yCoord with
            // the new value at the grabbed end. 1e-10 is used when that value is not positive;
            // unsolvable cases fall back to the current BegQ or EndQ. Every path returns true.
            double hyperbolicMinDecline = 0.000000000100;
            double Di = segment.Decline;
            double Qi = segment.BegQ;
            double Qf = segment.EndQ;

            switch (segment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                    if (whichHotPoint == HotEventTypeEnum.RightProjectionPt)
                    {
                        bool continueSearch = false;
                        // Arps right end: a handle at the start keeps the current decline, a
                        // handle before the start skips the search, and otherwise the decline is
                        // solved from the start to the handle.
                        if (GraphUtil.DateEquals(HotSpotData.SurrogateHandleDate, segment.SegmentDate))
                        {
                            Di = segment.Decline;
                            continueSearch = true;
                        }
                        else if (HotSpotData.SurrogateHandleDate < segment.SegmentDate)
                        {
                            continueSearch = false;
                        }
                        else
                        {
                            continueSearch = ParametricFunctions.GetArpsDi(HotSpotData.SurrogateHandleDate, segment.SegmentDate, segment.BegQ, yCoord,
                                                                           segment.BFactor, segment.MinDecline,
                                                                           ref Di);
                        }

                        if (continueSearch)
                        {
                            // The new end rate is read from the fitted curve; if that fails or is
                            // not positive, a negative decline keeps the current EndQ and anything
                            // else gives 1e-10.
                            if (ParametricFunctions.GetArpsQt(segment.SegmentEnd, segment.SegmentDate, segment.BegQ, Di, segment.BFactor, segment.MinDecline,
                                                              ref Qf) && Qf > 0)
                            {
                                yCoord = Qf;
                            }
                            else
                                yCoord = (Di < 0) ? segment.EndQ : hyperbolicMinDecline;
                            return true;
                        }
                    }
                    else if (whichHotPoint == HotEventTypeEnum.LeftProjectionPt)
                    {
                        // Arps left end: the decline is solved from the handle to the fixed end,
                        // then qi is back-calculated at the start, retrying with MaxDecline if the
                        // first result is not positive.
                        if (ParametricFunctions.GetArpsDi(segment.SegmentEnd, HotSpotData.SurrogateHandleDate, yCoord, segment.EndQ, segment.BFactor,
                                                          segment.MinDecline, ref Di))
                        {
                            if (ParametricFunctions.GetArpsQi(segment.SegmentDate, segment.SegmentEnd, segment.EndQ, segment.BFactor, Di, segment.MinDecline,
                                                              ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else if (ParametricFunctions.GetArpsQi(segment.SegmentDate, segment.SegmentEnd, segment.EndQ, segment.BFactor, GraphConst.MaxDecline,
                                                                   segment.MinDecline,
                                                                   ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    break;

                case Projection_TypesEnum.Proj_LinTim:
                    if (whichHotPoint == HotEventTypeEnum.RightProjectionPt)
                    {
                        // The LinTim begin rate is floored at MinYValue before fitting the right
                        // end.
                        double cumBegQ = segment.BegQ;
                        if (cumBegQ <= 0)
                            cumBegQ = GraphConst.MinYValue;
                        if (ParametricFunctions.GetLinTimDi(HotSpotData.SurrogateHandleDate, segment.SegmentDate, cumBegQ, yCoord, ref Di))
                        {
                            if (ParametricFunctions.GetLinTimQt(segment.SegmentEnd, segment.SegmentDate, cumBegQ, Di, ref Qf) && Qf > 0)
                            {
                                yCoord = Qf;
                            }
                            else
                                yCoord = hyperbolicMinDecline;
                            return true;
                        }
                    }
                    else if (whichHotPoint == HotEventTypeEnum.LeftProjectionPt)
                    {
                        // Likewise the LinTim end rate is floored before fitting the left end.
                        double cumEndQ = segment.EndQ;
                        if (cumEndQ <= 0)
                            cumEndQ = GraphConst.MinYValue;
                        if (ParametricFunctions.GetLinTimDi(segment.SegmentEnd, HotSpotData.SurrogateHandleDate, yCoord, cumEndQ, ref Di))
                        {
                            if (ParametricFunctions.GetLinTimQi(segment.SegmentEnd, segment.SegmentDate, cumEndQ, Di, ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    break;

                case Projection_TypesEnum.Proj_SEDM:

                    if (whichHotPoint == HotEventTypeEnum.RightProjectionPt)
                    {
                        // SEDM fits tau from the start to the handle date, then reads the new end
                        // rate.
                        if (ParametricFunctions.GetSEDMTau(segment.BegQ, yCoord, segment.SegmentDate, HotSpotData.SurrogateHandleDate, segment.BFactor, ref Di))
                        {
                            if (ParametricFunctions.GetSEDMQt(segment.BegQ, segment.SegmentDate, segment.SegmentEnd, Di, segment.BFactor, ref Qf) && Qf > 0)
                            {
                                yCoord = Qf;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    else if (whichHotPoint == HotEventTypeEnum.LeftProjectionPt)
                    {
                        // A left SEDM handle fits tau from the handle to the end and
                        // back-calculates qi at the start.
                        if (ParametricFunctions.GetSEDMTau(yCoord, segment.EndQ, HotSpotData.SurrogateHandleDate, segment.SegmentEnd, segment.BFactor, ref Di))
                        {
                            if (ParametricFunctions.GetSEDMQi(segment.EndQ, segment.SegmentDate, segment.SegmentEnd, Di, segment.BFactor, ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    break;

                // Cumulative-based types work the same way with cumulative positions (BegCum,
                // EndCum and the handle cumulative) in place of dates.
                case Projection_TypesEnum.Proj_LinCum:
                    if (whichHotPoint == HotEventTypeEnum.RightProjectionPt)
                    {
                        double cumBegQ = segment.BegQ;
                        if (cumBegQ <= 0)
                            cumBegQ = GraphConst.MinYValue;
                        if (ParametricFunctions.GetLinCumDecl(cumBegQ, yCoord, segment.BegCum, HotSpotData.SurrogateHandleCum, ref Di))
                        {
                            if (ParametricFunctions.GetLinCumQf(cumBegQ, segment.BegCum, segment.EndCum, Di, ref Qf) && Qf > 0)
                            {
                                yCoord = Qf;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    else if (whichHotPoint == HotEventTypeEnum.LeftProjectionPt)
                    {
                        double cumEndQ = segment.EndQ;
                        if (cumEndQ <= 0)
                            cumEndQ = GraphConst.MinYValue;
                        if (ParametricFunctions.GetLinCumDecl(yCoord, cumEndQ, HotSpotData.SurrogateHandleCum, segment.EndCum, ref Di))
                        {
                            if (ParametricFunctions.GetLinCumQi(segment.BegCum, segment.EndCum, cumEndQ, Di, ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    break;

                case Projection_TypesEnum.Proj_LogCum:
                    if (whichHotPoint == HotEventTypeEnum.RightProjectionPt)
                    {
                        if (ParametricFunctions.GetLogCumDecl(segment.BegQ, yCoord, segment.BegCum, HotSpotData.SurrogateHandleCum, ref Di))
                        {
                            if (ParametricFunctions.GetLogCumQf(segment.BegQ, segment.BegCum, segment.EndCum, Di, ref Qf) && Qf > 0)
                            {
                                yCoord = Qf;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    else if (whichHotPoint == HotEventTypeEnum.LeftProjectionPt)
                    {
                        if (ParametricFunctions.GetLogCumDecl(yCoord, segment.EndQ, HotSpotData.SurrogateHandleCum, segment.EndCum, ref Di))
                        {
                            if (ParametricFunctions.GetLogCumQi(segment.BegCum, segment.EndCum, segment.EndQ, Di, ref Qi) && Qi > 0)
                            {
                                yCoord = Qi;
                            }
                            else
                                yCoord = hyperbolicMinDecline;

                            return true;
                        }
                    }
                    break;
            }


            // Unsolvable combinations, and types without a case above, keep the current rate at
            // the grabbed end.
            yCoord = whichHotPoint == HotEventTypeEnum.LeftProjectionPt ? segment.BegQ : segment.EndQ;
            return true;
        }

        /// <summary>
        /// Calculate BFactor.
        /// </summary>
        /// <param name="qi">Initial rate.</param>
        /// <param name="qf">Final rate.</param>
        /// <param name="di">Initial decline.</param>
        /// <param name="dMin">Min decline.</param>
        /// <param name="b">Initial B-factor.</param>
        /// <returns></returns>
        private double CalculateBFactor(double qi, double qf, double di, double dMin, DateTime startDate, DateTime endDate, double b)
        {
            // Searches for the b-factor that brings the Arps rate from qi at startDate to qf at
            // endDate with di and dMin fixed; b is the starting guess.
            double previousB = b;
            double EPSILON = 0.000001;
            // Time is measured in years.
            var t = (endDate - startDate).TotalDays / GlobalConst.DAYS_PER_YEAR;

	        // Without a minimum decline, Newton's method solves qi·(1 + b·di·t)^(-1/b) = qf to
	        // within 1e-6, stopping early if b leaves the minBFactor to maxBFactor range; that
	        // out-of-range b is returned and the caller keeps only values from -1 to 6.
	        if (Utils.NumberEqualsZero(dMin)) // hyperbolic decline
	        {
		        for (int i = 0; i < 10000; i++)
		        {
			        // f(x) = qi * (1 + bDi)^(-1/b) - qf
			        double functionValue = qi * Math.Pow(1 + b * di * t, -1 / b) - qf;

			        // calculate derivative of this function
			        double derivativeValue = CalculateDerivative(qi, di, t, b);

			        if (Math.Abs(functionValue) < EPSILON)
			        {
				        // convergence
				        return b; // found solution
			        }

			        if (b < GraphConst.minBFactor || b > GraphConst.maxBFactor) // max supported value
			        {
				        return b; // No convergence in valid range
			        }

			        // Each Newton step subtracts f/f'. If 10000 steps pass without converging the
			        // method returns previousB, which this branch leaves at the starting guess.
			        b = b - functionValue / derivativeValue;
		        }
	        }
	        else // hyperbolic to exponential decline
	        {
		        // With a minimum decline the rate comes from GetArpsQt and b is stepped instead:
		        // down when the rate is too high, up when too low, halving the step once the miss
		        // is under ten steps. Example: step 0.001 and a miss of 0.005 halve it to 0.0005.
		        double deltaB = 0.001;

		        for (int i = 0; i < 10000; i++)
		        {
			        double tmpQt = 0.0;
			        ParametricFunctions.GetArpsQt(endDate, startDate, qi, di, b, dMin, ref tmpQt);
			        var diff = Math.Abs(tmpQt - qf);

					if (diff < EPSILON)
					{
						return b;
					}

					if (diff < deltaB * 10)
						deltaB /= 2;

					if (tmpQt > qf)
						b = b - deltaB;
					else
						b = b + deltaB;

			        // Leaving the valid range returns the last in-range b; a step or change below
			        // 1e-6 ends the search with the latest b.
			        if (b < GraphConst.minBFactor || b > GraphConst.maxBFactor) // max supported value
				        return previousB; // No convergence in valid range

			        if (deltaB < 0.000001 || Math.Abs(b - previousB) < 0.000001)
				        break;

					previousB = b;
		        }
	        }

			// In the stepping branch previousB is the last b kept; in the Newton branch it is
			// still the starting guess.
			return previousB;
        }

        /// <summary>
        /// Calculate dQ/dB for Arps model.
        /// </summary>
        /// <param name="qi">Initial rate.</param>
        /// <param name="di">Decline.</param>
        /// <param name="t">Time.</param>
        /// <param name="b">B-factor.</param>
        /// <returns></returns>
        private double CalculateDerivative(double qi, double di, double t, double b)
        {
            // A zero b-factor returns 0.
            if (b == 0.0)
                return 0.0;

            var bdt = 1 + b * di * t;
            var neg1ob = -1 / b;
            var log = Math.Log(bdt);

            // dq/db of qi·(1 + b·di·t)^(-1/b): the rate times (ln(1 + b·di·t)/b² − di·t/(b·(1 +
            // b·di·t))).
            return qi * Math.Pow(bdt, neg1ob) * ((1 / (b * b)) * log - di * t / (b * bdt));
        }

        /// <summary>
        /// Calculate rate for a particular day using Arps model.
        /// </summary>
        /// <param name="qi">Initial rate.</param>
        /// <param name="b">B-factor.</param>
        /// <param name="di">Decline.</param>
        /// <param name="t">Time.</param>
        /// <returns></returns>
        private double GetTestQ(double qi, double b, double di, double t)
        {
            // Arps hyperbolic rate qi/(1 + b·di·t)^(1/b). Example: qi 100, b 1, di 1 and t 1 give
            // 50.
            return qi / Math.Pow(1 + b * di * t, 1 / b);
        }

	    /// <summary>
	    /// Moves the projection left pt time based rc.
	    /// </summary>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <returns>The retValue.</returns>
	private bool MoveProjectionLeftPtTimeBasedRC(ref double xCoordCum, ref double yCoord, out double moveDays, out double moveQ)
        {
            // Left move of a time-based segment on a rate-cum graph: the Y is turned into a
            // denormalised monthly rate and ResolveArpCums refits the segment, and its predecessor
            // when there is one, in _segCumList around the mouse cumulative X.
            bool retValue = false;
            moveDays = 0;
            moveQ = 0;

            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            DateTime currentStart = _graph.SelectedSegment.SegmentDate;

            double tmpQ = GraphViewModel.YPosToMonthlyRate(yCoord, product, true);
            bool endIsValid; tmpQ = GraphManager.ActiveGraph.NormalizeRateHelper.DenormalizeRate(product, tmpQ, CurrentUser.DefaultDate, out endIsValid); // if no data, unchanged
            if (ResolveArpCums(_graph.SelectedSegment, ref _segCumList, HotSpotData.EventType, tmpQ, xCoordCum,
                               GraphManager.Editor.LockPoints, GraphManager.Editor.HorzMoveOnly, GraphManager.Editor.VertMoveOnly))
            {
                // moveDays is the change in the segment start across the refit, rounded to whole
                // days; moveQ is the Y change from the drag origin.
                moveDays = (int)Math.Round((_graph.SelectedSegment.SegmentDate - currentStart).TotalDays, 0);
                moveQ = CalcMoveQ(yCoord, HotSpotData.OrigYCoord);
                retValue = true;
            }

            return retValue;
        }

	    /// <summary>
	    /// Moves the projection mid pt time based rc.
	    /// </summary>
	    /// <param name="ignoreMinMax">If true, ignore min max.</param>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <returns>The retValue.</returns>
	private bool MoveProjectionMidPtTimeBasedRC(bool ignoreMinMax, ref double xCoordCum, ref double yCoord, out double moveDays, out double moveQ)
        {
            // Middle move on a rate-cum graph: the segment shifts along the cumulative axis and by
            // a rate offset.
            bool retValue = false;
            moveDays = 0;
            moveQ = 0;
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            // Only permitted when both axes are linear.
            if (!(_graph.IsYAxisLinear() && _graph.IsXAxisLinear()))
                return false;

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            int indexCurrent = _graph.SelectedSegment.SegmentIndex;
            DateTime segDate = _graph.SelectedSegment.SegmentDate;
            // deltaY is the rate difference, as denormalised monthly rates, between the mouse Y
            // and the origin Y.
            bool endIsValid; double deltaY = _graph.NormalizeRateHelper.DenormalizeRate(product, GraphViewModel.YPosToMonthlyRate(yCoord, product, true), CurrentUser.DefaultDate, out endIsValid)
                - _graph.NormalizeRateHelper.DenormalizeRate(product, GraphViewModel.YPosToMonthlyRate(HotSpotData.OrigYCoord, product, true), CurrentUser.DefaultDate, out endIsValid);

            // The start cumulative shifts by the X displacement; a shift that would make it
            // negative is cancelled.
            double deltaXCum = xCoordCum - HotSpotData.OrigXCoordCum;
            double newBeg = _segCumList[indexCurrent].cumStart + deltaXCum;
            if (newBeg < 0)
            {
                newBeg = _segCumList[indexCurrent].cumStart;
                deltaXCum = 0;
            }

            // Schedules are not refitted: only moveQ is worked out, and it is zeroed if the
            // shifted start falls after the last history date, if the drag is vertical-only, if
            // there is no history, or if either end rate would drop to zero or below.
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                moveDays = (_graph.SelectedSegment.SegmentDate - segDate).TotalDays;
                moveQ = CalcMoveQ(yCoord, HotSpotData.OrigYCoord);
                if (GraphManager.Editor.HorzMoveOnly || _graph.CaseData.IsRecompletionOrLinked)
                    moveDays = 0.0;
                else
                {
                    DateTime testDate = CurrentUser.DefaultDate;
                    if (ProductsUtil.GetDateAtCumParametric(product, newBeg, false, ref testDate) && testDate > product.MaxHistoryDate)
                        moveQ = 0.0;
                }

                if (GraphManager.Editor.VertMoveOnly || product.MaxHistoryDate == CurrentUser.DefaultDate)
                {
                    moveQ = 0;
                }
                else
                {
                    double newEnd = _graph.SelectedSegment.EndQ + deltaY;
                    double newBeginQ = _graph.SelectedSegment.BegQ + deltaY;
                    if (newEnd <= 0.0)
                        moveQ = 0;
                    else if (newBeginQ <= 0.0)
                        moveQ = 0;
                }

                retValue = true;
            }
            else if (ResolveArpCums(_graph.SelectedSegment, ref _segCumList, HotSpotData.EventType, deltaY, newBeg,
                                    GraphManager.Editor.LockPoints, GraphManager.Editor.HorzMoveOnly, GraphManager.Editor.VertMoveOnly))
            {
                // Other types pass the offset and new start to ResolveArpCums, and their date and
                // rate shifts are reported from the result.
                moveDays = (_graph.SelectedSegment.SegmentDate - segDate).TotalDays;
                moveQ = CalcMoveQ(yCoord, HotSpotData.OrigYCoord);
                retValue = true;
            }
            else
            {
                // A failed refit throws instead of returning false.
                throw new Exception("MoveProjectionLeftPtTimeBasedRC: ResolveArpCums failed.");
            }

            return retValue;
        }

	    /// <summary>
	    /// Moves the projection right pt time based rc.
	    /// </summary>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjectionRightPtTimeBasedRC(ref double xCoordCum, ref double yCoord, ref double moveDays, ref double moveQ)
        {
            // Right move on a rate-cum graph, mirroring the left-point version: ResolveArpCums
            // refits the segment to end at the mouse cumulative X with the mouse rate and passes
            // its end cumulative on to the next segment.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            bool retValue = false;
            moveDays = 0;
            moveQ = 0;

            DateTime currentStart = _graph.SelectedSegment.SegmentDate;
            double tmpQ = GraphViewModel.YPosToMonthlyRate(yCoord, product, true);
            bool endIsValid; tmpQ = _graph.NormalizeRateHelper.DenormalizeRate(product, tmpQ, CurrentUser.DefaultDate, out endIsValid);   // if no data, unchanged
            if (ResolveArpCums(_graph.SelectedSegment, ref _segCumList, HotSpotData.EventType, tmpQ, xCoordCum,
                               GraphManager.Editor.LockPoints, GraphManager.Editor.HorzMoveOnly, GraphManager.Editor.VertMoveOnly))
            {
                moveDays = (int)Math.Round((_graph.SelectedSegment.SegmentDate - currentStart).TotalDays, 0);
                moveQ = CalcMoveQ(yCoord, HotSpotData.OrigYCoord);
                retValue = true;
            }
            return retValue;
        }

	    /// <summary>
	    /// Moves the projection left pt cum based rc.
	    /// </summary>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="maxStartCum">The max start cum.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The retValue.</returns>
	private bool MoveProjectionLeftPtCumBasedRC(ref double xCoordCum, double yCoord, double maxStartCum, bool isSurrogate)
        {
            // Left move of a cumulative-based segment: changes BegCum and BegQ, moving the begin
            // cumulative of this segment and both ends of every earlier segment by the same
            // amount, then saves and refits the decline.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            SegmentViewModel segment = _graph.SelectedSegment;

            // In decline mode the start may not reach _maxStartCum, and axis-locked drags are
            // refused.
            if (xCoordCum >= maxStartCum && GraphManager.ForecastDeclineMode)
                return false;

            if (GraphManager.ForecastDeclineMode)
            {

                if (GraphManager.Editor.VertMoveOnly || GraphManager.Editor.HorzMoveOnly)
                    return false;
            }

            bool gotYCoord = false;
            if (isSurrogate)
            {
                gotYCoord = GetSurrogateYCoord(segment, HotEventTypeEnum.LeftProjectionPt, ref yCoord);
                if (!gotYCoord)
                    return false;
            }

            // A horizontal-only drag keeps the current rate.
            if (GraphManager.Editor.HorzMoveOnly)
                yCoord = segment.BegQ;

            GraphProductViewModel product = segment.GraphProduct;
            double movedCum = xCoordCum;
            double moveCumDif = 0;
            bool retValue = true;
            int indexCurrent = segment.SegmentIndex;

            // The start must stay before the end cumulative; otherwise BegQ and BegCum return to
            // the origin values and the step is refused without saving.
            if (movedCum >= segment.EndCum)
            {
                retValue = false;
            }

                if (!retValue)
                {
                    segment.BegQ = HotSpotData.OrigYCoord;
                    segment.BegCum = HotSpotData.OrigXCoordCum;
                }
                else
                {
                    // In decline mode the rate is read off the curve at the moved start; for a
                    // surrogate that start is the current BegCum plus the handle displacement.
                    if (GraphManager.ForecastDeclineMode)
                    {
                        double tmpQ = 0.0;
                        if (isSurrogate)
                        {
                            moveCumDif = xCoordCum - HotSpotData.SurrogateHandleCum;
                            movedCum = segment.BegCum + moveCumDif;
                        }
                        switch (segment.SegmentType)
                        {
                            case Projection_TypesEnum.Proj_LinCum:

                                if (ParametricFunctions.GetLinCumQi(movedCum, segment.EndCum, segment.EndQ, segment.Decline, ref tmpQ))
                                    yCoord = tmpQ * _graph.SelectedProduct.YConversionFactor;
                                break;

                            case Projection_TypesEnum.Proj_LogCum:

                                if (ParametricFunctions.GetLogCumQi(movedCum, segment.EndCum, segment.EndQ, segment.Decline, ref tmpQ))
                                    yCoord = tmpQ * _graph.SelectedProduct.YConversionFactor;
                                break;
                        }
                    }
                    if (isSurrogate && !gotYCoord)
                    {
                        double moveQ = CalcMoveQ(yCoord / GraphManager.GetRatioYConvFactor(product), HotSpotData.SurrogateHandleYCoord);
                        if (_graph.IsYAxisLinear())
                        {
                            if (!GraphManager.Editor.HorzMoveOnly)
                            {
                                double deltaQ = yCoord - HotSpotData.SurrogateHandleYCoord;
                                segment.BegQ += deltaQ;
                            }
                        }
                        else
                        {
                            if (!GraphManager.Editor.HorzMoveOnly)
                            {
                                double moveMult = GraphUtil.GetMoveMult(moveQ);
                                segment.BegQ *= moveMult;
                            }
                        }
                    }
                    else
                    {
                        // A rate below the floor (MinY, or MinYValue for surrogates) sets BegQ to
                        // the floor in stored units and moves the start to the cumulative where
                        // the line reaches it.
                        double chkQ = isSurrogate ? GraphConst.MinYValue : product.MinY;
                        if (yCoord < chkQ)
                        {
                            segment.BegQ = chkQ / (product.YConversionFactor * GraphManager.GetRatioYConvFactor(product));
                            double tmpQf = 0;
                            switch (segment.SegmentType)
                            {
                                case Projection_TypesEnum.Proj_LinCum:

                                    if (!ParametricFunctions.GetLinCumBegCum(segment.BegQ, segment.EndQ, segment.Decline, segment.EndCum, ref tmpQf))
                                        return false;
                                    movedCum = tmpQf;

                                    break;

                                case Projection_TypesEnum.Proj_LogCum:

                                    if (!ParametricFunctions.GetLogCumBegCum(segment.BegQ, segment.EndQ, segment.Decline, segment.EndCum, ref tmpQf))
                                        return false;
                                    movedCum = tmpQf;
                                    break;
                            }
                        }
                        else
                        {
                            // Otherwise BegQ takes the Y times the ratio conversion factor.
                            segment.BegQ = yCoord * GraphManager.GetRatioYConvFactor(product);
                        }
                    }
                    // moveCumDif is the X displacement from the surrogate handle or from the
                    // origin cumulative.
                    if (isSurrogate)
                        moveCumDif = xCoordCum - HotSpotData.SurrogateHandleCum;
                    else
                        moveCumDif = movedCum - HotSpotData.OrigXCoordCum;

                    // In water-flood cases the first segment's start may not pass _maxStartCum.
                    if (_graph.CaseData.IsWaterFloodPhase)
                    {
                        if (indexCurrent == 0 && movedCum > _maxStartCum)
                        {
                            moveCumDif = _maxStartCum - product.Segments[0].BegCum;
                        }

                        if (product.Segments[0].BegCum + moveCumDif > _maxStartCum)
                        {
                            moveCumDif = _maxStartCum - product.Segments[0].BegCum;
                        }
                    }

                    // Nor may the first segment start below zero. Example: a first BegCum of 500
                    // and a shift of -800 become -500.
                    if (product.Segments[0].BegCum + moveCumDif < 0)
                        moveCumDif = 0 - product.Segments[0].BegCum;

                    if (GraphManager.Editor.VertMoveOnly)
                        moveCumDif = 0;

                    // The moved segment changes only its begin cumulative, so its end stays fixed;
                    // earlier segments move both ends.
                    for (int x = indexCurrent; x >= 0; x--)
                    {
                        if (x == indexCurrent)
                            product.Segments[x].BegCum += moveCumDif;
                        else
                        {
                            product.Segments[x].BegCum += moveCumDif;
                            product.Segments[x].EndCum += moveCumDif;
                        }
                    }
                }

                // xCoordCum reports the new start back to MoveProjection.
                if (!isSurrogate)
                    xCoordCum = product.Segments[indexCurrent].BegCum;

                if (retValue)
                {
                    // A successful move saves the segment and, outside decline mode, refits the
                    // decline from the new end points.
                    segment.SaveSegment(!GraphManager.DraggingSegment);
                    if (!GraphManager.ForecastDeclineMode)
                        CalculateCumDecline();
                }
            segment.SetSegmentCums(segment.BegCum, segment.EndCum);
            return retValue;
        }

	    /// <summary>
	    /// Moves the projection mid pt cum based rc.
	    /// </summary>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The retValue.</returns>
	private bool MoveProjectionMidPtCumBasedRC(ref double xCoordCum, double yCoord, bool isSurrogate)
        {
            // Middle move of a cumulative-based segment: shifts every segment of the product along
            // the cumulative axis and scales or offsets this segment's rates.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            SegmentViewModel segment = _graph.SelectedSegment;
            GraphProductViewModel product = segment.GraphProduct;

            ForecastProductViewModel cumXProduct = null;
            // The cumulative-X product is the major phase product on rate-cum graphs.
            if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {

                if (_graph.MajorPhaseProductId == product.ProductId)
                    cumXProduct = product;
                else
                    cumXProduct = _graph.MajorPhaseProduct;
            }

            bool retValue = true;
            double moveCumDif = xCoordCum;

            if (isSurrogate)
            {
                moveCumDif = moveCumDif - HotSpotData.SurrogateHandleCum;
            }
            else
            {
                moveCumDif = moveCumDif - HotSpotData.OrigXCoordCum;
            }

            // When the cumulative-X product matches and has history or a start limit, the shift is
            // capped so the first segment starts no later than the parametric volume between the
            // IncludesPreCum and Eop special dates.
            if (cumXProduct is GraphProductViewModel && cumXProduct.ProductId == product.CumXProd && product.HasSegments)
            {
                if (GraphUtil.DateIsValid(cumXProduct.MaxHistoryDate) || Utils.NumberNotEquals(_maxStartCum, GraphConst.DefaultMaxStartCum))
                {
                    double pcMax = 0;
                    if (ProductsUtil.GetVolumeParametric((GraphProductViewModel)cumXProduct, SpecialDatesEnum.IncludesPreCum,
                                                         SpecialDatesEnum.Eop, CurrentUser.DefaultDate,
                                                         CurrentUser.DefaultDate,
                                                         false, ref pcMax))
                    {
                        if ((product.Segments.First().BegCum + moveCumDif) > pcMax)
                        {
                            moveCumDif = pcMax - product.Segments[0].BegCum;
                        }
                    }
                }
            }

            double newBeg = 0.0;
            double newEnd = 0.0;

                // A surrogate changes rates by the handle's Y displacement: multiplied on a log
                // axis, added on a linear one.
                if (isSurrogate)
                {
                    if (!GraphManager.Editor.HorzMoveOnly)
                    {
                        double moveQ = CalcMoveQ(yCoord / GraphManager.GetRatioYConvFactor(product), HotSpotData.SurrogateHandleYCoord);
                        if (_graph.IsYAxisLog())
                        {
                            double moveMult = GraphUtil.GetMoveMult(moveQ);
                            newBeg = segment.BegQ * moveMult;
                            newEnd = segment.EndQ * moveMult;
                        }
                        else
                        {
                            double deltaQ = yCoord - HotSpotData.SurrogateHandleYCoord;
                            newBeg = segment.BegQ + deltaQ;
                            newEnd = segment.EndQ + deltaQ;
                        }
                    }
                }
                else
                {
                    if (!GraphManager.Editor.HorzMoveOnly)
                    {
                        // A direct LinCum drag adds the Y difference, clamped so neither end goes
                        // negative; other types multiply both rates by Y divided by the origin Y
                        // (origin 50 and Y 75 give ×1.5).
                        if (segment.SegmentType == Projection_TypesEnum.Proj_LinCum)
                        {
                            double deltaQ = yCoord - HotSpotData.OrigYCoord;

                            // if there is a minimum constraint, use it
                            if ((segment.EndQ + deltaQ) < 0)
                                deltaQ = 0 - segment.EndQ;
                            else if ((segment.BegQ + deltaQ) < 0)
                                deltaQ = 0 - segment.BegQ;

                            newBeg = segment.BegQ + deltaQ;
                            newEnd = segment.EndQ + deltaQ;
                        }
                        else
                        {
                            double multFactor = yCoord / HotSpotData.OrigYCoord;
                            newBeg = segment.BegQ * multFactor;
                            newEnd = segment.EndQ * multFactor;
                        }
                    }
                }

                // New negative rates refuse the step when the current rates are not negative.
                if (newBeg < 0.0 || newEnd < 0.0)
                {
                    if (segment.EndQ >= 0.0 && segment.BegQ >= 0.0)
                    {
                        moveCumDif = 0;
                        retValue = false;
                    }
                }

                if (retValue && !GraphManager.Editor.HorzMoveOnly)
                {
                    segment.BegQ = newBeg;
                    segment.EndQ = newEnd;
                }

                // A locked EUR or an open-ended last segment (EndCum -1) stops any cumulative
                // shift.
                if ((segment.GraphProduct.LockMajEUR) || (Utils.NumberEquals(product.Segments.Last().EndCum, -1)))
                    moveCumDif = 0;

                if (product.Segments.Count > 0)
                {
                    // The first segment may not start below zero and, in water-flood cases, not
                    // past _maxStartCum.
                    if (moveCumDif < 0 && product.Segments[0].BegCum + moveCumDif < 0)
                        moveCumDif = 0 - product.Segments[0].BegCum;

                    if (_graph.CaseData.IsWaterFloodPhase)
                    {
                        if (product.Segments[0].BegCum + moveCumDif > _maxStartCum)
                        {
                            moveCumDif = _maxStartCum - product.Segments[0].BegCum;
                        }
                    }
                }

                if (GraphManager.Editor.VertMoveOnly)
                    moveCumDif = 0;

                // A non-zero shift moves both ends of every segment.
                if (Utils.NumberNotEquals(moveCumDif, 0))
                {
                    for (int x = 0; x < product.Segments.Count; x++)
                    {
                        product.Segments[x].BegCum += moveCumDif;
                        product.Segments[x].EndCum += moveCumDif;
                    }
                }

            // xCoordCum reports the new handle position.
            if (Utils.NumberEqualsZero(moveCumDif))
            {
                xCoordCum = isSurrogate ? HotSpotData.SurrogateHandleCum : HotSpotData.OrigXCoordCum;
            }
            else
            {
                xCoordCum = moveCumDif + (isSurrogate ? HotSpotData.SurrogateHandleCum : HotSpotData.OrigXCoordCum);
            }

            if (segment.SegmentType == Projection_TypesEnum.Proj_LinCum)
            {
                double testCumDecline = segment.Decline;
                // Zero rates are replaced with 1e-15 before the LinCum decline is refitted from
                // the shifted end points.
                double tmpNewBeg = Utils.NumberEqualsZero(segment.BegQ) ? 1e-15 : segment.BegQ;
                double tmpNewEnd = Utils.NumberEqualsZero(segment.EndQ) ? 1e-15 : segment.EndQ;
                
                if (!ParametricFunctions.GetLinCumDecl(tmpNewBeg, tmpNewEnd, segment.BegCum, segment.EndCum, ref testCumDecline)) // This will recalculate the decline for a cum curve shift
                    return false;

                segment.Decline = testCumDecline;
            }

            // Only an accepted move is saved.
            if (retValue)
                segment.SaveSegment(false);

            segment.SetSegmentCums(segment.BegCum, segment.EndCum);
            return retValue;
        }

	    /// <summary>
	    /// Moves the projection right pt cum based rc.
	    /// </summary>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The retValue.</returns>
	private bool MoveProjectionRightPtCumBasedRC(ref double xCoordCum, double yCoord, bool isSurrogate)
        {
            // Right move of a cumulative-based segment: changes EndCum and EndQ and moves both
            // ends of every later segment by the same amount.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            SegmentViewModel segment = _graph.SelectedSegment;
            double moveCumDif = 0;

            bool gotYCoord = false;
            if (isSurrogate)
            {
                gotYCoord = GetSurrogateYCoord(segment, HotEventTypeEnum.RightProjectionPt, ref yCoord);
                if (!gotYCoord)
                    return false;
            }

            if (GraphManager.Editor.HorzMoveOnly)
            {
                yCoord = segment.EndQ;
            }

            GraphProductViewModel product = segment.GraphProduct;
            bool retValue = true;
            double movedCum = xCoordCum;

            // The end must stay after the begin cumulative. When the next segment is open-ended
            // (EndCum -1) it must also stay below 98% of OrigUlt × CumXFactor: OrigUlt 1000 and
            // factor 1 allow up to 980.
            if (movedCum <= segment.BegCum)
            {
                retValue = false;
            }
            else if ((segment.SegmentIndex < product.Segments.Count - 1) && (Utils.NumberEquals(product.Segments[segment.SegmentIndex + 1].EndCum, -1))
                     && (movedCum >= (product.OrigUlt * segment.CumXFactor * 0.98)))
            {
                retValue = false;
            }

            // A refused move restores the end rate and cumulative from the surrogate handle or the
            // origin.
            if (!retValue)
            {
                if (isSurrogate)
                {
                    segment.EndQ = HotSpotData.SurrogateHandleYCoord;
                    segment.EndCum = HotSpotData.SurrogateHandleCum;
                }
                else
                {
                    segment.EndQ = HotSpotData.OrigYCoord;
                    segment.EndCum = HotSpotData.OrigXCoordCum;
                }
                return false;
            }
            else
            {
                // In decline mode the rate is read off the curve at the moved end; axis-locked
                // drags are accepted unchanged.
                if (GraphManager.ForecastDeclineMode)
                {
                    if (GraphManager.Editor.VertMoveOnly || GraphManager.Editor.HorzMoveOnly)
                        return true;

                    double tmpQ = 0.0;
                    if (isSurrogate)
                    {
                        moveCumDif = xCoordCum - HotSpotData.SurrogateHandleCum;
                        movedCum = segment.EndCum + moveCumDif;
                    }
                    switch (segment.SegmentType)
                    {
                        case Projection_TypesEnum.Proj_LinCum:

                            if (ParametricFunctions.GetLinCumQf(segment.BegQ, segment.BegCum, movedCum, segment.Decline, ref tmpQ))
                                yCoord = tmpQ * _graph.SelectedProduct.YConversionFactor;

                            break;

                        case Projection_TypesEnum.Proj_LogCum:

                            if (ParametricFunctions.GetLogCumQf(segment.BegQ, segment.BegCum, movedCum, segment.Decline, ref tmpQ))
                                yCoord = tmpQ * _graph.SelectedProduct.YConversionFactor;
                            break;
                    }
                }

                if (isSurrogate && !gotYCoord)
                {
                    if (!GraphManager.Editor.HorzMoveOnly)
                    {
                        double moveQ = CalcMoveQ(yCoord / GraphManager.GetRatioYConvFactor(product), HotSpotData.SurrogateHandleYCoord);
                        if (_graph.IsYAxisLinear())
                        {
                            double deltaQ = yCoord - HotSpotData.SurrogateHandleYCoord;
                            segment.EndQ = segment.EndQ + deltaQ;
                        }
                        else
                        {
                            double moveMult = GraphUtil.GetMoveMult(moveQ);
                            segment.EndQ = segment.EndQ * moveMult;
                        }
                    }
                }
                else
                {
                    // A rate below the floor sets EndQ to the floor and moves the end to the
                    // cumulative where the curve reaches it; otherwise EndQ takes the Y times the
                    // ratio conversion factor.
                    double chkQ = isSurrogate ? GraphConst.MinYValue : product.MinY;
                    if (yCoord < chkQ)
                    {
                        segment.EndQ = chkQ / (product.YConversionFactor * GraphManager.GetRatioYConvFactor(product));
                        double tmpQf = 0;
                        switch (segment.SegmentType)
                        {
                            case Projection_TypesEnum.Proj_LinCum:

                                if (!ParametricFunctions.GetLinCumEndCum(segment.BegQ, segment.EndQ, segment.BegCum, segment.Decline, ref tmpQf))
                                    return false;
                                movedCum = tmpQf;

                                break;

                            case Projection_TypesEnum.Proj_LogCum:

                                if (!ParametricFunctions.GetLogCumEndCum(segment.BegQ, segment.EndQ, segment.BegCum, segment.Decline, ref tmpQf))
                                    return false;
                                movedCum = tmpQf;
                                break;
                        }
                    }
                    else
                    {
                        segment.EndQ = yCoord * GraphManager.GetRatioYConvFactor(product);
                    }
                }

                if (isSurrogate)
                {
                    // A locked EUR or open-ended last segment stops any cumulative shift;
                    // otherwise the shift is the handle displacement or the new end minus the
                    // current EndCum.
                    if ((segment.GraphProduct.LockMajEUR) || (Utils.NumberEquals(product.Segments.Last().EndCum, -1)))
                        moveCumDif = 0;
                    else
                        moveCumDif = xCoordCum - HotSpotData.SurrogateHandleCum; //  move right side only
                }
                else
                {
                    if ((segment.GraphProduct.LockMajEUR) || (Utils.NumberEquals(product.Segments.Last().EndCum, -1)))
                        moveCumDif = 0;
                    else if (Utils.NumberNotEquals(segment.EndCum, -1))
                        moveCumDif = movedCum - segment.EndCum; // move right side only
                }

                // A shrink that would pass the begin cumulative is limited so the end lands at
                // BegCum + 1.
                if (moveCumDif < 0 && segment.EndCum + moveCumDif <= segment.BegCum)
                {
                    // Example: BegCum 100, EndCum 300 and a shift of -250 become -199, leaving
                    // EndCum at 101.
                    moveCumDif = segment.BegCum - segment.EndCum + 1;
                }

                if (GraphManager.Editor.VertMoveOnly)
                    moveCumDif = 0;

                // This segment moves only its end; later segments move both ends.
                for (int x = segment.SegmentIndex; x < segment.GraphProduct.Segments.Count; x++)
                {
                    if (x == segment.SegmentIndex)
                        segment.EndCum += moveCumDif;
                    else
                    {
                        segment.GraphProduct.Segments[x].BegCum += moveCumDif;
                        segment.GraphProduct.Segments[x].EndCum += moveCumDif;
                    }
                }
            }

            segment.SetSegmentCums(segment.BegCum, segment.EndCum);
            // Outside decline mode the decline is refitted from the new end points.
            if (!GraphManager.ForecastDeclineMode)
                CalculateCumDecline();

            return retValue;
        }

	    /// <summary>
	    /// Calculates the cum decline.
	    /// </summary>
	    private void CalculateCumDecline()
        {
            // Refits the selected segment's decline from its two rates and cumulatives; types
            // other than LinCum and LogCum keep their current decline.
            double Di = _graph.SelectedSegment.Decline;
            double Qi = _graph.SelectedSegment.BegQ;
            double Qf = _graph.SelectedSegment.EndQ;
            double Cumi = _graph.SelectedSegment.BegCum;
            double Cumf = _graph.SelectedSegment.EndCum;
            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinCum)
            {
                ParametricFunctions.GetLinCumDecl(Qi, Qf, Cumi, Cumf, ref Di);
            }
            else if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LogCum)
            {
                ParametricFunctions.GetLogCumDecl(Qi, Qf, Cumi, Cumf, ref Di);
            }
            _graph.SelectedSegment.Decline = Di;
        }

	    /// <summary>
	    /// Resolves the arp cums.
	    /// </summary>
	    /// <param name="currentSegment">The current segment.</param>
	    /// <param name="segCumList">The seg cum list.</param>
	    /// <param name="whichPnt">The which pnt.</param>
	    /// <param name="QValue">The q value.</param>
	    /// <param name="cumValue">The cum value.</param>
	    /// <param name="lockPoints">The lock points.</param>
	    /// <param name="horzMoveOnly">The horz move only.</param>
	    /// <param name="vertMoveOnly">The vert move only.</param>
	    /// <returns>The bool</returns>
	private bool ResolveArpCums(SegmentViewModel currentSegment, ref List<SegCumInfoStruct> segCumList, HotEventTypeEnum whichPnt, double QValue, double cumValue, bool lockPoints, bool horzMoveOnly, bool vertMoveOnly)
        {
            // Refits segments on a rate-cum graph so their volumes match a moved cumulative point,
            // working on segCumList (start and end cumulative per segment index). Each segment is
            // passed to SegmentVolumeUtil.ForceVolume with its target volume by ref; any result
            // other than Success, or any rejected check, returns false.
            if (currentSegment == null || !currentSegment.IsSegmentOnGraph || currentSegment.SegmentIndex >= segCumList.Count)
                return false;

            int indexCurrent = currentSegment.SegmentIndex;
            GraphProductViewModel product = currentSegment.GraphProduct;
            if (!(whichPnt == HotEventTypeEnum.LeftProjectionPt || whichPnt == HotEventTypeEnum.MidProjectionPt || whichPnt == HotEventTypeEnum.RightProjectionPt))
                return false;

            //Dont move if this will cause a current segment with zero q forecast
            for (int y = currentSegment.SegmentIndex; y < product.Segments.Count; y++)//Check forward
            {
                if (product.Segments[y].SegmentEnd > product.Segments[y].SegmentDate && Utils.NumberEqualsZero(product.Segments[y].BegQ) && Utils.NumberEqualsZero(product.Segments[y].EndQ))
                    return false;
            }

            // For left and middle moves the previous segment is also checked for a zero-rate span,
            // since it is refitted too.
            if (currentSegment.SegmentIndex > 0 && whichPnt != HotEventTypeEnum.RightProjectionPt)
            {
                int yy = currentSegment.SegmentIndex - 1;
                if (product.Segments[yy].SegmentEnd > product.Segments[yy].SegmentDate && Utils.NumberEqualsZero(product.Segments[yy].BegQ) && Utils.NumberEqualsZero(product.Segments[yy].EndQ))
                    return false;
            }

            DateTime tempStart = currentSegment.SegmentDate; // Original start of seg
            double curDate, lastDate, endLastCum, tempQf, tempQni, tempBegCum, tempEndCum;
            DateTime tempStartDate = CurrentUser.DefaultDate;
            double cumShiftValue, retQ;
            bool retValue;

            curDate = lastDate = endLastCum = 0;
            tempQf = tempQni = 0;
            tempBegCum = segCumList[indexCurrent].cumStart; // Original start of seg cum value
            tempEndCum = segCumList[indexCurrent].cumEnd;
            // Example: cumStart 1000 and cumEnd 4000 give a segment volume of 3000.
            cumShiftValue = tempEndCum - tempBegCum; // Static if EUR moves
            tempStartDate = CurrentUser.DefaultDate; // Changeing Start
            retQ = 0;
            retValue = false;

            // Changes to local seg cum values for left and middle pnt 
            switch (whichPnt)
            {
                case HotEventTypeEnum.LeftProjectionPt:
                case HotEventTypeEnum.MidProjectionPt:

                    // The first segment has no predecessor, so its start date is found from the
                    // cumulative on the major phase curve.
                    if (indexCurrent == 0)
                    {
                        // A vertical-only drag keeps the start and the volume.
                        if (vertMoveOnly)
                        {
                            cumValue = tempBegCum;
                            tempStartDate = currentSegment.SegmentDate;
                            curDate = cumShiftValue;
                        }
                        else
                        {
                            // Recompleted or linked cases, and products without history, refuse
                            // the move.
                            if (_graph.CaseData.IsRecompletionOrLinked)
                            {
                                tempStartDate = currentSegment.SegmentDate;
                                curDate = cumShiftValue;
                                return false;
                            }
                            if (product.MaxHistoryDate == CurrentUser.DefaultDate)
                            {
                                tempStartDate = currentSegment.SegmentDate;
                                curDate = cumShiftValue;
                                return false;
                            }

                            ForecastProductViewModel majorPhaseProduct = null;
                            if (product.ProductId == _graph.MajorPhaseProductId)
                            {
                                majorPhaseProduct = product;
                            }
                            else
                            {
                                majorPhaseProduct = _graph.MajorPhaseProduct;
                            }

                            // If no date can be found the start date becomes DefaultDate.
                            if (majorPhaseProduct == null || !ProductsUtil.GetDateAtCumParametric(majorPhaseProduct, cumValue, false, ref tempStartDate))
                                tempStartDate = CurrentUser.DefaultDate;

                            // Adjust date to start of month if it snaps to date after Lead
                            if (currentSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched && tempStartDate != CurrentUser.DefaultDate)
                            {
                                DateTime testDate = tempStartDate;
                                int kick = 0;
                                ForceToStartOfNearestMonth(ref testDate, testDate, out kick);
                                if (testDate != tempStartDate)
                                {
                                    double testCum = 0;
                                    if (ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.SpecifiedDate, testDate, false, ref testCum) && testCum >= 0)
                                    {
                                        tempStartDate = testDate;
                                        cumValue = testCum;
                                    }
                                }
                            }

                            // The target volume: the middle handle keeps the current volume, the
                            // left handle uses the end cumulative minus the new start. Example:
                            // end 4000 and start 1500 give 2500; a non-positive result refuses the
                            // move.
                            if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                                curDate = cumShiftValue;
                            else
                                curDate = segCumList[indexCurrent].cumEnd - cumValue;

                            if (curDate <= 0.0)
                            {
                                curDate = cumShiftValue;
                                tempStartDate = currentSegment.SegmentDate;
                                return false;
                            }
                        }

                        // Adjusting EUR
                        if (product.MaxHistoryDate == CurrentUser.DefaultDate)
                        {
                            curDate = cumShiftValue;
                            tempStartDate = currentSegment.SegmentDate;
                            return false;
                        }
                        // A start after the last history date is refused.
                        if (tempStartDate > product.MaxHistoryDate)
                        {
                            curDate = cumShiftValue;
                            tempStartDate = currentSegment.SegmentDate;
                            return false;
                        }
                        // retQ is the end rate to fit. Horizontal-only drags keep BegQ; middle
                        // drags add the offset to both ends (BegQ 80, EndQ 20 and offset 5 give 85
                        // and 25).
                        retQ = currentSegment.EndQ;
                        if (horzMoveOnly)
                            QValue = currentSegment.BegQ;
                        else if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                        {
                            retQ = currentSegment.EndQ + QValue;
                            QValue = QValue + currentSegment.BegQ;
                        }

                        if (retQ <= 0)
                            return false;
                        if (QValue <= 0)
                            return false;

                        if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                            curDate = cumShiftValue;

                        bool tmpSetPiecewise = false;

                        // The current segment is fitted from the new start to its end with the new
                        // rates; curDate is passed by ref as the volume.
                        if (SegmentVolumeUtil.ForceVolume(currentSegment, AutoCalculateType.ED, AutoCalculateType.DI, SegmentVolumeUtil.VolumeTypeEnum.IsolatedSegmentVol, ref curDate,

                                                          CurrentUser.DefaultDate,
                                                          currentSegment.SegmentType,
                                                          tempStartDate,
                                                          currentSegment.SegmentEnd,
                                                          QValue,
                                                          retQ,
                                                          currentSegment.Decline, currentSegment.MinDecline, currentSegment.BFactor, tmpSetPiecewise, currentSegment.ForecastProduct.ProjHasPrecedence)
                            == SegmentVolumeUtil.ForceVolResults.Success)
                        {
                            bool tempChanged = false;

                            SegCumInfoStruct tempSegCum = segCumList[indexCurrent];
                            // On success the start cumulative is updated only when the start date
                            // changed; a middle move also sets the end to the old start cumulative
                            // plus the fitted volume.
                            if (tempStartDate != tempStart)
                            {
                                tempSegCum.cumStart = cumValue;
                                tempChanged = true;
                                if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                                    tempSegCum.cumEnd = tempBegCum + curDate;
                            }

                            if (tempChanged)
                                segCumList[indexCurrent] = tempSegCum;
                        }
                        else
                            return false; // ERROR: This causes an 'orange flash'
                    }

                    #region Rest of the projection

                    else if (indexCurrent > 0) // Shifts the cum of the previous segment when changes are made to the front of the curve
                    {
                        // Later segments refit the previous segment to end at the moved
                        // cumulative, then refit this one after it.
                        SegmentViewModel prevSeg = product.Segments[indexCurrent - 1];
                        lastDate = segCumList[indexCurrent - 1].cumStart;
                        endLastCum = segCumList[indexCurrent - 1].cumEnd;
                        double origBegCum = lastDate;
                        double origEndCum = endLastCum;

                        // A vertical-only drag keeps the previous segment's volume.
                        if (vertMoveOnly)
                        {
                            tempQni = endLastCum - lastDate; // To determine Qi's max
                        }
                        else
                        {
                            if (prevSeg.SegmentType == Projection_TypesEnum.Proj_ProjSched || currentSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
                            {
                                // Adjusting Date
                                if (_graph.CaseData.IsRecompletionOrLinked)
                                {
                                    DateTime testDate = CurrentUser.DefaultDate;
                                    bool dateResult = ProductsUtil.GetDateAtCumParametric(product, cumValue, false, ref testDate);

                                    if (currentSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched && dateResult)
                                    {
                                        DateTime flsDate = testDate;
                                        int kick = 0;

                                        ForceToStartOfNearestMonth(ref flsDate, flsDate, out kick);
                                        if (flsDate != testDate)
                                        {
                                            double flsValue = -1;
                                            dateResult = ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.SpecifiedDate, flsDate, false, ref flsValue);
                                            if (dateResult && flsValue >= 0)
                                            {
                                                testDate = flsDate;
                                                prevSeg.SetEndDate(testDate);
                                                cumValue = flsValue;
                                            }
                                        }
                                    }
                                }
                            }

                            // Otherwise the previous segment now ends at the mouse cumulative, so
                            // its volume is that cumulative minus its start.
                            endLastCum = cumValue;
                            tempQni = cumValue - lastDate;

                            // Middle moves are refused for recompleted or linked cases and
                            // products without history.
                            if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                            {
                                if (_graph.CaseData.IsRecompletionOrLinked)
                                    return false;

                                if (product.MaxHistoryDate == CurrentUser.DefaultDate)
                                    return false;
                            }
                        }

                        if (tempQni <= 0) // Checks to see whether Qi is valid
                            return false;

                        tempQf = prevSeg.EndQ;
                        retQ = currentSegment.EndQ;

                        if (horzMoveOnly)
                            QValue = currentSegment.BegQ;
                        else if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                        {
                            retQ = currentSegment.EndQ + QValue;
                            QValue = QValue + currentSegment.BegQ;
                        }

                        // With lock points, the previous segment's end rate is set to this
                        // segment's start rate.
                        if (lockPoints)
                            tempQf = QValue; // Sets the Qf of the prev segment to the Qi of the current segment

                        if (tempQf <= 0)
                            return false;
                        if (retQ <= 0)
                            return false;
                        if (QValue <= 0)
                            return false;

                        if (SegmentVolumeUtil.ForceVolume(prevSeg, AutoCalculateType.ED, AutoCalculateType.DI, SegmentVolumeUtil.VolumeTypeEnum.IsolatedSegmentVol, ref tempQni,

                                                          CurrentUser.DefaultDate,
                                                          prevSeg.SegmentType,
                                                          prevSeg.SegmentDate,
                                                          prevSeg.SegmentEnd,
                                                          prevSeg.BegQ,
                                                          tempQf,
                                                          prevSeg.Decline, prevSeg.MinDecline, prevSeg.BFactor, false, prevSeg.ForecastProduct.ProjHasPrecedence)
                            == SegmentVolumeUtil.ForceVolResults.Success)
                        {
                            // The refitted previous segment is refused if it would reach or pass
                            // its own end cumulative from before the move.
                            if (origBegCum + tempQni >= origEndCum)
                                return false;

                            SegCumInfoStruct tempArpCum = segCumList[indexCurrent - 1];
                            tempArpCum.cumEnd = tempArpCum.cumStart + tempQni;
                            segCumList[indexCurrent - 1] = tempArpCum; // updates cum in the segCumList

                            // This segment is refitted with its volume from the list, starting the
                            // day after the previous segment's end.
                            double tempForQi = segCumList[indexCurrent].cumEnd - segCumList[indexCurrent].cumStart;
                            tempStartDate = product.Segments[indexCurrent - 1].SegmentEnd.AddDays(1);
                            if (SegmentVolumeUtil.ForceVolume(currentSegment, AutoCalculateType.ED, AutoCalculateType.DI, SegmentVolumeUtil.VolumeTypeEnum.IsolatedSegmentVol, ref tempForQi,

                                                              CurrentUser.DefaultDate,
                                                              currentSegment.SegmentType,
                                                              tempStartDate,
                                                              currentSegment.SegmentEnd,
                                                              QValue,
                                                              retQ,
                                                              currentSegment.Decline, currentSegment.MinDecline, currentSegment.BFactor, false, currentSegment.ForecastProduct.ProjHasPrecedence)
 == SegmentVolumeUtil.ForceVolResults.Success)
                            {
                                bool tempChanged = false;

                                // The list entry is only updated for time-based products.
                                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                                {
                                    SegCumInfoStruct tempSegCum = segCumList[indexCurrent];
                                    if (tempStartDate != tempStart)
                                    {
                                        tempSegCum.cumStart = cumValue;
                                        tempChanged = true;
                                        if (whichPnt == HotEventTypeEnum.MidProjectionPt)
                                            tempSegCum.cumEnd = tempBegCum + tempForQi;
                                    }
                                    if (tempChanged)
                                        segCumList[indexCurrent] = tempSegCum;
                                }
                            }
                            else
                                return false; // Prev compare false, Curr seg save false
                        }
                        else
                            return false; // Midpt forcevol false
                    }

                    #endregion

                    retValue = true;
                    break;

                case HotEventTypeEnum.RightProjectionPt:

                    // Right moves fit the current segment to the volume from its start cumulative
                    // to the mouse; vertical-only drags keep the volume.
                    if (vertMoveOnly)
                        tempQni = tempEndCum - tempBegCum;
                    else
                        tempQni = cumValue - tempBegCum; // Getting qni from cumvalue

                    // The end may not reach the next segment's end cumulative.
                    if (indexCurrent < product.Segments.Count - 1 && cumValue >= segCumList[indexCurrent + 1].cumEnd)
                        return false;

                    if (horzMoveOnly)
                        QValue = currentSegment.EndQ;
                    if (tempQni <= 0)
                        return false;
                    if (SegmentVolumeUtil.ForceVolume(currentSegment, AutoCalculateType.ED, AutoCalculateType.DI, SegmentVolumeUtil.VolumeTypeEnum.IsolatedSegmentVol, ref tempQni,
                                                      CurrentUser.DefaultDate,
                                                      currentSegment.SegmentType,
                                                      tempStart, currentSegment.SegmentEnd,
                                                      currentSegment.BegQ,
                                                      QValue,
                                                      currentSegment.Decline, currentSegment.MinDecline, currentSegment.BFactor, false, currentSegment.ForecastProduct.ProjHasPrecedence)
                        == SegmentVolumeUtil.ForceVolResults.Success)
                    {
                        // The fitted volume sets this end cumulative, and the next segment's start
                        // follows it.
                        SegCumInfoStruct tempSegCum = segCumList[indexCurrent];
                        tempSegCum.cumEnd = tempBegCum + tempQni;
                        segCumList[indexCurrent] = tempSegCum;

                        //Shifting 
                        if (indexCurrent < product.Segments.Count - 1)
                        {
                            tempSegCum = segCumList[indexCurrent + 1];
                            tempSegCum.cumStart = segCumList[indexCurrent].cumEnd;
                            segCumList[indexCurrent + 1] = tempSegCum;//shifted oncollate next cum pt

                            retValue = true;
                        }
                        else
                        {
                            retValue = true;
                        }
                    }
                    else
                        return false;
                    break;
            }

            return retValue;
        }

	    /// <summary>
	    /// Moves the projection draw.
	    /// </summary>
	    /// <param name="whichPnt">The which pnt.</param>
	    /// <param name="moveDays">The move days.</param>
	    /// <param name="moveQ">The move q.</param>
	    /// <param name="isMouseUp">If true, is mouse up.</param>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    /// <returns>The bool</returns>
	private bool MoveProjectionDraw(HotEventTypeEnum whichPnt, double moveDays, double moveQ, bool isMouseUp, DateTime xCoordDate, double yCoord, double xCoordCum,
                                        bool isSurrogate)
        {
            // Applies the movers' results: dims graphs, scales schedules and decks, snaps dates,
            // ties neighbours under lock points, redraws and records HotSpotData again so the next
            // step starts from here.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return false;

            // Graphs are dimmed as soon as anything moved.
            if (!Utils.NumberEqualsZero(moveDays) || !Utils.NumberEqualsZero(moveQ))
                DimProjectionsAndHistory(true);

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            if (product == null)
                return false;

            if (!(whichPnt == HotEventTypeEnum.LeftProjectionPt || whichPnt == HotEventTypeEnum.MidProjectionPt || whichPnt == HotEventTypeEnum.RightProjectionPt))
                return false;

            // Schedules shift vertically by moveQ, added on a linear axis and multiplied on a log
            // one.
            if (Utils.NumberNotEquals(moveQ, 0) && _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                ProjSchedShiftMode moveParams;
                if (_graph.IsYAxisLinear())
                    moveParams = ProjSchedShiftMode.Linear;
                else
                    moveParams = ProjSchedShiftMode.Log;
                GraphUtil.VertShiftProjSched(moveQ, moveParams, _graph.SelectedSegment);
            }

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                // Deck shifts use whole months of 30.4375 days, ignoring sign. Example: 95 days
                // give 3.12, so 3 months. specialFirstRule marks a widening move: left earlier or
                // right later.
                int newMovedDays = Convert.ToInt32(Math.Floor(Math.Abs(moveDays) / 30.4375));

                bool specialFirstRule = false;
                if (whichPnt == HotEventTypeEnum.LeftProjectionPt)
                {
                    specialFirstRule = moveDays < 0;
                }
                else if (whichPnt == HotEventTypeEnum.RightProjectionPt)
                {
                    specialFirstRule = moveDays > 0;
                }

                switch (whichPnt)
                {
                    case HotEventTypeEnum.LeftProjectionPt:
                        // Less than a month of movement during a drag is ignored and reported as
                        // false; mouse-up applies it even at zero months.
                        if (newMovedDays == 0 && !isMouseUp)
                            return false;
                        ProjSchedShiftMode decParams;
                        if (_graph.IsXAxisLinear())
                            decParams = ProjSchedShiftMode.Linear;
                        else
                            decParams = ProjSchedShiftMode.Log;

                        GraphUtil.ScaleDeckSeg(newMovedDays, decParams, _graph.SelectedSegment, whichSide: whichPnt,
                                               useSpecialFirstRule: specialFirstRule);
                        break;

                    case HotEventTypeEnum.RightProjectionPt:
                        if (newMovedDays == 0 && !isMouseUp)
                            return false;
                        if (_graph.IsXAxisLinear())
                            decParams = ProjSchedShiftMode.Linear;
                        else
                            decParams = ProjSchedShiftMode.Log;

                        GraphUtil.ScaleDeckSeg(newMovedDays, decParams, _graph.SelectedSegment, whichSide: whichPnt, useSpecialFirstRule: specialFirstRule);
                        break;

                    case HotEventTypeEnum.MidProjectionPt:
                        // The middle handle shifts a deck vertically when the rate moved or on
                        // mouse-up.
                        if ((!Utils.NumberEqualsZero(moveQ)) || isMouseUp)
                        {
                            ProjSchedShiftMode decParams2;
                            if (_graph.IsYAxisLinear())
                                decParams2 = ProjSchedShiftMode.Linear;
                            else
                                decParams2 = ProjSchedShiftMode.Log;
                            GraphUtil.VertShiftDeckSeg(moveQ, decParams2, _graph.SelectedSegment);
                        }

                        break;
                }
            }

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS || _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim ||
                _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM ||
                _graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                // DateShift returns without moving Arps, LinTim and SEDM segments, whose dates the
                // movers already set; for schedules and decks it snaps the ends to month starts.
                if (Math.Abs(moveDays) > Double.Epsilon)
                {
                    DateShift(_graph.SelectedSegment, whichPnt, moveDays);
                    GraphManager.UpdateProductInfoDates(product);
                }
            }
            else if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                if (Utils.NumberNotEquals(moveDays, 0.0))
                {
                    DateShift(_graph.SelectedSegment, whichPnt, moveDays);
                }
            }

            // Lock points tie the neighbours to the moved end points.
            if (GraphManager.Editor.LockPoints)
            {
                SegmentUtils.LockDown(product, whichPnt, _graph.SelectedSegment.SegmentIndex);
            }

            if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS)
            {
                double qf = 0.0;
                GraphUtil.VerifyArpsQf(_graph.SelectedSegment.SegmentDate, _graph.SelectedSegment.SegmentEnd, _graph.SelectedSegment.BegQ,
                                       _graph.SelectedSegment.EndQ, _graph.SelectedSegment.Decline, _graph.SelectedSegment.BFactor,
                                       _graph.SelectedSegment.MinDecline, out qf);
            }

            // RedrawStaticData is off during the update so a mid-drag step redraws only this
            // product's projection; it is switched back on straight after.
            GraphManager.RedrawStaticData = false;
            UpdateGraphAfterSegmentChange(_graph.SelectedSegment, isMouseUp);
            GraphManager.RedrawStaticData = true;
            // The origin is recorded again at the current coordinates, so moveDays and moveQ in
            // the next step are measured from here.
            UpdateHotSpotData(yCoord, xCoordDate, xCoordCum, isSurrogate);

            return true;
        }

	    /// <summary>
	    /// Updates the hot spot data.
	    /// </summary>
	    /// <param name="yCoord">The y coord.</param>
	    /// <param name="xCoordDate">The x coord date.</param>
	    /// <param name="xCoordCum">The x coord cum.</param>
	    /// <param name="isSurrogate">If true, is surrogate.</param>
	    private void UpdateHotSpotData(double yCoord, DateTime xCoordDate, double xCoordCum, bool isSurrogate)
        {
            // Surrogate drags record the handle position and the current rates; direct drags
            // record the origin coordinate. Rate-time graphs store dates (the selected deck
            // piece's span for decks) and rate-cum graphs store cumulatives, with the unused axis
            // zeroed or set to DefaultDate.
            if (isSurrogate)
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && _graph.SelectedSegment.SelectedDeck != null)

                    {
                        HotSpotData.OrigStartXDate = _graph.SelectedSegment.SelectedDeck.StartDate;
                        HotSpotData.OrigEndXDate = _graph.SelectedSegment.SelectedDeck.EndDate;
                    }
                    else
                    {
                        HotSpotData.OrigStartXDate = _graph.SelectedSegment.SegmentDate;
                        HotSpotData.OrigEndXDate = _graph.SelectedSegment.SegmentEnd;
                    }
                    HotSpotData.SurrogateHandleDate = xCoordDate;
                    HotSpotData.SurrogateHandleCum = 0.0;
                }
                else
                {
                    HotSpotData.OrigStartXCum = _graph.SelectedSegment.BegCum;
                    HotSpotData.OrigEndXCum = _graph.SelectedSegment.EndCum;
                    HotSpotData.SurrogateHandleCum = xCoordCum;
                    HotSpotData.SurrogateHandleDate = CurrentUser.DefaultDate;
                }
                HotSpotData.OriginalQi = _graph.SelectedSegment.BegQ;
                HotSpotData.OriginalQf = _graph.SelectedSegment.EndQ;
                HotSpotData.SurrogateHandleYCoord = yCoord;
            }
            else
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    if (_graph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection && _graph.SelectedSegment.SelectedDeck != null)

                    {
                        HotSpotData.OrigStartXDate = _graph.SelectedSegment.SelectedDeck.StartDate;
                        HotSpotData.OrigEndXDate = _graph.SelectedSegment.SelectedDeck.EndDate;
                    }
                    else
                    {
                        HotSpotData.OrigStartXDate = _graph.SelectedSegment.SegmentDate;
                        HotSpotData.OrigEndXDate = _graph.SelectedSegment.SegmentEnd;
                    }
                    HotSpotData.OrigXCoordCum = 0.0;
                    HotSpotData.OrigXCoordDate = xCoordDate;
                }
                else
                {
                    HotSpotData.OrigStartXCum = _graph.SelectedSegment.BegCum;
                    HotSpotData.OrigEndXCum = _graph.SelectedSegment.EndCum;
                    HotSpotData.OrigXCoordCum = xCoordCum;
                    HotSpotData.OrigXCoordDate = CurrentUser.DefaultDate;
                }
            }
            // The Y origin is updated in both cases.
            HotSpotData.OrigYCoord = yCoord;
        }

	    /// <summary>
	    /// Date the shift.
	    /// </summary>
	    /// <param name="currentSegment">The current segment.</param>
	    /// <param name="whichPnt">The which pnt.</param>
	    /// <param name="shiftDays">The shift days.</param>
	    /// <returns>The bool</returns>
	public static bool DateShift(SegmentViewModel currentSegment, HotEventTypeEnum whichPnt, double shiftDays)
        {
            // Validates a shift; only schedules and decks are changed here, and the result is true
            // when the shift is accepted.
            if (currentSegment == null || !currentSegment.IsSegmentOnGraph)
                return false;

            if (!(whichPnt == HotEventTypeEnum.LeftProjectionPt || whichPnt == HotEventTypeEnum.MidProjectionPt || whichPnt == HotEventTypeEnum.RightProjectionPt))
                return false;

            switch (currentSegment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                case Projection_TypesEnum.Proj_LinTim:
                case Projection_TypesEnum.Proj_SEDM:
                case Projection_TypesEnum.Proj_ProjSched:
                case Projection_TypesEnum.Proj_DeckProjection:
                    break;

                default:
                    return false;
            }

            // A zero shift is refused.
            if (Math.Abs(shiftDays) <= Double.Epsilon)
                return false;

            if (currentSegment.SegmentType == Projection_TypesEnum.Proj_ProjSched || currentSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                int kick = 0;
                DateTime testBegDate = currentSegment.SegmentDate;
                // Since the date passed is also the original, ForceToStartOfNearestMonth returns
                // at once with kick 0 and the start unchanged, so the adjustment made is the end
                // being moved back to the first of its month (day 17 becomes day 1).
                ForceToStartOfNearestMonth(ref testBegDate, currentSegment.SegmentDate, out kick);
                DateTime testEndDate = currentSegment.SegmentEnd.AddMonths(kick);
                if (testEndDate.Day > 1)
                    testEndDate = testEndDate.AddDays(-testEndDate.Day + 1);

                if (GraphUtil.DateNotEquals(currentSegment.SegmentDate, testBegDate) || GraphUtil.DateNotEquals(currentSegment.SegmentEnd, testEndDate))
                    currentSegment.SetSegmentDates(testBegDate, testEndDate);
            }

            return true;
        }

	    /// <summary>
	    /// Force start date of next seg.
	    /// </summary>
	    /// <param name="product">The product.</param>
	    /// <param name="thisSegNdx">The this seg ndx.</param>
	    /// <returns>The bool</returns>
	public static bool ForceStartDateOfNextSeg(GraphProductViewModel product, int thisSegNdx)
        {
            // Aligns the next segment's start with this segment's end and back-calculates its BegQ
            // from its fixed EndQ. The result is true for a critical error: an unsupported type,
            // or a failed or negative rate.
            bool criticalError = false;

            int nextSegNdx = thisSegNdx + 1;
            if (nextSegNdx >= product.Segments.Count)
                return criticalError;

            // A following schedule is left unchanged and no error is reported.
            if (product.Segments[nextSegNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched)
                return false;

            if (product.Segments[thisSegNdx].SegmentEnd != product.Segments[nextSegNdx].SegmentDate)
            {
                SegmentViewModel nextSeg = product.Segments[nextSegNdx];
                nextSeg.SetStartDate(product.Segments[thisSegNdx].SegmentEnd);
                double tmpResult = 0;
                switch (nextSeg.SegmentType)
                {
                    case Projection_TypesEnum.Proj_ARPS:

                        if (!ParametricFunctions.GetArpsQi(nextSeg.SegmentDate, nextSeg.SegmentEnd, nextSeg.EndQ, nextSeg.BFactor, nextSeg.Decline, nextSeg.MinDecline, ref tmpResult) || tmpResult < 0.0)
                            criticalError = true;
                        else
                            nextSeg.BegQ = tmpResult;
                        break;

                    case Projection_TypesEnum.Proj_SEDM:

                        if (!ParametricFunctions.GetSEDMQi(nextSeg.EndQ, nextSeg.SegmentDate, nextSeg.SegmentEnd, nextSeg.Decline, nextSeg.BFactor, ref tmpResult)
                            || tmpResult < 0.0)
                            criticalError = true;
                        else
                            nextSeg.BegQ = tmpResult;
                        break;

                    case Projection_TypesEnum.Proj_LinTim:

                        if (!ParametricFunctions.GetLinTimQi(nextSeg.SegmentEnd, nextSeg.SegmentDate, nextSeg.EndQ, nextSeg.Decline, ref tmpResult)
                            || tmpResult < 0.0)
                            criticalError = true;
                        else
                            nextSeg.BegQ = tmpResult;
                        break;

                    default:
                        criticalError = true;
                        break;
                }
            }
            return criticalError;
        }

	    /// <summary>
	    /// Force end date of prev seg.
	    /// </summary>
	    /// <param name="product">The product.</param>
	    /// <param name="thisSegNdx">The this seg ndx.</param>
	    /// <returns>The bool</returns>
	public static bool ForceEndDateOfPrevSeg(GraphProductViewModel product, int thisSegNdx)
        {
            // Mirror of ForceStartDateOfNextSeg: the previous segment's end moves to this
            // segment's start and its EndQ is read forward from its BegQ; true means a critical
            // error.
            bool criticalError = false;

            int prevSegNdx = thisSegNdx - 1;
            if (prevSegNdx < 0)
                return criticalError;

            DateTime curSegStDate = product.Segments[thisSegNdx].SegmentDate;

            if (curSegStDate != product.Segments[prevSegNdx].SegmentEnd)
            {
                SegmentViewModel prevSeg = product.Segments[prevSegNdx];
                prevSeg.SetEndDate(curSegStDate);
                double tmpResult = 0;
                switch (prevSeg.SegmentType)
                {
                    case Projection_TypesEnum.Proj_ARPS:

                        if (!ParametricFunctions.GetArpsQt(prevSeg.SegmentEnd, prevSeg.SegmentDate, prevSeg.BegQ, prevSeg.Decline, prevSeg.BFactor, prevSeg.MinDecline, ref tmpResult))
                            criticalError = true;
                        else
                            prevSeg.EndQ = tmpResult;
                        break;

                    case Projection_TypesEnum.Proj_SEDM:

                        if (!ParametricFunctions.GetSEDMQt(prevSeg.BegQ, prevSeg.SegmentDate, prevSeg.SegmentEnd, prevSeg.Decline, prevSeg.BFactor, ref tmpResult))
                            criticalError = true;
                        else
                            prevSeg.EndQ = tmpResult;
                        break;

                    case Projection_TypesEnum.Proj_LinTim:

                        tmpResult = -1;
                        // LinTim starts at -1 so a failed calculation shows up as a negative rate.
                        ParametricFunctions.GetLinTimQt(prevSeg.SegmentEnd, prevSeg.SegmentDate, prevSeg.BegQ, prevSeg.Decline, ref tmpResult);

                        if (tmpResult >= 0.0)
                            prevSeg.EndQ = tmpResult;
                        else
                            criticalError = true;
                        break;

                    default:
                        criticalError = true;
                        break;
                }
            }
            return criticalError;
        }

        /// <summary>
        /// Update graph after segment change.
        /// </summary>
        /// <param name="segment">Segment.</param>
        /// <param name="isMouseUp">mouse up state</param>
        /// <param name="redraw">redraw state</param>
        /// <param name="saveSegmentChanges">true, save changes
        /// false, do not save changes</param>
        public bool UpdateGraphAfterSegmentChange(SegmentViewModel segment, bool isMouseUp, bool redraw = true, bool saveSegmentChanges = true)
        {
            // Without a graph product only the projection engine is notified (unless skipped) and
            // false is returned.
            GraphProductViewModel product = segment.GraphProduct;
            if (product == null)
            {
                if (segment.ForecastProduct != null && !GraphManager.SkipEcoEngineUpdate)
                {
                    if (!GraphManager.ProjectionChanged(segment.ForecastProduct))
                        LogCl.Instance.GraphLogError("UpdateGraphAfterSegmentChange - CaseEco.Instance.ProjectionChanged Error:" +
                        Environment.NewLine + CaseEco.Instance.LastError);
                }
                return false;
            }

            // On mouse-up, editing on the active graph ends when changes are being saved.
            if ((isMouseUp && GraphManager.Editor.SegmentEditOnActiveGraph)
                && saveSegmentChanges)
                GraphManager.Editor.SegmentEditOnActiveGraph = false;

            // A dirty segment is saved for non-active graphs on mouse-up; during a drag its cached
            // values are cleared and a change is raised instead.
            if (segment.IsDirty && saveSegmentChanges)
            {
                GraphManager.IsDirty = true;
                if (isMouseUp)
	                segment.Save(SegmentViewModel.SaveOptions.NonActiveGraphs, isMouseUp);
                else
                {
                    if (segment.IsSegmentOnGraph)
                    {
                        CacheSegmentValues.ClearCachedSegmentValues(segment);
                        CacheSegmentValues.ClearCachedCumSegmentValues(segment);
                    }
                    GraphManager.OnSegmentChanged(segment);
                }
            }

            List<int> depProductsList = new List<int>();

            var majorPhaseProduct = _graph.MajorPhaseProduct;
            int majorPhaseId = _graph.MajorPhaseProductId;

            // On mouse-up a monthly schedule product collects its dependent products so they are
            // redrawn too.
            if (isMouseUp && product.ProductDataType == GraphProdTypeEnum.MonthlySched)
            {
                depProductsList = GraphManager.GetDependencyProducts(_graph.CaseData, product.ProductId);
            }

            // The product's own id is added when the dependency list lacks it.
            if (!depProductsList.Contains(product.ProductId))
            {
                depProductsList.Add(product.ProductId);
            }

            GraphManager.Editor.UpdateEurFlagProperties();

			// With the engine update on, mouse-up saves dirty forecast data and notifies the
			// projection engine, firing GraphProjectionChanged on success and logging the engine's
			// error otherwise.
			if (GraphConst.UseEcoEngineProjUpd & isMouseUp)
			{
				if (product.ForecastDataIsDirty & saveSegmentChanges)
					product.SaveForecastData(true);

				if (!GraphManager.SkipEcoEngineUpdate)
				{
					if (GraphManager.ProjectionChanged(product))
						PhdEventMgrCl.EventManager.Fire("GraphProjectionChanged", product, new PhdEventArgs<string>("GraphProjectionChanged", product.ProductId));
					else
						LogCl.Instance.GraphLogError("UpdateGraphAfterSegmentChange - CaseEco.Instance.ProjectionChanged Error:" +
							Environment.NewLine + CaseEco.Instance.LastError);
				}
			}

			// Mouse-up refreshes eco dates and flags whether the major phase product changed;
			// without a projection display it returns false.
			if (isMouseUp)
            {
                GraphManager.UpdateActiveProductEcoInfoDates();
                GraphManager.UpdateProductDateDictList(_graph.CaseData);

                bool majorPhaseChanged = false;
                for (int x = 0; x < depProductsList.Count; x++)
                {
                    if (depProductsList[x] == majorPhaseId)
                    {
                        majorPhaseChanged = true;
                        break;
                    }
                }

                if (majorPhaseChanged && majorPhaseProduct == null)
                    majorPhaseChanged = false;

                if (_graph.DisplayProjections == null)
                    return false;

                _graph.DisplayProjections.majorPhaseChanged = majorPhaseChanged;
            }
            else if (!isMouseUp)
            {
                // During a drag only the product's summary dates and totals are recalculated.
                UpdateProductInfoMouseMove(product);
            }


            if (redraw)
            {
                if (_graph.Output == GraphOutputMode.Default)
                {
                    GraphManager.IsDirty = true;
                }

                bool bRedrawHistory = false;

                // Segment volumes are updated before redrawing.
                GraphManager.UpdateSegmentVolume(_graph, product, segment, isMouseUp);

                if (isMouseUp)
                {
                    _graph.DrawNonBaseProducts(false);

                    if (bRedrawHistory)
                    {
                        _graph.DrawHistory(true);
                    }
                }

                // The own id is added again if the search does not find it.
                if (depProductsList.Count == 0 || depProductsList.BinarySearch(product.ProductId) < 0)
                {
                    depProductsList.Add(product.ProductId);
                }

                // During a drag, static-redraw mode redraws all visible graphs that show the
                // product; otherwise only this product's projection is drawn.
                if (!isMouseUp)
                {
                    if (GraphManager.RedrawStaticData)
                        UpdateProjectionsAndHotPntsOnVisibleGraphs(_graph, product.CaseId, product.ScenarioId, 0, ref depProductsList, false, bRedrawHistory);
                    else
                        _graph.DisplayProjections.DrawProductProjection(product, _graph.CaseId);
                }

                if (_graph.ShowTitles && isMouseUp)
                {
                    _graph.Titles.Display(TitlesLocationEnum.TopTitles);
                    _graph.Titles.Display(TitlesLocationEnum.BottomTitles);
                }
            }
            return true;
        }

	    /// <summary>
	    /// Updates the product info mouse move.
	    /// </summary>
	    /// <param name="graphProduct">The graph product.</param>
	    /// <returns>The bool</returns>
	public bool UpdateProductInfoMouseMove(GraphProductViewModel graphProduct)
        {
            if (graphProduct == null)
                return false;

            // -1 marks the ultimate, cumulative and EUR totals as unknown until recomputed below.
            graphProduct.OrigUlt = -1.0;
            graphProduct.OrigCum = -1.0;
            graphProduct.EurVol = -1.0;

			// Non-base products take their form range from the case's ReportDate and EclDate.
			if (graphProduct.IsNonBaseProduct)
			{
				graphProduct.MinProjectionDate = CurrentUser.DefaultDate;
				graphProduct.MaxProjectionDate = CurrentUser.DefaultDate;
				graphProduct.MinFormDate = _graph.CaseData.ReportDate;
				graphProduct.MaxFormDate = _graph.CaseData.EclDate;
			}
			else
			{
				graphProduct.MinProjectionDate = CurrentUser.DefaultDate;
				graphProduct.MaxProjectionDate = CurrentUser.DefaultDate;

				graphProduct.MaxFormDate = CurrentUser.DefaultDate;
				graphProduct.MinFormDate = CurrentUser.DefaultDate;

				// Time-based monthly schedules take their projection range from the first
				// segment's start and the last segment's end, and the form range spans history and
				// projection.
				if (graphProduct.ProductDataType == GraphProdTypeEnum.MonthlySched || graphProduct.ProductDataType == GraphProdTypeEnum.MonthlySched)
				{
					if (graphProduct.HasSegments && graphProduct.ProjectionBasis == ProjectionBasisEnum.TimeBased)
					{
						if (graphProduct.MinProjectionDate != graphProduct.Segments[0].SegmentDate)
						{
							graphProduct.MinProjectionDate = graphProduct.Segments[0].SegmentDate;
						}

						if (graphProduct.Segments[graphProduct.Segments.Count - 1].SegmentEnd != graphProduct.MaxProjectionDate)
						{
							graphProduct.MaxProjectionDate = graphProduct.Segments[graphProduct.Segments.Count - 1].SegmentEnd;
						}

						if (graphProduct.MaxProjectionDate >= graphProduct.MaxHistoryDate)
						{
							if (graphProduct.MaxProjectionDate != graphProduct.MaxFormDate)
							{
								graphProduct.MaxFormDate = graphProduct.MaxProjectionDate;
							}
						}
						else
						{
							graphProduct.MaxFormDate = graphProduct.MaxHistoryDate;
						}

						if (graphProduct.MinHistoryDate < graphProduct.MinProjectionDate)
						{
							graphProduct.MinFormDate = graphProduct.MinHistoryDate;
						}
						else
						{
							graphProduct.MinFormDate = graphProduct.MinProjectionDate;
						}
					}
				}
				else if (graphProduct.ProductDataType != GraphProdTypeEnum.None)
				{
					// Products of any other type reset all history, projection and form dates.
					graphProduct.MaxHistoryDate = CurrentUser.DefaultDate;
					graphProduct.MinHistoryDate = CurrentUser.DefaultDate;
					graphProduct.MinProjectionDate = CurrentUser.DefaultDate;
					graphProduct.MaxProjectionDate = CurrentUser.DefaultDate;

					graphProduct.MinFormDate = graphProduct.MinHistoryDate;
					graphProduct.MaxFormDate = graphProduct.MaxHistoryDate;
				}
			}

            double cumQi = -1.0;
            double cumForecast = -1.0;

			if (GraphUtil.IsVolumeStream(graphProduct.ProductType, graphProduct.StreamId, graphProduct.StreamCategoryId))
            {
                // Volume streams get a pre-forecast cumulative, except oil, gas and product id 18
                // in water-flood cases.
                if (!(_graph.CaseData.IsWaterFlood && (graphProduct.ProductId == (int)CorpProductsEnum.Oil || graphProduct.ProductId == (int)CorpProductsEnum.Gas || graphProduct.ProductId == 18)))
                {
                    // cumQi is 0 when there is no history and a form start date is set or lies
                    // after the report date.
                    if (graphProduct.MinHistoryDate == CurrentUser.DefaultDate)
                    {
                        if (graphProduct.MinFormDate != CurrentUser.DefaultDate || graphProduct.MinFormDate > _graph.CaseData.ReportDate)
                        {
                            cumQi = 0.0;
                        }
                    }

                    if (Utils.NumberEquals(cumQi, -1))
                    {
                        // When history begins after the form start, the engine supplies the
                        // cumulative from the form start to the report date; failure or an
                        // exception gives -1.
                        if (graphProduct.MinHistoryDate > graphProduct.MinFormDate)
                        {
                            try
                            {
                                IList<IGraphInfo> retSegList = graphProduct.ForecastData.Segments.Cast<IGraphInfo>().ToList();
                                if (!CaseEco.Instance.GetProductValue(graphProduct.CaseId, graphProduct.ScenarioId, 0, graphProduct.ProductId,
                                                                      graphProduct.StreamId, (int)graphProduct.StreamInterest, graphProduct.MinFormDate,
                                                                      _graph.CaseData.ReportDate,
                                                                      Precedence.Case, ref retSegList, out cumQi))
                                {
                                    cumQi = -1.0;
                                }
                            }
                            catch
                            {
                                cumQi = -1;
                            }
                        }
                        else
                        {
                            if (graphProduct.IsNonBaseProduct)
                            {
                                cumQi = 0.0;
                            }
                        }
                    }

                    // cumForecast is 0 only when the form and history end on or before the report
                    // date; OrigUlt is the sum, so a -1 marker carries into it.
                    if (graphProduct.MaxFormDate <= _graph.CaseData.ReportDate && graphProduct.MaxFormDate <= graphProduct.MaxHistoryDate &&
                        graphProduct.MaxHistoryDate <= _graph.CaseData.ReportDate)
                    {
                        cumForecast = 0.0;
                    }

                    double foreData = cumQi + cumForecast;
                    graphProduct.OrigUlt = foreData;
                    graphProduct.OrigCum = cumQi;
                }
            }

            return true;
        }

	    /// <summary>
	    /// Updates the projections and hot pnts on visible graphs.
	    /// </summary>
	    /// <param name="thisGraph">The this graph.</param>
	    /// <param name="caseId">The case id.</param>
	    /// <param name="corpScenarioId">The corp scenario id.</param>
	    /// <param name="corpQualifierId">The corp qualifier id.</param>
	    /// <param name="depProductsList">The dep products list.</param>
	    /// <param name="isMouseUp">If true, is mouse up.</param>
	    /// <param name="drawAll">If true, draw all.</param>
	public void UpdateProjectionsAndHotPntsOnVisibleGraphs(GraphViewModel thisGraph, int caseId, int corpScenarioId, int corpQualifierId,
            ref List<int> depProductsList, bool isMouseUp, bool drawAll)
        {
            // One timestamp is shared by all redraws of this call.
            DateTime currentTime = DateTime.Now;
            // Sorted so BinarySearch works; the caller's list is sorted too, since it is passed by
            // ref.
            depProductsList.Sort();
            foreach (GraphViewModel graph in GraphManager.Graphs)
            {
                // On mouse-up, hidden graphs are only marked dirty; during a drag only thisGraph
                // is redrawn.
                if (isMouseUp && graph.WindowContentPane != null && !graph.WindowContentPane.IsVisible)
                {
                    graph.MakeDirty();
                }
                else if (isMouseUp || graph == thisGraph)
                {
                    if (isMouseUp && graph != thisGraph)
                        graph.DrawReportEclLines();

                    // Normally only the selected product is redrawn, matched by UniqueKey, with
                    // hot points refreshed on other graphs where it owns the selected segment.
                    if (!drawAll)
                    {
                        if (graph.SelectedProduct != null)
                        {
                            foreach (GraphProductViewModel product in graph.Products)
                            {
                                if (product.UniqueKey == graph.SelectedProduct.UniqueKey)
                                {
                                    graph.DisplayProjections.DrawProjections(corpScenarioId, corpQualifierId, false, product, false, currentTime, !isMouseUp);
                                    if (graph != thisGraph && graph.SelectedSegment != null && graph.SelectedSegment.GraphProduct == product)
                                        graph.DrawHotPoints(graph.SelectedSegment);
                                }
                            }
                        }
                    }
                    else
                    {
                        // drawAll redraws every base product.
                        foreach (GraphProductViewModel product in graph.Products)
                        {
                            if (product.IsNonBaseProduct == false)
                            {
                                if (drawAll || depProductsList.BinarySearch(product.ProductId) >= 0)
                                {
                                    graph.DisplayProjections.DrawProjections(corpScenarioId, corpQualifierId, false, product, false, currentTime, !isMouseUp);
                                    if (graph != thisGraph && graph.SelectedSegment != null && graph.SelectedSegment.GraphProduct == product)
                                        graph.DrawHotPoints(graph.SelectedSegment);
                                }
                            }
                        }
                    }
                    // Mouse-up also redraws non-base products.
                    if (isMouseUp)
                    {
                        graph.DrawNonBaseProducts(false);
                    }
                }
            }
        }

        /// <summary>
        /// Show coordinates.
        /// </summary>
        public void Show_Coordinates(ref double xPos, ref double yPos, out DateTime xCoordDate, out double xCoordCum, out double yCoord,
                                     ref string unitString, bool ignoreMinMax = false)
        {
            // Turns an axis position into a date (rate-time) or cumulative (rate-cum) and a Y,
            // clamping both positions in place unless ignoreMinMax; the outputs stay DefaultDate
            // and 0 if there is no segment or product.
            xCoordDate = CurrentUser.DefaultDate;
            xCoordCum = 0.0;
            yCoord = 0.0;

            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return;

            GraphProductViewModel product = _graph.SelectedSegment.GraphProduct;
            if (product == null)
                return;

            if (string.IsNullOrWhiteSpace(unitString))
                unitString = string.Empty;

            // get xCoordDate
            double delta = 0.01;

            // delta keeps a clamped X just inside the axis. Example: XAxisMax 120 and an X of 130
            // give 119.99.
            if (!ignoreMinMax)
            {
                if (xPos < delta)
                    xPos = delta;

                if (xPos < _graph.XAxisMin)
                    xPos = _graph.XAxisMin + delta;
                if (xPos > _graph.XAxisMax)
                    xPos = _graph.XAxisMax - delta;
            }

            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!ignoreMinMax)
                {
                    // Log X axes not in days start at 2; linear axes stop at (RTNumberYears + 1) ×
                    // 12, so 10 years give 132.
                    if (_graph.IsXAxisLog())
                    {
                        if (xPos < 2 && !_graph.IsXAxisDays())
                            xPos = 2;
                    }
                    else
                    {
                        if (xPos > (_graph.GraphData.RTNumberYears + 1) * 12) xPos = (_graph.GraphData.RTNumberYears + 1) * 12;
                        if (xPos < delta) xPos = delta;
                    }
                }

                DateTime xStartDate;
                if (!_graph.GraphData.GetGraphStartDate(out xStartDate))
                    return;

                // A DefaultDate result ends the call with Y still 0.
                xCoordDate = GraphViewModel.RTXPosToDate(xPos, xStartDate, _graph.GraphData.RtAxisStyle, _graph.IsXAxisLinear());
                if (xCoordDate == CurrentUser.DefaultDate)
                    return;

                // The first segment of a recompleted or linked case keeps its origin date for left
                // and middle drags.
                if (_graph.CaseData.IsRecompletionOrLinked && _graph.SelectedSegment.SegmentIndex == 0)
                {
                    if (HotSpotData.EventType == HotEventTypeEnum.LeftProjectionPt || HotSpotData.EventType == HotEventTypeEnum.MidProjectionPt)
                        if (HotSpotData.OrigXCoordDate >= CurrentUser.DefaultDate)
                            xCoordDate = HotSpotData.OrigXCoordDate;
                }

                // On a days axis the first segment's left handle maps one month earlier.
                if (HotSpotData.EventType == HotEventTypeEnum.LeftProjectionPt && _graph.IsXAxisDays() && _graph.SelectedSegment != null && _graph.SelectedSegment.SegmentIndex == 0)
                    xCoordDate = xCoordDate.AddMonths(-1);
            }
            else
            {
                xCoordDate = CurrentUser.DefaultDate;
                // On rate-cum graphs, a right drag of a CumXEur segment in forecast mode is pinned
                // to its end cumulative.
                if (HotSpotData.EventType == HotEventTypeEnum.RightProjectionPt && _graph.SelectedSegment.CumXEur && GraphManager.GraphMode == GraphModeEnum.Forecast)
                {
                    xPos = _graph.SelectedSegment.EndCum;
                }

                xCoordCum = xPos;
            }

            // get yCoord
            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                // Y is kept 1% inside the product's range, scaled by DAYS_PER_MONTH on
                // volume-per-day graphs.
                double testMax = product.MaxY * 0.99;
                double testMin = product.MinY * 1.01;
                if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay)
                {
                    testMin *= GlobalConst.DAYS_PER_MONTH;
                    testMax *= GlobalConst.DAYS_PER_MONTH;
                }

                if (!ignoreMinMax)
                {
                    if (yPos > testMax)
                        yPos = testMax;
                    else if (yPos < testMin)
                        yPos = testMin;
                }
            }
            else
            {
                if (!ignoreMinMax)
                {
                    double testMax = product.MaxY * 0.99;
                    double testMin = product.MinY * 1.01;
                    if (yPos > testMax)
                        yPos = testMax;
                    else if (HotSpotData.Product != null && HotSpotData.Product.ProductDataType == GraphProdTypeEnum.Cum)
                    {
                        // Cumulative products clamp negative Y to 0.2 rather than to MinY.
                        if (yPos < 0.0)
                            yPos = 0.2;
                    }
                    else if (yPos < testMin)
                        yPos = testMin;
                }
            }

            // Cumable scalar products on volume-per-day graphs are divided back to a daily value.
            if (product.ProductType == Product_TypesEnum.Cumable_Scalar || product.ProductType == Product_TypesEnum.Cumable_Scalar || product.ProductType == Product_TypesEnum.Cumable_Scalar)
            {
                if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay)
                {
                    yPos = yPos / GlobalConst.DAYS_PER_MONTH;
                }
            }

            yCoord = yPos;
        }

	    /// <summary>
	    /// Force to start of nearest month.
	    /// </summary>
	    /// <param name="newDate">The new date.</param>
	    /// <param name="originalDate">The original date.</param>
	    /// <param name="moveProjSchedMonths">The move proj sched months.</param>
	public static void ForceToStartOfNearestMonth(ref DateTime newDate, DateTime originalDate, out int moveProjSchedMonths)
        {
            // Returns 0 months without changing the date when it equals the original, no graph is
            // active or the active graph is rate-cum.
            if (newDate == originalDate || GraphManager.ActiveGraph == null || GraphManager.ActiveGraph.GraphStyle == GraphStyleEnum.rateCum)
            {
                moveProjSchedMonths = 0;
                return;
            }
            DateTime stMaxDate;
            DateTime enMaxDate;
            if (!GraphManager.ActiveGraph.GraphData.GetGraphStartDate(out stMaxDate))
            {
                moveProjSchedMonths = 0;
                return;
            }
            if (!GraphManager.ActiveGraph.GraphData.GetGraphEndDate(out enMaxDate))
            {
                moveProjSchedMonths = 0;
                return;
            }

            // For moves under 45 days, including backward moves, the graph start and end must both
            // be set.
            TimeSpan testSpan = newDate - originalDate;
            if (testSpan.TotalDays < 45)
            {
                DateTime xStartMaxDate;
                if (!GraphManager.ActiveGraph.GraphData.GetGraphStartDate(out xStartMaxDate))
                {
                    moveProjSchedMonths = 0;
                    return;
                }

                if (stMaxDate == CurrentUser.DefaultDate || enMaxDate == CurrentUser.DefaultDate)
                {
                    moveProjSchedMonths = 0;
                    return;
                }
            }

            // Dates past the middle of their month round up to the next month's first, capped at
            // the graph end; others round down, floored at the graph start. quarterDay holds half
            // the month's days: in a 31-day month day 16 rounds up and day 15 down.
            if (newDate.Day != 1)
            {
                int quarterDay = DateTime.DaysInMonth(newDate.Year, newDate.Month) / 2;

                if (newDate.Day > quarterDay)
                {
                    newDate = new DateTime(newDate.Year, newDate.Month, 1, 0, 0, 0).AddMonths(1);
                    if (GraphUtil.DateIsValid(enMaxDate))
                    {
                        if (enMaxDate < newDate)
                        {
                            newDate = enMaxDate;
                        }
                    }
                }
                else
                {
                    newDate = new DateTime(newDate.Year, newDate.Month, 1, 0, 0, 0);
                    if (GraphUtil.DateIsValid(stMaxDate))
                    {
                        if (stMaxDate > newDate)
                            newDate = stMaxDate;
                    }
                }
            }

            // The month count between the original and the rounded date goes back to the caller.
            moveProjSchedMonths = GraphUtil.monthDifference(originalDate, newDate);
        }

	    /// <summary>
	    /// Calculates the move q.
	    /// </summary>
	    /// <param name="qfinalin">The qfinalin.</param>
	    /// <param name="qinitin">The qinitin.</param>
	    /// <returns>The double.</returns>
	public double CalcMoveQ(double qfinalin, double qinitin)
        {
            // Returns 0 with no segment or a horizontal-only drag.
            if (_graph.SelectedSegment == null || !_graph.SelectedSegment.IsSegmentOnGraph)
                return 0;

            if (GraphManager.Editor.HorzMoveOnly)
                return 0;

            GraphProductViewModel graphProduct = _graph.SelectedSegment.GraphProduct;
            double moveQ;

            // Volume-per-day non-ratio graphs compare raw values: a difference on a linear axis, a
            // difference of log10 on a log axis (100 to 1000 gives 1).
            if (_graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay && _graph.SelectedProduct.ProductType != Product_TypesEnum.Ratio)
            {
                if (_graph.IsYAxisLinear())
                {
                    moveQ = qfinalin - qinitin;
                    return moveQ; //Linear
                }
                moveQ = Math.Log10(qfinalin) - Math.Log10(qinitin);
                return moveQ;
            }

            // Other graphs convert both values to monthly rates first.
            double tmpQf = GraphViewModel.YPosToMonthlyRate(qfinalin, graphProduct);
            double tmpQi = GraphViewModel.YPosToMonthlyRate(qinitin, graphProduct);

            if (_graph.IsYAxisLinear())
            {
                moveQ = tmpQf - tmpQi;
                return moveQ; //Linear
            }
            moveQ = Math.Log10(tmpQf) - Math.Log10(tmpQi);
            return moveQ; //Log
        }

	    /// <summary>
	    /// Mouse down move reference line.
	    /// </summary>
	    /// <param name="mousePt">The mouse pt.</param>
	    /// <param name="tagClHotPointPosition">The tag cl hot point position.</param>
	    /// <param name="xRatioOverride">The x ratio override.</param>
	    /// <param name="yRatioOverride">The y ratio override.</param>
	    public void MouseDownMoveReferenceLine(Point mousePt, HotPointPosition tagClHotPointPosition, double? xRatioOverride = default, double? yRatioOverride = default)
        {
            // Holding Control shrinks neighbouring lines instead of shifting them, where that is
            // possible.
            bool controlKeyIsDown = PHDWinWPFHelper.ControlKeyIsDown;

            if (!_graph.FlexChartControl.ReferenceLineIsSelected)
                return;

            var chartType = _graph.FlexChartControl.SelectedReferenceLineType;
            if (chartType == null)
                return;

            // The line of the selected type on the current X axis style is dragged, and takes
            // focus.
            var tagClReferenceLine = _graph.ReferenceLines.FirstOrDefault(r => r.LineType == chartType && r.XAxisType == _graph.GraphData.RtAxisStyle);
            if (tagClReferenceLine == null)
                return;

            // reset Focus
            foreach (var refLine in _graph.ReferenceLines)
                refLine.HasFocus = (tagClReferenceLine == refLine);


            var majorPhaseProduct = _graph.MajorPhaseProduct as GraphProductViewModel;
            if (majorPhaseProduct == null)
                return;

            var forecast = _graph.MajorPhaseProduct as GraphProductViewModel;
	        // Y positions are divided by the major phase's Y factor, or by 1 when it is missing or
	        // zero.
	        var div = forecast == null || Utils.NumberEqualsZero(forecast.YConversionFactor) ? 1.0 : forecast.YConversionFactor;

            double xRatio = 1.0; double yRatio = 1.0;

            // Without overrides the ratios compare mouse and handle positions: handle X 100 and
            // mouse X 120 give 1.2.
            if (xRatioOverride == null && yRatioOverride == null)
            {
                var mp = mousePt;

                double posOriginalXPos, posOriginalYPos;
                GetOriginalXYPosition(forecast, tagClReferenceLine, tagClHotPointPosition, out posOriginalXPos, out posOriginalYPos);
                xRatio = mp.X / posOriginalXPos;
                yRatio = mp.Y / (posOriginalYPos * div);
            }
            else
            {
                if (xRatioOverride != null)
                    xRatio = xRatioOverride.Value;
                if (yRatioOverride != null)
                    yRatio = yRatioOverride.Value;
            }


            var xAdjDown = 1.0;
            // There must be a first and a last active line with data.
            var tagClTempReferenceLine = _graph.ReferenceLines.FirstOrDefault(r => r.HasData && _graph.IsRefLineActiveOnGraph(r.LineType) && r.XAxisType == _graph.GraphData.RtAxisStyle);
            var lastTagClReferenceLine = _graph.ReferenceLines.LastOrDefault(r => r.HasData && _graph.IsRefLineActiveOnGraph(r.LineType) && r.XAxisType == _graph.GraphData.RtAxisStyle);
            if (tagClTempReferenceLine == null || lastTagClReferenceLine == null)
                return;

            var overlapCloned = true;
            ReferenceLine tagClOverlappedReferenceLine = null;

            // The X range comes from the chart minimum (or 10 to the log offset) and the number of
            // log cycles; without cycles the maximum is the power of ten at or above RTNumberYears
            // in days, so 3650 days give 10000.
            var graphMinValue = _graph.ChartXAxisMin > 0 ? _graph.ChartXAxisMin :
                Math.Pow(10, XAxisLimitsViewModel.Instance.LogOffsetSelectedValue);
            if (graphMinValue <= 0) return;
            var graphMaxValue = graphMinValue * Math.Pow(10, _graph.GraphData.XLogCycles);
            if (_graph.GraphData.XLogCycles == 0)
            {
                if (_graph.ActualXLogCycles != 0)
                {
                    graphMaxValue = graphMinValue * Math.Pow(10, _graph.ActualXLogCycles);
                }
                else
                {
                    if (_graph.GraphData.RTNumberYears <= 0)
                        return;
                    graphMaxValue = Math.Pow(10, Math.Ceiling(Math.Log10(_graph.GraphData.RTNumberYears * GlobalConst.DAYS_PER_YEAR)));
                }
            }

            // UpdateXRatio may clamp the ratio at the graph limits.
            var updateOk = UpdateXRatio(tagClHotPointPosition, tagClReferenceLine, tagClTempReferenceLine, lastTagClReferenceLine, graphMinValue, graphMaxValue,
                    ref overlapCloned, ref tagClOverlappedReferenceLine, ref xRatio);

            if (!updateOk)
                return;

            if (tagClHotPointPosition == HotPointPosition.Middle)
            {
                // A middle drag stops when the left end is at the minimum and shrinking or the
                // right end is at the maximum and growing, unless the X ratio is overridden; then
                // both ends scale in X and Y.
                if (xRatioOverride == null)
	                if (tagClReferenceLine.XValues[0] * xRatio <= graphMinValue && xRatio < 1.0 ||
	                    tagClReferenceLine.XValues[1] >= graphMaxValue && xRatio > 1.0)
		                return;           // disable middle Drag

                tagClReferenceLine.XValues[0] *= xRatio;
                tagClReferenceLine.XValues[1] *= xRatio;
                tagClReferenceLine.YValues[0] *= yRatio;
                tagClReferenceLine.YValues[1] *= yRatio;


                if (overlapCloned)
                {
                    if (controlKeyIsDown)
                    {
                        if (!ShrinkOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue,
                                tagClOverlappedReferenceLine))
                            ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                    }
                    else 
                        ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                }
            }
            else if (tagClHotPointPosition == HotPointPosition.Left)
            {
	            // A left drag inward stops when the ends are within 5% (X 100 and 104 give 0.04),
	            // beyond the minimum, or past the right end.
	            if (tagClReferenceLine.XValues[1] / tagClReferenceLine.XValues[0] - 1.0 <= 0.05 && xRatio > 1.0)
		            return;           // disable this kind of drag
                if (tagClReferenceLine.XValues[0] * xRatio < graphMinValue)
                    return;           // disable left Drag
                if (tagClReferenceLine.XValues[0] * xRatio > tagClReferenceLine.XValues[1])
                    return;            // disable left drag

                // Quarter and half lines keep their slope: K is read at the old point and Y
                // recomputed at the new X. Example for half: X 100 and Y 50 give K 500, and X 400
                // then gives Y 25. Unit lines divide Y by the ratio.
                switch (tagClReferenceLine.LineType)
                {
                    case ReferenceLineType.Quarter:
                        xAdjDown = GetK(tagClReferenceLine, -(1.0 / 4.0), HotPointPosition.Left);
                        tagClReferenceLine.XValues[0] *= xRatio;
                        tagClReferenceLine.YValues[0] = GetY(tagClReferenceLine, xAdjDown, -(1.0 / 4.0), HotPointPosition.Left);
                        // A quarter line's left end does not shift neighbours.
                        overlapCloned = false;
                        break;

                    case ReferenceLineType.Half:
                        xAdjDown = GetK(tagClReferenceLine, -(1.0 / 2.0), HotPointPosition.Left);
                        tagClReferenceLine.XValues[0] *= xRatio;
                        tagClReferenceLine.YValues[0] = GetY(tagClReferenceLine, xAdjDown, -(1.0 / 2.0), HotPointPosition.Left);
                        break;

                    case ReferenceLineType.Unit:
                        tagClReferenceLine.XValues[0] *= xRatio;
                        tagClReferenceLine.YValues[0] /= xRatio;
                        break;
                }

                // Neighbours are shrunk with Control held, shifted if shrinking fails, or shifted
                // otherwise.
                if (overlapCloned)
                {
                    if (controlKeyIsDown)
                    {
                        if (!ShrinkOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue,
                                tagClOverlappedReferenceLine))
                            ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                    }
                    else
                        ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                }
            }
            else if (tagClHotPointPosition == HotPointPosition.Right)
            {
	            // A right drag inward stops when the ends are within 5%, beyond the maximum, or
	            // before the left end.
	            if (tagClReferenceLine.XValues[1] / tagClReferenceLine.XValues[0] - 1.0 <= 0.05 && xRatio < 1.0)
		            return;           // disable this kind of drag
	            if (tagClReferenceLine.XValues[1] * xRatio > graphMaxValue)
		            return;           // disable right Drag
	            if (tagClReferenceLine.XValues[1] * xRatio < tagClReferenceLine.XValues[0])
		            return;            // disable right drag

                switch (tagClReferenceLine.LineType)
                {
                    case ReferenceLineType.Quarter:
                        xAdjDown = GetK(tagClReferenceLine, -(1.0 / 4.0), HotPointPosition.Right);
                        tagClReferenceLine.XValues[1] *= xRatio;
                        tagClReferenceLine.YValues[1] = GetY(tagClReferenceLine, xAdjDown, -(1.0 / 4.0), HotPointPosition.Right);
                        break;

                    case ReferenceLineType.Half:
                        xAdjDown = GetK(tagClReferenceLine, -1.0 / 2.0, HotPointPosition.Right);
                        tagClReferenceLine.XValues[1] *= xRatio;
                        tagClReferenceLine.YValues[1] = GetY(tagClReferenceLine, xAdjDown, -(1.0 / 2.0), HotPointPosition.Right);
                        break;

                    case ReferenceLineType.Unit:
                        tagClReferenceLine.XValues[1] *= xRatio;
                        tagClReferenceLine.YValues[1] /= xRatio;
                        // A unit line's right end does not shift neighbours.
                        overlapCloned = false;
                        break;
                }

                if (overlapCloned)
                {
                    if (controlKeyIsDown)
                    {
                        if (!ShrinkOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue,
                                tagClOverlappedReferenceLine))
                            ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                    }
                    else 
                        ShiftOtherReferenceLines(tagClReferenceLine, xRatio, graphMinValue, graphMaxValue, tagClOverlappedReferenceLine);
                }
            }

            // The line is marked changed and redrawn.
            tagClReferenceLine.Status = RecordStatus.Change;
            _graph.DisplayProjections.MouseActionDrawReferenceLine(tagClReferenceLine, true);
        }

        /// <summary>
        /// Shrink other reference lines.
        /// </summary>
        /// <param name="referenceLine">Reference line.</param>
        /// <param name="xRatio">x ratio</param>
        /// <param name="graphMinValue">graph minimum value</param>
        /// <param name="graphMaxValue">graph maximum value</param>
        /// <param name="skipSecondReferenceLine">Skip second reference line.</param>
        private bool ShrinkOtherReferenceLines(ReferenceLine referenceLine, double xRatio, double graphMinValue, double graphMaxValue, ReferenceLine skipSecondReferenceLine)
        {
            // The three locals hold the Quarter, Half and Unit lines for this axis style, in that
            // order; First throws if one is absent.
            var tagClHalfSlopeReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Quarter && r.XAxisType == _graph.GraphData.RtAxisStyle);
            var tagClUnitSlopeReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Half && r.XAxisType == _graph.GraphData.RtAxisStyle);
            var tagClDayRateReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Unit && r.XAxisType == _graph.GraphData.RtAxisStyle);

            // If the lines on the drag side already leave a gap, nothing needs shrinking and true
            // is returned.
            switch (referenceLine.LineType)
            {
                case ReferenceLineType.Quarter:
                    if (tagClHalfSlopeReferenceLine.XValues[1] < tagClUnitSlopeReferenceLine.XValues[0])
                        return true;
                    break;

                case ReferenceLineType.Half:
                    if (xRatio < 1.0)
                    {
                        if (tagClHalfSlopeReferenceLine.XValues[1] < tagClUnitSlopeReferenceLine.XValues[0])
                            return true;
                    }
                    else if (xRatio > 1.0)
                    {
                        if (tagClUnitSlopeReferenceLine.XValues[1] < tagClDayRateReferenceLine.XValues[0])
                            return true;
                    }
                    break;

                case ReferenceLineType.Unit:
                    if (tagClUnitSlopeReferenceLine.XValues[1] < tagClDayRateReferenceLine.XValues[0])
                        return true;
                    break;
            }

            // The adjacent line in the drag direction is scaled at its near end so it stays clear;
            // if there is none the same line comes back and only hot points are redrawn.
            var tagClTempReferenceLine = GetAdjacentLine(referenceLine, xRatio);
            if (tagClTempReferenceLine.LineType != referenceLine.LineType)
            {
                double k = 0.0;
                if (xRatio < 1.0)
                {
                    // Shrinking pulls in the neighbour's right end; if that would pass its left
                    // end, false lets the caller shift instead.
                    if (tagClTempReferenceLine.XValues[1] * xRatio < tagClTempReferenceLine.XValues[0])
                        return false;

                    switch (tagClTempReferenceLine.LineType)
                    {
                        case ReferenceLineType.Quarter:
                            k = GetK(tagClTempReferenceLine, -(1.0 / 4.0), HotPointPosition.Right);
                            tagClTempReferenceLine.XValues[1] *= xRatio;
                            tagClTempReferenceLine.YValues[1] = GetY(tagClTempReferenceLine, k, -(1.0 / 4.0), HotPointPosition.Right);
                            break;

                        case ReferenceLineType.Half:
                            k = GetK(tagClTempReferenceLine, -(1.0 / 2.0), HotPointPosition.Right);
                            tagClTempReferenceLine.XValues[1] *= xRatio;
                            tagClTempReferenceLine.YValues[1] = GetY(tagClTempReferenceLine, k, -(1.0 / 2.0), HotPointPosition.Right);
                            break;

                        case ReferenceLineType.Unit:
                            tagClTempReferenceLine.XValues[1] *= xRatio;
                            tagClTempReferenceLine.YValues[1] /= xRatio;
                            break;
                    }
                }
                else if (xRatio > 1.0)
                {
	                // Growing pushes the neighbour's left end; the same crossing test applies.
	                if (tagClTempReferenceLine.XValues[0] * xRatio > tagClTempReferenceLine.XValues[1])
		                return false;
	                switch (tagClTempReferenceLine.LineType)
                    {
                        case ReferenceLineType.Quarter:
                            k = GetK(tagClTempReferenceLine, -(1.0 / 4.0), HotPointPosition.Left);
                            tagClTempReferenceLine.XValues[0] *= xRatio;
                            tagClTempReferenceLine.YValues[0] = GetY(tagClTempReferenceLine, k, -(1.0 / 4.0), HotPointPosition.Left);
                            break;

                        case ReferenceLineType.Half:
                            k = GetK(tagClTempReferenceLine, -(1.0 / 2.0), HotPointPosition.Left);
                            tagClTempReferenceLine.XValues[0] *= xRatio;
                            tagClTempReferenceLine.YValues[0] = GetY(tagClTempReferenceLine, k, -(1.0 / 2.0), HotPointPosition.Left);
                            break;

                        case ReferenceLineType.Unit:
                            tagClTempReferenceLine.XValues[0] *= xRatio;
                            tagClTempReferenceLine.YValues[0] /= xRatio;
                            break;
                    }
                }

                // The neighbour is drawn only when a major phase product exists, but is marked
                // changed either way.
                if (_graph.MajorPhaseProduct != null)
                    _graph.DisplayProjections.MouseActionDrawReferenceLine(tagClTempReferenceLine, false);
                tagClTempReferenceLine.Status = RecordStatus.Change;
            }

            _graph.DisplayProjections.DrawReferenceLineHotPoints();
            return true;
        }

	    /// <summary>
	    /// Gets the adjacent line.
	    /// </summary>
	    /// <param name="referenceLine">The reference line.</param>
	    /// <param name="xRatio">The x ratio.</param>
	    /// <returns>The ReferenceLine.</returns>
	private ReferenceLine GetAdjacentLine(ReferenceLine referenceLine, double xRatio)
        {
            // Quarter grows into half; half shrinks into quarter and grows into unit; unit shrinks
            // into half. The neighbour must have data, otherwise the line itself is returned.
            var tagClReferenceLine = referenceLine;
            switch (referenceLine.LineType)
            {
                case ReferenceLineType.Quarter:
                    if (xRatio > 1.0)
                    {
                        if (_graph.ReferenceLineHalfSlope != null && _graph.ReferenceLineHalfSlope.HasData)
                            tagClReferenceLine = _graph.ReferenceLineHalfSlope;
                    }
                    break;

                case ReferenceLineType.Half:
                    if (xRatio < 1.0)
                    {
                        if (_graph.ReferenceLineQuarterSlope != null && _graph.ReferenceLineQuarterSlope.HasData)
                            tagClReferenceLine = _graph.ReferenceLineQuarterSlope;
                    }
                    else if (xRatio > 1.0)
                    {
                        if (_graph.ReferenceLineUnitSlope != null && _graph.ReferenceLineUnitSlope.HasData)
                            tagClReferenceLine = _graph.ReferenceLineUnitSlope;
                    }
                    break;

                case ReferenceLineType.Unit:
                    if (xRatio < 1.0)
                    {
                        if (_graph.ReferenceLineHalfSlope != null && _graph.ReferenceLineHalfSlope.HasData)
                            tagClReferenceLine = _graph.ReferenceLineHalfSlope;
                    }
                    break;
            }

            return tagClReferenceLine;
        }

	    /// <summary>
	    /// Updates the x ratio.
	    /// </summary>
	    /// <param name="whichHotPoint">The which hot point.</param>
	    /// <param name="referenceLine">The reference line.</param>
	    /// <param name="firstActiveLine">The first active line.</param>
	    /// <param name="lastActiveLine">The last active line.</param>
	    /// <param name="graphMinValue">The graph min value.</param>
	    /// <param name="graphMaxValue">The graph max value.</param>
	    /// <param name="shiftAdjacentLine">The shift adjacent line.</param>
	    /// <param name="skipSecondReferenceLine">The skip second reference line.</param>
	    /// <param name="xRatio">The x ratio.</param>
	    /// <returns>The bool</returns>
	private bool UpdateXRatio(HotPointPosition whichHotPoint, ReferenceLine referenceLine, ReferenceLine firstActiveLine, ReferenceLine lastActiveLine,
            double graphMinValue, double graphMaxValue, ref bool shiftAdjacentLine, ref ReferenceLine skipSecondReferenceLine, ref double xRatio)
        {
            // Growing: only right and middle drags are limited, and if no active neighbour lies
            // beyond (unit lines have none here), the ratio is capped so the right end stays
            // within 95% of the maximum. Example: X 5000, maximum 10000 and ratio 2 give 1.9.
            if (xRatio > 1.0)
            {
                if (whichHotPoint == HotPointPosition.Left)
                {
                    return true;
                }

                var tempReferenceLine = referenceLine;
                switch (referenceLine.LineType)
                {
                    case ReferenceLineType.Quarter:
                        tempReferenceLine = _graph.ReferenceLineHalfSlope;
                        break;

                    case ReferenceLineType.Half:
                        tempReferenceLine = _graph.ReferenceLineUnitSlope;
                        break;
                }

                if (tempReferenceLine == null || !tempReferenceLine.HasData || !_graph.IsRefLineActiveOnGraph(tempReferenceLine.LineType))
                {
                    tempReferenceLine = referenceLine;
                }

                if ((referenceLine.LineType == tempReferenceLine.LineType) && ((referenceLine.XValues[1] * xRatio) > (graphMaxValue * 0.95)))
                {
                    xRatio = (graphMaxValue * 0.95) / (referenceLine.XValues[1]);
                }
            }
            else if (xRatio < 1.0)
            {
                // Shrinking: left and middle drags are limited when no neighbour with data lies
                // before (quarter lines have none here), keeping the left end at the minimum.
                // Example: minimum 1, X 2 and ratio 0.25 give 0.5.
                if (whichHotPoint == HotPointPosition.Right)
                {
                    return true;
                }

                var tempReferenceLine = referenceLine;
                switch (referenceLine.LineType)
                {
                    case ReferenceLineType.Half:
                        tempReferenceLine = _graph.ReferenceLineQuarterSlope;
                        break;

                    case ReferenceLineType.Unit:
                        tempReferenceLine = _graph.ReferenceLineHalfSlope;
                        break;
                }

                if (tempReferenceLine == null || !tempReferenceLine.HasData)
                {
                    tempReferenceLine = referenceLine;
                }

                if ((referenceLine.LineType == tempReferenceLine.LineType) && ((referenceLine.XValues[0] * xRatio) < graphMinValue))
                {
                    xRatio = graphMinValue / (referenceLine.XValues[0]);
                }
            }

            // Every path returns true.
            return true;
        }

        /// <summary>
        /// Shift other reference lines.
        /// </summary>
        /// <param name="referenceLine">Reference line.</param>
        /// <param name="xRatio">x ratio</param>
        /// <param name="graphMinValue">Graph minimum value.</param>
        /// <param name="graphMaxValue">Graph max value.</param>
        /// <param name="skipSecondReferenceLine">Skip second reference line.</param>
        private void ShiftOtherReferenceLines(ReferenceLine referenceLine, double xRatio, double graphMinValue, double graphMaxValue, ReferenceLine skipSecondReferenceLine = null)
        {
            // As in ShrinkOtherReferenceLines, the three locals hold the Quarter, Half and Unit
            // lines, in that order.
            var tagClHalfSlopeReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Quarter && r.XAxisType == _graph.GraphData.RtAxisStyle);
            var tagClUnitSlopeReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Half && r.XAxisType == _graph.GraphData.RtAxisStyle);
            var tagClDayRateReferenceLine = _graph.ReferenceLines.First(r => r.LineType == ReferenceLineType.Unit && r.XAxisType == _graph.GraphData.RtAxisStyle);

            // The switch returns early when the needed neighbour lacks data or the lines already
            // leave a gap, and otherwise picks a second type to leave in place.
            var skipReferenceLineType = ReferenceLineType.Half;
            switch (referenceLine.LineType)
            {
                case ReferenceLineType.Quarter:
                    if (!tagClUnitSlopeReferenceLine.HasData || (tagClHalfSlopeReferenceLine.HasData && tagClHalfSlopeReferenceLine.XValues[1] < tagClUnitSlopeReferenceLine.XValues[0]))
                        return;
                    skipReferenceLineType = ReferenceLineType.Quarter;
                    break;

                case ReferenceLineType.Half:
                    if (xRatio < 1.0)
                    {
                        if (!tagClHalfSlopeReferenceLine.HasData || (tagClHalfSlopeReferenceLine.HasData && tagClHalfSlopeReferenceLine.XValues[1] < tagClUnitSlopeReferenceLine.XValues[0]))
                            return;
                        skipReferenceLineType = ReferenceLineType.Unit;
                    }
                    else if (xRatio > 1.0)
                    {
                        if (!tagClDayRateReferenceLine.HasData || (tagClUnitSlopeReferenceLine.HasData && tagClUnitSlopeReferenceLine.XValues[1] < tagClDayRateReferenceLine.XValues[0]))
                            return;
                        skipReferenceLineType = ReferenceLineType.Quarter;
                    }
                    break;

                case ReferenceLineType.Unit:
                    if (!tagClDayRateReferenceLine.HasData || (tagClUnitSlopeReferenceLine.HasData && tagClUnitSlopeReferenceLine.XValues[1] < tagClDayRateReferenceLine.XValues[0]))
                        return;
                    skipReferenceLineType = ReferenceLineType.Unit;
                    break;
            }

            // Every other line on this axis style with data, except the skipped types, has both X
            // ends scaled by the ratio.
            var tagClReferenceLines = _graph.ReferenceLines.Where(r => r.XAxisType == _graph.GraphData.RtAxisStyle).ToList();

            for (var x = 0; x < tagClReferenceLines.Count; x++)
            {
                if (tagClReferenceLines[x].LineType != referenceLine.LineType && tagClReferenceLines[x].LineType != skipReferenceLineType)
                {
                    if (skipSecondReferenceLine == null || tagClReferenceLines[x].LineType != skipSecondReferenceLine.LineType)
                    {
                        if (tagClReferenceLines[x].HasData)
                        {      // move all lines a percent
                            tagClReferenceLines[x].XValues[0] *= xRatio;
                            tagClReferenceLines[x].XValues[1] *= xRatio;
                            tagClReferenceLines[x].Status = RecordStatus.Change;
                            _graph.DisplayProjections.MouseActionDrawReferenceLine(tagClReferenceLines[x], false);
                        }
                    }
                }
            }

            // Hot points are redrawn once after all shifts.
            _graph.DisplayProjections.DrawReferenceLineHotPoints();
        }

        /// <summary>
        /// Gets the y.
        /// </summary>
        /// <param name="referenceLine">Reference line.</param>
        /// <param name="K">Y value</param>
        /// <param name="slope">Slope</param>
        /// <param name="hotPoint">Hot point position</param>
        /// <returns>Y value</returns>
        private double GetY(ReferenceLine referenceLine, double K, double slope, HotPointPosition hotPoint)
        {
            //Hack for y = k / x^m
            int divide = hotPoint == HotPointPosition.Left ? 0 : 1;
            // Example: slope -0.5 and K 500 at X 400 give 500 / 20 = 25.
            return K / Math.Pow(referenceLine.XValues[divide], -slope);
        }

        /// <summary>
        /// Gets the k.
        /// </summary>
        /// <param name="referenceLine">Reference line.</param>
        /// <param name="slope">Slope.</param>
        /// <param name="hotPoint">Hot point position.</param>
        /// <returns>K value</returns>
        private double GetK(ReferenceLine referenceLine, double slope, HotPointPosition hotPoint)
        {
            // Paired with GetY: K taken at the old point and GetY applied after X is scaled keep
            // the point on the same power line.
            int divide = hotPoint == HotPointPosition.Left ? 0 : 1;
            //Hack for y= k / x^m
            return Math.Pow(referenceLine.XValues[divide], -slope) * referenceLine.YValues[divide];
        }

        /// <summary>
        /// Gets the original x y position.
        /// </summary>
        /// <param name="majorPhaseProduct">Major phase product.</param>
        /// <param name="referenceLine">Reference line.</param>
        /// <param name="tagClHotPointPosition">Hot point position.</param>
        /// <param name="originalXPos">Original x value</param>
        /// <param name="originalYPos">Original y value</param>
        private void GetOriginalXYPosition(GraphProductViewModel majorPhaseProduct, ReferenceLine referenceLine,
            HotPointPosition tagClHotPointPosition, out double originalXPos, out double originalYPos)
        {
            // End handles use their own point; the middle uses the geometric mean of the ends (X
            // 100 and 400 give 200), the midpoint on log axes. Y goes through the graph's
            // conversion.
            var tmpX = 1.0;
            var tmpY = 1.0;
            switch (tagClHotPointPosition)
            {
                case HotPointPosition.Left:
                    tmpX = referenceLine.XValues[0];
                    tmpY = _graph.GetReferenceLineYValue(majorPhaseProduct, tmpX, referenceLine.YValues[0]);
                    break;

                case HotPointPosition.Middle:
                    tmpX = Math.Sqrt(referenceLine.XValues[0] * referenceLine.XValues[1]);
                    var tmpY2 = Math.Sqrt(referenceLine.YValues[0] * referenceLine.YValues[1]);
                    tmpY = _graph.GetReferenceLineYValue(majorPhaseProduct, tmpX, tmpY2);
                    break;

                case HotPointPosition.Right:
                    tmpX = referenceLine.XValues[1];
                    tmpY = _graph.GetReferenceLineYValue(majorPhaseProduct, tmpX, referenceLine.YValues[1]);
                    break;
            }

            originalXPos = tmpX;
            originalYPos = tmpY;
        }
    }
}
