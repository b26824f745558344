/*
 * Product and quantity codes with fixed numeric values, grouped into bands. Standard streams and
 * ratios lie below LastStandard (20), then come NGL and liquid codes up to 35, and a user-defined
 * band bounded by 40 and 120. After that come five numbered stream sets, reserves categories, test
 * values from FirstTestProd (200) and cash formula multipliers from 11900.
 */
namespace PRIVARA.ViewModels
{
    public enum e_Prod
    {
        // Standard
        Gas = 1,
        Oil = 2,
        Water = 3,
        WellCount = 4,
        Days = 5,
        /// <summary>
        /// Combined shares the value 5 with Days, so the two compare equal, and turning 5 into text
        /// may give either name.
        /// </summary>
        Combined = 5,

        // Some Ratio's
        OilCut = 8,
        GOR = 9,
        Yield = 10,
        WaterCut = 11,
        CumGas = 14,
        CumOil = 15,
        CumWater = 16,

        WellCost = 17,
        FixedCost = 18,

        LastStandard = 20,

        // NGL Products
        NGL = 21,
        Condensate = 22,
        Ethane = 24,
        Propane = 25,
        Butane = 26,
        PentanePlus = 27,
        Sulfur = 28,
        WOR = 29,

        LiqPerWell = 30,
        TotalFluids = 31,
        Liquids = 32,
        SalesGas = 33,
        WGR = 34,

        WaterInj = 35,

        // User defined
        FirstUserDefined = 40,
        /// <summary>
        /// No user-defined members are listed here; only the band's bounds, 40 and 120, are named.
        /// </summary>
        LastUserDefined = 120,

        /// <summary>
        /// Each numbered set takes five consecutive codes, and set n starts at 121 + 5*(n-1), e.g.
        /// Gas_3 = 121 + 10 = 131.
        /// </summary>
        Gas_1 = 121,
        Oil_1 = 122,
        Water_1 = 123,
        WellCount_1 = 124,
        DaysOn_1 = 125,
        Gas_2 = 126,
        Oil_2 = 127,
        Water_2 = 128,
        WellCount_2 = 129,
        DaysOn_2 = 130,
        Gas_3 = 131,
        Oil_3 = 132,
        Water_3 = 133,
        WellCount_3 = 134,
        DaysOn_3 = 135,
        Gas_4 = 136,
        Oil_4 = 137,
        Water_4 = 138,
        WellCount_4 = 139,
        DaysOn_4 = 140,
        Gas_5 = 141,
        Oil_5 = 142,
        Water_5 = 143,
        WellCount_5 = 144,
        DaysOn_5 = 145,

        // Reserves Category
        GasPDP = 151, OilPDP, WaterPDP, WellsPDP,
        /// <summary>
        /// Each reserves category starts five above the previous one, and its three unvalued
        /// members count up by one, e.g. GasPUD 156, OilPUD 157, WaterPUD 158, WellsPUD 159.
        /// </summary>
        GasPUD = 156, OilPUD, WaterPUD, WellsPUD,
        GasProb = 161, OilProb, WaterProb, WellsProb,
        GasPoss = 166, OilPoss, WaterPoss, WellsPoss,
        GasPrvd = 171, OilPrvd, WaterPrvd, WellsPrvd,
        GasPP = 176, OilPP, WaterPP, WellsPP,
        GasPPP = 181, OilPPP, WaterPPP, WellsPPP,
        GasPDNP = 186, OilPDNP, WaterPDNP, WellsPDNP,

        // Test Form data
        FirstTestProd = 200,
        SITP = 201,
        SIBHP = 202,
        BHP_Z = 203,
        FTP = 204,
        TestGas = 205,
        TestWater = 206,
        TestOil = 207,
        Choke = 208,
        CSGP = 209,
        /// <summary>
        /// The named test codes run from 201 to 209, while LastTestProd sits at 10000; Area starts
        /// the next block at 10001.
        /// </summary>
        LastTestProd = 10000,

        Area = 10001,
        Depth = 10002,
        AllProducts = 10003,
        Temperature = 10004,

        // Cash Formula type
        CashFormula = 11900,
        /// <summary>
        /// Net multipliers count up by one from 11901 after CashFormula; EndLife and
        /// UserCashFormula stand apart at 11950 and 12000.
        /// </summary>
        OilNetMult = 11901,
        RevNetMult = 11902,
        OpexNetMult = 11903,
        CapexNetMult = 11904,
        TaxNetMult = 11905,
        GasNetMult = 11906,
        OtherNetMult = 11907,
        CoWiNetMult = 11908,
        OilRevNetMult = 11909,
        GasRevNetMult = 11910,
        EndLife = 11950,
        UserCashFormula = 12000
    }
}
