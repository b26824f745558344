/*
 * Describes one configurable grid column, read from a database row by IdCodeOptionClass. The class
 * defines equality over its fields and an ordering by BaseColumnId alone. The == and != operators
 * route through the typed Equals, so all three give the same answer.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.GlobalEditor.GridEditor {
    public class IDCodeOptionStruc : IEquatable<IDCodeOptionStruc>, IComparer<IDCodeOptionStruc>, IComparable<IDCodeOptionStruc> {
        public int BaseQueryId { get; set; }
        public string GroupLabel { get; set; }
        public int BaseColumnId { get; set; }
        public int Sequence { get; set; }
        public string DisplayLabel { get; set; }
        public GridEditStatusEnum EditStatus { get; set; }
        public GridEditControlEnum EditControlType { get; set; }
        public byte DecimalPlaces { get; set; }
        public GridEditSourceEnum ControlSource { get; set; }
        public bool AllowUserEdit { get; set; }
        public int IdCodeId { get; set; }
        public string ColumnLabel { get; set; }
        public string DataType { get; set; }
        public int MaxWidth { get; set; }
        public string TableName { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// An argument of any other type becomes null through the as cast, so the typed overload
        /// returns false for it.
        /// </summary>
        public override bool Equals(Object struc) {
            return Equals(struc as IDCodeOptionStruc);
        }

        public static bool operator ==(IDCodeOptionStruc leftSide, IDCodeOptionStruc rightSide) {

            // Two null references count as equal here. The casts to object on the next check
            // compare against null without calling this operator again.
            if (ReferenceEquals(leftSide, rightSide)) {
                return true;
            }

            if (((object)leftSide == null) || ((object)rightSide == null)) {
                return false;
            }

            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(IDCodeOptionStruc leftSide, IDCodeOptionStruc rightSide) {
            return !(leftSide == rightSide);
        }

        /// <summary>
        /// Compares every property except TableName and Alias, so two options that differ only in
        /// those are still equal. String properties are compared with the string operator, which is
        /// ordinal and case-sensitive.
        /// </summary>
        public bool Equals(IDCodeOptionStruc struc) {
            Boolean equals = true;

            if (ReferenceEquals(struc, null)) { return false; }
            if (this.BaseQueryId != struc.BaseQueryId) { return false; }
            if (this.GroupLabel != struc.GroupLabel) { return false; }
            if (this.BaseColumnId != struc.BaseColumnId) { return false; }
            if (this.Sequence != struc.Sequence) { return false; }
            if (this.DisplayLabel != struc.DisplayLabel) { return false; }
            if (this.EditStatus != struc.EditStatus) { return false; }
            if (this.EditControlType != struc.EditControlType) { return false; }
            if (this.DecimalPlaces != struc.DecimalPlaces) { return false; }
            if (this.ControlSource != struc.ControlSource) { return false; }
            if (this.AllowUserEdit != struc.AllowUserEdit) { return false; }
            if (this.IdCodeId != struc.IdCodeId) { return false; }
            if (this.ColumnLabel != struc.ColumnLabel) { return false; }
            if (this.DataType != struc.DataType) { return false; }
            if (this.MaxWidth != struc.MaxWidth) { return false; }

            return equals;
        }

        public int CompareTo(IDCodeOptionStruc ls) {
            return this.Compare(this, ls);
        }

        /// <summary>
        /// Orders by BaseColumnId alone and ignores every other field. For example, BaseColumnId 3
        /// against 7 gives a negative result, so two options with the same BaseColumnId sort as
        /// ties even when Equals returns false for them.
        /// </summary>
        public int Compare(IDCodeOptionStruc ls, IDCodeOptionStruc rs) {
            return ls.BaseColumnId.CompareTo(rs.BaseColumnId);
        }

        /// <summary>
        /// Returns an empty string, so logs and debugger views show nothing for an instance.
        /// </summary>
        public override string ToString() {
            return "";
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
