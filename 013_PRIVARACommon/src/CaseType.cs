/*
 * Twelve case kinds numbered 0 to 11 in order and stored as int, with StandardCase as the zero
 * default.
 */
namespace PRIVARA.Common
{
    public enum CaseType : int
    {
        StandardCase = 0,
        Plant = 1,
        Platform = 2,
        NormCurve = 3,
        SumPlot = 4,
        Unit = 5,
        RingfenceUnit = 6,
        IncomeTaxGroup = 7,
        WaterFlood = 8,
        Extention = 9,
        Incremental = 10,
        Recompletion = 11
    }
}
