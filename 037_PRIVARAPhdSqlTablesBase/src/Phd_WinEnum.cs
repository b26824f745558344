namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Explicit values start at 1, so a default of 0 matches no member.
    /// </summary>
    public enum Phd_WinEnum
    {
        phd = 1,
        phdwin = 2,
        PhdCurrentUser,
        isTransfer,
        Forecasting,
        Case_List,
        Reports,
        RunTIme,
        PhdDatabaseUpgrade,
    };
}
