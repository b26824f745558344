/*
 * Row-shaped record for one rule action: ids for the rule, indicator and action item, its sequence
 * and line position, its label, its append text and its status. Clear gives RulesId -1 and the
 * other numbers 0. There is no constructor, so a new instance keeps its default values (RulesId 0,
 * null strings) until Clear runs. Equality looks at the five integer fields, and ordering looks at
 * RulesId alone.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables
{
    public class RulesStruc : IEquatable<RulesStruc>, IComparer<RulesStruc>, IComparable<RulesStruc>
    {
        public int RulesId { get; set; }
        public int IndicatorId { get; set; }
        public int ActionSequence { get; set; }
        public int LinePosition { get; set; }
        public int ActionItemId { get; set; }
        public string ActionLabel { get; set; }
        public string Append { get; set; }
        
        public Common.RecordStatus Status { get; set; }

        public void Clear()
        {
            RulesId = -1;
            IndicatorId = 0;
            ActionSequence = 0;
            LinePosition = 0;
            ActionItemId = 0;
            ActionLabel = string.Empty;
            Append = string.Empty;
            Status = Common.RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            return Equals((RulesStruc)struc);
        }

        public static bool operator ==(RulesStruc leftSide, RulesStruc rightSide)
        {
            // The reference check also covers both sides being null; casting to object makes the
            // null tests compare references instead of calling this operator again.
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;
            else
                return leftSide.Equals(rightSide);
        }

        public static bool operator !=(RulesStruc leftSide, RulesStruc rightSide)
        {
            // Defined as the negation of ==, so it handles null the same way that operator does.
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

        public bool Equals(RulesStruc struc)
        {
            // ActionLabel, Append and Status are not compared, so two rules that differ only in
            // label or append text are equal.
            bool structsAreEqual = true;

            if (this.RulesId != struc.RulesId)
                return false;

            if (this.IndicatorId != struc.IndicatorId)
                return false;

            if (this.ActionSequence != struc.ActionSequence)
                return false;

            if (this.LinePosition != struc.LinePosition)
                return false;
            
            if (this.ActionItemId != struc.ActionItemId)
                return false;

            return structsAreEqual;
        }

        public int CompareTo(RulesStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(RulesStruc ls, RulesStruc rs)
        {
            // Sorts by RulesId only, numerically: ids 3 and 10 give a negative result, so 3 comes
            // first, and rules sharing an id compare as 0 whatever their other fields hold.
            int retVal = 0;

            if (retVal == 0)
                retVal = ls.RulesId.CompareTo(rs.RulesId);

            return retVal;
        }
    }
}
