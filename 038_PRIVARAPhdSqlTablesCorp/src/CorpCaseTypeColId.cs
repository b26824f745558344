/*
 * Names four case-type columns as enum members numbered 0 to 3, so reordering them renumbers them.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.Common;

    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpCaseTypeColId
    {
        corpCaseTypeId, 
        label, 
        doNotDelete, 
        isDefault
    }
}
