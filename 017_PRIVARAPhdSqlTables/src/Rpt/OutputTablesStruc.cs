/*
 * Holds one output table definition and its columns, as loaded and saved by OutputTablesClass.
 * ReadRows builds one OutputTablesStruc per table id and appends OutputColsStruc rows to its
 * Columns list. Each Status field tells setAll, setById and SetColumns whether to insert, update,
 * delete or leave a record. Tables order by label, ignoring case, which getByLabel relies on when
 * it binary-searches the work list; columns order by their id.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  /// <summary>
  /// One column of an output table. OutputTablesId links it to its parent, and SetColumns fills it
  /// with the new table id when the parent is inserted.
  /// </summary>
  public class OutputColsStruc : IEquatable<OutputColsStruc>, IComparer<OutputColsStruc>, IComparable<OutputColsStruc>
  {
    #region Properties
    public int OutputColsId { get; set; }

    public string StreamLabel { get; set; }

    public string ProductLabel { get; set; }

    public int ColumnOrder { get; set; }

    public string Label { get; set; }

    public int InterestType { get; set; }

    public int OutputTablesId { get; set; }

    public ProtectionLevels Protection { get; set; }

    public bool ProtectionBool { get; set; }
    
    public bool RunningTotal { get; set; }

    public RecordStatus Status { get; set; } 
    #endregion Properties

    public void Clear()
    {
      // A negative id marks a column with no database row yet; ReadRows only adds read columns
      // whose id is above zero.
      OutputColsId = -1; //Arbitrary until the device is selected
      StreamLabel = string.Empty;
      ProductLabel = string.Empty;
      ColumnOrder = 0;
      Label = string.Empty;
      InterestType = 0;
      OutputTablesId = 0;
      Protection = ProtectionLevels.All;
      Status = RecordStatus.Clean;
    }//termination of clear

    /// <summary>
    /// Returns false at the first differing field. Protection, ProtectionBool, RunningTotal and
    /// Status are not compared, so two columns that differ only in those count as equal.
    /// </summary>
    public bool Equals(OutputColsStruc struc)
    {
      //Assumes worse, hopes for best
      bool result = true;

      if (OutputColsId != struc.OutputColsId) { return false; }
      if (StreamLabel != struc.StreamLabel) { return false; }
      if (ProductLabel != struc.ProductLabel) { return false; }
      if (ColumnOrder != struc.ColumnOrder) { return false; }
      if (Label != struc.Label) { return false; }
      if (InterestType != struc.InterestType) { return false; }
      if (OutputTablesId != struc.OutputTablesId) { return false; }

      return result;
    }//termination of Equals

    public override bool Equals(object struc)
    {
      return Equals((OutputColsStruc)struc);
    }//termination of Equals

    public static bool operator ==(OutputColsStruc leftSide, OutputColsStruc rightSide)
    {
      if (Object.ReferenceEquals(leftSide, rightSide)) { return true; }
      if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
      return leftSide.Equals(rightSide);
    }//termination of ==

    public static bool operator !=(OutputColsStruc leftSide, OutputColsStruc rightSide)
    {
      return !(leftSide == rightSide);
    }//termination of !=

    public override string ToString() { return ""; }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }//termination of GetHashCode

    #region interfaces for binarySearch
    public int CompareTo(OutputColsStruc ls)
    {
      return Compare(this, ls);
    } //termination of CompareTo

    /// <summary>
    /// Orders by OutputColsId alone, so two columns with the same id compare as 0 even when every
    /// other field differs.
    /// </summary>
    public int Compare(OutputColsStruc ls, OutputColsStruc rs)
    {
      int result = 0;

      if (result == 0)
      {
        result = ls.OutputColsId.CompareTo(rs.OutputColsId);
      }

      return result;
    }//termination of compare
    #endregion interfaces for binarysearch
  }//termination of class OutputColsStruc

  /// <summary>
  /// One output table. UserId and CanUpdate have internal setters, so only code in this assembly,
  /// such as fillWorkStruct and SetupUpdate, assigns them.
  /// </summary>
  public class OutputTablesStruc : IEquatable<OutputTablesStruc>, IComparer<OutputTablesStruc>, IComparable<OutputTablesStruc>
  {
    public phdBaseListCl<OutputColsStruc> Columns;

    #region Properties
    public int OutputTablesId { get; set; }

    public string Label { get; set; }

    public ProtectionLevels Protection { get; set; }

    /// <summary>
    /// SetupUpdate sets this to 0 when Protection is All and to the current user's id otherwise;
    /// ValidUpdate lets only that user edit a protected table.
    /// </summary>
    public int UserId { get; internal set; }

    public bool CanUpdate { get; internal set; }

    public int ReportNamesId { get; set; }

    public bool IsAssigned { get; set; }

    internal bool PrivaraShipped { get; set; }

    public bool IsRequired { get; set; }

    public RecordStatus Status { get; set; } 
    #endregion Properties

    /// <summary>
    /// Protection, UserId, CanUpdate and the other flags keep their values. getByLabel calls this
    /// on a miss, so the caller gets OutputTablesId 0 and an empty Label.
    /// </summary>
    public void Clear()
    {
      OutputTablesId = 0;
      Label = string.Empty;      
      if (Columns != null)
      {
        Columns.Clear();
      }
      else
      {
        Columns = new phdBaseListCl<OutputColsStruc>(); //else we have the memory in use
      }
      Status = RecordStatus.Clean;
    }//termination of clear

    public bool Equals(OutputTablesStruc struc)
    {
      //Assumes worse, hopes for best
      bool result = true;

      if (OutputTablesId != struc.OutputTablesId) { return false; }
      // Uses the == string operator, which is case-sensitive, so "Sales" and "SALES" are not Equal
      // even though Compare returns 0 for them.
      if (Label != struc.Label) { return false; }

      return result;
    }//termination of Equals

    public override bool Equals(object struc)
    {
      return Equals((OutputTablesStruc)struc);
    }//termination of Equals

    public static bool operator ==(OutputTablesStruc leftSide, OutputTablesStruc rightSide)
    {
      if (Object.ReferenceEquals(leftSide, rightSide)) { return true; }
      if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
      return leftSide.Equals(rightSide);
    }//termination of ==

    public static bool operator !=(OutputTablesStruc leftSide, OutputTablesStruc rightSide)
    {
      return !(leftSide == rightSide);
    }//termination of !=

    public override string ToString() { return ""; }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }//termination of GetHashCode

    #region interfaces for binarySearch
    public int CompareTo(OutputTablesStruc ls)
    {
      return Compare(this, ls);
    } //termination of CompareTo

    /// <summary>
    /// Case-insensitive, so getByLabel's BinarySearch for "sales" finds a row labelled "Sales". The
    /// search only works if the list is ordered by this comparison.
    /// </summary>
    public int Compare(OutputTablesStruc ls, OutputTablesStruc rs)
    {
      return String.Compare(ls.Label, rs.Label, true);
    }//termination of compare
    #endregion interfaces for binarysearch
  }//termination of class OutputTablesStruc
}
