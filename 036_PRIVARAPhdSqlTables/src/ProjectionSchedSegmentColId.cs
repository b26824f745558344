using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Projection schedule segment columns that come from server side
    /// </summary>
    internal enum ProjectionSchedSegmentColId
    {
        /// <summary>
        /// Order fixes the ordinals zero to three; the last column is read at position three.
        /// </summary>
        projectionSchedSegmentId = 0,
        projectionSegmentId,
        monthOffset,
        productValueOffset
    }
}
