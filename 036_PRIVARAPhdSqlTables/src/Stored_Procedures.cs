namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Which upsert procedure a model cash formula is written with.
    /// </summary>
    internal enum Stored_Procedures
    {
        UpsertModelCashFormula = 1,
        UpsertModelCashFormulaNoBin = 2
    }
}
