using BralaNor;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        /// <summary>
        /// A drag on a segment or reference line hot point: passes the point, in chart data
        /// coordinates, to the beta-bend, segment or reference-line mover. A reference line is
        /// saved when the mouse is released.
        /// </summary>
        private void OnSegmentInteraction(FlexChartControl.MouseAction action)
        {
            var pt = action.DataPt;
            if (action.IsReferenceLine)
            {
                // A reference line ignores the mouse-down. Each drag and the release move it.
                if (MoveProjections == null || action.MousePosition == FlexChartControl.MouseActionPosition.SegmentMouseDown)
                    return;
                MoveProjections.MouseDownMoveReferenceLine(pt, action.HotPoint);
                // Only the release saves, and it does so after the final move, so the saved line
                // holds the release point.
                if (action.MousePosition == FlexChartControl.MouseActionPosition.SegmentMouseUp)
                    SaveRefLineChangesToDAL();
                return;
            }
            // In beta-bend mode the whole drag goes to the beta-bend alone, and the segment mover
            // gets none of it.
            if (BetaBendMode && BetaBend != null)
            {
                switch (action.MousePosition)
                {
                    case FlexChartControl.MouseActionPosition.SegmentMouseDown:
                        BetaBend.MouseDownBetaBend(pt.X, pt.Y);
                        break;
                    case FlexChartControl.MouseActionPosition.SegmentMouseDrag:
                        BetaBend.MouseMoveBetaBend(pt.X, pt.Y);
                        break;
                    case FlexChartControl.MouseActionPosition.SegmentMouseUp:
                        BetaBend.MouseUpBetaBend(pt.X, pt.Y);
                        break;
                }
                return;
            }
            // Without a mover, segment drags are ignored.
            if (MoveProjections == null)
                return;
            switch (action.MousePosition)
            {
                case FlexChartControl.MouseActionPosition.SegmentMouseDown:
                    MoveProjections.MouseDownMoveProjection(pt.X, pt.Y, action.HotPoint, action.IsSurrogate);
                    break;
                case FlexChartControl.MouseActionPosition.SegmentMouseDrag:
                    MoveProjections.MouseMoveMoveProjection(pt.X, pt.Y, action.HotPoint, false, false, action.IsSurrogate);
                    break;
                case FlexChartControl.MouseActionPosition.SegmentMouseUp:
                    MoveProjections.MouseUpMoveProjection(pt.X, pt.Y, action.HotPoint, action.IsSurrogate);
                    break;
            }
        }
    }
}
