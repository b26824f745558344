using PRIVARA.EventManager;
using PRIVARA.PhdSql.Accessory.Classes;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.TableSearchClasses;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Change event kinds for the well type list.
    /// </summary>
    public enum CorpWellTypeEvEnum
    {
        CorpWellTypeListAdded,
        CorpWellTypeListChanged,
        CorpWellTypeListDeleted
    }
}
