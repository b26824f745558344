/*
 * Two int-backed values, 1 and 2; the default of zero matches neither member.
 */
namespace PRIVARA.Common
{
    public enum CaseLifeEnum : int
    {
        CanDieEarly = 1,
        CannotDieEarly = 2
    }  
}
