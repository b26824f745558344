using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ModelProjSegmentColId
    {
        //original
        modelProjSegmentId = 0,
        /// <summary>
        /// Ordinals follow declaration order, so solveFor is eleven and ZoneLabel is thirteen.
        /// </summary>
        modelProjectionId,
        segment,
        projectionType,
        segmentLength,
        qi,
        qf,
        decline,
        bFactor,
        segmentCum,        
        dMin,
        solveFor,
        ProductLabel,
        /// <summary>
        /// Label columns sit at the end; appending new columns after them keeps earlier ordinals
        /// stable.
        /// </summary>
        ZoneLabel       
    }
}
