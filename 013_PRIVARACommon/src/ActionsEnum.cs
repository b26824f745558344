/*
 * Declares three int-backed enumerations whose values all start at 1, so a default-initialised
 * zero matches none of their members.
 */
namespace PRIVARA.Common
{
    public enum ActionsEnum : int
    {
        Mult = 1, Pct = 2, Add = 3, Esc = 4, Inf = 5
    }
    public enum BeginNormalizationAtEnum : int
    {
        FirstProduction = 1,
        PeekProduction = 2,
    }
    public enum BeginNormalizationEnum : int
    {
        StartOfProduction = 1,
        PeakProduction = 2,
    }
}
