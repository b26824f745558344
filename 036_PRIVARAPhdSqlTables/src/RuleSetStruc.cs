/*
 * Holds a rule set, made of a label, signature, string delimiter, separator, extension and a
 * substring start and length, with its list of indicators and a RecordStatus flag. Clear resets
 * the settings, sets the separator to a comma, and empties or creates the indicator list. Equality
 * compares the eight scalar settings and ignores Indicators and Status. Ordering goes by label,
 * ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class RuleSetStruc : IEquatable<RuleSetStruc>, IComparer<RuleSetStruc>, IComparable<RuleSetStruc>
    {
        public Int32 RuleSetId { set; get; }
        public String Label { set; get; }
        public String Signature { set; get; }
        public String StringDelimiter { set; get; }
        public String Separator { set; get; }
        public String Extension { set; get; }
        public Int32 SubStart { set; get; }
        public Int32 SubLength { set; get; }

        /// <summary>
        /// The public setter lets callers swap the list. Clear empties whichever list is held at
        /// that moment.
        /// </summary>
        public phdBaseListCl<IndicatorStruc> Indicators { set; get; }

        public RecordStatus Status { set; get; }
        public void Clear()
        {
            this.RuleSetId = -1;
            this.Label = String.Empty;
            this.Signature = String.Empty;
            this.StringDelimiter = String.Empty;
            // Separator is the only string that clears to a non-empty value, a comma.
            this.Separator = ",";
            this.Extension = String.Empty;
            this.SubStart = 0;
            this.SubLength = 0;

            // Clearing in place keeps the list instance, so other references to it see it emptied.
            // A new list is made only when none is set.
            if (this.Indicators != null)
            {
                this.Indicators.Clear();
            }
            else
            {
                this.Indicators = new phdBaseListCl<IndicatorStruc>();
            }

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null RuleSetStruc, because the direct cast throws
            // otherwise.
            return this.Equals((RuleSetStruc)struc);
        }
        public static bool operator ==(RuleSetStruc leftSide, RuleSetStruc rightSide)
        {
            // Two nulls, or the same instance, are equal. A single null returns false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(RuleSetStruc leftSide, RuleSetStruc rightSide)
        {
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(RuleSetStruc struc)
        {
            Boolean ret = true;
            // The argument must not be null. Each string field compares by ordinal value and case,
            // and the first difference returns false.
            if (this.RuleSetId != struc.RuleSetId) return false;
            if (this.Label != struc.Label) return false;
            if (this.Signature != struc.Signature) return false;
            if (this.StringDelimiter != struc.StringDelimiter) return false;
            if (this.Separator != struc.Separator) return false;
            if (this.Extension != struc.Extension) return false;
            if (this.SubStart != struc.SubStart) return false;
            if (this.SubLength != struc.SubLength) return false;

            return ret;
        }

        public int CompareTo(RuleSetStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(RuleSetStruc ls, RuleSetStruc rs)
        {
            // Example: "alpha" sorts before "Beta" because case is ignored, whereas an ordinal
            // comparison would put "Beta" first. A null Label sorts before any string.
            return String.Compare(ls.Label, rs.Label, true);
        }
    }
}
