/*
 * Names two groupings columns as enum members valued 0 and 1.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    internal enum CorpGroupingsColId
    {
        corpGroupingsId, 
        label
    }
}
