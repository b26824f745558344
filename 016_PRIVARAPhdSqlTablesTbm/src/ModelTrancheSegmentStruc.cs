/*
 * Holds one tranche segment row: its ids, threshold, value, sequence and record status. Equality
 * compares the two ids, Threshold and Value, and ignores Sequence and Status. The hash uses only
 * the two ids, so rows that are equal always hash alike. Sorting orders rows by
 * ModelTrancheSegmentId alone.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class ModelTrancheSegmentStruc : IEquatable<ModelTrancheSegmentStruc>, 
    IComparer<ModelTrancheSegmentStruc>, IComparable<ModelTrancheSegmentStruc>, 
    IModelTrancheSegment
  {
    public int ModelTrancheSegmentId { get; set; }
    public int ModelTrancheId { get; set; }
    public double Threshold { get; set; }
    public double Value { get; set; }
    public int Sequence { get; set; }
    public RecordStatus Status { get; set; }

    #region utilities
    public void Clear()
    {
      // The id is reset to -1. Sequence is not reset.
      ModelTrancheSegmentId = -1;
      ModelTrancheId = 0;
      Threshold = 0.0;
      Value = 0.0;
      Status = RecordStatus.Clean;
    }
    #endregion utilities

    #region equals
    public override bool Equals(Object struc)
    {
      // The argument is cast to ModelTrancheSegmentStruc before the typed Equals runs.
      return Equals((ModelTrancheSegmentStruc)struc);
    }
    public static bool operator ==(ModelTrancheSegmentStruc leftSide,
        ModelTrancheSegmentStruc rightSide)
    {
      // Two nulls, or the same reference, are equal. A null on only one side is not equal.
      if (ReferenceEquals(leftSide, rightSide))
        return true;

      if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null))
        return false;

      return leftSide.Equals(rightSide);
    }
    public static bool operator !=(ModelTrancheSegmentStruc leftSide,
      ModelTrancheSegmentStruc rightSide)
    {
      return !(leftSide == rightSide);
    }
    #endregion equals

    public override string ToString()
    {
      return "";
    }
    /// <summary>
    /// Hash of the two ids, so two rows that are Equals hash the same.
    /// </summary>
    public override int GetHashCode()
    {
      // For example, a segment id of 2 and a tranche id of 3 give 794 ^ 3 = 793. Unchecked lets
      // large ids wrap around instead of throwing.
      return unchecked(ModelTrancheSegmentId * 397) ^ ModelTrancheId;
    }

    public bool Equals(ModelTrancheSegmentStruc struc)
    {
      if (ReferenceEquals(struc,null))
        return false;

      if (ModelTrancheSegmentId != struc.ModelTrancheSegmentId)
        return false;
      if (ModelTrancheId != struc.ModelTrancheId)
        return false;
      // Double.Epsilon is the smallest positive double, so any larger gap in Threshold or Value
      // makes the rows unequal.
      if (Math.Abs(Threshold - struc.Threshold) > Double.Epsilon)
        return false;
      if (Math.Abs(Value - struc.Value) > Double.Epsilon)
        return false;

      return true;
    }
    public int CompareTo(ModelTrancheSegmentStruc ls)
    {
      return Compare(this, ls);
    }
    public int Compare(ModelTrancheSegmentStruc ls, ModelTrancheSegmentStruc rs)
    {
      int compare = 0;

      // The comparison starts at zero, so the ids decide the order. Equal ids compare as 0 even
      // when other fields differ.
      if (compare == 0)
        compare = ls.ModelTrancheSegmentId.CompareTo(rs.ModelTrancheSegmentId);

      return compare;
    }

    /// <summary>
    /// Clone all but the lists
    /// </summary>
    public ModelTrancheSegmentStruc ShallowClone()
    {
      return (ModelTrancheSegmentStruc)this.MemberwiseClone();
    }
  }
}
