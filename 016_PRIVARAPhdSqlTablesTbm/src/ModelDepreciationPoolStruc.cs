/*
 * Holds one depreciation-pool row: its id, the depreciation id it belongs to, a label, a
 * carry-forward flag, a cash-template id and a record status. ModelDepreciationPoolClass fills
 * these from the table, writes them back according to Status, and sorts and binary-searches its
 * list through the label-only Compare here. Equality, by contrast, checks every data field.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using Base = PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
  {
  //---------------------------->> ModelDepreciationPoolStruc <<--------------------------
  ////////////////////// ModelDepreciationPoolStruc Class ////////////////////////

  #region ModelDepreciationPoolStruc Class

  [Serializable]
  public class ModelDepreciationPoolStruc :
    IEquatable<ModelDepreciationPoolStruc>,
    IComparer<ModelDepreciationPoolStruc>,
    IComparable<ModelDepreciationPoolStruc>
    {
    #region Properties

    //PK
    public Int32 ModelDepreciationPoolId { get; set; }

    public Int32 ModelDepreciationId { get; set; }

    public String Label { get; set; }

    public Boolean AllowCarryForward { get; set; }

    public Int32 ModelCashTemplateId { get; set; }

    /// <summary>
    /// The pool class reads this to choose an insert, an update or a delete, and its upsert sets it
    /// back to Clean.
    /// </summary>
    public RecordStatus Status { get; set; }

    #endregion Properties
    //****************** ModelDepreciationPoolStruc *********************
    #region ModelDepreciationPoolStruc
    //-(O)-(P)---------------------------
    public void Clear()
      {
      // Resets every field to a fixed default: id -1, depreciation id 0, an empty label, false,
      // cash-template id -5 and Clean. getByLabel in the pool class returns a row in this state
      // when a label is not found.
      ModelDepreciationPoolId = -1;
      ModelDepreciationId = 0;
      Label = String.Empty;
      AllowCarryForward = false;
      ModelCashTemplateId = -5;
      Status = RecordStatus.Clean;
      }

    //-------------------------Equal Method----------------------------

    public override bool Equals(Object struc)
      {
      ///////////////////////////
      return Equals((ModelDepreciationPoolStruc)struc);
      }

    //-(O)------
    public static bool operator ==(ModelDepreciationPoolStruc leftSide,
                                   ModelDepreciationPoolStruc rightSide)
      {
      // The same reference, including two nulls, is equal. One null side gives false before the
      // typed Equals is called.
      if (object.ReferenceEquals(leftSide, rightSide)) return (true);
      if ((object)leftSide == null || (object)rightSide == null) return (false);
      return leftSide.Equals(rightSide);
      }

    //-(O)------
    public static bool operator !=(ModelDepreciationPoolStruc leftSide,
                                   ModelDepreciationPoolStruc rightSide)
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
      return (base.GetHashCode());
      }

    //-(O)---------------Tests if all fields are equal returns bool -------------------
    // ModelDepreciationPoolStruc
    public bool Equals(ModelDepreciationPoolStruc struc)
      {
      bool result = true;

      // A null argument gives false before any field is read.
      if ((Object)struc == null) return (false);
      // All five data fields must match. Status is not part of equality.
      if (ModelDepreciationPoolId != struc.ModelDepreciationPoolId) return (false);
      if (ModelDepreciationId != struc.ModelDepreciationId) return (false);
      if (Label != struc.Label) return (false);
      if (AllowCarryForward != struc.AllowCarryForward) return (false);
      if (ModelCashTemplateId != struc.ModelCashTemplateId) return (false);

      return (result);
      }

    //-------------------Comparison Methods ------------------
    //ModelDepreciationPoolStruc
    public int CompareTo(ModelDepreciationPoolStruc ls)
      {
      // Delegates to Compare with this as the left side, so both ordering forms agree.
      return (Compare(this, ls));
      }
    //ModelDepreciationPoolStruc
    public int Compare(ModelDepreciationPoolStruc ls, ModelDepreciationPoolStruc rs)
      {
      // Only Label decides the order, which lets getByLabel search with a probe that has nothing
      // but a label set. Two rows with one label compare as 0 even when their ids differ.
      return (ls.Label.CompareTo(rs.Label));
      }
    #endregion ModelDepreciationPoolStruc
    }

  #endregion ModelDepreciationPoolStruc Class
  //---------------------------- End of ModelDepreciationPoolStruc -------------------------
  }
