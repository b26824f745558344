namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Group (summary plot) type of a case, stored as a byte in Groups.CaseProperty.SumPlot and
    /// labelled by phdDefaults.Labels.groupTypes. Empty (0) is an individual case with no group row;
    /// Unit is 1, AggregateUnitSumPlot 6 and SumPlotAll (the simple sum plot) 20 as the callers
    /// store them. The other members take values above the ones the callers store.
    /// </summary>
    public enum GroupTypesEnum
    {
        Empty = 0,
        Unit = 1,
        AggregateUnitSumPlot = 6,
        SumPlotAll = 20,
        Corporate = 28,
        Field,
        Comb,
        GroupByElevation,
        GasOnly,
        NonGasBoe,
        OilAndNgl,
        OilOnly,
        WithGasBoe,
        NglOnly,
        EconomicHist,
        EconomicPlots,
        WellHeaderFluid,
        Application
    }
}
