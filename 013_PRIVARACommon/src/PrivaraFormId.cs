/*
 * Collects shared identifiers: integer ids for the application's forms, string names for panes,
 * docks and tab headers, and the names of the default toolbar tools. Because these values are
 * compile-time constants, code that uses them has them copied in at build time, so changing one
 * needs those callers rebuilt.
 */
using System;

namespace PRIVARA.Common
{
    public static class PrivaraFormId
    {
        /// <summary>
        /// The ids are neither contiguous nor sorted; StateTaxes at 1048 sits among values below
        /// 100. Code should not assume a range or an order among them.
        /// </summary>
        public const Int32 MonthlyProduction = 3;
        public const Int32 Prices = 6;
        public const Int32 FiscalModels = 8;
        public const Int32 Investments = 11;
        public const Int32 Ownership = 12;
        public const Int32 Shrinkage = 14;
        public const Int32 GeneralInfo = 15;
        public const Int32 IdCodes = 16;
        public const Int32 Expenses = 17;
        public const Int32 Incrementals = 21;
        public const Int32 Recompletions = 22;
        public const Int32 CaseSettings = 23;
        public const Int32 GlobalEditor = 24;
        public const Int32 EcoOptions = 25;
        public const Int32 Models = 28;
        public const Int32 ReportCenter = 30;
        public const Int32 GridEditor = 34;
        public const Int32 RiskTree = 35;
        public const Int32 StateTaxes = 1048;
        public const Int32 DailyProduction = 40;
        public const Int32 ProductionTests = 41;
        public const Int32 WellboreCompletion = 1040;
        public const Int32 ProspectCaseCreator = 1041;
        public const Int32 ProjectManager = 1042;
        public const Int32 Memo = 1043;

        /// <summary>
        /// The pane names and dock names come in pairs, except ForecastDock, whose text differs
        /// from its field name.
        /// </summary>
        public const string CasesPane = "CaseListPane";
        public const string CasesDock = "CaseListDock";
        public const string FormsPane = "FormsPane";
        public const string FormsDock = "FormsDock";
        public const string GraphsPane = "GraphsPane";
        public const string GraphsDock = "GraphsDock";
        public const string ForecastPane = "ForecastPane";
        public const string ForecastDock = "ForecastPaneDock";
        public const string ForecastHeader = "ForecastHeader";
        public const string ReportsHeader = "ReportsTabHeader";

        /// <summary>
        /// Only the reference is readonly; the array elements can still be replaced at run time.
        /// </summary>
        public static readonly string[] DefaultTools = new[] { "PreviousCaseTool", "NextCaseTool", "SaveCaseTool", "RestoreCaseTool" };
    }
}
