/*
 * Process-wide mutable integers, all starting at zero, read and written through static fields by
 * any code in the process.
 */
namespace PRIVARA.Common
{
    public static class CaseIdClass
    {
        public static int inCaseId = 0;
        public static int inProjectId = 0;
        public static int inScenarioId = 0;
        public static int inYearOf = 0;
        public static int ReportControlId = 0;
    }
}
