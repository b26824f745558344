using System.Linq;



namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum CaseProductProjectionColId
    {
        //original
        caseProductProjectionId = 0,
        /// <summary>
        /// Implicit ordinals run from zero to eight; startDate is last.
        /// </summary>
        modelProjectionId,
        dateOffset,
        qiOffSet,
        cumXProductId,
        isPublished,
        label,
        beginCum,
        startDate
    }
}
