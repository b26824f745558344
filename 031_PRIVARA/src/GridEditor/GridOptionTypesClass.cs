/*
 * Loads grid option types from GlbEdit.GridOptionTypes, together with their sub-options, and
 * writes back label and description changes. A shared instance and instances made for a given DAL
 * label both read the same way. PrepRead sets the command on PhdAdoClass, then ReadRows folds the
 * one-row-per-sub-option result into one GridOptionTypesStruc per OptionId, each holding its own
 * sub-option list. Writes go through SetRow, which passes only changed records to the upsert
 * statement built at construction. Reads and writes lock a per-instance object, and each read
 * stores column positions in static fields of GridOptionTypesConst.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;

namespace PRIVARA.GridEditor {
  public class GridOptionTypesClass : phdSqlBaseTable<GridOptionTypesStruc> {
    //..All of the Singleton code
    private static readonly GridOptionTypesClass instance = new GridOptionTypesClass();
    private object lockObj = null;

    public static GridOptionTypesClass GridOptionTypesClassInstance {
      get {
        return instance;
      }
    }

    /// <summary>
    /// Each call builds a separate object with its own lock and work list, bound to the given DAL
    /// label instead of the default one.
    /// </summary>
    public static GridOptionTypesClass GridOptionTypesClassNewInstance(string dalLabel) {
      return new GridOptionTypesClass(dalLabel);
    }

    public SequenceGenerator seqGenerator;

    /// <summary>
    /// The left join yields one row per sub-option. Because of the isnull defaults, an option with
    /// no sub-options still gets one row, with SubOptionId 0 and empty sub strings. ShowIdCodes is
    /// computed in SQL: false for OptionId 3 and true for every other id. The filtered PrepRead
    /// overloads trim the trailing "; " before they append their condition.
    /// </summary>
    private string DefaultSelect = "select got.OptionId, got.Label, got.QueryId, got.Description [Description], " +
               "isnull(gsot.SubOptionId, 0) [SubOptionId],  isnull(gsot.Label, '') [SubLabel], isnull(gsot.Description, '') [SubDescription]," +
			   "CASE WHEN got.OptionId = 3 THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END ShowIdCodes\r\n" +
        "from GlbEdit.GridOptionTypes got \r\n" +
        "left outer join GlbEdit.GridSubOptionTypes gsot on \r\n" +
        "  gsot.OptionId = got.OptionId\r\n" +
        "where got.description is not null; ";


    internal GridOptionTypesClass()
      : base() {
      setupSqlStatements();
      // lockObj is assigned only after setupSqlStatements has run, so nothing called during setup
      // may lock on it.
      lockObj = new object();
    }

    internal GridOptionTypesClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    //..IPhdSql interface
    public override phdBaseListCl<GridOptionTypesStruc> getAll() {
      // C# locks are re-entrant for the same thread, so the nested lock inside doTheRead does not
      // block here.
      lock (lockObj) {
        PrepRead();
        doTheRead();
      }

      // Returns the instance's own list, which the next read clears and refills.
      return workList;
    }

    public override phdBaseListCl<GridOptionTypesStruc> getByPk(GridOptionTypesStruc struc) {
      // No PrepRead is called here, so this runs whatever command and parameters the last PrepRead
      // left on PhdAdoClass, and the struc argument is not used.
      doTheRead();
      return workList;
    }

    public override phdBaseListCl<GridOptionTypesStruc> getByLabel(GridOptionTypesStruc struc) {
      return getByLabel(struc.Label);
    }

    public virtual phdBaseListCl<GridOptionTypesStruc> getByLabel(string inLabel) {
      bool connOpened = false;
      lock (lockObj) {
        // The label is sent as a parameter, so its text is never spliced into the SQL.
        PrepRead(inLabel);
        WorkList.Clear();
        try {
          // The value OpenConn returns is handed back to CloseConn in the finally block, which
          // runs whether the read succeeds or throws.
          connOpened = OpenConn(false);
          ReadRows();
        } catch (Exception ex) {
          throw new Exception("Unable to read the GlbEdit.GridOptionTypes table.", ex);
        } finally {
          CloseConn(connOpened, false);
        }
      }

      /*
       * return the read list
       */
      return WorkList;
    }

    //..Execute these methods from within a transaction!

    public override void setAll() {
      GridOptionTypesStruc struc = new GridOptionTypesStruc();
      bool connObened = false;
      lock (lockObj) {
        try {
          connObened = OpenConn(true);
          // Each record goes to SetRow. An Insert or Delete status throws and ends the loop,
          // leaving the records before it already written.
          for (int idx = 0; idx < workList.Count; idx++) {
            struc = workList[idx];
            SetRow(ref struc);
          }
          return;
        } catch (Exception sqlex) {
          // The flag is set on the shared PhdAdoClass before rethrowing. The new exception carries
          // only the text from ExceptionInfo, not the original exception as its inner exception.
          PhdAdoClass.TransactionError = true;
          throw new Exception(sqlex.ExceptionInfo(true));
        } finally {
          CloseConn(connObened, true);
        }
      }
    }

    //..External Calls
    public GridOptionTypesStruc setById(GridOptionTypesStruc struc) {
      bool connObened = false;
      lock (lockObj) {
        try {
          connObened = OpenConn(true);
          // Returns the same struc: Clean after a Change has been upserted, or untouched if it was
          // already Clean.
          SetRow(ref struc);
          return struc;
        } catch (Exception sqlex) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(sqlex.ExceptionInfo(true));
        } finally {
          CloseConn(connObened, true);
        }
      }
    }

    //..Internal SQL
    private void SetRow(ref GridOptionTypesStruc struc) {
      // Clean and any status not listed do nothing; only Change reaches the database.
      switch (struc.Status) {
        case RecordStatus.Clean:
        default:
          break;

        case RecordStatus.Insert:
          throw new Exception("Inserts are not allowed on the Block Edit Options.");

        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;

        case RecordStatus.Delete:
          throw new Exception("Deletes are not allowed on the Block Edit Options.");
      }
    }

    //..This is here to delete a GridOptionTypes struc.
    private void deleteByPk(GridOptionTypesStruc struc) {
      // Runs just the delete keyed on OptionId; it neither opens nor closes a connection itself.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inOptionId", (int)struc.OptionId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from GlbEdit.GridOptionTypes where (OptionId = @inOptionId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception sqlex) {
        throw new Exception(sqlex.ExceptionInfo(true));
      }
    }

    private void SetupUpdate(GridOptionTypesStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      // OptionId is cast to int because the property is the GridOptions enum.
      phdAdo.AddInputParameter("inOptionId", (int)struc.OptionId);
      phdAdo.AddInputParameter("inLabel", struc.Label);
      phdAdo.AddInputParameter("inDescription", struc.Description);
      // outAutoId must be the last parameter added, because UpsertTable locates it by the last
      // parameter index.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    //..Write the data
    private int UpsertTable(ref GridOptionTypesStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);

      // The output index is Count - 1. With the four parameters from SetupUpdate that is 3, the
      // outAutoId slot. The statement run is the one BuildUpsertStatment produced in
      // setupSqlStatements.
      int autoId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      // Marking the record Clean means a later setAll over the same list skips it.
      struc.Status = RecordStatus.Clean;
      return autoId;
    }
    /*----------------------------------------------------------*/

    //..Read the table
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = DefaultSelect;
    }

    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inLabel", inLabel);

      PhdAdoClass.CmdType = CommandType.Text;
      // TrimEnd strips the trailing "; " so the condition joins the where clause, giving "...
      // where got.description is not null and (got.Label = @inLabel);".
      PhdAdoClass.CmdText = DefaultSelect.TrimEnd(' ', ';') + " and (got.Label = @inLabel);";
    }

    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inId", inId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = DefaultSelect.TrimEnd(' ', ';') + " and (got.OptionId = @inId);";
    }

    //..Execute a read
    private void ReadRows() {
      // Starting at 0 means the first row with a nonzero OptionId starts a new entry.
      int currPk = 0;

      PhdAdoClass.ExecuteReader();
      // Ordinals must be looked up after ExecuteReader opens the result and before any GetInt32 or
      // GetString call below uses them.
      PrimeOrdinals();
      for (bool moreData = PhdAdoClass.Read();
           moreData == true;
           moreData = PhdAdoClass.Read()) {
        int optionId = PhdAdoClass.GetInt32(GridOptionTypesConst.OptionIdPos);
        // A new entry starts only when OptionId differs from the previous row's, so rows for one
        // option must arrive next to each other. An id that returns after a different one starts a
        // second entry.
        if (optionId != currPk) {
          fillWorkStruct();
          workList.AddFromRead(goWorkStruct);
          currPk = optionId;
        }
        GridSubOptionTypesStruc subOpt = fillSubWorkStruct();
        // SubOptionId 0 is what isnull yields for an option without sub-options, so nothing is
        // added for it. Any other sub-option goes to the entry started most recently.
        if (subOpt.SubOptionId > 0) {
          goWorkStruct.SubOptionsList.AddFromRead(subOpt);
        }
      }
    }

    /// <summary>
    /// Carries the entry being filled across loop iterations, so later sub-option rows are appended
    /// to it.
    /// </summary>
    private GridOptionTypesStruc goWorkStruct;

    protected override void fillWorkStruct() {
      // A new object each time, so entries already in workList keep their own data and sub-option
      // list.
      goWorkStruct = new GridOptionTypesStruc();
      goWorkStruct.OptionId = (GridOptions)PhdAdoClass.GetInt32(GridOptionTypesConst.OptionIdPos);
      goWorkStruct.Label = PhdAdoClass.GetString(GridOptionTypesConst.LabelPos).Trim();
      goWorkStruct.QueryId = PhdAdoClass.GetInt32(GridOptionTypesConst.QueryIdPos);
      goWorkStruct.Description = PhdAdoClass.GetString(GridOptionTypesConst.DescriptionPos).Trim();
	    goWorkStruct.ShowIdCodes = PhdAdoClass.GetBoolean(GridOptionTypesConst.ShowIdCodesPos);

      goWorkStruct.SubOptionsList = new phdBaseListCl<GridSubOptionTypesStruc>();
    }

    /// <summary>
    /// Builds a sub-option from the current row's Sub columns only; its OptionId and Status are not
    /// set here.
    /// </summary>
    protected GridSubOptionTypesStruc fillSubWorkStruct() {
      return new GridSubOptionTypesStruc() {
        SubOptionId = (SubGridOptions)PhdAdoClass.GetInt32(GridOptionTypesConst.SubOptionIdPos),
        Label = PhdAdoClass.GetString(GridOptionTypesConst.SubLabelPos).Trim(),
        Description = PhdAdoClass.GetString(GridOptionTypesConst.SubDescriptionPos).Trim()
      };
    }
    
    private void PrimeOrdinals() {
      // These positions live in static fields, so all instances share them and each read
      // overwrites them before use.
      GridOptionTypesConst.OptionIdPos = PhdAdoClass.GetOrdinal("OptionId");
      GridOptionTypesConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      GridOptionTypesConst.QueryIdPos = PhdAdoClass.GetOrdinal("QueryId");
      GridOptionTypesConst.DescriptionPos = PhdAdoClass.GetOrdinal("Description");
      GridOptionTypesConst.SubOptionIdPos = PhdAdoClass.GetOrdinal("SubOptionId");
      GridOptionTypesConst.SubLabelPos = PhdAdoClass.GetOrdinal("SubLabel");
      GridOptionTypesConst.SubDescriptionPos = PhdAdoClass.GetOrdinal("SubDescription");
	    GridOptionTypesConst.ShowIdCodesPos = PhdAdoClass.GetOrdinal("ShowIdCodes");
    }

    /*
     * This is the singleton worker method.
     * 
     * Any updates to the singleton list MUST lock the list.
     */
    private void doTheRead() {
      bool connOpened = false;
      lock (lockObj) {
        // The list is cleared before the read starts, so a failed read leaves it empty or only
        // partly filled.
        WorkList.Clear();
        try {
          connOpened = OpenConn(false);
          ReadRows();
        } catch (Exception ex) {
          throw new Exception("Unable to read the GridOptionTypes table.", ex);
        } finally {
          CloseConn(connOpened, false);
        }
      }
    }
    
    private void setupSqlStatements() {

      // TableName has to be set first because BuildUpsertStatment is given it for the upsert that
      // UpsertTable later runs.
      TableName = "GridOptionTypes";
      /*
       * Build those SQL strings...
       */
      try {
        PhdSqlCode.BuildUpsertStatment(TableName, "GlbEdit", "got");
      } catch (Exception sqlex) {
        throw new Exception(sqlex.ExceptionInfo(true));
      }

      // Describes a DataTable with OptionId, Label, Description and RowAction, matching the fields
      // SetupUpdate sends.
      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    //..Some event handlers
    protected override void ListAddEventHandler(Object sender, GridOptionTypesStruc data) {
      // Raises the Added event with the record and the list name, then marks the list dirty.
      PhdDbEventArgs<GridOptionTypesStruc> eventArgs = new
          PhdDbEventArgs<GridOptionTypesStruc>(data, "GridOptionTypesList");
      evMgr.Fire(GridOptionTypesEvEnum.GridOptionTypesListAdded, this, eventArgs);
      //..Update the CrudDataChangedEvent variables
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(Object sender, GridOptionTypesStruc data) {
      PhdDbEventArgs<GridOptionTypesStruc> eventArgs = new
          PhdDbEventArgs<GridOptionTypesStruc>(data, "GridOptionTypesList");
      evMgr.Fire(GridOptionTypesEvEnum.GridOptionTypesListChanged, this, eventArgs);

      // A record whose status is Delete is also kept in the list's deleted set, besides raising
      // the Changed event.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      //..Update the CrudDataChangedEvent variables
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(Object sender, GridOptionTypesStruc data) {
      PhdDbEventArgs<GridOptionTypesStruc> eventArgs = new
          PhdDbEventArgs<GridOptionTypesStruc>(data, "GridOptionTypesList");
      evMgr.Fire(GridOptionTypesEvEnum.GridOptionTypesListDeleted, this, eventArgs);
      //..Update the CrudDataChangedEvent variables
      workList.ListDirty = true;
    }

    protected void buildTableSchema() {

      createDataTable("GridOptionTypes");

      buildTableSchema("OptionId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
      buildTableSchema("RowAction", "int");
    }
  }

  /// <summary>
  /// Equality compares only OptionId, Label and Description. Entries differing just in QueryId,
  /// ShowIdCodes, sub-options or Status therefore compare equal. Sorting uses OptionId alone.
  /// </summary>
  public class GridOptionTypesStruc : IEquatable<GridOptionTypesStruc>, IComparer<GridOptionTypesStruc>, IComparable<GridOptionTypesStruc> {
    public GridOptions OptionId { get; set; }
    public string Label { get; set; }
    public string Description { get; set; }
	  public bool ShowIdCodes { get; set; }
    public int QueryId { get; set; }
    public phdBaseListCl<GridSubOptionTypesStruc> SubOptionsList { get; internal set; }
    //..Metadata
    public RecordStatus Status { get; set; }

    public void Clear() {
      // Resets id, text, sub-options and status but leaves ShowIdCodes and QueryId as they were.
      // An existing sub-option list is emptied rather than replaced.
      OptionId = GridOptions.None;
      Label = string.Empty;
      Description = string.Empty;
      if (SubOptionsList == null) {
        SubOptionsList = new phdBaseListCl<GridSubOptionTypesStruc>();
      } else {
        SubOptionsList.Clear();
      }

      Status = RecordStatus.Clean;
    }//..End Clear

    //..Comparer for Sort
    public override bool Equals(object struc) {
      return Equals((GridOptionTypesStruc)struc);
    }

    public static bool operator ==(GridOptionTypesStruc leftSide, GridOptionTypesStruc rightSide) {
      //..will work for Null == Null
      if (Object.ReferenceEquals(leftSide, rightSide) == true) {
        return true;
      }
      // Reached with a null only when exactly one side is null, since two nulls already matched
      // the reference check.
      if (leftSide is null || rightSide is null) {
        return false;
      }

      return leftSide.Equals(rightSide);
    }
    //..IsNot Operator
    public static bool operator !=(GridOptionTypesStruc leftSide, GridOptionTypesStruc rightSide) {
      return !(leftSide == rightSide);
    }

    public override string ToString() {
      return "";
    }
    //..So the compiler is happy
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public bool Equals(GridOptionTypesStruc struc) {
      bool structsAreEqual = true;
      //..The actual Equals compare
      if (OptionId != struc.OptionId) { return false; }
      if (Label != struc.Label) { return false; }
      if (Description != struc.Description) { return false; }	  
      return structsAreEqual;
    }

    public int CompareTo(GridOptionTypesStruc ls) {
      return Compare(this, ls);
    }

    public int Compare(GridOptionTypesStruc ls, GridOptionTypesStruc rs) {
        // Compares the GridOptions enum values, which order by their underlying numbers.
        return ls.OptionId.CompareTo(rs.OptionId);
    }
  }

  /// <summary>
  /// Equality covers SubOptionId, OptionId, Label and Description. Sorting compares OptionId, the
  /// owning option's id, not SubOptionId.
  /// </summary>
  public class GridSubOptionTypesStruc : IEquatable<GridSubOptionTypesStruc>, IComparer<GridSubOptionTypesStruc>, IComparable<GridSubOptionTypesStruc> {
    public SubGridOptions SubOptionId { get; set; }
    public int OptionId { get; set; }
    public string Label { get; set; }
    public string Description { get; set; }
    public RecordStatus Status { get; set; }

    public void Clear() {
      // SubOptionId 0 is the same value ReadRows treats as no sub-option.
      SubOptionId = 0;
      OptionId = -1;
      Label = string.Empty;
      Description = string.Empty;
      Status = RecordStatus.Clean;
    }

    //..Comparer for Sort
    public override bool Equals(object struc) {
      return Equals((GridSubOptionTypesStruc)struc);
    }

    public static bool operator ==(GridSubOptionTypesStruc leftSide, GridSubOptionTypesStruc rightSide) {
      //..will work for Null == Null
      if (Object.ReferenceEquals(leftSide, rightSide) == true) {
        return true;
      }
      if (leftSide is null || rightSide is null) {
        return false;
      }

      return leftSide.Equals(rightSide);
    }
    //..IsNot Operator
    public static bool operator !=(GridSubOptionTypesStruc leftSide, GridSubOptionTypesStruc rightSide) {
      return !(leftSide == rightSide);
    }

    public override string ToString() {
      return "";
    }
    //..So the compiler is happy
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public bool Equals(GridSubOptionTypesStruc struc) {
      bool structsAreEqual = true;
      //..The actual Equals compare
      if (SubOptionId != struc.SubOptionId) { return false; }
      if (OptionId != struc.OptionId) { return false; }
      if (Label != struc.Label) { return false; }
      if (Description != struc.Description) { return false; }
      return structsAreEqual;
    }

    public int CompareTo(GridSubOptionTypesStruc ls) {
      return Compare(this, ls);
    }

    public int Compare(GridSubOptionTypesStruc ls, GridSubOptionTypesStruc rs) {
      return ls.OptionId.CompareTo(rs.OptionId);
    }
  }
}
