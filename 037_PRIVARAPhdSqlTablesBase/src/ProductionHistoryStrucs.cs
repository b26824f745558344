using System;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// One daily production row: scenario, day and amount.
    /// </summary>
    public struct CaseDailyProductionStruc
    {
        public int CorpScenarioId { get; set; }
        public DateTime ProductionDay { get; set; }
        public double ProductionAmount { get; set; }
        public RecordStatus Status { get; set; }
    }

    /// <summary>
    /// Key of a case's daily production list: case, then product.
    /// </summary>
    public struct CaseKeyProductionStruc : IComparable<CaseKeyProductionStruc>
    {
        public int CaseCaseId { get; set; }
        public int CorpProductId { get; set; }

        public int CompareTo(CaseKeyProductionStruc other)
        {
            int result = CaseCaseId.CompareTo(other.CaseCaseId);
            if (result == 0)
                result = CorpProductId.CompareTo(other.CorpProductId);
            return result;
        }
    }

    /// <summary>
    /// Key of a test history list: completion, then product.
    /// </summary>
    public struct CaseTestHistKeyStruc : IComparable<CaseTestHistKeyStruc>
    {
        public int CompletionId { get; set; }
        public int CorpProductId { get; set; }

        public int CompareTo(CaseTestHistKeyStruc other)
        {
            int result = CompletionId.CompareTo(other.CompletionId);
            if (result == 0)
                result = CorpProductId.CompareTo(other.CorpProductId);
            return result;
        }
    }

    /// <summary>
    /// One test history reading, ordered by date and then time of day.
    /// </summary>
    public struct CaseTestHistValueStruc : IComparable<CaseTestHistValueStruc>
    {
        public DateTime TestDate { get; set; }
        public TimeSpan TestTime { get; set; }
        public double TestValue { get; set; }
        public string CompletionAPI { get; set; }
        public string WellBoreNumber { get; set; }
        public string ProductLabel { get; set; }

        public int CompareTo(CaseTestHistValueStruc other)
        {
            int result = TestDate.CompareTo(other.TestDate);
            if (result == 0)
                result = TestTime.CompareTo(other.TestTime);
            return result;
        }
    }
}
