namespace PRIVARA.PhdSql.Tables.Corp {
  using System;
  using System.Data;
  using System.Text;
  using System.Collections.Generic;

  using PRIVARA.PhdSql;
  using PRIVARA.PhdSql.Framework;
  using PRIVARA.PhdSql.Framework.Dal;
  using PRIVARA.PhdSql.Tables.Base;

  using PRIVARA.Common;
  using PRIVARA.EventManager;
  
  /// <summary>
  ///  This class processes the PhdSql related activities for 
  ///    the Corp.WellType table. 
  /// </summary>
  public class CorpWellTypeClass : phdSqlBaseTable<CorpWellTypeStruc> {
    private object lockObj;

    /// <summary>
    /// The singleton is built during static initialization, so setupSqlStatements runs before any
    /// caller touches the class, and any exception it raises surfaces as a type-initialization
    /// failure.
    /// </summary>
    private static readonly CorpWellTypeClass instance = new CorpWellTypeClass();

    /// <summary>
    /// Get property for the singleton instance
    /// </summary>
    public static CorpWellTypeClass CorpWellTypeClassInstance {
      get { return instance; }
    }

    /// <summary>
    /// Get thing for new instance
    /// 
  /// </summary>
    /// <param name="dalLabel"></param>
    /// <returns></returns>
    public static CorpWellTypeClass CorpWellTypeClassNewInstance(string dalLabel) {
      // Each call builds a separate instance with its own lock and work list, so rows loaded or
      // edited here are not shared with the singleton.
      return new CorpWellTypeClass(dalLabel);
    }

    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Get NextInsertedId for use on insert
    /// 
  /// </summary>
    public int NextInsertedId
    {
        get { return WorkList.NextInsertedId; }
    }

    /// <summary>
    ///  Constructor 
    /// 
  /// </summary>
    internal CorpWellTypeClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Constructor with special DAL label
    /// 
  /// </summary>
    /// <param name="dalLabel">DAL label from configuration</param>
    internal CorpWellTypeClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Method to determine if the data has been loaded
    /// 
  /// </summary>
    /// <returns></returns>
    public bool hasBeenLoaded() {
      // Both conditions must hold: the "corp"/"wellType" guid must be current and the in-memory
      // list must hold at least one row; an empty table therefore never counts as loaded and is
      // re-read on every call.
      bool ret = UpdateGuidList.readIsCurrent("corp", "wellType");
      
//       We're loaded if our guid's current
//       now check the class list
      if (ret) {
        if (workList == null || workList.Count < 1) {
          ret = false;
        }
      }

      return ret;
    }

    /// <summary>
    /// Get the entire list of CorpWellTypeClass records
    /// 
  /// </summary>
    /// <returns>CorpWellTypeList ... Generic list of CorpWellTypeStruc</returns>
    public override phdBaseListCl<CorpWellTypeStruc> getAll() {
      // The check and the read both happen under lockObj, which doTheRead takes again.
      lock (lockObj) {
        if (!hasBeenLoaded()) {
          PrepRead();
          // lockObj pattern
          doTheRead();
        }
      }
      return workList;
    }

    /// <summary>
    /// Get back a CorpWellTypeList from the List in memory ... paired with
    ///   the specified unique value,
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override phdBaseListCl<CorpWellTypeStruc> getByPk(CorpWellTypeStruc struc) {
      phdBaseListCl<CorpWellTypeStruc> ret;

      ret = new phdBaseListCl<CorpWellTypeStruc>();

      if (!hasBeenLoaded()) {
        getAll();
      }

      // This is a linear scan that stops at the first id match, so it returns zero or one row even
      // when ids repeat.
      for (int i = 0; i < workList.Count; i++) {
        if (struc.CorpWellTypeId == workList[i].CorpWellTypeId) {
          ret.Add(workList[i]);
          break;
        }
      }

      return ret;
    }

    /// <summary>
    /// Get by the primary criteria
    /// 
  /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override phdBaseListCl<CorpWellTypeStruc> getByLabel(CorpWellTypeStruc struc) {
      int pos;
      phdBaseListCl<CorpWellTypeStruc> ret;

      ret = new phdBaseListCl<CorpWellTypeStruc>();

      if (!hasBeenLoaded()) {
        getAll();
      }

      // BinarySearch depends on the list being sorted the way the struct compares, which the
      // "order by cwt.Label" read is expected to provide; a list added to out of order can miss
      // existing labels.
      pos = workList.BinarySearch(struc);
      if (pos >= 0) {
        ret.Add(workList[pos]);
      }
      return ret;
    }

    /// <summary>
    /// Return the item with the selected primary value
    /// 
  /// </summary>
    /// <param name="inLabel"></param>
    /// <returns></returns>
    public virtual phdBaseListCl<CorpWellTypeStruc> getByLabel(string inLabel) {
      CorpWellTypeStruc struc;
      struc = new CorpWellTypeStruc();

      // getByLabel(struc) checks for a load again, so this check only moves the read earlier.
      if (!hasBeenLoaded()) {
        getAll();
      }

      struc.Label = inLabel;
      return getByLabel(struc);
    }

    /// <summary>
    /// Call from the WorkList, which is the CorpWellTypeList, when
    ///   ReturnTableContents is true ... so we call the "set" (Upsert) for each entry
    ///   that's in the WorkList and not Read Only.
    /// 
  /// </summary>
    public override void setAll() {
      CorpWellTypeStruc struc;
      struc = new CorpWellTypeStruc();

      bool opened ;

      opened = false;

      // set the lockObj pattern
      lock (lockObj) {
        try {
          opened = OpenConn(true);

          // We're going to take care of all the dirty regardless
          // First the deletes ...
          DeleteByPk();
          //
          // Then the updates
          for (int i = 0; i < workList.Count; i++) {
            // setById sets Status to None, which means a row is written only once during this
            // pass.
            if (workList[i].Status == RecordStatus.Change) {
              struc = workList[i];
              setById(struc);
            }
          }

          // And any others that may have left over ... shouldn't be any,
          //   but still ...
          for (int i = 0; i < workList.Count; i++) {
            if (workList[i].Status == RecordStatus.Insert) {
              struc = workList[i];
              setById(struc);
            }
          }
        }
        catch (Exception ex) {
          // The flag is set before rethrowing so the connection-closing code can see the failure;
          // the new exception keeps only the message and loses the stack and inner exception.
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally {
          // CloseConn gets the result of OpenConn, which lets a nested call avoid closing a
          // connection that its caller opened.
          CloseConn(opened, true);
        }
      }
    }

    /// <summary>
    /// <para>
    /// Use this to turn around and create a CorpWellTypeList item with the id
    ///   that was generated in a standard insert. [OR:] Use it to save the contents
    ///   of the input parameter to the database. We will simply have to Upsert
    ///   the single record at a time and just keep going ... so if you're changing
    ///   a lot of stuff, it's faster just to call setAll.
    /// </para>
    /// <para>
    /// This item IS dirty. It is pulled straight from the current workList and we
    ///   know that it's either an Insert, an Update or a Delete.
    /// </para>
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override CorpWellTypeStruc setById(CorpWellTypeStruc struc) {
      bool opened ;

      opened = false;

      // set the lockObj pattern
      lock (lockObj) {
        try {
          opened = OpenConn(true);

          switch (struc.Status) {
            case RecordStatus.Insert:
              // Only a New row takes the id returned by UpsertTable; a changed row keeps its current
              // id.
              struc.CorpWellTypeId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
            // None and unknown statuses are skipped, though the connection is still opened and
            // closed.
            case RecordStatus.Clean:
            default:
              break;
          }
        } catch (Exception ex) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        } finally {
          CloseConn(opened, true);
        }
      }
      return struc;
    }

    /// <summary>
    /// Delete the records in the deleted list and those marked for delete
    /// 
  /// </summary>
    private void DeleteByPk() {
      StringBuilder sb = new StringBuilder();

      // Ids are joined as "5, 7, 9"; the leading spaces are left for dbo.DelimitedSplit and the
      // join to handle.
      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (sb.Length > 0) {
          sb.Append(", ");
        }
        sb.Append(workList.DeletedList[i].CorpWellTypeId.ToString());
      }

      // The loop runs backward so that RemoveAt does not shift the indexes still to be visited.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (sb.Length > 0) {
            sb.Append(", ");
          }
          sb.Append(workList[i].CorpWellTypeId.ToString());
          workList.RemoveAt(i);
        }
      }

      // When there is nothing to delete, no statement is sent, so an empty id string never reaches
      // the server.
      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
        PhdAdoClass.CmdText =
  @"delete from Corp.WellType
          from Corp.WellType t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CorpWellTypeId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// <para>
    /// Delete the record with the specified primary key
    /// </para>
    /// 
  /// </summary>
    /// <param name="struc"></param>
    private void deleteByPk(CorpWellTypeStruc struc) {
      // The lock is re-entrant, which matters because setById already holds it when it calls this
      // method.
      lock (lockObj) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inCorpWellTypeId", struc.CorpWellTypeId);

        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.CmdText = 
  @"delete from Corp.WellType where (CorpWellTypeId = @inCorpWellTypeId);";
        try {
          PhdAdoClass.ExecuteNonQuery();
        }
        catch (Exception ex) {
          throw new Exception(ex.Message);
        }
      }
    }

    /// <summary>
    /// Perform the SQL update activity for the CorpWellTypeClass table.
    /// 
  /// </summary>
    /// <param name="struc"></param>
    /// <param name="phdAdo"></param>
    private void SetupUpdate(CorpWellTypeStruc struc,
        IPhdAdo phdAdo) {
      // Clear parameters so we can rebuild them
      phdAdo.clearParameters();
      // Add the parameters
      phdAdo.AddInputParameter<int>("inCorpWellTypeId", struc.CorpWellTypeId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter<bool>("inIsDefault", struc.IsDefault);
      // The output parameter is added last, and UpsertTable relies on that by reading the
      // parameter at index Count - 1.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Cause an update or insert to take place to a single record ... the 
    ///   specified record.
    /// </summary>
    /// <param name="struc"></param>
    /// <param name="phdAdo"></param>
    /// <returns>newly generated id ... true insert takes place if the id is a new one</returns>
    private int UpsertTable(ref CorpWellTypeStruc struc,
        IPhdAdo phdAdo) {
      int retId;
      
      // Now load the parameters and go ...
      SetupUpdate(struc, phdAdo);

      // The index is taken from PhdAdoClass.Command while the parameters were built on phdAdo; the
      // two must be the same object for the index to point at outAutoId.
      retId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement,
                  CommandType.Text, 
                  PhdAdoClass.Command.Parameters.Count - 1);

      // No longer new ... it's an upsert from here on ... and it's not dirty
      struc.Status = RecordStatus.Clean;

      return retId;
    }

    /// <summary>
    /// Pre-run the SQL read activity
    ///   ...  select all pertinent fields
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      // Here's the main code core selects ... plus some
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by cwt.Label; ";
    }

    /// <summary>
    /// Read the rows
    /// 
  /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      // Ordinals are resolved once per reader, after it opens and before the first row is read.
      PrimeOrdinals();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    }

    /// <summary>
    /// Fill a single row in the structure
    /// 
  /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new CorpWellTypeStruc();
      workStruct.CorpWellTypeId = PhdAdoClass.GetInt32(WellTypeConst.CorpWellTypeIdPos);
      // Labels are trimmed, so fixed-width padding never reaches comparisons; a null label would
      // throw here.
      workStruct.Label = PhdAdoClass.GetString(WellTypeConst.LabelPos).Trim();
      workStruct.DoNotDelete = PhdAdoClass.GetInt32(WellTypeConst.DoNotDeletePos);
      workStruct.IsDefault = PhdAdoClass.GetBoolean(WellTypeConst.IsDefaultPos);
    }

    /// <summary>
    /// Resolve column names once
    /// 
  /// </summary>
    private void PrimeOrdinals() {
      // The ordinals are stored in shared WellTypeConst fields, so every instance reuses whichever
      // positions were resolved most recently.
      WellTypeConst.CorpWellTypeIdPos = PhdAdoClass.GetOrdinal("CorpWellTypeId");
      WellTypeConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      WellTypeConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
      WellTypeConst.IsDefaultPos = PhdAdoClass.GetOrdinal("IsDefault");
    }

    /// <summary>
    /// prime routine to call the private read since we have lockObj
    ///   protection pattern
    /// 
  /// </summary>
    private void doTheRead() {
      bool opened;

      opened = false;

      // The clear happens under the lock, together with the load.
      // set the lockObj pattern
      lock (lockObj) {
        WorkList.Clear();
        try {
          opened = OpenConn(false);
          ReadRows();
        } catch (Exception ex) {
          throw new Exception("Unable to read the CorpWellType table.", ex);
        }
        finally {
          CloseConn(opened, false);
        }
      }
    }

    /// <summary>
    /// Setup the primary select & update statements
    /// 
  /// </summary>
    private void setupSqlStatements() {
      TableName = "WellType";
      try {
        PhdSqlCode.BuildSelectStatment(TableName, "corp", "cwt");
        PhdSqlCode.BuildUpsertStatment(TableName, "corp", "cwt");
      }
      catch (Exception ex) {
        throw new Exception(ex.Message);
      }
      buildTableSchema();

      // Both arguments to SequenceGenerator are -1.
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Event Handler for add event
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListAddEventHandler(object sender, 
        CorpWellTypeStruc data) {
      PhdDbEventArgs<CorpWellTypeStruc> corpWellTypeEvent;

      corpWellTypeEvent = new PhdDbEventArgs<CorpWellTypeStruc>(data,
                              "CorpWellTypeList");

      evMgr.Fire<CorpWellTypeEvEnum, PhdDbEventArgs<CorpWellTypeStruc>>
        (CorpWellTypeEvEnum.CorpWellTypeListAdded, this, corpWellTypeEvent);

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Event Handler for change event; a record marked for delete is
    ///   saved to the deleted list.
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListChangeEventHandler(object sender, 
        CorpWellTypeStruc data) {
      PhdDbEventArgs<CorpWellTypeStruc> corpWellTypeEvent;

      corpWellTypeEvent = new PhdDbEventArgs<CorpWellTypeStruc>(data,
                            "CorpWellTypeList");

      evMgr.Fire<CorpWellTypeEvEnum, PhdDbEventArgs<CorpWellTypeStruc>>
        (CorpWellTypeEvEnum.CorpWellTypeListChanged, this, corpWellTypeEvent);

      // Rows marked for delete go to DeletedList here; DeleteByPk later sends both that list and
      // any still-marked rows to the database.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Event Handler for delete event ... don't call change handler any more.
    /// 
  /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    protected override void ListDeleteEventHandler(object sender, 
        CorpWellTypeStruc data) {
      PhdDbEventArgs<CorpWellTypeStruc> corpWellTypeEvent;

      corpWellTypeEvent = new PhdDbEventArgs<CorpWellTypeStruc>(data,
                                  "CorpWellTypeList");

      evMgr.Fire<CorpWellTypeEvEnum, PhdDbEventArgs<CorpWellTypeStruc>>
        (CorpWellTypeEvEnum.CorpWellTypeListDeleted, this, corpWellTypeEvent);

      // Indicate that we've made a change.
      workList.ListDirty = true;
    }

    /// <summary>
    /// Datatable definition routines
    /// 
  /// </summary>
    protected void buildTableSchema() {
      createDataTable("CorpWellType");

      buildTableSchema("CorpWellTypeId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("DoNotDelete", "int");
      buildTableSchema("IsDefault", "bool");
      // RowAction has no matching field in fillWorkStruct.
      buildTableSchema("RowAction", "int");
    }
  }
}
