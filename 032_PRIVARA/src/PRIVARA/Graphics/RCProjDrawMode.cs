using System.Linq;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the rules to shortcut the drawing of RC projections.
    /// </summary>
    public enum RCProjDrawMode
    {
        /// <summary>
        /// This mode applies no shortcut; the others change how RC points are drawn.
        /// </summary>
        xAxisPrecedenceNoShortCut = 0,

        /// <summary>
        /// OLD LOGIC. First, draw the RC projection as if it were a real projection. Then, if
        /// there are enough points at a given decline rate before it reaches the threshold,
        /// which is determined in user options AND is graph type specific, create a decline
        /// projections and immediately move the points at lower rates to that decline curve.
        /// Connect the original RC points which are within the threshold.
        /// If all of the RC points are above this decline projection graph threshold, draw a decline
        /// projection from the start date to the threshold. Do not extend the RC projection beyond
        /// the next, lower decline isopoint.
        /// </summary>
        xAxisPrecedenceWithShortCut = 1,

        /// <summary>
        /// Override xAxisPrecedenceWithShortCut. Simply drawn the points.
        /// </summary>
        alwaysTrue = 2,

        /// <summary>
        /// Override xAxisPrecedenceWithShortCut for X-Axis products.
        /// </summary>
        trueForXAxisProduct = 3,

    }
}
