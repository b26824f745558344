/*
 * Holds one grouping label row, made up of an id, a label and a record status. Equality uses both
 * id and label, while ordering uses the label alone. The class acts as its own comparer through
 * Compare, so lists of these structs can be sorted or searched by label.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList {

  public class GroupingLabelStruc : IEquatable<GroupingLabelStruc>, IComparer<GroupingLabelStruc>,
                                     IComparable<GroupingLabelStruc> {
    string label;

    public int CorpGroupingsId { get; set; }

    public string Label { get { return label; } set { label = value; } }
    public RecordStatus Status { get; set; }

    /// <summary>
    /// Resets to a new-record state: id -1, an empty label and status Insert.
    /// </summary>
    public void Clear() {
      CorpGroupingsId = -1;
      Label = string.Empty;
      Status = RecordStatus.Insert;
    }//end clear.

    /// <summary>
    /// Because of the cast, a null argument reaches Equals(GroupingLabelStruc) and throws
    /// NullReferenceException there, and an argument of another type throws InvalidCastException.
    /// </summary>
    public override bool Equals(object struc) {
      return this.Equals((GroupingLabelStruc)struc);
    }

    public static bool operator ==(GroupingLabelStruc leftSide, GroupingLabelStruc rightSide) {
      // Two null sides are equal; a single null side is not.
      if (ReferenceEquals(leftSide, null)) return ReferenceEquals(rightSide, null);
      if (ReferenceEquals(rightSide, null)) return false;
      return leftSide.Equals(rightSide);
    }

    public static bool operator !=(GroupingLabelStruc leftSide, GroupingLabelStruc rightSide) {
      return !(leftSide == rightSide);
    }

    public override string ToString() {
      return "";
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Equal only when both id and label match; labels are compared with string equality, which is
    /// ordinal and case-sensitive.
    /// </summary>
    public bool Equals(GroupingLabelStruc struc) {
      bool results = true;
      if (CorpGroupingsId != struc.CorpGroupingsId)
        return false;
      else if (Label != struc.Label)
        return false;
      return results;
    }

    public int CompareTo(GroupingLabelStruc ls) {
      return Compare(this, ls);
    }


    /// <summary>
    /// Culture-sensitive label comparison that ignores ids, so two structs can compare as 0 while
    /// Equals is false; a null label on ls throws.
    /// </summary>
    public int Compare(GroupingLabelStruc ls, GroupingLabelStruc rs) {
      return ls.Label.CompareTo(rs.Label);
    }

   
  } //end GroupingLabelStruc
} //end PRIVARA.PhdSql.CaseList
