/*
 * Holds one field record with its list of reservoirs and a record status. Equality uses the id,
 * label and description, while ordering uses the label alone. Clear sets the id to -1, empties the
 * text and the reservoir list, and marks the record Clean; the constructor calls Clear so every
 * new instance starts in that state.
 */
using System;
using System.Collections.Generic;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using EcoIface.EcoGlobalVariables;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class FieldsStruc : IEquatable<FieldsStruc>, IComparer<FieldsStruc>,
      IComparable<FieldsStruc> {
    /// <summary>
    /// Clear creates this list when it is null and only empties it on later calls, so code that
    /// holds a reference to the list keeps the same object.
    /// </summary>
    public phdBaseListCl<ReservoirsStruc> Reservoirs;

    public int FieldId {
      get; set;
    }

    public string Label {
      get; set;
    }

    public string Description {
      get; set;
    }

    /// <summary>
    /// Clear does not touch DefaultField or InUse, so both keep whatever value was set before a
    /// reset.
    /// </summary>
    public bool DefaultField {
      get; internal set;
    }

    public bool InUse {
      get; internal set;
    }

    public RecordStatus Status {
      get; set;
    }

    // **********************public methods*********************
    public FieldsStruc() {
      Clear();
    }

    public void Clear() {
      FieldId = -1;
      Label = string.Empty;
      Description = string.Empty;
      if (Reservoirs == null) {
        Reservoirs = new phdBaseListCl<ReservoirsStruc>();
      }
      else { Reservoirs.Clear(); }
      Status = RecordStatus.Clean;
    } // Clear

    public override bool Equals(object struc) {
      return Equals(struc as FieldsStruc);
    } // Equals

    public static bool operator ==(FieldsStruc leftSide, FieldsStruc rightSide) {
      // This check covers both the both-null case and the same-instance case; the object casts
      // below keep the null tests from calling this operator again.
      if (ReferenceEquals(leftSide, rightSide)) {
        return true;
      }
      if (((object)leftSide == null) || ((object)rightSide == null)) {
        return false;
      }
      return leftSide.Equals(rightSide);
    } // equal

    public static bool operator !=(FieldsStruc leftSide, FieldsStruc rightSide) {
      return !(leftSide == rightSide);
    } // notEqual

    public override string ToString() {
      return string.Empty;
    } // ToString

    public override int GetHashCode() {
      return base.GetHashCode();
    } // GetHashCode

    /// <summary>
    /// Only the id, label and description are compared, and the string comparisons are ordinal and
    /// case-sensitive; the reservoirs, the two flags and the status are ignored.
    /// </summary>
    public bool Equals(FieldsStruc struc) {
      bool isEqual = true;
      if ((object)struc == null) { return false; }
      if (FieldId != struc.FieldId) { return false; }
      if (Label != struc.Label) { return false; }
      if (Description != struc.Description) { return false; }
      return isEqual;
    } // Equals

    public int CompareTo(FieldsStruc ls) {
      return Compare(this, ls);
    } // CompareTo

    // This is used to compare the objects in the list, and only important value items are needed to
    // identify the comparison type.
    public int Compare(FieldsStruc ls, FieldsStruc rs) {
      // The comparison ignores case, so the labels "North" and "north" give 0 here even though
      // Equals treats them as unequal.
      return string.Compare(ls.Label, rs.Label, true);
    } // Compare

    public FieldsStruc ShallowClone() {
      // MemberwiseClone copies references, so the clone shares this instance's Reservoirs list
      // object.
      return (FieldsStruc)this.MemberwiseClone();
    } // ShallowClone
  }
} // namespace
