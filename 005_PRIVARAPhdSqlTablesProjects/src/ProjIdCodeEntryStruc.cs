/*
 * A mutable value type for one id-code entry row: three Int32 ids, the code's string value, a
 * RecordStatus and a NextInsertedId. Clear sets the defaults. Equality looks only at the four data
 * fields, while ordering looks at NextInsertedId first and then the entry id. Equality and
 * ordering therefore disagree: two entries can compare as 0 but not be equal, or be equal but sort
 * apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
  public struct ProjIdCodeEntryStruc : IEquatable<ProjIdCodeEntryStruc>, IComparer<ProjIdCodeEntryStruc>, IComparable<ProjIdCodeEntryStruc> {
    //<CSCodeGenerator> ---------- Begin Cut Here for Struct fields ---------- Do NOT change this line!

    private Int32 _projIdCodeEntryId;
    private Int32 _projProjectId;
    private Int32 _corpIdCodeId;
    private String _idCodeValue;
    private RecordStatus _status;
    private Int32 nextInsertedId;
    #region from business table
    #endregion

    #region public properties
    public Int32 ProjIdCodeEntryId {
      get { return _projIdCodeEntryId; }
      set { _projIdCodeEntryId = value; }
    }
    public Int32 ProjProjectId {
      get { return _projProjectId; }
      set { _projProjectId = value; }
    }
    public Int32 CorpIdCodeId {
      get { return _corpIdCodeId; }
      set { _corpIdCodeId = value; }
    }
    public String IdCodeValue {
      get { return _idCodeValue; }
      set { _idCodeValue = value; }
    }
    public RecordStatus Status {
      get { return _status; }
      set { _status = value; }
    }
    public Int32 NextInsertedId {
      get { return nextInsertedId; }
      set { nextInsertedId = value; }
    }
    #endregion
    //</CSCodeGenerator> ---------- End Cut Here for Struct fields ---------- Do NOT change this line!

    public void Clear() {
      // A default(ProjIdCodeEntryStruc) has all ids at 0 and a null IdCodeValue, so call Clear to
      // get the -1 entry id and an empty string.
      ProjIdCodeEntryId = -1;
      ProjProjectId = 0;
      CorpIdCodeId = 0;
      IdCodeValue = String.Empty;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }

    public override Boolean Equals(Object struc) {
      return Equals((ProjIdCodeEntryStruc)struc);
    }
    /// <summary>
    /// The operands are structs, so there is no null case, and the result is the same as
    /// Equals(ProjIdCodeEntryStruc).
    /// </summary>
    public static Boolean operator ==(ProjIdCodeEntryStruc leftSide, ProjIdCodeEntryStruc rightSide) {
      return leftSide.Equals(rightSide);
    }
    public static Boolean operator !=(ProjIdCodeEntryStruc leftSide, ProjIdCodeEntryStruc rightSide) {
      return !leftSide.Equals(rightSide);
    }
    public override String ToString() {
      return "";
    }//ToString
    public override Int32 GetHashCode() {
      return base.GetHashCode();
    }

    #region IEquatable<ProjIdCodeEntryStruc>, IComparer<ProjIdCodeEntryStruc>, IComparable<ProjIdCodeEntryStruc> Members
    /// <summary>
    /// The string is compared with ==, which is ordinal and case-sensitive. Status and
    /// NextInsertedId are ignored, so a Clean entry and a changed copy with the same data are
    /// equal.
    /// </summary>
    public Boolean Equals(ProjIdCodeEntryStruc struc) {
      Boolean retValue = true;
      if (ProjIdCodeEntryId != struc.ProjIdCodeEntryId) return false;
      if (ProjProjectId != struc.ProjProjectId) return false;
      if (CorpIdCodeId != struc.CorpIdCodeId) return false;
      if (IdCodeValue != struc.IdCodeValue) return false;

      return retValue;
    }//Equals
    public Int32 CompareTo(ProjIdCodeEntryStruc ls) {
      return Compare(this, ls);
    }//CompareTo
    /// <summary>
    /// Example: NextInsertedId 2 against 5 gives a negative result whatever the entry ids are. If
    /// both are 0, the entry ids decide, so -1 sorts before 3.
    /// </summary>
    public Int32 Compare(ProjIdCodeEntryStruc ls, ProjIdCodeEntryStruc rs) {
      Int32 cmp = 0;
      cmp = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
      if (cmp == 0) 
        cmp = ls.ProjIdCodeEntryId.CompareTo(rs.ProjIdCodeEntryId);
      return cmp;
    }
    #endregion
  }//ProjIdCodeEntry
}
