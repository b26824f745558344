/*
 * Holds shared names and sentinel values for the IncRec grids: column keys used to look up data,
 * -1 markers for a case id or link level that is not set, and default values for the link level
 * and the offset.
 */
namespace PRIVARA.ViewModels.IncRec
{
    public static class IncRecConstants
    {
        public const string CaseNameColumnName = "Case Name";
        public const int InvalidCaseId = -1;
        public const int InvalidLinkLevel = -1;
        public const string CaseIdColumnName = "caseId";
        public const string CaseFilteredColumnName = "FilteredOut";
        public const string LinkLevelColumnName = "LinkLevel";
        public const string ClassificationColumnName = "Classification";
        public const int BaseLinkLevel = 3;
        public const string OffsetColumnName = "Offset";
        public const int DefaultOffsetValue = 0;
    }
}
