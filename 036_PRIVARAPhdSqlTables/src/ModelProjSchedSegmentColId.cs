using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ModelProjSchedSegmentColId
    {
        //original
        modelProjSchedSegmentId = 0,
        /// <summary>
        /// Ordinals run from zero to three by declaration order.
        /// </summary>
        modelProjSegmentId,
        monthOffset,
        productValue

    }
}
