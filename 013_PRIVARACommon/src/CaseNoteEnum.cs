/*
 * Two int-backed values, 1 and 2; the default of zero matches neither member.
 */
namespace PRIVARA.Common
{
    public enum CaseNoteEnum : int
    {
        Case = 1,
        Report = 2,
    }
}
