namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.TableSearchClasses;


    /// <summary>
    /// Column ids of the groupings table.
    /// </summary>
    internal enum CorpGroupingsColId
    {
        corpGroupingsId, 
        label
    }
}
