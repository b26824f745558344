using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ModelDeckSegmentColId
    {
        //original
        modelDeckSegmentId = 0,
        /// <summary>
        /// Implicit numbering means this layout matches the edit layout only while both keep the
        /// same member order.
        /// </summary>
        modelDeckId,
        sequence,
        length,
        segmentValue,
        customInterest
    }
}
