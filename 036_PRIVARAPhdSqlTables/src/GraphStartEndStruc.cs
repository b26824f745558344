/*
 * Holds one start-or-end rule for a graph, linked to a parent by ParentId, with a rule kind, a
 * numeric offset and a RecordStatus flag. It supplies value equality, a hash that agrees with it,
 * and an ordering by parent and then by id. ShallowClone makes an independent copy for editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphStartEndStruc : IEquatable<GraphStartEndStruc>, IComparer<GraphStartEndStruc>, IComparable<GraphStartEndStruc>
    {
        public int GraphStartEndId { set; get; }
        public int ParentId { set; get; }
        public GraphStartOrEndEnum GraphStartOrEnd { set; get; }
        public GraphStartEndRuleEnum GraphStartEndRule { set; get; }
        public double GraphRuleOffset { set; get; }
        public RecordStatus Status { set; get; }

        public void Clear()
        {
            this.GraphStartEndId = -1;
            // Both ids clear to -1, and the record defaults to a Start entry with no rule.
            this.ParentId = -1;
            this.GraphStartOrEnd = GraphStartOrEndEnum.Start;
            this.GraphStartEndRule = GraphStartEndRuleEnum.None;
            this.GraphRuleOffset = 0.0;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            GraphStartEndStruc other = struc as GraphStartEndStruc;
            // The as cast returns null for a null or foreign argument, so the result is false
            // rather than an exception.
            return (object)other != null && this.Equals(other);
        }
        public static bool operator ==(GraphStartEndStruc leftSide, GraphStartEndStruc rightSide)
        {
            // The same instance, or two nulls, is equal. A single null returns false without
            // reading members.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(GraphStartEndStruc leftSide, GraphStartEndStruc rightSide)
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
                // Seeds the hash with the id itself and folds in three more fields at a factor of
                // 31, wrapping on overflow. Example: id 2 and ParentId 5 give 2*31+5 = 67 before
                // the enums are added. GraphRuleOffset is left out. Equal records still get equal
                // hashes, because Equals tests every field used here.
                int hash = this.GraphStartEndId;
                hash = hash * 31 + this.ParentId;
                hash = hash * 31 + this.GraphStartOrEnd.GetHashCode();
                hash = hash * 31 + this.GraphStartEndRule.GetHashCode();
                return hash;
            }
        }

        public bool Equals(GraphStartEndStruc struc)
        {
            Boolean ret = true;

            if (this.GraphStartEndId != struc.GraphStartEndId) return false;
            if (this.ParentId != struc.ParentId) return false;
            if (this.GraphStartOrEnd != struc.GraphStartOrEnd) return false;
            if (this.GraphStartEndRule != struc.GraphStartEndRule) return false;
            // This is an exact double comparison, so offsets 0.1 and 0.1000001 make two records
            // unequal.
            if (this.GraphRuleOffset != struc.GraphRuleOffset) return false;

            return ret;
        }

        public int CompareTo(GraphStartEndStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(GraphStartEndStruc ls, GraphStartEndStruc rs)
        {
            Int32 result = 0;

            // Example: every entry of parent 3 sorts before any entry of parent 4, and within one
            // parent the lower GraphStartEndId comes first.
            result = ls.ParentId.CompareTo(rs.ParentId);

            if (result == 0)
            {
                result = ls.GraphStartEndId.CompareTo(rs.GraphStartEndId);
            }

            return result;
        }

        public GraphStartEndStruc ShallowClone()
        {
            // MemberwiseClone copies each property value into a new instance. Assigning a property
            // on the clone leaves this instance unchanged.
            return (GraphStartEndStruc)this.MemberwiseClone();
        }
    }
}
