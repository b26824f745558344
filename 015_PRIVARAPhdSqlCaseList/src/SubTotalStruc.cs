using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList
{
  /// <summary>
  /// A structure for keeping all of the information for each case list subtotal field.
  /// </summary>
  public class SubTotalStruc : IComparer<SubTotalStruc>, IComparable<SubTotalStruc>
  {
    private byte sequence;

    internal int ActualListTablesId;
    internal string ActualColumnType;
    internal string ActualSelectColumn;
    internal string ActualSortColumn;
    internal string JoinClasue;
    internal string SelectTableAlias;
    internal string SortTableAlias;
    internal string ColumnLabel;
    internal int IdCodeId;
    internal CaseListSpecial SpecialCase;

    //PK of actual Database columns
    public int C_ListSubTotalId { get; set; }
    //FK referring to the actual column to sort.
    public int C_ListSortFieldsId { get; set; }
    public byte Sequence
    {
      get { return sequence; }
      // Marks the record as updated only when the value actually changes. Setting the same value
      // leaves the status alone.
      set
      {
        if (sequence != value)
          this.Status = RecordStatus.Change;
        sequence = value;
      }
    }

    public string Label { get; set; }

    public int C_ListColumnsId { get; set; }

    #region current user

    PRIVARA.Common.CurrentUserClass currentUser = CurrentUserClass.Instance;

    #endregion current user

    #region status property and logic

    private RecordStatus status;

    /// <summary>
    /// Once the status is New, this setter never changes it again. Only forceStatus can move a New
    /// record to another state.
    /// </summary>
    public RecordStatus Status
    {
      get { return status; }
      set { if ((this.status != value) && (this.status != RecordStatus.Insert)) this.status = value; }
    }
    #endregion status property and logic

    /// <summary>
    /// Clears all internal members.
    /// </summary>
    public void Clear()
    {
      this.C_ListSubTotalId = -1;
      this.C_ListSortFieldsId = -1;
      this.C_ListSubTotalId = -1;
      // Writes the field directly, so clearing does not mark the record as updated through the
      // Sequence setter.
      this.sequence = 0;
      Label = String.Empty;
      // Goes through the Status setter, so a record whose status is New stays New after Clear.
      this.Status = RecordStatus.Clean;
    }


    /// <summary>
    /// Forces the passed stats on to the structure. 
    /// </summary>
    /// <param name="newStat">New stat to set the object too</param>
    /// <dev>
    /// Allows the developer to set the status to whatever is passed.
    /// </dev>
    internal void forceStatus(RecordStatus newStat)
    {
      this.status = newStat;
    }

    /// <summary>
    /// Compares this structure to another by sort field, then by sequence.
    /// </summary>
    /// <param name="struc">The structure to compare to.</param>
    /// <returns>The comparison result.</returns>
    public int CompareTo(SubTotalStruc struc)
    {
      int retVal = C_ListSortFieldsId.CompareTo(struc.C_ListSortFieldsId);
      if (retVal == 0)
        retVal = sequence.CompareTo(struc.sequence);

      return retVal;
    }

    /// <summary>
    /// Compares two structures by sort field, then by sequence.
    /// </summary>
    /// <param name="ls">The left structure.</param>
    /// <param name="rs">The right structure.</param>
    /// <returns>The comparison result.</returns>
    public int Compare(SubTotalStruc ls, SubTotalStruc rs)
    {
      int retVal = ls.C_ListSortFieldsId.CompareTo(rs.C_ListSortFieldsId);
      if (retVal == 0)
        retVal = ls.sequence.CompareTo(rs.sequence);

      return retVal;
    }
  }//eo class 
}//eo namespace
