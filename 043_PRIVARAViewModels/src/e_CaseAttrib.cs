/*
 * Every member except Default (-2) is a distinct power of two, so attributes can be combined
 * bitwise, e.g. Recompletion|RcmpParent = 192.
 */
namespace PRIVARA.ViewModels
{
    public enum e_CaseAttrib
    {
        Default = -2,
        RegularCase = 1,
        Plant = 2,
        Platform = 4,
        NormCurve = 8,
        SumPlot = 16,
        Unit = 32,
        Recompletion = 64,
        RcmpParent = 128,
        Incremental = 256,
        IncrBase = 512,
        Waterflood = 1024,
        Sum = 2048,
        Gel = 4096,
        Alloc = 8192
    }
}
