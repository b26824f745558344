/*
 * String keys naming the parent-case and child-case layouts.
 */
namespace PRIVARA.Behaviors.IncRec
{
    public static class IncRecLayoutConstants
    {
        public const string ParentCaseLayoutKey = "ParentCases";
        public const string ChildCaseLayoutKey = "ChildCases";
    }
}
