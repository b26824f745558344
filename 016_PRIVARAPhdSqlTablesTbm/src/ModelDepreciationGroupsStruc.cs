/*
 * Holds one depreciation-group row as an id, a label and a record status, and defines how two rows
 * are reset, matched and ordered. Writes to Status go through SetStatus in the RecordStatusClass
 * base, and the getter reads the base's status field. Equality compares id and label. Ordering
 * compares the label alone, so sorted lists and binary searches of these rows key on the label.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using Base = PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
  {
  //---------------------------->> ModelDepreciationGroupsStruc <<--------------------------
  ////////////////////// ModelDepreciationGroupsStruc Class ////////////////////////

  #region ModelDepreciationGroupsStruc Class

  [Serializable]
  public class ModelDepreciationGroupsStruc :
    RecordStatusClass<ModelDepreciationGroupsStruc>,
    IEquatable<ModelDepreciationGroupsStruc>,
    IComparer<ModelDepreciationGroupsStruc>,
    IComparable<ModelDepreciationGroupsStruc>
    {
    #region Properties

    public Int32 ModelDepreciationGroupsId { get; set; }

    public String Label { get; set; }
    #region Status
    public RecordStatus Status
      {
      get { return (status); }
      set { SetStatus(this, value); }
      }
    #endregion Status
    #endregion Properties
    //************************* ModelDepreciationGroupsStruc ******************************
    #region ModelDepreciationGroupsStruc Class
    //##################################################################################
    //############################## Clear ###########################################################
    public void Clear()
      {
      // Resets every field. Status is assigned through its property rather than the field, so
      // SetStatus in the base class also runs for this reset.
      ModelDepreciationGroupsId = -1;
      Label = String.Empty;
      Status = RecordStatus.Clean;
      }

    //-------------------------Equal Method----------------------------
    /// <summary>
    /// Compares PKs only returns true or false.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override bool Equals(Object struc)
      {
      // Casts the object and hands it to the typed Equals below, so this comparison also covers
      // only the id and the label.
      return Equals((ModelDepreciationGroupsStruc)struc);
      }


    //-(O)------
    public static bool operator ==(ModelDepreciationGroupsStruc leftSide,
                                   ModelDepreciationGroupsStruc rightSide)
      {
      // The same reference, including two nulls, is equal. After that, one null side gives false,
      // so the typed Equals is only reached with two real instances.
      if (object.ReferenceEquals(leftSide, rightSide)) return (true);
      if ((object)leftSide == null || (object)rightSide == null) return (false);
      return leftSide.Equals(rightSide);
      }

    //-(O)------
    public static bool operator !=(ModelDepreciationGroupsStruc leftSide,
                                   ModelDepreciationGroupsStruc rightSide)
      {
      return (!(leftSide == rightSide));
      }
    //--------------------------ToString Override ------------------------------
    public override String ToString()
      {
      return (String.Empty);
      }
    //--------------------------GetHashCode Method Compair all.------------------------------
    public override int GetHashCode()
      {
      return (base.GetHashCode());
      }
    //-(O)---------------Tests if all fields are equal returns bool -------------------
    public bool Equals(ModelDepreciationGroupsStruc struc)
      {
      bool result = true;
  
      // Status is not compared, so two rows that differ only in their status still count as equal.
      if (ModelDepreciationGroupsId != struc.ModelDepreciationGroupsId) return (false);
      if (Label != struc.Label) return (false);
      return (result);
      }

    //--------------------Comparison Methods--------------------

    public int CompareTo(ModelDepreciationGroupsStruc ls)
      {
      // Delegates to Compare with this as the left side, so CompareTo and the IComparer form give
      // the same order.
      return (Compare(this, ls));
      }
    public int Compare(ModelDepreciationGroupsStruc ls, ModelDepreciationGroupsStruc rs)
      {
      // Orders by Label with the culture-sensitive String.CompareTo, so "Alpha" sorts before
      // "Beta" whatever the ids. Two rows with one label compare as 0 even when Equals says they
      // differ.
      return (ls.Label.CompareTo(rs.Label));
      }
    #endregion ModelDepreciationGroupsStruc_Class
    }

  #endregion ModelDepreciationGroupsStruc Class
  //---------------------------- End of ModelDepreciationGroupsStruc -------------------------
  }
