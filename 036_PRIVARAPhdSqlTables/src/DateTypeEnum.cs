namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Kind of a link date, kept in its TypeOf byte: a fixed date, or a date relative to another.
    /// </summary>
    public enum DateTypeEnum : byte
    {
        PointInTime = 0,
        RelativeTo = 1
    }
}
