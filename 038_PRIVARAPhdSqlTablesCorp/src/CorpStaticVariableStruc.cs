/*
 * Holds one static variable row and defines how records match and sort. Equals, GetHashCode and
 * the == operators compare id, label, type and cash formula flag, while CompareTo and Compare
 * order by label alone, which the cached list relies on for sorting and binary search. The label
 * is kept with underscores in place of spaces and shown with spaces, and the TypeOf and
 * ModelDeckId setters keep type and deck consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables.Corp
  {
  public class CorpStaticVariableStruc : IEquatable<CorpStaticVariableStruc>, IComparer<CorpStaticVariableStruc>, IComparable<CorpStaticVariableStruc>, ICorpStaticVariable
    {
    internal string label;
    private StaticVarTypeEnum typeOf;
    private int modelDeckId;

    public CorpStaticVariableStruc ShallowClone()
      {
      return (CorpStaticVariableStruc)this.MemberwiseClone();
      }

    public override string ToString()
      {
      return "";
      }

    public override int GetHashCode()
      {
      unchecked
        {
        // Combines the same four fields that Equals compares, so equal records hash alike.
        int hash = CorpStaticVariableId;
        hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
        hash = hash * 31 + TypeOf.GetHashCode();
        hash = hash * 31 + IsCashFormula.GetHashCode();
        return hash;
        }
      }

    public bool Equals(CorpStaticVariableStruc struc)
      {
      bool retValue = true;

      if (CorpStaticVariableId != struc.CorpStaticVariableId) { return false; }
      if (Label != struc.Label) { return false; }
      if (TypeOf != struc.TypeOf) { return false; }
      if (IsCashFormula != struc.IsCashFormula) { return false; }
      return retValue;
      }

    public int CompareTo(CorpStaticVariableStruc ls)
      {
      // Ordering ignores id and type, so two records with the same label compare as 0 and
      // BinarySearch may find either of them.
      return String.Compare(this.Label, ls.Label);
      }

    public int Compare(CorpStaticVariableStruc ls, CorpStaticVariableStruc rs)
      {
      return String.Compare(ls.Label, rs.Label);
      }

    public int CorpStaticVariableId { get; set; }

    // This can only be set from XToken, not the read routine.
    public bool IsCaseOverride { get; set; }
    public bool CanOverride { get; set; }

    public string Label
      {
      // A stored 'Net_Cash' is returned as 'Net Cash' and the setter does the reverse, so a label
      // entered with an underscore comes back with a space.
      get { return label.Replace('_', ' '); }
      set { label = value.Replace(' ', '_'); }   
      }

    public string xmal { get; set; }

    public StaticVarTypeEnum TypeOf
      {
      get { return typeOf; }
      set
        {
        // Every type other than Model resets ModelDeckId to -1, so TypeOf must be set before
        // ModelDeckId when both are assigned.
        if (value != StaticVarTypeEnum.Model)
          {
          modelDeckId = -1;
          }

        typeOf = value;
        }
      }

    public bool IsCashFormula { get; set; }

    /// <summary>
    /// Set only inside this assembly, by the read that flags ids found in the in-use result set.
    /// </summary>
    public bool InUse { get; internal set; }

    public int ModelDeckId
      {
      get { return modelDeckId; }
      set
        {
        // Any positive deck id forces the type to Model. Zero or a negative value leaves the
        // type unchanged.
        if (value > 0)
          {
          TypeOf = StaticVarTypeEnum.Model;
          }

        modelDeckId = value;
        }
      }

    public RecordStatus Status { get; set; }

    public CorpStaticVariableStruc()
      {
      Clear();
      }

    public void Clear()
      {
      CorpStaticVariableId = -1;
      // Setting TypeOf to None also resets ModelDeckId to -1; CanOverride, IsCaseOverride and
      // InUse are not reset here.
      TypeOf = StaticVarTypeEnum.None;
      Label = string.Empty;
      IsCashFormula = false;
      xmal = string.Empty;
      Status = RecordStatus.Clean;
      }

    public override bool Equals(object struc)
      {
      return Equals((CorpStaticVariableStruc)struc);
      }

    public static bool operator ==(CorpStaticVariableStruc leftSide, CorpStaticVariableStruc rightSide)
      {
      if (Object.ReferenceEquals(leftSide, rightSide))
        {
        return true;
        }

      // Casting to object keeps the null check from calling this operator again.
      if ((object)leftSide == null || (object)rightSide == null)
        {
        return false;
        }

      return leftSide.Equals(rightSide);
      }
    public static bool operator !=(CorpStaticVariableStruc leftSide, CorpStaticVariableStruc rightSide)
      {
      return !(leftSide == rightSide);
      }
    }
  }
