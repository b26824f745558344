/*
 * Two mutable value types hold rows of projection segment data, each with a RecordStatus and a
 * NextInsertedId beside its column values. Clear sets a row to a clean state with id -1. Equals
 * compares a fixed set of value fields. CompareTo hands off to Compare, so the same order serves
 * both IComparable and IComparer callers, such as list sorting. ModelProjSegmentStruc sorts by
 * projection and then by segment number, while ProjectionSchedSegmentStruc sorts by NextInsertedId
 * and then by its own id.
 */
using System;
using System.Collections;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.EventManager;
using System.Collections.Generic;


namespace PRIVARA.PhdSql.Tables {

  /// <summary>
  /// One segment of a model projection, holding rate, decline and cumulative values plus two list
  /// fields for deck and scheduled segments.
  /// </summary>
  public struct ModelProjSegmentStruc : IEquatable<ModelProjSegmentStruc>, IComparer<ModelProjSegmentStruc>, IComparable<ModelProjSegmentStruc> {

    private int  modelProjSegmentId;
    public int ModelProjSegmentId {
      get { return (modelProjSegmentId); }
      set { modelProjSegmentId=value; }
    }

    private int  modelProjectionId;
    public int ModelProjectionId {
      get { return (modelProjectionId); }
      set { modelProjectionId=value; }
    }

    private int  segment;
    public int Segment {
      get { return (segment); }
      set { segment=value; }
    }

    private int  projectionType;
    public int ProjectionType {
      get { return (projectionType); }
      set { projectionType=value; }
    }

    private long  segmentLength;
    public long SegmentLength {
      get { return (segmentLength); }
      set { segmentLength=value; }
    }

    private double  qi;
    public double Qi {
      get { return (qi); }
      set { qi=value; }
    }

    private double  qf;
    public double Qf {
      get { return (qf); }
      set { qf=value; }
    }

    private double  decline;
    public double Decline {
      get { return (decline); }
      set { decline=value; }
    }

    private double  bFactor;
    public double BFactor {
      get { return (bFactor); }
      set { bFactor=value; }
    }

    private double  segmentCum;
    public double SegmentCum {
      get { return (segmentCum); }
      set { segmentCum=value; }
    }

    private double  dMin;
    public double DMin {
      get { return (dMin); }
      set { dMin=value; }
    }

    private int  solveFor;
    public int SolveFor {
      get { return (solveFor); }
      set { solveFor=value; }
    }

    private DeclineDisplayFormatEnum  declineType;
    public DeclineDisplayFormatEnum DeclineType {
      get { return (declineType); }
      set { declineType=value; }
    }

    private bool  lockScheduledVolume;
    public bool LockScheduledVolume {
      get { return (lockScheduledVolume); }
      set { lockScheduledVolume=value; }
    }

    /// <summary>
    /// Public field, not a property, and neither Clear nor Equals touches it.
    /// </summary>
    public phdBaseListCl<GraphSegmentDeckStruc> DeckProjectionList;

    private DateTime  endDate;
    public DateTime EndDate {
      get { return (endDate); }
      set { endDate=value; }
    }

    public phdBaseListCl<ModelProjSchedSegmentStruc> ModelProjSchedSegmentList;

    private RecordStatus  status;
    public RecordStatus Status {
      get { return (status); }
      set { status=value; }
    }

    private int nextInsertedId;
    public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

    /// <summary>
    /// Sets the id to -1 and the numeric fields to zero, and marks the row Clean. DeclineType,
    /// LockScheduledVolume, EndDate and both list fields keep their current values.
    /// </summary>
    public void Clear() {
      ModelProjSegmentId = -1;
      ModelProjectionId = 0;
      Segment = 0;
      ProjectionType = 0;
      SegmentLength = 0;
      Qi = 0.0;
      Qf = 0.0;
      Decline = 0.0;
      BFactor = 0.0;
      SegmentCum = 0.0;
      DMin = 0.0;
      SolveFor = 0;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }

    /// <summary>
    /// Unboxes the argument, so a null or a boxed value of another type throws instead of returning
    /// false.
    /// </summary>
    public override bool Equals(object struc) { return Equals((ModelProjSegmentStruc)struc); }
    public static bool operator ==(ModelProjSegmentStruc leftSide, ModelProjSegmentStruc rightSide) { return leftSide.Equals(rightSide); }
    public static bool operator !=(ModelProjSegmentStruc leftSide, ModelProjSegmentStruc rightSide) { return !leftSide.Equals(rightSide); }
    public override string ToString() { return ""; }
    /// <summary>
    /// Taken from the ValueType base and not built from the fields that Equals compares.
    /// </summary>
    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>
    /// Checks twelve fields in order and returns false at the first difference. Status,
    /// NextInsertedId, DeclineType, LockScheduledVolume, EndDate and the lists are ignored, so rows
    /// that differ only in status compare equal. The doubles are compared exactly, so a NaN field
    /// never matches.
    /// </summary>
    public bool Equals(ModelProjSegmentStruc struc) {
      bool bean = true;
    if (ModelProjSegmentId != struc.ModelProjSegmentId) return false;
    if (ModelProjectionId != struc.ModelProjectionId) return false;
    if (Segment != struc.Segment) return false;
    if (ProjectionType != struc.ProjectionType) return false;
    if (SegmentLength != struc.SegmentLength) return false;
    if (Qi != struc.Qi) return false;
    if (Qf != struc.Qf) return false;
    if (Decline != struc.Decline) return false;
    if (BFactor != struc.BFactor) return false;
    if (SegmentCum != struc.SegmentCum) return false;
    if (DMin != struc.DMin) return false;
    if (SolveFor != struc.SolveFor) return false;
    return bean;
  }

    public int CompareTo(ModelProjSegmentStruc ls) {
      return (Compare(this, ls));
    }

    /// <summary>
    /// Sorts by ModelProjectionId and then by Segment within one projection. For example,
    /// (projection 5, segment 2) against (5, 3) gives a negative result, and (4, 9) against (5, 1)
    /// is negative too, because the projection decides first.
    /// </summary>
    public int Compare(ModelProjSegmentStruc ls, ModelProjSegmentStruc rs) {
      int ret = 0;
      ret = ls.ModelProjectionId.CompareTo(rs.ModelProjectionId);
      if (ret == 0) {
        ret = ls.Segment.CompareTo(rs.Segment);
      }
      return (ret);
    }
  }//ModelProjSegmentStruc

  /// <summary>
  /// One scheduled entry under a projection segment, linked by ProjectionSegmentId and holding a
  /// month offset and a product value offset.
  /// </summary>
  public struct ProjectionSchedSegmentStruc : IEquatable<ProjectionSchedSegmentStruc>, IComparer<ProjectionSchedSegmentStruc>, IComparable<ProjectionSchedSegmentStruc> {

    private int  projectionSchedSegmentId;
    public int ProjectionSchedSegmentId {
      get { return (projectionSchedSegmentId); }
      set { projectionSchedSegmentId=value; }
    }

    private int  projectionSegmentId;
    public int ProjectionSegmentId {
      get { return (projectionSegmentId); }
      set { projectionSegmentId=value; }
    }

    private int  monthOffset;
    public int MonthOffset {
      get { return (monthOffset); }
      set { monthOffset=value; }
    }

    private double  productValueOffset;
    public double ProductValueOffset {
      get { return (productValueOffset); }
      set { productValueOffset=value; }
    }

    private RecordStatus  status;
    public RecordStatus Status {
      get { return (status); }
      set { status=value; }
    }

    private int nextInsertedId;
    public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

    /// <summary>
    /// Resets every field: the id becomes -1, the offsets and link become zero, and the status
    /// becomes Clean.
    /// </summary>
    public void Clear() {
      ProjectionSchedSegmentId = -1;
      ProjectionSegmentId = 0;
      MonthOffset = 0;
      ProductValueOffset = 0.0;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }

    public override bool Equals(object struc) { return Equals((ProjectionSchedSegmentStruc)struc); }
    public static bool operator ==(ProjectionSchedSegmentStruc leftSide, ProjectionSchedSegmentStruc rightSide) { return leftSide.Equals(rightSide); }
    public static bool operator !=(ProjectionSchedSegmentStruc leftSide, ProjectionSchedSegmentStruc rightSide) { return !leftSide.Equals(rightSide); }
    public override string ToString() { return ""; }
    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>
    /// Compares only the two ids and the two offsets. Status and NextInsertedId are not checked.
    /// </summary>
    public bool Equals(ProjectionSchedSegmentStruc struc) {
      bool bean = true;
    if (ProjectionSchedSegmentId != struc.ProjectionSchedSegmentId) return false;
    if (ProjectionSegmentId != struc.ProjectionSegmentId) return false;
    if (MonthOffset != struc.MonthOffset) return false;
    if (ProductValueOffset != struc.ProductValueOffset) return false;
    return bean;
  }

    public int CompareTo(ProjectionSchedSegmentStruc ls) {
      return (Compare(this, ls));
    }

    /// <summary>
    /// Sorts by NextInsertedId first and uses ProjectionSchedSegmentId only to break ties. For
    /// example, a row with NextInsertedId 0 and id 50 comes before one with NextInsertedId 1 and id
    /// 3. Equals ignores NextInsertedId, so two rows can be equal yet still compare as unequal
    /// here.
    /// </summary>
    public int Compare(ProjectionSchedSegmentStruc ls, ProjectionSchedSegmentStruc rs) {
      int ret = 0;
      ret = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
      if (ret == 0) {
        ret = ls.ProjectionSchedSegmentId.CompareTo(rs.ProjectionSchedSegmentId);
      }
      return (ret);
    }
  }//ProjectionSchedSegmentStruc

}
