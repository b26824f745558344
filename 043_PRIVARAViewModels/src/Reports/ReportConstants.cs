/*
 * Fixed keys and defaults for reports. Negative values are special keys: -1 adds a new group or
 * definition, -2 marks ad hoc, and -100 is the separator item shown as a dash. This leaves the
 * positive keys 1 and 2 for the all-cases and current-case groups.
 */
using System;

namespace PRIVARA.ViewModels.Reports
{
    internal static class ReportConstants
    {
        public const Int32 AllCasesGroupKey = 1;
        public const Int32 CurrentCaseGroupKey = 2;
        public const Int32 AdHocGroupKey = -2;
        public const Int32 AddNewGroupKey = -1;

        /// <summary>
        /// User-defined report groups start at this position in the group list.
        /// </summary>
        public const Int32 FirstUserReportGroupIndex = 5;

        public const Int32 AddNewDefinitionKey = -1;

        public const int PetroVisualConstant = 2498;

        public const int CasesOnlySummarizationId = 1;
        public const int DefaultSummarizationId = 10;
        public const int DefaultDestinationId = 5;
        public const int DefaultCurrencyId = 1;
        public const int DefaultUnitsId = 1;
        public const string DefaultRevenueLabel = "M";

        public const string ReportSeparator = "-";
        public const Int32 ReportSeparatorKey = -100;
    }
}
