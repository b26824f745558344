namespace PRIVARA.GridEditor
{
    /// <summary>
    /// Base query ids (phdDefaults.PhdQuery.BaseQuery) of the columns the grid adds itself; each
    /// equals the id of the grid option it serves (BaseJoinsClass special-cases 3 and 15).
    /// </summary>
    public enum GridQueriesEnum
    {
        General = 3,
        Ownership = 4,
        Production = 7,
        EconEditor = 15
    }

    /// <summary>
    /// Tags the ownership interest columns (alias cao) the grid adds itself. The grid reads only
    /// their alias, so the id is not matched against phdDefaults.PhdQuery.BaseTables.
    /// </summary>
    public enum BaseTablesEnum
    {
        Interests = 0
    }

    /// <summary>
    /// Yes and no as the grid's bit columns (IsLinked) hold them.
    /// </summary>
    public static class YesNoCl
    {
        public enum YesNoEnum
        {
            No = 0,
            Yes = 1
        }
    }
}
