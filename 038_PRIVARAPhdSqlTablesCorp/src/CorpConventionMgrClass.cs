/*
 * Declares a four-member convention column enum, numbered 0 to 3, and three convention-list event
 * values for added, changed and deleted entries.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpConventionColId
    {
        corpConventionId,
        label,
        doNotDelete,
        corpDefault
    }

    public enum CorpConventionEvEnum
    {
        CorpConventionListAdded,
        CorpConventionListChanged,
        CorpConventionListDeleted
    }
}
