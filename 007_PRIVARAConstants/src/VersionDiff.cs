/*
 * Version comparison results. Each nonzero value is a distinct bit, so results can be combined
 * bitwise.
 */
namespace PRIVARA.Constants
{
    public enum VersionDiff
    {
        IsEqual = 0x0,
        IsOlder = 0x1,
        IsNewerOrIncompatible = 0x2,
        MajorVersionHasChanged = 0x4,
        MinorVersionHasChanged = 0x8,
        BuildNumberHasChanged = 0x10
    }
}
