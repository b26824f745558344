/*
 * Holds one column record of a list group, with a Dirty flag that the Label, TitleColumn,
 * SortColumn, FilterColumn and Description setters raise only when the new value differs from the
 * old one. C_ListColumnsClass fills these structs from the database, clears Dirty, and later
 * writes back only those still marked. CompareTo orders columns by trimmed label.
 */
using System;

namespace PRIVARA.PhdSql.CaseList {
  public class C_ListColumnsStruc : IComparable<C_ListColumnsStruc> {
    /// <summary>
    /// Set by the change-tracking setters, and cleared by the loader and by setColumns after a
    /// write.
    /// </summary>
    internal bool Dirty { get; set; }
    public int C_ListColumnsId { get; internal set; }
    public int C_ListColumnGroupsId { get; internal set; }
    internal int C_ListTablesId { get; set; }
    internal string ColumnType { get; set; }
    internal string SelectColumn { get; set; } //columnName used in queryt.
    internal int SelectColumnTableId { get; set; } //table for SelectColumn
    internal string SortColumnLabel { get; set; }
    internal int SortColumnTableId { get; set; }
    public FilterSourceEnum SourceId { get; internal set; }
    public FilterOperatorEnum OperatorId { get; internal set; }
    internal string label;
    internal bool titleColumn;
    internal bool sortColumn;
    internal bool filterColumn;
    private int idCodeId;
    public int DecimalPlaces { get; internal set; }
    public bool CanGroup { get; internal set; }
    private string description;
    private bool subTotalColumn;

    public string Label {
      get { return label; }
      set {
        if (label != value)
          Dirty = true;
        label = value;
      }
    }

    internal bool TitleColumn {
      get { return titleColumn; }
      set {
        if (titleColumn != value) {
          Dirty = true;
        }
        titleColumn = value;
      }
    }
    public bool SortColumn {
      get { return sortColumn; }
      internal set {
        if (sortColumn != value) {
          Dirty = true;
        }
        sortColumn = value;
      }
    }
    public bool FilterColumn {
      get { return filterColumn; }
      internal set {
        if (filterColumn != value) {
          Dirty = true;
        }
        filterColumn = value;
      }
    }

    /// <summary>
    /// Unlike the tracked properties, changing IdCodeId or SubTotalColumn does not set Dirty.
    /// </summary>
    internal int IdCodeId {
      get {
        return idCodeId;
      }
      set {
        idCodeId = value;
      }
    }

    public string Description {
      get { return description; }
      internal set {
        if (description != value)
          Dirty = true;
        description = value;
      }
    }

    public bool SubTotalColumn {
      get { return subTotalColumn; }
      set { subTotalColumn = value; }
    }

    /// <summary>
    /// Culture-sensitive comparison of trimmed labels, so "Name " and "Name" compare equal; a null
    /// Label on either side throws NullReferenceException.
    /// </summary>
    public int CompareTo(C_ListColumnsStruc struc) {
      return Label.Trim().CompareTo(struc.Label.Trim());
    }

  } //end C_ListColumnsStruc

  
}//end PRIVARA.PhdSql.CaseList
