namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Group (summary plot) type of a case, stored as a byte in Groups.CaseProperty.SumPlot and
    /// labelled by phdDefaults.Labels.groupTypes. Empty (0) is an individual case with no group row;
    /// Unit is 1, AggregateUnitSumPlot 6 and SumPlotAll (the simple sum plot) 20 as the callers
    /// store them; AllocationGEL 3, Projection 4, IncomeTax 7, NormalizedCurve 23, Waterflood 25,
    /// NonGEL 26 and NonGELAllocation 27. The other members take values above the ones the callers store.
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
        Application,
        Comparison,
        Incomes,
        Injection,
        GasPlant,
        RingFenceUnit,
        Incremental,
        Recompletion,
        Payout,
        Sidetrack,
        GlobalEditorCurve,
        LegoReserve,
        Cases_QualifierVal,

        // Values the case list stores in SumPlot/Flags, and the names other screens read them by.
        None = Empty,
        General = Empty,
        Standard = Empty,
        Base = Empty,
        Gel = Unit,
        GEL_Unit = Unit,
        GelAllocation = 3,
        GEL_Allocation_Unit = GelAllocation,
        Projection = 4,
        Projection_Unit = Projection,
        Aggregate = AggregateUnitSumPlot,
        Aggregated_Unit = AggregateUnitSumPlot,
        IncomeTax = 7,
        IncomeTax_Unit = IncomeTax,
        Allocation = SumPlotAll,
        Sum_Plot = SumPlotAll,
        NormalizedCurve = 23,
        Normalized_Curve = NormalizedCurve,
        Waterflood = 25,
        Waterflood_Unit = Waterflood,
        NonGel = 26,
        Non_GEL_Unit = NonGel,
        NonGelAllocation = 27,
        Non_GEL_Allocation_Unit = NonGelAllocation,
        Gas_Plant = GasPlant,
        Ring_Fence_Unit = RingFenceUnit,
        Reservoir8Sec = Recompletion
    }
}
