/*
 * Holds one inflation-model assignment for a case and qualifier, with the model label, an assigned
 * flag and a record status.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class CaseInvestmentInflationStruc
    {
        public int CaseCaseId { get; set; }
        public int CorpQualifierId { get; set; }
        public int InflationModelId { get; set; }
        public string ModelLabel { get; set; }
        public bool assigned { get; set; }
        public RecordStatus Status { get; set; }

    }
}
