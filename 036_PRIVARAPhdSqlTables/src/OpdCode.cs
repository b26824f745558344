namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Result codes kept in id and action fields: Failure (-1) marks an id not yet set.
    /// </summary>
    public enum OpdCode
    {
        Failure = -1,
        Success = 0
    }
}
