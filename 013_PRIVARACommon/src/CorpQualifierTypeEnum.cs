namespace PRIVARA.Common
{
    /// <summary>
    /// Qualifier types by their Corp qualifier type id in the database (1 Projections, 2 Prices,
    /// 3 Expenses, 7 Ownership, 9 Shrinkage, 10 Fiscal Models, 11 Reserves). Callers read some
    /// types under more than one name; those names share one value.
    /// </summary>
    public enum CorpQualifierTypeEnum
    {
        Default = 0,
        None = Default,
        eUnknown = Default,
        Primary = 1,
        PRIMARY = Primary,
        SQL_MODALFRM = Primary,
        WellInformation = Primary,
        Prices = 2,
        Pricing = Prices,
        Expenses = 3,
        HasInvestment = 7,
        Shrinkage = 9,
        HasStaticVariables = 10,
        MODEL_COLLECTION = HasStaticVariables,
        HasReserves = 11
    }
}
