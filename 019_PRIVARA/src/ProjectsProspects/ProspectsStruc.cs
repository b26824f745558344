/*
 * Holds one project row and defines its equality and ordering. Equality covers only ProjectId,
 * Label (case-sensitive) and StartDate, ignoring ScenarioLabel, Note and Status. Compare orders by
 * Label ignoring case, so two items can compare as 0 yet not be equal.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.ProjectsProspects
{
  public class ProspectsStruc : IEquatable<ProspectsStruc>, IComparer<ProspectsStruc>, IComparable<ProspectsStruc>
  {
    public int ProjectId { get; set; }
    public string Label { get; set; }
    public string ScenarioLabel { get; set; }
    public DateTime StartDate { get; set; }
    public string Note { get; set; }
    public RecordStatus Status { get; set; }


    public void Clear()
    {
      // A new or cleared item has ProjectId -1, empty strings, the current time as StartDate and
      // Status Clean.
      this.ProjectId = -1;
      this.Label = string.Empty;
      this.ScenarioLabel = string.Empty;
      this.StartDate = DateTime.Now;
      this.Note = string.Empty;
      this.Status = RecordStatus.Clean;
    }



    public override bool Equals(object struc)
    {
      // Through the cast, a null argument returns false and any argument that is not a
      // ProspectsStruc throws InvalidCastException.
      return this.Equals((ProspectsStruc)struc);
    }


    public static bool operator ==(ProspectsStruc leftSide, ProspectsStruc rightSide)
    {
      if (Object.ReferenceEquals(leftSide, rightSide))
      {
        return true;
      }

      if (((object)leftSide == null) || ((object)rightSide == null))
      {
        return false;
      }

      return leftSide.Equals(rightSide);
    }


    public static bool operator !=(ProspectsStruc leftSide, ProspectsStruc rightSide)
    {
      return !(leftSide == rightSide);
    }


    public ProspectsStruc()
      : base()
    {
      this.Clear();
    }


    public override string ToString()
    {
      return "";
    }


    public override int GetHashCode()
    {
      // The hash uses the same fields as Equals, so instances that compare equal hash alike.
      unchecked
      {
        int hash = 17;
        hash = (hash * 31) + this.ProjectId.GetHashCode();
        hash = (hash * 31) + (this.Label == null ? 0 : this.Label.GetHashCode());
        hash = (hash * 31) + this.StartDate.GetHashCode();
        return hash;
      }
    }


    public bool Equals(ProspectsStruc struc)
    {
      bool result = true;													          // assume result

      if ((object)struc == null)
      {
        return false;
      }

      if (this.ProjectId != struc.ProjectId)
      {
        return false;
      }


      if (this.Label != struc.Label)
      {
        return false;
      }


      if(this.StartDate != struc.StartDate)
      {
        return false;
      }


      return result;
    }



    public int CompareTo(ProspectsStruc ls)
    {
      return this.Compare(this, ls);
    }



    public int Compare(ProspectsStruc ls, ProspectsStruc rs)
    {
      // Compares labels case-insensitively; a null Label sorts before any string.
      return string.Compare(ls.Label, rs.Label, true);
    }
  }
}
