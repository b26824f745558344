/*
 * Numbers every kind of graph title, from case and operator names through per-phase rates,
 * declines, b-factors, reserves, EURs, cums, dates and economics. Every member has an explicit
 * value, and the values run from 1 to 124 with no gaps. As a result there is no zero member, and
 * default(GraphTitleCodeEnum) matches no name.
 */
namespace PRIVARA.Graphics
{
    // Do NOT change values, modify only. Default set includes hard coded codes.
    public enum GraphTitleCodeEnum
    {
        CaseName = 1,
        OperatorName = 2,
        CountyState = 3,
        CaseMajorPhaseProductName = 4,   // "Oil"
        FieldName = 5,
        ReservoirName = 6,
        MajPhaseProjCum = 7,
        MinorPhaseProjCum = 8,
        InitialDeclineMajorPhase = 9,
        InitialDeclineMinorPhase = 10,
        MajPhaseQi = 11,
        MinorPhaseQi = 12,
        MajPhaseEcoEur = 13,
        MinorPhaseEcoEur = 14,
        RsvClass = 15,
        PDPCat = 16,
        WellName = 17,
        PrintDate = 18,
        ProjectDescr = 19,
        FreeText = 20,
        MinorPhaseBFactor = 21,
        MajPhaseBFactor = 22,
        MajPhaseReserves = 23,
        MinorPhaseReserves = 24,
        WorkingInterest = 25,
        RevenueInterest = 26,
        QualifierName = 27,
        DiscValue = 28,   // incorrect name
        NonDiscValue = 29,// incorrect name
        DiscountRate = 30,
        WaterEOPCum = 31,
        WaterAsOfCum = 32,
        MajPhaseEOPCum = 33,
        MinorPhaseEOPCum = 34,
        ProductionCategory = 35,
        WellType = 36,
        Perfs = 37,
        TotalDepth = 38,
        CaseType = 39,
        InternalRateOfReturn = 40,
        DiscountedROI = 41,
        UndiscountedROI = 42,
        YearsToPayout = 43,
        MajPhaseAsOfDateQi = 44,
        MajPhaseDecl = 45,
        MinorPhaseAsOfDateQi = 46,
        MinorPhaseDecl = 47,
        LifeRemYears = 48,
        MajPhaseSOP = 49,
        MajPhaseEOP = 50,
        County = 51,
        State = 52,
        Country = 53,
        Location = 54,
        GasGatherer = 55,
        OilGatherer = 56,

        DataSource = 57,

        LifeTotalYears = 58,

        /// <summary>
        /// Codes 59 to 70 repeat the same four fields for Gas, NGL and Oil, in that order. Each
        /// field sits at the same place in each block of four; for example, RemReserves is the
        /// third entry, giving 61, 65 and 69.
        /// </summary>
        GasEcoEUR = 59,
        GasFirstProdDate = 60,
        GasRemReserves = 61,
        GasTechEUR = 62,

        NGLEcoEUR = 63,
        NGLFirstProdDate = 64,
        NGLRemReserves = 65,
        NGLTechEUR = 66,

        OilEcoEUR = 67,
        OilFirstProdDate = 68,
        OilRemReserves = 69,
        OilTechEUR = 70,

        /// <summary>
        /// Codes 71 to 79 repeat Decline, Qi and BFactor in blocks of three for Gas, Oil and NGL.
        /// The product order here differs from the Gas, NGL, Oil order of the block above.
        /// </summary>
        GasRptDateDecline = 71,
        GasRptDateQi = 72,
        GasRptDateBFactor = 73,

        OilRptDateDecline = 74,
        OilRptDateQi = 75,
        OilRptDateBFactor = 76,

        NGLRptDateDecline = 77,
        NGLRptDateQi = 78,
        NGLRptDateBFactor = 79,

        // these are the corp settings variable types that may be text
        ECLDate = 80,
        MajorPhaseProduct = 81,

        // cum to date fields for production history
        GasHistCum = 82,
        OilHistCum = 83,
        NGLHistCum = 84,
        WaterHistCum = 85,

        // Water phase fields
        WaterRptDateBFactor = 86,
        /// <summary>
        /// Water's report-date codes put BFactor at 86, before Decline and Qi. This differs from
        /// the Decline, Qi, BFactor order at 71 to 79, so that block pattern does not carry over to
        /// water.
        /// </summary>
        WaterRptDateDecline = 87,
        WaterRptDateQi = 88,

        /// <summary>
        /// Water's block at 89 keeps the EcoEUR, FirstProdDate, RemReserves, TechEUR order used at
        /// 59 to 70.
        /// </summary>
        WaterEcoEUR = 89,
        WaterFirstProdDate = 90,
        WaterRemReserves = 91,
        WaterTechEUR = 92,

        LeaseNRI = 93,
        MajFirstProdDate = 94,


        /// <summary>
        /// From 95 on, each field is given for Oil, Gas, NGL and Water in that order, so one
        /// field's four codes are consecutive; for example, the initial b-factors are 99 to 102.
        /// The hist cum codes at 82 to 85 instead start with Gas.
        /// </summary>
        OilHistEndDate = 95,
        GasHistEndDate = 96,
        NGLHistEndDate = 97,
        WaterHistEndDate = 98,

        OilInitialBFactor = 99,
        GasInitialBFactor = 100,
        NGLInitialBFactor = 101,
        WaterInitialBFactor = 102,
        OilInitialDecline = 103,
        GasInitialDecline = 104,
        NGLInitialDecline = 105,
        WaterInitialDecline = 106,
        OilInitialQi = 107,
        GasInitialQi = 108,
        NGLInitialQi = 109,
        WaterInitialQi = 110,

        OilInitialForecastMethod = 111,
        GasInitialForecastMethod = 112,
        NGLInitialForecastMethod = 113,
        WaterInitialForecastMethod = 114,

        OilRptDateForecastMethod = 115,
        GasRptDateForecastMethod = 116,
        NGLRptDateForecastMethod = 117,
        WaterRptDateForecastMethod = 118,

        OilRptDateCum = 119,
        GasRptDateCum = 120,
        NGLRptDateCum = 121,
        WaterRptDateCum = 122,

        MajorPhaseVariance = 123,

        /// <summary>
        /// Shared by every case id code title, which are told apart by their id code id. This is
        /// the current highest code; the next new title code is 125.
        /// </summary>
        CaseIdCode = 124,
    }
}
