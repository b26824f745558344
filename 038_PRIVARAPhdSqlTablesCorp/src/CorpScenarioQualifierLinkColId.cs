/*
 * Names four scenario-qualifier link columns as enum members, numbered 0 to 3 in declaration
 * order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpScenarioQualifierLinkColId
    {
        corpScenarioId,
        corpQualifierId,
        corpQualifierTypeId,
        qualifierSequence
    }
}
