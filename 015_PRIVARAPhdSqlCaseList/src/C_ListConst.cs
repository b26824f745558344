/*
 * Writable static threshold values: minimum 0, maximum 99, default 1.
 */
namespace PRIVARA.PhdSql.CaseList
{
    public static class C_ListConst
    {
        public static int MinThreshold = 0;
        public static int MaxThreshold = 99;
        public static int DefaultThreshold = 1;
    }
}
