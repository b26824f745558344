/*
 * Holds one deck row (stream category, deck sequence, deck type, label and record status) and
 * defines equality and ordering for it. Equality compares Label, DeckSequence and DeckTypeId only,
 * while ordering uses DeckSequence alone, so two items can sort as equal without being Equal. The
 * constructor calls Clear, which sets every id to -1, the label to empty and the status to Clean.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class DeckSetStruc : IEquatable<DeckSetStruc>, IComparer<DeckSetStruc>, 
      IComparable<DeckSetStruc> {
    public int StreamCategoryId { get; set; }
    public int DeckSequence { get; set; }
    public int DeckTypeId { get; set; }
    public string Label { get; set; }
    public RecordStatus Status { get; set; }

    public DeckSetStruc() {
      Clear();
    }
    public void Clear() {
      StreamCategoryId = -1;
      DeckSequence = -1;
      DeckTypeId = -1;
      Label = String.Empty;
      Status = RecordStatus.Clean;
    }
    /// <summary>
    /// Very "True equals" comparison because clear list values can equal record values
    /// such as DeckSequence set to -1 versus 1.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override bool Equals(Object struc) {
      DeckSetStruc other = struc as DeckSetStruc;
      return ((object)other != null) && Equals(other);
    }
    /// <summary>
    /// Used to quickly see if two DeckSetStruc are the same.
    /// </summary>
    /// <param name="leftSide"></param>
    /// <param name="rightSide"></param>
    /// <returns></returns>
    public static bool operator == (DeckSetStruc leftSide, DeckSetStruc rightSide) {
      // Two null references, or the same object, count as equal. The null test that follows keeps
      // Equals from being called on null, and the object casts stop these checks from recursing
      // into this operator.
      if (Object.ReferenceEquals(leftSide, rightSide)) {
        return true;
      }

      if (((object)leftSide == null) || ((object)rightSide == null)) {
        return false;
      }

      return leftSide.Equals(rightSide);
    }

    public static bool operator != (DeckSetStruc leftSide, DeckSetStruc rightSide) {
      return !(leftSide == rightSide);
    }

    public override string ToString() {
      return "";
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Returns false at the first field that differs, so StreamCategoryId and Status never affect
    /// the result.
    /// </summary>
    public bool Equals(DeckSetStruc struc) {
      bool retVal = true;

      if (Label != struc.Label) {
        return false;
      }
      if (DeckSequence != struc.DeckSequence) {
        return false;
      }
      if (DeckTypeId != struc.DeckTypeId) {
        return false;
      }

      return retVal;
    }
    
    public int CompareTo(DeckSetStruc ls) {
      return Compare(this, ls);
    }
    /// <summary>
    /// Compares DeckSequence only. For example, 3 against 1 gives a positive value, and a cleared
    /// item at -1 sorts before any sequence of zero or more.
    /// </summary>
    public int Compare(DeckSetStruc ls, DeckSetStruc rs) {
      return ls.DeckSequence.CompareTo(rs.DeckSequence);
    }
  }
}
