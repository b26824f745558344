/*
 * Names two zone columns as enum members, the id as 0 and the label as 1.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.Constants;

    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpZoneLabelColId
    {
        corpZoneId, 
        label
    }
}
