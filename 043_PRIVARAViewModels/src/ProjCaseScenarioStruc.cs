using System;
using PRIVARA.Common;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One row of the project case scenario table, fields in the order of ProjCaseScenarioColId.
    /// Two rows are equal when their ProjCaseScenarioId matches.
    /// </summary>
    public struct ProjCaseScenarioStruc
    {
        public int ProjCaseScenarioId { get; set; }
        public int ProjProjectCaseId { get; set; }
        public int CorpScenarioId { get; set; }
        public DateTime ReportDate { get; set; }
        public int ExcludeSum { get; set; }
        public int ExclideVol { get; set; }
        public int ExcludeCash { get; set; }
        public int CorpLinkId { get; set; }
        public DateTime ECLDate { get; set; }
        public double DepletionBasis { get; set; }
        public int DisableDefaultFedTax { get; set; }
        public int AllowPercentDepletion { get; set; }
        public int AllowNegFedTax { get; set; }
        public double CaseDiscountFactor { get; set; }
        public int MaxEcoYears { get; set; }
        public DateTime KillDate { get; set; }
        public int InvestInflationId { get; set; }
        public int ExpenseInflationId { get; set; }
        public RecordStatus Status { get; set; }

        public override bool Equals(object obj) => obj is ProjCaseScenarioStruc other && other.ProjCaseScenarioId == ProjCaseScenarioId;

        public override int GetHashCode() => ProjCaseScenarioId.GetHashCode();

        public static bool operator ==(ProjCaseScenarioStruc left, ProjCaseScenarioStruc right) => left.Equals(right);

        public static bool operator !=(ProjCaseScenarioStruc left, ProjCaseScenarioStruc right) => !left.Equals(right);
    }
}
