/*
 * Reads, caches and writes rows of the Corp.ConventionUnit table one convention at a time, keeping
 * them in the inherited workList. Every read goes through PrepRead, which sets up the stored
 * procedure, and then ReadRows, which turns each result row into a struct through fillWorkStruct.
 * getByFk loads a convention on demand and finds one product's unit by binary search. setAll saves
 * pending work in a fixed order: a bulk delete first, then changes, then inserts, with each of
 * those rows written through setById. setAll, setById and getOneConvention serialize on lockObj,
 * and getOneConvention briefly swaps the shared PhdAdoClass for a connection the caller supplies.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Diagnostics;


using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Constants;


namespace PRIVARA.PhdSql.Tables.Corp {
  public class CorpConventionUnitClass : phdSqlBaseTable<CorpConventionUnitStruc> {
    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Shared instance, built eagerly by the internal parameterless constructor;
    /// CorpConventionUnitClassNewInstance instead returns a separate object bound to a named data
    /// layer.
    /// </summary>
    private static readonly CorpConventionUnitClass instance = new CorpConventionUnitClass();
    private object lockObj;

    public static CorpConventionUnitClass CorpConventionUnitClassInstance {
      get { return instance; }
    }

    //****************************************************************************************
    public static CorpConventionUnitClass CorpConventionUnitClassNewInstance(String dalLabel)
    {
      return new CorpConventionUnitClass(dalLabel);
    }
    //****************************************************************************************

    //=============================================================================
    internal CorpConventionUnitClass() {
      // Any failure here is written to Trace and swallowed, so the static initialization of the
      // type does not fail with it.
      try {
        Trace.WriteLine("phdwin in convention unit constructor");
        setupSqlStatements();
        lockObj = new object();
        Trace.WriteLine("phdwin end convention unit constructor");
      }
      catch (Exception ex) {
        Trace.WriteLine("phdwin in class " + ex.Message);
      }
    }

    /// <summary>
    /// Unlike the parameterless constructor, this one lets failures propagate to the caller.
    /// </summary>
    internal CorpConventionUnitClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new Object();
    }
    //=============================================================================
    public virtual phdBaseListCl<CorpConventionUnitStruc> getAll(CorpConventionUnitStruc struc) {
      // Only the convention id of the given struct is used; every other field is ignored.
      return getAll(struc.CorpConventionId);
    }
    //--------------------------------------------------------------------------
    public virtual phdBaseListCl<CorpConventionUnitStruc> getByFk(int convId, int productId) {
      CorpConventionUnitStruc workStruc = new CorpConventionUnitStruc();
      phdBaseListCl<CorpConventionUnitStruc> returnData = new phdBaseListCl<CorpConventionUnitStruc>();
      // The convention is read only when nothing is cached at all; a cache that holds other
      // conventions falls through to the lookup below.
      if (workList.Count <= 0) {
        getAll(convId);
      }
      workStruc.CorpConventionId = convId;
      workStruc.CorpProductId = productId;
      // BinarySearch uses CorpConventionUnitStruc.CompareTo, which orders by convention and then
      // product, so the key needs only those two fields and the lookup relies on workList being
      // kept in that order.
      int returnIdx = workList.BinarySearch(workStruc);
      if (returnIdx >= 0) {
        returnData.AddFromRead(workList[returnIdx]);
      }
      // A miss leads to a read only when no cached row has this convention. For example, with only
      // convention 2 cached, a call for (5, 3) reads convention 5 and searches again, but a call
      // for (2, 9) with no product 9 returns an empty list.
      if (returnIdx < 0 && !workList.Any(u => u.CorpConventionId == convId)) {
        getNewConvention(convId);
        returnIdx = workList.BinarySearch(workStruc);
        if (returnIdx >= 0) {
          returnData.AddFromRead(workList[returnIdx]);
        }
      }
      return returnData;
    }
    //--------------------------------------------------------------------------
    public virtual phdBaseListCl<CorpConventionUnitStruc> getAll(int id) {
      bool connectionCreated = false;
      // PrepRead sets the command that ReadRows executes; unlike getNewConvention, this method
      // also calls Clear before reading.
      PrepRead(id);
      Clear();
      try {
        connectionCreated = OpenConn(false);
        ReadRows();
      }
      catch (PhdDbException ex) {
        // Only PhdDbException is wrapped with the table name; other exceptions pass through
        // unchanged, and the finally block still closes a connection this call opened.
        throw new Exception("Unable to read the Corp.ConventionUnit table.", ex);
      }
      finally {
        CloseConn(connectionCreated, false);
      }

      // Returns the inherited workList that getByFk, setAll and the delete logic also work on.
      return workList;
    }
    //--------------------------------------------------------------------------
    public void getNewConvention(int id) {
      bool connectionCreated = false;
      // Same read as getAll but without Clear, so the rows read are added alongside those already
      // held; getByFk uses this to extend the cache with another convention.
      PrepRead(id);
      try {
        connectionCreated = OpenConn(false);
        ReadRows();
      }
      catch (PhdDbException ex) {
        throw new Exception("Unable to read the Corp.ConventionUnit table.", ex);
      }
      finally {
        CloseConn(connectionCreated, false);
      }
    }
    //=============================================================================
    public override void setAll() {
      CorpConventionUnitStruc workData = new CorpConventionUnitStruc();
      bool connectionCreated = false;
      // The whole save runs under lockObj; setById takes the same lock again on the same thread,
      // which a C# lock allows.
      lock (lockObj) {
        try {
          connectionCreated = OpenConn(true);
          // Deletes go first, and DeleteByPk also removes rows marked Delete from workList, so the
          // two loops below see only the rows that remain.
          DeleteByPk();
          // Changes are written before inserts; setById's status switch chooses between an update
          // and an insert for each row.
          for (int i = 0; i < workList.Count; i++) {
            if (workList[i].Status == RecordStatus.Change) {
              workData = workList[i];
              setById(workData);
            }
          }
          for (int i = 0; i < workList.Count; i++) {
            if (workList[i].Status == RecordStatus.Insert) {
              workData = workList[i];
              setById(workData);
            }
          }
        }
        catch (Exception ex) {
          // Any failure marks the transaction as failed on PhdAdoClass and is rethrown as a plain
          // Exception carrying only the message.
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally {
          CloseConn(connectionCreated, true);
        }
      }
    }
    //=============================================================================
    public CorpConventionUnitStruc setById(CorpConventionUnitStruc struc) {
      bool connectionCreated = false;
      lock (lockObj) {
        try {
          connectionCreated = OpenConn(true);
          // Status chooses the action: Insert and Change both upsert, Insert also stores the
          // returned id, Delete removes the row by id, and any other status writes nothing.
          switch (struc.Status) {
            case RecordStatus.Insert:
              struc.CorpConventionUnitId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
          }
        }
        catch (PhdDbException ex) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(ex.Message);
        }
        finally {
          CloseConn(connectionCreated, true);
        }
      }
      // The struct is passed by value, so the new id and the Clean status reach the caller only
      // through this return value.
      return struc;
    }
    //--------------------------------------------------------------------------
    //=============================================================================
    private void DeleteByPk() {
      // Collects ids from the list's DeletedList and from rows still in workList marked Delete
      // into one comma-separated string; for example, DeletedList ids 4 and 7 plus a Delete row
      // with id 9 give "4, 7, 9".
      StringBuilder idList = new StringBuilder();
      for (int i = 0; i < workList.DeletedList.Count; i++) {
        if (idList.Length > 0) {
          idList.Append(", ");
        }
        idList.Append(workList.DeletedList[i].CorpConventionUnitId.ToString());
      }
      // Walks backwards so that RemoveAt does not shift rows that have not been visited yet.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (idList.Length > 0) {
            idList.Append(", ");
          }
          idList.Append(workList[i].CorpConventionUnitId.ToString());
          workList.RemoveAt(i);
        }
      }
      // With no ids, no statement is sent. Otherwise a single delete removes all of them by
      // joining the table to dbo.DelimitedSplit of the id string, split on commas.
      if (idList.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<String>("idStr", idList.ToString());
        PhdAdoClass.CmdText =
          @"delete from Corp.ConventionUnit
          from Corp.ConventionUnit t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CorpConventionUnitId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }
    //--------------------------------------------------------------------------
    //=============================================================================
    private void deleteByPk(CorpConventionUnitStruc struc) {
      // Single-row delete used by setById, running on the connection that setById opened.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inCorpConventionUnitId", struc.CorpConventionUnitId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from Corp.ConventionUnit where (CorpConventionUnitId = @inCorpConventionUnitId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (PhdDbException ex) {
        throw new PhdDbException(ex.Message);
      }
    }
    //--------------------------------------------------------------------------
    //=============================================================================
    private void SetupUpdate(CorpConventionUnitStruc struc, IPhdAdo phdAdo) {
      // Adds six input parameters and then the output parameter; UpsertTable depends on the output
      // being the last one added.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCorpConventionUnitId", struc.CorpConventionUnitId);
      phdAdo.AddInputParameter<int>("inCorpConventionId", struc.CorpConventionId);
      phdAdo.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);
      phdAdo.AddInputParameter<int>("inNUnitId", struc.NUnitId);
      phdAdo.AddInputParameter<int>("inDUnitId", struc.DUnitId);
      phdAdo.AddInputParameter<int>("inDisplayDecPlaces", struc.DisplayDecPlaces);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }
    //=============================================================================
    private int UpsertTable(ref CorpConventionUnitStruc struc, IPhdAdo phdAdo) {
      int returnId;
      // With six inputs and one output, Count - 1 below is 6, the index of the output; its value
      // is returned and used as the new id on insert.
      SetupUpdate(struc, phdAdo);
      /* By convention, Output parameters are last added. To get the 
       * index of outputs, use the Parameter Count and substract 1 */
      returnId = phdAdo.ExecuteNonQueryOut(
        PhdSqlCode.UpsertStatement, CommandType.Text,
        (phdAdo.Command.Parameters.Count - 1));
      // Status is set on the ref parameter, so the caller's copy is marked Clean only after a
      // successful write.
      struc.Status = RecordStatus.Clean;
      return returnId;
    }
    //--------------------------------------------------------------------------
    //=============================================================================
    private void PrepRead(int id) {
      // This read command is shared by getAll and getNewConvention, and the stored procedure
      // receives only the convention id.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inConventionId", id);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = @"Corp.read_conventionsById";
    }
    //--------------------------------------------------------------------------
    //=============================================================================
    private void ReadRows() {
      // Each row is built into workStruct by fillWorkStruct and then added through AddFromRead;
      // callers open the connection before calling this.
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }
    //=============================================================================
    protected override void fillWorkStruct() {
      // Columns are read by position, so the order 0 to 13 must match the procedure's result; text
      // columns are trimmed.
      workStruct = new CorpConventionUnitStruc();
      workStruct.CorpConventionUnitId = PhdAdoClass.GetInt32(0);
      workStruct.CorpConventionId = PhdAdoClass.GetInt32(1);
      workStruct.CorpProductId = PhdAdoClass.GetInt32(2);
      workStruct.NUnitId = PhdAdoClass.GetInt32(3);
      workStruct.DUnitId = PhdAdoClass.GetInt32(4);
      workStruct.DisplayDecPlaces = PhdAdoClass.GetInt32(5);
      workStruct.ProductLabel = PhdAdoClass.GetString(6).Trim();
      workStruct.NUnitLabel = PhdAdoClass.GetString(7).Trim();
      workStruct.DUnitLabel = PhdAdoClass.GetString(8).Trim();
      workStruct.NBaseUnitId = PhdAdoClass.GetInt32(9);
      workStruct.DBaseUnitId = PhdAdoClass.GetInt32(10);
      workStruct.BaseUnitLabel = PhdAdoClass.GetString(11).Trim();
      workStruct.Scale = PhdAdoClass.GetFloat(12);
      workStruct.BaseDUnitLabel = PhdAdoClass.GetString(13).Trim();
    }
    //=============================================================================
    private void setupSqlStatements() {
      // Called by both constructors, so the table name and column schema are set before any read
      // or write.
      TableName = @"CorpConventionUnit";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    //=============================================================================
    //event handlers for the list objects
    protected override void ListAddEventHandler(Object sender, CorpConventionUnitStruc data) {
      // Every list add, change or delete fires the matching event with the list name and then
      // marks workList dirty.
      PhdDbEventArgs<CorpConventionUnitStruc> PhdDbEventArgsData =
        new PhdDbEventArgs<CorpConventionUnitStruc>(data, "CorpConventionUnitList");
      evMgr.Fire(CorpConventionUnitEvEnum.CorpConventionUnitListAdded, this, PhdDbEventArgsData);
      workList.ListDirty = true;
    }
    //-------------------------------------------------------------------------
    protected override void ListChangeEventHandler(Object sender, CorpConventionUnitStruc data) {
      PhdDbEventArgs<CorpConventionUnitStruc> PhdDbEventArgsData =
        new PhdDbEventArgs<CorpConventionUnitStruc>(data, "CorpConventionUnitList");
      evMgr.Fire(CorpConventionUnitEvEnum.CorpConventionUnitListChanged, this, PhdDbEventArgsData);
      // Only a change to Delete status passes the record to saveToDeleted; the add and delete
      // handlers do not.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }
    //-------------------------------------------------------------------------
    protected override void ListDeleteEventHandler(Object sender, CorpConventionUnitStruc data) {
      PhdDbEventArgs<CorpConventionUnitStruc> PhdDbEventArgsData =
        new PhdDbEventArgs<CorpConventionUnitStruc>(data, "CorpConventionUnitList");
      evMgr.Fire(CorpConventionUnitEvEnum.CorpConventionUnitListDeleted, this, PhdDbEventArgsData);
      workList.ListDirty = true;
    }
    //=============================================================================
    //=============================================================================
    protected void buildTableSchema() {
      // The schema holds the six fields that SetupUpdate sends, plus RowAction. Only the id column
      // passes true, and the label, base-unit and scale fields filled on read are not part of it.
      createDataTable("CorpConventionUnit");
      //                Column Name                  Type       Nullable
      buildTableSchema("CorpConventionUnitId", "int", true);
      buildTableSchema(@"CorpConventionId", "int");
      buildTableSchema(@"CorpProductId", "int");
      buildTableSchema(@"NUnitId", "int");
      buildTableSchema(@"DUnitId", "int");
      buildTableSchema(@"DisplayDecPlaces", "int");
      buildTableSchema("RowAction", "int");
    }
    //=============================================================================
    //--------------------------------------------------------------------------
    public virtual phdBaseListCl<CorpConventionUnitStruc> getOneConvention(IPhdAdo ado, int convId) {
      IPhdAdo tmpAdo = PhdAdoClass;
      phdBaseListCl<CorpConventionUnitStruc> rt = new phdBaseListCl<CorpConventionUnitStruc>();
      // Swaps the caller's connection into PhdAdoClass under lockObj and restores the previous one
      // in finally, even when getAll throws. getAll takes no lock itself, so direct callers of
      // getAll are not held back by this.
      lock (lockObj) {
        tmpAdo = PhdAdoClass;
        PhdAdoClass = ado;
        try {
          rt = getAll(convId);
        }
        finally {
          PhdAdoClass = tmpAdo;
        }
      }
      return rt;
    }
    //=============================================================================
    internal void fillWorkStruct(IPhdAdo PhdAdoClass) {
      // The parameter shadows the PhdAdoClass member, so rows come from the given reader; this
      // overload reads columns 0 to 12 and does not set Scale.
      workStruct = new CorpConventionUnitStruc();
      workStruct.CorpConventionUnitId = PhdAdoClass.GetInt32(0);
      workStruct.CorpConventionId = PhdAdoClass.GetInt32(1);
      workStruct.CorpProductId = PhdAdoClass.GetInt32(2);
      workStruct.NUnitId = PhdAdoClass.GetInt32(3);
      workStruct.DUnitId = PhdAdoClass.GetInt32(4);
      workStruct.DisplayDecPlaces = PhdAdoClass.GetInt32(5);
      workStruct.ProductLabel = PhdAdoClass.GetString(6).Trim();
      workStruct.NUnitLabel = PhdAdoClass.GetString(7).Trim();
      workStruct.DUnitLabel = PhdAdoClass.GetString(8).Trim();
      workStruct.NBaseUnitId = PhdAdoClass.GetInt32(9);
      workStruct.DBaseUnitId = PhdAdoClass.GetInt32(10);
      workStruct.BaseUnitLabel = PhdAdoClass.GetString(11).Trim();
      workStruct.BaseDUnitLabel = PhdAdoClass.GetString(12).Trim();
    }
    //--------------------------------------------------------------------------
  }
}
