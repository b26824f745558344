/*
 * Holds one production row: its own id, the case, product and scenario keys, the month, the amount
 * and a RecordStatus. Clear resets the id and the row's values but keeps the case and corporate
 * product keys. Equality compares five of the fields, and sorting uses the row id alone.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// For internal use only by CaseMonthlyProductionList, use CaseMonthlyProductListStruc instead.
    /// </summary>
    public struct CaseMonthlyProductionStruc :
        IEquatable<CaseMonthlyProductionStruc>, IComparer<CaseMonthlyProductionStruc>, IComparable<CaseMonthlyProductionStruc> {
        public int CaseMonthlyProductionId { get; set; }
        public int CaseCaseId { get; set; }
        public int CorpProductId { get; set; }
        public int CaseProductId { get; set; }
        public int CorpScenarioId { get; set; }
        public DateTime ProductionMonth { get; set; }
        public double ProductionAmount { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Leaves CaseCaseId and CorpProductId as they were. The month is read from
        /// CurrentUser.DefaultDate each time Clear is called, so cleared rows only share a month
        /// while that value stays the same.
        /// </summary>
        public void Clear() {
            CaseMonthlyProductionId = -1;
            CaseProductId = 0;
            CorpScenarioId = 0;

            // To be inserted by user
            ProductionMonth = CurrentUser.DefaultDate;
            ProductionAmount = 0;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc) {
            return Equals((CaseMonthlyProductionStruc)struc);
        }
        public static bool operator ==(CaseMonthlyProductionStruc leftSide, CaseMonthlyProductionStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseMonthlyProductionStruc leftSide, CaseMonthlyProductionStruc rightSide) {
            return !leftSide.Equals(rightSide);
        }

        public override string ToString() {
            return "";
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the row id, the case product and scenario keys, the month and the amount.
        /// CaseCaseId, CorpProductId and Status are not compared.
        /// </summary>
        public bool Equals(CaseMonthlyProductionStruc struc) {
            bool result = true;

            if (CaseMonthlyProductionId != struc.CaseMonthlyProductionId) return false;
            if (CaseProductId != struc.CaseProductId) return false;
            if (CorpScenarioId != struc.CorpScenarioId) return false;
            if (ProductionMonth != struc.ProductionMonth) return false;
            if (ProductionAmount != struc.ProductionAmount) return false;

            return result;
        }

        public int CompareTo(CaseMonthlyProductionStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// The result depends only on CaseMonthlyProductionId. A cleared row with id -1 sorts
        /// before any row with a positive id. Rows with equal ids return 0, and since List.Sort is
        /// not stable, their relative order after a sort is not fixed.
        /// </summary>
        public int Compare(CaseMonthlyProductionStruc ls, CaseMonthlyProductionStruc rs) {
            int result = 0;
            result = ls.CaseMonthlyProductionId.CompareTo(rs.CaseMonthlyProductionId);
            return result;
        }
    }
}
