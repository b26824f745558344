/*
 * Maps case model deck columns to ordinals; only prodStreamDeckId is set, to 0, and each later
 * member is one more than the one before it.
 */
using System.Linq;



namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum CaseModelDeckColId
    {
        //original
            prodStreamDeckId = 0,
            caseProductStreamId,
            corpQualifierId,
            modelDeckId,
            isPublished,
            label,
            corpProductId,
            productLabel,
            deckType,
            deckTypeLabel,
            sequence,
            action,
            startDate,
            /// <summary>
            /// So capValue is 13.
            /// </summary>
            capValue           
    }
}
