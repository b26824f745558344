/*
 * Declares enumerations and small value structs used by the graphing code for autofit modes, axis
 * and output types, chart layers, comment alignment and field positions. Several enums fix
 * explicit numbers, so renumbering or reordering members changes the numeric value each member
 * carries.
 */
namespace PRIVARA.Graphics
{

    public enum AutoFitModeEnum
    {
        blind = 0,
        forceQi,
        forceExp,
        batch,
        Arps,
        SEDM,
        LinTime,
        LinCum,
        LogCum
    }

    /// <summary>
    /// Values are explicit, starting with None at 0.
    /// </summary>
    public enum AutoCalculateType
    {
        None = 0,
        QI = 1,
        QF = 2,
        DI = 3,
        ED = 4,
        TAU = 5,
        CumF = 6
    }

    public struct CullDataStruct
    {
        public double xCoorCum;
        public System.DateTime xCoorDate;
        public double yCoor;
        public System.DateTime xDate;
    }

    public enum AxisTypeEnum
    {
        None,
        Linear,
        Log
    }

    public enum ForeCastLoadResult
    {
        /// <summary>
        /// BadLoad is -1, which keeps it apart from the two positive load outcomes.
        /// </summary>
        BadLoad = -1,
        LoadNew = 1,
        LoadExisting = 2
    }

    public enum DayFactorEnum
    {
        /// <summary>
        /// Daily is 1 and monthly is 0, so default(DayFactorEnum) is plotMonthly.
        /// </summary>
        plotDaily = 1,
        plotMonthly = 0
    }

    public enum CommentAlignCodeEnum
    {
        HorizontalRightJustified = 0,
        BottomRightJustified = 1,
        HorizontalCentered = 2,
        HorizontalLeftJustified = 3,
        TopJustifiedCentered = 4,
        BottomJustifiedCentered = 5,
        TopJustifiedLeft = 6,
        BottomLeftJustified = 7,
        TopRightJustified = 8,
        CenteredLeftJustified = 9,
        CenteredRightJustified = 10,
        /// <summary>
        /// These four members are aliases that share values with real members. The distinct values
        /// run from 0 to 10, and MinValue and MaxValue mark the two ends of that range.
        /// </summary>
        HorizontalDefaultValue = HorizontalRightJustified,
        VerticalDefaultValue = BottomRightJustified,
        MinValue = HorizontalRightJustified,
        MaxValue = CenteredRightJustified
    }

    public enum GraphBaseUnitEnum
    {
        VolPerDay = 1,
        VolPerMonth = 2
    }

    public enum DaysToMonthsConversion
    {
        CalendarDays,
        NormalizedMonth,
        DaysOn
    }

    public enum GraphCommentType
    {
        freeText = 0,
        variable = 1,
        paragraph = 2
    }

    public enum CommaUsageEnum
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        ShowCommas = 1,
        SuppressCommas = 2,
        Exponent = 3,
    }

    public enum GraphPropertiesViewModelId
    {
        SelectProducts,
        ProductSettings,
        XAxis,
        YAxis,
        Qualifiers,
        LinkedData,
        ReferenceLines,
        Notes,
        YAxisProductSettings
    }

    public enum GraphPropertyViewModelSaveFlag
    {
        SaveFailed,
        SaveSuccessful,
        RebuildGraph,
    }

    public enum DeclineCurveType
    {
        /// <summary>
        /// Unknown is -1, which leaves 0 for TangentEffective.
        /// </summary>
        Unknown = -1,
        TangentEffective = 0,
        Nominal = 1,
        SecantEffective = 2,
    }

    public enum ChartLayerType
    {
        EndPointLabel = 0,
        ToolTip,
        DataSeriesList,
        AsOfLine,
        AsOfLineText,
        EclLine,
        EclLineText,
        HotPoint,
        /// <summary>
        /// The explicit values skip 8 and 13: HotPoint is 7 and WalkPoint is 9, MultiPointSymbol is
        /// 12 and RefLineIndicator is 14. The members that follow count up from there.
        /// </summary>
        WalkPoint = 9,
        SingleLineAnnotation,
        MultiLineAnnotation,
        MultiPointSymbol,
        RefLineIndicator = 14,
        RefLineIndicatorLabel,
        RefLineHotPoint
    }

    public enum ChartLayerAttachedTo
    {
        /// <summary>
        /// Nothing is 0, so a default value means the layer is attached to nothing.
        /// </summary>
        Nothing = 0,
        Projection,
        History,
        Daily,
        Cull,
        MultiPoint,
        Reference,
        Symbol
    }

    public enum GraphOutputMode
    {
        Default,
        Printer,
        Image,
        Report,
        CrossPlot
    }

    internal enum DailyHxFld
    {
        /// <summary>
        /// Positions start at 0, in the order product id, date-time, value.
        /// </summary>
        productID = 0,
        prodDateTime,
        prodValue

    }


    public enum GraphModeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(GraphModeEnum) is not a named mode.
        /// </summary>
        Normal = 1,
        Forecast,
        Walk
    }

    public enum GraphStateEnum
    {
        Normal,
        CullDataMode,
        MultiPointMode
    }

    internal enum FluidFields
    {
        /// <summary>
        /// Numbering starts at 1: AnalysisDate is 1, C1 is 2, and each later member is one more
        /// than the one before it.
        /// </summary>
        AnalysisDate = 1,
        C1,
        C2,
        C3,
        IC4,
        NC4,
        IC5,
        NC5,
        NC6,
        NC7,
        NC8,
        NC9,
        NC10,
        N2,
        CO2,
        H2S,
        O2,
        H2,
        He,
        H2O,
        ResPress,
        ResTemp,
        B_Temp,
        B_Press,
        GGravity,
        TCriticalg,
        PressCriticalg,
        TCriticalo,
        PressCriticalo,
        NetHeat,
        GrossHeat,
        GrossHeatW,
        OilGravity,
        GOR,
        RSi,
        SeparatorPressure,
        SeparatorTemp,
        BP,
        Bo,
        Bt,
        Porosity,
        Sg,
        So,
        Sw,
        TempBoil,
        Co,
        Cg,
        Cw,
        OilUd,
        OilUl,
        MWg,
        MWo,
        GasU,
        Bw,
        RSW,
        NaCl,
        CFR,
        TIC,
        Uw,
        ReserviourType
    }
    public struct CaseScenarioProductDateStruct
    {
        public int CaseCaseId;
        public int CorpScenarioId;
        public int CorpQualifierId;

        /// <summary>
        /// Maps int keys to ProdDates values; like any reference field in a struct, it is null
        /// until assigned.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, PRIVARA.PHD.EcoEngine.ProdDates> ProductDateDict;
    }
}
