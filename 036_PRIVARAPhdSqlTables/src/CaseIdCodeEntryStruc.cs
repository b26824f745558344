/*
 * Holds one id-code entry of a case. It carries the entry, case and corporate id-code keys, a
 * value in one of three typed slots (date, double, string) with a HasValue flag, the code's
 * PhdVariantType, its display labels and a RecordStatus. Equality looks at the keys and the value
 * slots. Sorting uses only the group and code labels, so the order reflects how entries are
 * labelled, not their ids.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// The comparer is an instance method that ignores this, so any instance can serve as the
    /// IComparer passed to a sort.
    /// </summary>
    public struct CaseIdCodeEntryStruc : IEquatable<CaseIdCodeEntryStruc>,
        IComparer<CaseIdCodeEntryStruc>, IComparable<CaseIdCodeEntryStruc> {
        private int _caseIdCodeEntryId;
        private int _caseCaseId;
        private int _corpIdCodeId;
        private DateTime _dateValue;
        private double _doubleValue;
        private string _stringValue;
        private bool _hasValue;
        private PhdVariantType _corpIdCodeType;
        private string _corpIdCodeLabel;
        private string _groupLabel;
        private RecordStatus _status;

        public int CaseIdCodeEntryId {
            get { return _caseIdCodeEntryId; }
            set { _caseIdCodeEntryId = value; }
        }

        public int CaseCaseId {
            get { return _caseCaseId; }
            set { _caseCaseId = value; }
        }

        public int CorpIdCodeId {
            get { return _corpIdCodeId; }
            set { _corpIdCodeId = value; }
        }

        public DateTime DateValue {
            get { return _dateValue; }
            set { _dateValue = value; }
        }

        public double DoubleValue {
            get { return _doubleValue; }
            set { _doubleValue = value; }
        }

        public string StringValue {
            get { return _stringValue; }
            set { _stringValue = value; }
        }

        public bool HasValue {
            get { return _hasValue; }
            set { _hasValue = value; }
        }

        public PhdVariantType CorpIdCodeType {
            get { return _corpIdCodeType; }
            set { _corpIdCodeType = value; }
        }

        public string CorpIdCodeLabel {
            get { return _corpIdCodeLabel; }
            set { _corpIdCodeLabel = value; }
        }

        public string GroupLabel {
            get { return _groupLabel; }
            set { _groupLabel = value; }
        }

        public RecordStatus Status {
            get { return _status; }
            set { _status = value; }
        }

        private int nextInsertedId;
        public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

        /// <summary>
        /// Resets the keys and value slots: the entry id becomes -1, the date becomes a fixed early
        /// DateTime and the string becomes empty. HasValue, CorpIdCodeType, CorpIdCodeLabel and
        /// GroupLabel keep their values, so a cleared entry keeps its labels and therefore its
        /// place in the sort order.
        /// </summary>
        public void Clear() {
            CaseIdCodeEntryId = -1;
            CaseCaseId = 0;
            CorpIdCodeId = 0;
            DateValue = new DateTime(1799, 12, 31);
            DoubleValue = 0;
            StringValue = string.Empty;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc) {
            return Equals((CaseIdCodeEntryStruc)struc);
        }
        public static bool operator ==(CaseIdCodeEntryStruc leftSide, CaseIdCodeEntryStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseIdCodeEntryStruc leftSide, CaseIdCodeEntryStruc rightSide) {
            return !leftSide.Equals(rightSide);
        }

        public override string ToString() {
            return "";
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares six fields: the three keys and the three value slots, with an exact check on
        /// the double. HasValue, the type, both labels, Status and NextInsertedId are not compared,
        /// so two entries that differ only there are equal.
        /// </summary>
        public bool Equals(CaseIdCodeEntryStruc struc) {
            bool result = true;

            if (CaseIdCodeEntryId != struc.CaseIdCodeEntryId) return false;
            if (CaseCaseId != struc.CaseCaseId) return false;
            if (CorpIdCodeId != struc.CorpIdCodeId) return false;
            if (DateValue != struc.DateValue) return false;
            if (DoubleValue != struc.DoubleValue) return false;
            if (StringValue != struc.StringValue) return false;

            return result;
        }

        public int CompareTo(CaseIdCodeEntryStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// Sorts by GroupLabel, then by CorpIdCodeLabel, using string.CompareTo, which compares by
        /// the current culture. The left side's labels must not be null because the call is made on
        /// them, while a null right-side label sorts first. For example, groups "A" and "B" give a
        /// negative result. Two entries in group "A" fall through to their code labels.
        /// </summary>
        public int Compare(CaseIdCodeEntryStruc ls, CaseIdCodeEntryStruc rs) {
            int result = 0;
            result = ls.GroupLabel.CompareTo(rs.GroupLabel);
            if (result == 0) result = ls.CorpIdCodeLabel.CompareTo(rs.CorpIdCodeLabel);
            return result;
        }
    }
}
