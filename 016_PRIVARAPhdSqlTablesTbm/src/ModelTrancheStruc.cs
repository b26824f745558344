/*
 * Holds one tranche: its id, label, cash template and its list of segments. Equality uses the id
 * and the label, compared case-sensitively. Sorting uses the cash template and then the label,
 * ignoring case. ShallowClone copies the tranche together with a fresh list of cloned segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class ModelTrancheStruc : IEquatable<ModelTrancheStruc>,
    IComparer<ModelTrancheStruc>, IComparable<ModelTrancheStruc>, 
    IModelTraunche
  {
    /// <summary>
    /// Code in this assembly can write this field directly, which gets past the guard in the Status
    /// setter.
    /// </summary>
    internal RecordStatus status;
    public int ModelTrancheId { get; set; }
    public String Label { get; set; }
    public int ModelCashTemplateId { get; set; }
    public phdBaseListCl<ModelTrancheSegmentStruc> TrancheSegments;
    public IList<IModelTrancheSegment> TrancheSegmentsInterface
    {
      get
      {
        // Each read builds a new list of the same segment objects. Adding to or removing from the
        // returned list leaves TrancheSegments unchanged, and TrancheSegments must not be null.
        return
          TrancheSegments.Cast<IModelTrancheSegment>().ToList();
      }
    }

    public RecordStatus Status
    {
      get { return status; }
      // An assignment takes effect only while the current status is not Clean. Once the status is
      // Clean, setting Status leaves it unchanged.
      set { if (status != RecordStatus.Clean) 
              status = value; }
    }

    #region utilities
    public void Clear()
    {
      // Only the id and the label are reset. ModelCashTemplateId, the segments and the status keep
      // their values.
      ModelTrancheId = -1;
      Label = string.Empty;
    }
    #endregion utilities

    #region equals
    public override bool Equals(Object struc)
    {
      return Equals((ModelTrancheStruc)struc);
    }
    public static bool operator ==(ModelTrancheStruc leftSide,
        ModelTrancheStruc rightSide)
    {
      if (ReferenceEquals(leftSide, rightSide))
        return true;

      if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null))
        return false;

      return leftSide.Equals(rightSide);
    }
    public static bool operator !=(ModelTrancheStruc leftSide,
      ModelTrancheStruc rightSide)
    {
      return !(leftSide == rightSide);
    }
    #endregion equals

    public override string ToString()
    {
      return "";
    }
    public override int GetHashCode()
    {
      // A null Label adds 0, so the hash matches Equals, which uses the same two fields.
      return ModelTrancheId.GetHashCode() ^ (Label == null ? 0 : Label.GetHashCode());
    }

    public bool Equals(ModelTrancheStruc struc)
    {
      if (ReferenceEquals(struc,null))
        return false;

      if (ModelTrancheId != struc.ModelTrancheId)
        return false;
      // String inequality is ordinal and case-sensitive, so "A" and "a" count as different.
      if (Label != struc.Label)
        return false;

      return true;
    }
    public int CompareTo(ModelTrancheStruc ls)
    {
      return Compare(this, ls);
    }
    public int Compare(ModelTrancheStruc ls, ModelTrancheStruc rs)
    {
      // For example, two tranches with template 1 labeled "b" and "A" sort with "A" first, because
      // the case-insensitive label compare runs only when the templates match.
      int compare = ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId);

      if (compare == 0)
        compare = String.Compare(ls.Label, rs.Label, true);

      return compare;
    }

    public ModelTrancheStruc ShallowClone()
    {
      ModelTrancheStruc thisStruc = (ModelTrancheStruc)this.MemberwiseClone();
      // The clone gets its own list of cloned segments, so editing a segment on the clone leaves
      // the original's segments unchanged. This loop needs TrancheSegments to be non-null.
      thisStruc.TrancheSegments = new phdBaseListCl
        <ModelTrancheSegmentStruc>();
      for (int i = 0; i < this.TrancheSegments.Count; i++)
        thisStruc.TrancheSegments.Add(this.TrancheSegments[i].ShallowClone());

      return thisStruc;
    }
  }
}
