/*
 * Holds one line of a graph template title, tied to its title by GraphTemplateTitleId, with
 * location and order bytes, a label flag, code and title ids, a category and a RecordStatus flag.
 * Clear resets all data fields, equality compares all eight of them, and ordering uses the line id
 * alone. ShallowClone is what the parent title's own clone calls to copy each line.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphTemplateTitleLinesStruc : IEquatable<GraphTemplateTitleLinesStruc>, IComparer<GraphTemplateTitleLinesStruc>, IComparable<GraphTemplateTitleLinesStruc>
    {
        public int GraphTemplateTitleLinesId { set; get; }
        public int GraphTemplateTitleId { set; get; }
        /// <summary>
        /// TitleLocation and TitleOrder are bytes, so each holds 0 to 255.
        /// </summary>
        public byte TitleLocation { set; get; }
        public byte TitleOrder { set; get; }
        public bool TitleLabelFlag { set; get; }
        public int CorpIdCodeId { set; get; }
        public int TitleId { set; get; }
        public int TitleCategory { set; get; }
        public RecordStatus Status { set; get; }

        public void Clear()
        {
            // The line id clears to -1, and every other number clears to 0.
            this.GraphTemplateTitleLinesId = -1;
            this.GraphTemplateTitleId = 0;
            this.TitleLocation = 0;
            this.TitleOrder = 0;
            this.TitleLabelFlag = false;
            this.CorpIdCodeId = 0;
            this.TitleId = 0;
            this.TitleCategory = 0;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null GraphTemplateTitleLinesStruc, because the direct
            // cast throws for other types.
            return this.Equals((GraphTemplateTitleLinesStruc)struc);
        }
        public static bool operator ==(GraphTemplateTitleLinesStruc leftSide, GraphTemplateTitleLinesStruc rightSide)
        {
            // Two nulls, or one instance, are equal. A single null is unequal without calling
            // Equals.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(GraphTemplateTitleLinesStruc leftSide, GraphTemplateTitleLinesStruc rightSide)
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

        public bool Equals(GraphTemplateTitleLinesStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. The first differing field returns false, and Status
            // is never consulted.
            if (this.GraphTemplateTitleLinesId != struc.GraphTemplateTitleLinesId) return false;
            if (this.GraphTemplateTitleId != struc.GraphTemplateTitleId) return false;
            if (this.TitleLocation != struc.TitleLocation) return false;
            if (this.TitleOrder != struc.TitleOrder) return false;
            if (this.TitleLabelFlag != struc.TitleLabelFlag) return false;
            if (this.CorpIdCodeId != struc.CorpIdCodeId) return false;
            if (this.TitleId != struc.TitleId) return false;
            if (this.TitleCategory != struc.TitleCategory) return false;

            return ret;
        }

        public int CompareTo(GraphTemplateTitleLinesStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(GraphTemplateTitleLinesStruc ls, GraphTemplateTitleLinesStruc rs)
        {
            Int32 result = 0;

            if (result == 0)
            {
                result = ls.GraphTemplateTitleLinesId.CompareTo(rs.GraphTemplateTitleLinesId);
            }

            return result;
        }

        public GraphTemplateTitleLinesStruc ShallowClone()
        {
            // Every data field is an int, byte or bool, so the copy holds its own values. Changing
            // the clone's properties never alters the original line.
            return (GraphTemplateTitleLinesStruc)this.MemberwiseClone();
        }
    }
}
