/*
 * Event values for convention-unit list additions, changes and deletions; as plain enum members
 * they are 0, 1 and 2.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.Constants;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    public enum CorpConventionUnitEvEnum
    {
        CorpConventionUnitListAdded,
        CorpConventionUnitListChanged,
        CorpConventionUnitListDeleted
    }
}
