using System.Windows;
using PRIVARA.Common;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel
    {
        // x-axis drag state, taken at mouse down and updated while dragging
        private Point mouseDownPoint;
        private Point mouseCurrentPoint;
        private double mouseDownXPos;
        private double mouseDownRCXMax;

        // graph definition saved when the graph is fitted to the window, put back when it is not
        private PRIVARA.PhdSql.Tables.GraphStruc NonBiggieValues;

        /// <summary>
        /// Gets or sets whether a dragged projection point snaps to the first of the month.
        /// </summary>
        public bool ForceToFirst { get; set; }

        /// <summary>
        /// Gets or sets whether the y-axis is being dragged (reference lines then follow the scale).
        /// </summary>
        public bool DraggingYAxis { get; set; }

        /// <summary>
        /// True when the x-axis counts days from the start (days, days squared or root days).
        /// </summary>
        public bool IsXAxisDays()
        {
            var style = GraphData.RtAxisStyle;
            return style == RTXAxisStyleEnum.DaysOfs || style == RTXAxisStyleEnum.DaysSquared || style == RTXAxisStyleEnum.SQRTDays;
        }

        /// <summary>
        /// Writes the reference lines changed on the graph (moved or redrawn) into the case's
        /// reference line records; the case save stores them.
        /// </summary>
        public void SaveRefLineChangesToDAL()
        {
            if (GraphManager.GraphReferenceLines == null)
                return;

            foreach (ReferenceLine line in GraphManager.GraphReferenceLines)
            {
                if (line.Status != RecordStatus.Change)
                    continue;

                GraphManager.SaveReferenceLineDataToDAL(line, line.XAxisType);
                line.Status = RecordStatus.Clean;
                GraphManager.IsDirty = true;
            }
        }

        public void CullOrMultiPointModeOn(GraphStateEnum newState)
        {
            CullMultiPointData?.CullOrMultiPointModeOn(newState);
        }

        /// <summary>
        /// Leaves cull or multi-point mode; optionally also turns the editor's mode toggles off and
        /// redraws the projections so the picked points disappear.
        /// </summary>
        public void CullOrMultiPointModeOff(bool resetEditorModes = false, bool redraw = false)
        {
            CullMultiPointData?.CullOrMultiPointModeOff();

            if (resetEditorModes)
            {
                GraphManager.Editor.IsCullDataMode = false;
                GraphManager.Editor.IsMultiPointMode = false;
            }

            if (redraw && GraphManager.ActiveGraph == this)
            {
                GraphManager.RedrawProjections(false);
            }
        }

        /// <summary>
        /// Text of an axis limit: whole numbers with thousands separators, fractions with the
        /// digits they need.
        /// </summary>
        public string StringNum(double num)
        {
            return num >= 1 ? num.ToString("N0") : num.ToString("0.##########");
        }

        /// <summary>
        /// Splits a graph type into its x and y axis types.
        /// </summary>
        public static void GraphTypeToAxisTypeEnums(GraphTypeEnum graphType, out AxisTypeEnum xAxisType, out AxisTypeEnum yAxisType)
        {
            xAxisType = IsXAxisLog(graphType) ? AxisTypeEnum.Log : AxisTypeEnum.Linear;
            yAxisType = graphType == GraphTypeEnum.semilog || graphType == GraphTypeEnum.loglog ? AxisTypeEnum.Log : AxisTypeEnum.Linear;
        }

        /// <summary>
        /// The graph type of the given x and y axis types.
        /// </summary>
        public static GraphTypeEnum XandYAxisTypeToGraphType(AxisTypeEnum xAxisType, AxisTypeEnum yAxisType)
        {
            if (xAxisType == AxisTypeEnum.Log)
                return yAxisType == AxisTypeEnum.Log ? GraphTypeEnum.loglog : GraphTypeEnum.cartLog;

            return yAxisType == AxisTypeEnum.Log ? GraphTypeEnum.semilog : GraphTypeEnum.cartesian;
        }
    }
}
