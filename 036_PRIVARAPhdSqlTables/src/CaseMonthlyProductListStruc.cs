/*
 * Holds one month's production amount as a value type with a RecordStatus. Clear resets it to a
 * fixed early month and zero. Equals and the operators compare the month and the amount only.
 * Compare orders entries by NextInsertedId and then by month.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// Compare never uses this, so any instance can be passed as the IComparer for a sort.
    /// </summary>
    public struct CaseMonthlyProductListStruc : IEquatable<CaseMonthlyProductListStruc>,
        IComparer<CaseMonthlyProductListStruc>, IComparable<CaseMonthlyProductListStruc> {
        private DateTime _productionMonth;
        private double _productionAmount;
        private RecordStatus _status;

        public DateTime ProductionMonth {
            get { return _productionMonth; }
            set { _productionMonth = value; }
        }

        public double ProductionAmount {
            get { return _productionAmount; }
            set { _productionAmount = value; }
        }

        public RecordStatus Status {
            get { return _status; }
            set { _status = value; }
        }

        private int nextInsertedId;
        public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

        /// <summary>
        /// Uses the same fixed early DateTime as CaseIdCodeEntryStruc.Clear, so all cleared entries
        /// compare equal on the month. A default-constructed struct has DateTime.MinValue instead.
        /// </summary>
        public void Clear() {
            ProductionMonth = new DateTime(1799, 12, 31);
            ProductionAmount = 0;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc) {
            return Equals((CaseMonthlyProductListStruc)struc);
        }
        public static bool operator ==(CaseMonthlyProductListStruc leftSide, CaseMonthlyProductListStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseMonthlyProductListStruc leftSide, CaseMonthlyProductListStruc rightSide) {
            return !leftSide.Equals(rightSide);
        }

        public override string ToString() {
            return "";
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Status and NextInsertedId are left out of the comparison. The amount is compared exactly
        /// as a double.
        /// </summary>
        public bool Equals(CaseMonthlyProductListStruc struc) {
            bool result = true;

            if (ProductionMonth != struc.ProductionMonth) return false;
            if (ProductionAmount != struc.ProductionAmount) return false;

            return result;
        }

        public int CompareTo(CaseMonthlyProductListStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// For example, with NextInsertedId 0 on both sides and months February and January, the
        /// result is positive. Entries not yet given an insert number therefore sort by month.
        /// </summary>
        public int Compare(CaseMonthlyProductListStruc ls, CaseMonthlyProductListStruc rs) {
            int result = 0;
            result = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (result == 0) result = ls.ProductionMonth.CompareTo(rs.ProductionMonth);
            return result;
        }
    }
}
