/*
 * Data holders for a convention and its units. CorpConventionStruc is a class that compares by
 * value on its id, label and two flags, and orders by label. CorpConventionUnitStruc is a struct
 * whose equality covers its six stored fields, while its ordering uses only the convention and
 * product ids, the key that CorpConventionUnitClass binary-searches on. Its remaining properties
 * are labels and base units filled in from query results.
 */
using System;
using System.Collections.Generic;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class CorpConventionStruc : IEquatable<CorpConventionStruc>, System.Collections.Generic.IComparer<CorpConventionStruc>, IComparable<CorpConventionStruc> {
    public int CorpConventionId { get; set; }
    public string Label { get; set; }
    public int DoNotDelete { get; set; }
    public bool InUse { get; set; }
    public int CorpDefault { get; set; }

    public PRIVARA.Common.RecordStatus Status { get; set; }

    /// <summary>
    /// Clear, Equals and the ordering do not touch this field; ShallowClone copies the reference,
    /// so the clone and the original share one list.
    /// </summary>
    public phdBaseListCl<CorpConventionUnitStruc> ConventionUnits;

    public void Clear() {
      // A cleared convention gets id -1.
      this.CorpConventionId = -1;
      this.Label = string.Empty;
      this.DoNotDelete = 0;
      this.InUse = false;
      this.CorpDefault = 0;
      this.Status = PRIVARA.Common.RecordStatus.Clean;
    }

    public override bool Equals(Object struc) {
      return this.Equals((CorpConventionStruc)struc);
    }

    public static bool operator ==(CorpConventionStruc leftSide, CorpConventionStruc rightSide) {
      // Casting one side to Object makes this a reference comparison rather than a recursive call
      // to this operator, so the same instance or two nulls give true and a single null gives
      // false.
      if (leftSide == (Object)rightSide) {
        return true;
      }
      if ((Object)leftSide == null || (Object)rightSide == null) {
        return false;
      }
      return leftSide.Equals(rightSide);
    }
    public static bool operator !=(CorpConventionStruc leftSide, CorpConventionStruc rightSide) {
      return !(leftSide == rightSide);
    }
    //-------------------------------------------------------------------------
    public CorpConventionStruc ShallowClone() {
      return (CorpConventionStruc)this.MemberwiseClone();
    }

    //-------------------------------------------------------------------------
    public override string ToString() {
      return "";
    }
    //-------------------------------------------------------------------------
    public override int GetHashCode() {
      return base.GetHashCode();
    }
    //-------------------------------------------------------------------------
    public bool Equals(CorpConventionStruc struc) {
      bool rt = true;
      // InUse, Status and ConventionUnits are ignored, so two records that differ only in those
      // fields are equal.
      if (this.CorpConventionId != struc.CorpConventionId) { return false; }
      if (this.Label != struc.Label) { return false; }
      if (this.DoNotDelete != struc.DoNotDelete) { return false; }
      if (this.CorpDefault != struc.CorpDefault) { return false; }
      return rt;
    }
    //-------------------------------------------------------------------------
    public int CompareTo(CorpConventionStruc ls) {
      return Compare(this, ls);
    }
    //-------------------------------------------------------------------------
    public int Compare(CorpConventionStruc ls, CorpConventionStruc rs) {
      // Ordered by Label alone, using the culture-sensitive string CompareTo; the id plays no
      // part.
      return (ls.Label.CompareTo(rs.Label));
    }
  }
  //=============================================================================
  public struct CorpConventionUnitStruc : IEquatable<CorpConventionUnitStruc>, System.Collections.Generic.IComparer<CorpConventionUnitStruc>, IComparable<CorpConventionUnitStruc> {
    /// <summary>
    /// Being a struct, each copy taken from a list or passed to a method is separate, which is why
    /// setById returns the updated value.
    /// </summary>
    public int CorpConventionUnitId { get; set; }
    public int CorpConventionId { get; set; }
    public int CorpProductId { get; set; }
    public Product_TypesEnum ProductTypeId { get; set; }
    public int NUnitId { get; set; }
    public int DUnitId { get; set; }
    public int DisplayDecPlaces { get; set; }

    public int NBaseUnitId { get; set; }
    public int DBaseUnitId { get; set; }
    /// <summary>
    /// The setters are internal, so only code in this assembly, such as fillWorkStruct, can set the
    /// base labels.
    /// </summary>
    public string BaseUnitLabel { get; internal set; }
    public string BaseDUnitLabel { get; internal set; }
    public float Scale { get; set; }
    public string ProductLabel { get; set; }
    public string NUnitLabel { get; set; }
    public string DUnitLabel { get; set; }
    public bool InUse { get; set; }

    public PRIVARA.Common.RecordStatus Status { get; set; }

    public void Clear() {
      // Resets the id to -1, zeroes the stored fields and clears BaseDUnitLabel; the other labels,
      // the base-unit ids, Scale, ProductTypeId and InUse keep their values.
      this.CorpConventionUnitId = -1;
      this.CorpConventionId = 0;
      this.CorpProductId = 0;
      this.NUnitId = 0;
      this.DUnitId = 0;
      this.DisplayDecPlaces = 0;
      this.BaseDUnitLabel = string.Empty;
      this.Status = PRIVARA.Common.RecordStatus.Clean;
    }
    public override bool Equals(Object struc) {
      return this.Equals((CorpConventionUnitStruc)struc);
    }
    public static bool operator ==(CorpConventionUnitStruc leftSide, CorpConventionUnitStruc rightSide) {
      // == and != defer to Equals, so they compare the six stored fields.
      return leftSide.Equals(rightSide);
    }
    public static bool operator !=(CorpConventionUnitStruc leftSide, CorpConventionUnitStruc rightSide) {
      return !leftSide.Equals(rightSide);
    }
    //-------------------------------------------------------------------------
    public override string ToString() {
      return "";
    }
    //-------------------------------------------------------------------------
    public override int GetHashCode() {
      return base.GetHashCode();
    }
    //-------------------------------------------------------------------------
    public bool Equals(CorpConventionUnitStruc struc) {
      bool rt = true;
      // Labels, base units, Scale, ProductTypeId, InUse and Status are left out, so a row read
      // with labels equals one built from the same stored values.
      if (this.CorpConventionUnitId != struc.CorpConventionUnitId) { return false; }
      if (this.CorpConventionId != struc.CorpConventionId) { return false; }
      if (this.CorpProductId != struc.CorpProductId) { return false; }
      if (this.NUnitId != struc.NUnitId) { return false; }
      if (this.DUnitId != struc.DUnitId) { return false; }
      if (this.DisplayDecPlaces != struc.DisplayDecPlaces) { return false; }

      return rt;
    }
    //-------------------------------------------------------------------------
    public int CompareTo(CorpConventionUnitStruc ls) {
      return Compare(this, ls);
    }
    //-------------------------------------------------------------------------
    public int Compare(CorpConventionUnitStruc ls, CorpConventionUnitStruc rs) {
      // Only the convention and product ids count, so two units with, for example, (5, 3) compare
      // equal whatever their unit ids. This is the key getByFk searches on.
      int rtVal = 0;
      rtVal = ls.CorpConventionId.CompareTo(rs.CorpConventionId);
      if (rtVal == 0) {
        rtVal = ls.CorpProductId.CompareTo(rs.CorpProductId);
      }
      return rtVal;
    }
  }
}
