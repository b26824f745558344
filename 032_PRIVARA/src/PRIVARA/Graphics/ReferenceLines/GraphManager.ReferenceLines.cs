using System.Linq;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        /// <summary>
        /// Draws a shared reference line on every graph that shows it: on the active graph with its
        /// hot points when asked, on the others without. With initializing, the line's points are
        /// rebuilt from the graph limits first.
        /// </summary>
        public static void DrawReferenceLine(ReferenceLine referenceLine, bool initializing, bool drawHotPoints)
        {
            if (referenceLine == null)
            {
                return;
            }
            if (ActiveGraph != null && ActiveGraph.CanDrawReferenceLines && ActiveGraph.IsRefLineActiveOnGraph(referenceLine.LineType))
            {
                ActiveGraph.DisplayProjections.DrawReferenceLine(ActiveGraph.MajorPhaseProduct as GraphProductViewModel,
                    referenceLine, initializing, drawHotPoints);
            }
            foreach (GraphViewModel graph in Graphs.Where(g => g != null && g != ActiveGraph && g.CanDrawReferenceLines &&
                g.IsRefLineActiveOnGraph(referenceLine.LineType)).ToList())
            {
                graph.DisplayProjections.DrawReferenceLine(graph.MajorPhaseProduct as GraphProductViewModel, referenceLine, false, false);
            }
            ShowHideReferenceLineIndicators();
        }

        /// <summary>
        /// Draws the handles of the focused reference line on the active graph.
        /// </summary>
        public static void DrawReferenceLineHotPoints()
        {
            if (ActiveGraph == null || !ActiveGraph.CanDrawReferenceLines || GraphReferenceLines == null)
            {
                return;
            }
            ReferenceLine activeRefLine = GraphReferenceLines.FirstOrDefault(r => r.HasFocus &&
                ActiveGraph.IsRefLineActiveOnGraph(r.LineType) && r.XAxisType == ActiveGraph.GraphData.RtAxisStyle);
            if (activeRefLine != null && activeRefLine.XValues.Count > 0 && activeRefLine.YValues.Count > 0)
            {
                ActiveGraph.DisplayProjections.DrawReferenceLineHotPoints(activeRefLine.XValues, activeRefLine.YValues, activeRefLine);
            }
        }

        /// <summary>
        /// Shows or hides the reference line shades on every graph, as each graph's setting says.
        /// </summary>
        public static void ShowHideReferenceLineIndicators()
        {
            foreach (GraphViewModel graph in Graphs.Where(g => g != null && g.CanDrawReferenceLineIndicators).ToList())
            {
                graph.DisplayProjections.DrawReferenceLineIndicators(!graph.DrawReferenceLineIndicators);
            }
        }

        /// <summary>
        /// After the graphs are rebuilt for a new case, the reference lines without points get
        /// points fitted to the new graph limits; then the shades and (if asked) handles are drawn.
        /// </summary>
        private static void RedrawReferenceLinesOnCaseChange(bool drawHotPoints, bool caseChanged)
        {
            if (caseChanged)
            {
                DrawReferenceLines();
            }
            ShowHideReferenceLineIndicators();
            if (drawHotPoints)
            {
                DrawReferenceLineHotPoints();
            }
        }
    }
}
