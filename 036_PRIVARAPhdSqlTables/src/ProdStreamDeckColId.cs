using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
      /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ProdStreamDeckColId
    {
        //original
        prodStreamDeckId = 0,
        /// <summary>
        /// Ordinals zero to four; reordering members changes which server column each one reads.
        /// </summary>
        caseProductStreamId,
        corpQualifierId,
        sequence,
        corpDeckTypesId
    }
}
