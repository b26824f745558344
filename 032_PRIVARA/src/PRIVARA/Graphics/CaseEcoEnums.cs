namespace PRIVARA.Graphics
{
    /// <summary>
    /// Cut-off rule that ended a case's economic life, as reported by the economics run
    /// (0 = no rule). The cut-offs follow the order of the case's cut-off settings: gas, water,
    /// BHP/Z, flowing tubing pressure, oil rate, oil cut, recovery.
    /// </summary>
    public enum RuleTypeEnum
    {
        None = 0,
        GroupKill = 1,
        Gas = 2,
        Water = 3,
        BHPZ = 4,
        FlowingTubingPressure = 5,
        OilRate = 6,
        OilCut = 7,
        RemainingReserves = 8,
        FieldKill = 9,
    }

    /// <summary>
    /// Qualifier argument of the economics engine reads; NA reads the case's own values (0).
    /// </summary>
    public enum InvestEnum
    {
        NA = 0,
    }

    /// <summary>
    /// Case attribute codes (scenario settings CaseAttributes) of cases built from a group's
    /// curve fit.
    /// </summary>
    public enum CaseAttributesEnum
    {
        Case = 1,
        Fit = 2,
        FitRate = 3,
        CumPlusTimeDeclineOnly = 4,
        BModel = 5,
        BModelSimple = 6,
        TypeCurve = 7,
        TypeCurveSimple = 8,
        BThenExponential = 9,
        DoubleBThenExp = 10,
        DoubleBThenExpSimple = 11,
    }
}
