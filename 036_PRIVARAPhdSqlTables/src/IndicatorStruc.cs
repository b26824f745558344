/*
 * Holds one indicator, made of an id, a label and the id of its rule set, plus a list of rules and
 * a RecordStatus flag. Equality and the hash cover the three scalar fields. Ordering is by label,
 * ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class IndicatorStruc : IEquatable<IndicatorStruc>, IComparer<IndicatorStruc>, IComparable<IndicatorStruc>
    {
        public Int32 IndicatorId { set; get; }
        public String Label { set; get; }
        public Int32 RuleSetId { set; get; }

        /// <summary>
        /// The rules field is not reset by Clear, and neither Equals nor GetHashCode reads it.
        /// </summary>
        public phdBaseListCl<RulesStruc> rules;
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            this.IndicatorId = -1;
            this.Label = String.Empty;
            this.RuleSetId = 0;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null IndicatorStruc, because the direct cast throws
            // otherwise.
            return this.Equals((IndicatorStruc)struc);
        }
        public static bool operator ==(IndicatorStruc leftSide, IndicatorStruc rightSide)
        {
            // Two nulls, or the same instance, are equal. A single null returns false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(IndicatorStruc leftSide, IndicatorStruc rightSide)
        {
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: IndicatorId 1, a null Label and RuleSetId 0 give 17*31+1 = 528, then
                // 528*31 = 16368, then 16368*31 = 507408. The unchecked block lets larger values
                // wrap.
                int hash = 17;
                hash = hash * 31 + this.IndicatorId;
                hash = hash * 31 + (this.Label == null ? 0 : this.Label.GetHashCode());
                hash = hash * 31 + this.RuleSetId;
                return hash;
            }
        }

        public bool Equals(IndicatorStruc struc)
        {
            Boolean ret = true;
            if (this.IndicatorId != struc.IndicatorId) return false;
            // The argument must not be null. Label equality is case-sensitive while Compare
            // ignores case, so "Alpha" and "alpha" tie when sorting but are unequal.
            if (this.Label != struc.Label) return false;
            if (this.RuleSetId != struc.RuleSetId) return false;

            return ret;
        }

        public int CompareTo(IndicatorStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(IndicatorStruc ls, IndicatorStruc rs)
        {
            Int32 result = 0;

            if (result == 0)
            {
                // String.Compare with ignoreCase set. A null Label sorts before any string.
                result = String.Compare(ls.Label, rs.Label, true);
            }

            return result;
        }
    }
}
