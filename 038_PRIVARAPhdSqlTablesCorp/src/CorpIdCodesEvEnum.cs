/*
 * Event values for id-code list additions, changes and deletions, numbered 0, 1 and 2.
 */
using System.Data.SqlClient;

using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public enum CorpIdCodesEvEnum
    {
        CorpIdCodesListAdded,
        CorpIdCodesListChanged,
        CorpIdCodesListDeleted
    }
}
