using System.Linq;
using System.ComponentModel;

namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Indicates the basis that projections should take their values from (at later dates) the historical basis.
    /// </summary>
    public enum DepBasis
    {
        Projection,
        History
    }

    /// <summary>
    /// The Description text is the label shown for each status; Unresolved is -1 so that zero and
    /// the positive values stay for statuses that have been worked out.
    /// </summary>
    public enum EcoStatus
    {
        [Description("Unresolved")]
        Unresolved = -1,
        [Description("Non-Economic")]
        NonEconomic = 0,
        [Description("Commercial")]
        Commercial = 1,
        [Description("Non-Commercial (Non-Disc. Cash)")]
        NonCommercialNDCash = 2,
        [Description("Non-Commercial (Disc. Cash)")]
        NonCommercialDCash = 3,
        [Description("Non-Commercial (ROI)")]
        NonCommercialROI = 4
    }

    public enum Precedence
    {
        /// <summary>
        /// The numeric values are fixed, so inserting or reordering members would change the
        /// meaning of any value already stored or sent.
        /// </summary>
        Case = 0,
        Projection = 1,
        History = 2,
        HistoryOnly = 3,
        ProjectionOnly = 4
    }
}
