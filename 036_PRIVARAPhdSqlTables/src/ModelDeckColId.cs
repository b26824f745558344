using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Models Columns that come from server side
    /// </summary>
    internal enum ModelDeckColId
    {
        //original
        modelDeckId = 0,
        /// <summary>
        /// Members after the first are numbered implicitly, so inserting or moving one shifts every
        /// later ordinal against the server columns.
        /// </summary>
        caseProductStreamId,
        corpProductId,
        action,
        capValue,
        isPublished,
        label,
        startDate,
        corpDeckTypesId,
        sequence,
        ProductLabel,
        ZoneLabel,
        /// <summary>
        /// Last ordinal is twelve; a column added on the server side must be appended here, not
        /// inserted.
        /// </summary>
        prodStreamId

    }
}
