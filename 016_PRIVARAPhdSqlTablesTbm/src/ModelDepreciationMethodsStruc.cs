/*
 * Holds one depreciation-method row (id, label and record status) and defines how rows are reset,
 * matched, hashed, ordered and copied. Status here is a plain auto-property, so setting it has no
 * side effects. Equality and the hash use the id and the label. Ordering uses the label alone and
 * ignores case.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using Base = PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
  {
  //---------------------------->> ModelDepreciationMethodsStruc <<--------------------------
  //////////////////////// ModelDepreciationMethodsStruc Class //////////////////////

  #region ModelDepreciationMethodsStruc Class

  public class ModelDepreciationMethodsStruc :
    IEquatable<ModelDepreciationMethodsStruc>,
    IComparer<ModelDepreciationMethodsStruc>,
    IComparable<ModelDepreciationMethodsStruc>
    {
    #region Properties


    public int ModelDepreciationMethodsId { get; set; }

    public String Label { get; set;}

    public RecordStatus Status { get; set; }

    #endregion Properties
    //************************ ModelDepreciationMethodsStruc ******************************
    #region ModelDepreciationMethodsStruc
    //==================================================
    //==================================================
    //-(P)------
    public void Clear()
      {
      ModelDepreciationMethodsId = -1;
      Label = String.Empty;
      Status = RecordStatus.Clean;
      }

    //-------------------------Equal Method----------------------------

    public override bool Equals(Object struc)
      {
      ///////////////////////////
      return Equals((ModelDepreciationMethodsStruc)struc);
      }


    //-(O)------
    public static bool operator ==(ModelDepreciationMethodsStruc leftSide,
                                   ModelDepreciationMethodsStruc rightSide)
      {
      // The same reference, including two nulls, is equal. One null side gives false, so the typed
      // Equals is only called with two instances.
      if (object.ReferenceEquals(leftSide, rightSide)) return (true);
      if ((object)leftSide == null || (object)rightSide == null) return (false);
      return leftSide.Equals(rightSide);
      }

    //-(O)------
    public static bool operator !=(ModelDepreciationMethodsStruc leftSide,
                                   ModelDepreciationMethodsStruc rightSide)
      {
      return (!(leftSide == rightSide));
      }
    //--------------------------ToString Override ------------------------------
    public override String ToString()
      {
      return (String.Empty);
      }
    //-(Over)--------------------------Method
    public override int GetHashCode()
      {
      // The hash is derived from the compared fields, so equal structs hash the same.
      return (ModelDepreciationMethodsId.GetHashCode() ^ (Label == null ? 0 : Label.GetHashCode()));
      }
    //-(O)---------------Tests if all fields are equal returns bool -------------------
    //ModelDepreciationMethodsStruc
    public bool Equals(ModelDepreciationMethodsStruc struc)
      {
      bool result = true;

      // Status is left out of the check, so a Change row and a Clean row with the same id and
      // label are equal.
      if (ModelDepreciationMethodsId != struc.ModelDepreciationMethodsId) return (false);
      if (Label != struc.Label) return (false);

      return (result);
      }

    //-------------------Comparison Methods ------------------
    //ModelDepreciationMethodsStruc
    public int CompareTo(ModelDepreciationMethodsStruc ls)
      {
      // Delegates to Compare with this as the left side, so the IComparable and IComparer orders
      // match.
      return (Compare(this, ls));
      }
    //ModelDepreciationMethodsStruc
    public int Compare(ModelDepreciationMethodsStruc ls, ModelDepreciationMethodsStruc rs)
      {
      // The true argument makes the comparison ignore case, so "Straight" and "straight" compare
      // as 0. Equals still treats them as different, because != on strings is ordinal.
      return (String.Compare(ls.Label, rs.Label, true));
      }

    //-(S)-(P)-------------------------- ShallowClone -----------------
    public ModelDepreciationMethodsStruc ShallowClone()
      {
      // MemberwiseClone copies the id, the label reference and the status. The label is an
      // immutable string, so setting any property on the clone leaves the original as it was.
      return ((ModelDepreciationMethodsStruc)this.MemberwiseClone());
      }
    #endregion ModelDepreciationMethodsStruc
    }

  #endregion ModelDepreciationMethodsStruc Class
  //---------------------------- End of ModelDepreciationMethodsStruc -------------------------
  }
