/*
 * Defines a value type describing one scenario–qualifier link with its own equality, hashing and
 * ordering, and a small class pairing a label and status with a list of linked child scenarios.
 * Equality and hashing use the four key ids and sequence, while ordering puts the transient
 * NextInsertedId first.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
  public struct CorpScenarioQualifierLinkStruc : IEquatable<CorpScenarioQualifierLinkStruc>, IComparer<CorpScenarioQualifierLinkStruc>, IComparable<CorpScenarioQualifierLinkStruc> {
    int _corpScenarioId;
    int _corpQualifierId;
    int _corpQualifierTypeId;
    int _qualifierSequence;
    RecordStatus _status;

    int nextInsertedId; // Transient id used internally to manage the sorting order while in memory.

    public int CorpScenarioId { get { return _corpScenarioId; } set { _corpScenarioId = value; } }
    public int CorpQualifierId { get { return _corpQualifierId; } set { _corpQualifierId = value; } }
    public int CorpQualifierTypeId { get { return _corpQualifierTypeId; } set { _corpQualifierTypeId = value; } }
    public int QualifierSequence { get { return _qualifierSequence; } set { _qualifierSequence = value; } }
    public RecordStatus Status { get { return _status; } set { _status = value; } }
    public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

    /// <summary>
    /// Resets the ids to -1 and the sequence and transient id to 0, leaving the status Clean.
    /// </summary>
    public void Clear() {
      CorpScenarioId = -1;
      CorpQualifierId = -1;
      CorpQualifierTypeId = -1;
      QualifierSequence = 0;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }

    public override bool Equals(object struc) {
      return Equals((CorpScenarioQualifierLinkStruc) struc);
    }

    public static bool operator ==(CorpScenarioQualifierLinkStruc leftSide, CorpScenarioQualifierLinkStruc rightSide) {
      return leftSide.Equals(rightSide);
    }

    public static bool operator !=(CorpScenarioQualifierLinkStruc leftSide, CorpScenarioQualifierLinkStruc rightSide) {
      return !leftSide.Equals(rightSide);
    }

    public override string ToString() { return ""; }

    /// <summary>
    /// Hashes the same four fields that Equals compares, so equal values get equal hashes;
    /// unchecked lets the arithmetic wrap instead of throwing on overflow.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        int hash = 17;
        hash = hash * 31 + CorpScenarioId;
        hash = hash * 31 + CorpQualifierId;
        hash = hash * 31 + CorpQualifierTypeId;
        hash = hash * 31 + QualifierSequence;
        return hash;
      }
    }

    /// <summary>
    /// Status and NextInsertedId are not compared, so a link differing only in those counts as
    /// equal.
    /// </summary>
    public bool Equals(CorpScenarioQualifierLinkStruc struc) {
      bool bRetVal = true;

      if(CorpScenarioId != struc.CorpScenarioId) { return false; }
      if(CorpQualifierId != struc.CorpQualifierId) { return false; }
      if(CorpQualifierTypeId != struc.CorpQualifierTypeId) { return false; }
      if(QualifierSequence != struc.QualifierSequence) { return false; }

      return bRetVal;
    }

    public int CompareTo(CorpScenarioQualifierLinkStruc ls) {
      return Compare(this, ls);
    }

    /// <summary>
    /// Orders by NextInsertedId, then scenario, qualifier and type ids. QualifierSequence is not
    /// used, so two links differing only in sequence compare as 0 while Equals returns false for
    /// them.
    /// </summary>
    public int Compare(CorpScenarioQualifierLinkStruc ls, CorpScenarioQualifierLinkStruc rs) {
      int retVal = 0;

      retVal = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
      if(retVal == 0) {
        retVal = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);
        if(retVal == 0) {
          retVal = ls.CorpQualifierId.CompareTo(rs.CorpQualifierId);
          if(retVal == 0) {
            retVal = ls.CorpQualifierTypeId.CompareTo(rs.CorpQualifierTypeId);
          }
        }
      }

      return retVal;
    }
  }

  /// <summary>
  /// Holds a label and status together with the list of child scenarios linked to it.
  /// </summary>
  public class LinkedScenarioStruc {
    public phdBaseListCl<ChildLinkedScenariosStruc> linkedScenarios;

    public RecordStatus Status { get; set; }
    public string Label { get; set; }
  }
}
