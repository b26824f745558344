using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ModelProjectionColId
    {
        /// <summary>
        /// Ordinals zero to five follow declaration order; beginCum is the last at five.
        /// </summary>
        modelProjectionId = 0,
        cumXProductId,
        isPublished,
        label,
        startDate,
        beginCum
    }
}
