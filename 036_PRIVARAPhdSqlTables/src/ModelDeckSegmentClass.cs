/*
 * Reads and writes rows of Model.DeckSegment through the inherited work list and ADO wrapper.
 * getAll loads all segments of one deck, selected by the ModelDeckId in the struct passed in, and
 * getByPk loads one segment by its own id. setAll first removes every pending delete in a single
 * batched statement, then upserts the remaining Insert and Change rows through
 * dbo.Upsert_ModelDeckSegment. setById handles one record, including its delete. The connection is
 * opened only when closed and closed only by the call that opened it, and writes hold a
 * per-instance lock.
 */
using System;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
using System.Data;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables {
  public class ModelDeckSegmentClass : phdSqlBaseTable<ModelDeckSegmentStruc> {
    /// <summary>
    /// Shared instance returned by ModelDeckSegmentClassInstance; ModelDeckSegmentClassNewInstance
    /// builds an independent one for a given DAL label, with its own lock.
    /// </summary>
    private static readonly ModelDeckSegmentClass instance 
        = new ModelDeckSegmentClass();

    private object lockObj;
    public SequenceGenerator seqGenerator;

    public static ModelDeckSegmentClass ModelDeckSegmentClassInstance 
        => instance;

    public static ModelDeckSegmentClass ModelDeckSegmentClassNewInstance(string dalLabel) =>
        new ModelDeckSegmentClass(dalLabel);

    #region Instantiation

    internal ModelDeckSegmentClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal ModelDeckSegmentClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    #endregion

    #region Public
    /// <summary>
    /// The struct supplies only ModelDeckId, which PrepRead binds; the result is every segment of
    /// that deck, or an empty list when it has none.
    /// </summary>
    public virtual phdBaseListCl<ModelDeckSegmentStruc> getAll(
        ModelDeckSegmentStruc struc) {
      bool opened = false;

      PrepRead(struc);
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (PhdDbException err) {
        throw new Exception("Unable to read the Model.DeckSegment " + 
            "table.", err);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    public virtual phdBaseListCl<ModelDeckSegmentStruc> getByPk(
        ModelDeckSegmentStruc struc) {
      bool opened = false;

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>( "inModelDeckSegmentId", 
          struc.ModelDeckSegmentId);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      // Same column list and order as PrepRead, because fillWorkStruct reads by ordinal.
      PhdAdoClass.CmdText = @"select mds.ModelDeckSegmentId, mds.ModelDeckId, mds.Sequence,
                 mds.Length, mds.SegmentValue, mds.CustomInterest
          from Model.DeckSegment mds
          where (mds.ModelDeckSegmentId = @inModelDeckSegmentId);";
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (PhdDbException err) {
        throw new Exception("Unable to read the Model.DeckSegment table.", err);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    /// <summary>
    /// Only PhdDbException sets the transaction-error flag and is rethrown, message only; any other
    /// exception propagates unchanged, and the connection is still closed in finally.
    /// </summary>
    public override ModelDeckSegmentStruc setById(ModelDeckSegmentStruc struc) {
      bool opened = false;

      lock (lockObj) {
        try {
          opened = OpenConn();

          switch (struc.Status) {
            case RecordStatus.Insert:
              struc.ModelDeckSegmentId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              DeleteMdSegment(struc);
              break;
          }
        } catch (PhdDbException err) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(err.Message);
        } finally {
          CloseConn(opened);
        }
      }

      return struc;
    }

    /// <summary>
    /// Deletes go first, which also strips Delete rows from workList, so the loop that follows sees
    /// only rows to keep. Rows whose status is neither Insert nor Change are skipped.
    /// </summary>
    public override void setAll() {
      ModelDeckSegmentStruc source = new ModelDeckSegmentStruc();
      bool opened = false;

      lock (lockObj) {
        try {
          opened = OpenConn();
          DeleteByPk();
          for (int i = 0; i < workList.Count; i++) {
            source = workList[i];
            switch (source.Status) {
              case RecordStatus.Insert:
                source.ModelDeckSegmentId = UpsertTable(ref source, 
                    PhdAdoClass);
                // Writing source back stores the new id and the Clean status that UpsertTable set
                // through ref in the list itself.
                workList[i] = source;
                break;
              case RecordStatus.Change:
                UpsertTable(ref source, PhdAdoClass);
                workList[i] = source;
                break;
            }
          }
        } catch (PhdDbException err) {
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(err.Message);
        } finally {
          CloseConn(opened);
        }
      }
    }

    /// <summary>
    /// Collects ids from two places: the deleted list filled by ListChangeEventHandler, and rows
    /// still in workList marked Delete. It joins them into one comma-separated string, so
    /// deleted-list ids 5 and 7 plus a marked row 9 give "5, 7, 9", and then runs a single delete.
    /// With no ids, no SQL is sent.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder strB = new StringBuilder();
      for (int j = 0; j < workList.DeletedList.Count; j++) {
        if (strB.Length > 0) { strB.Append(", "); }
        strB.Append(workList.DeletedList[j].ModelDeckSegmentId.ToString());
      }

      // Walks backwards so RemoveAt(i) only shifts rows already visited.
      for (int i = workList.Count - 1; i >= 0; i--) {
        if (workList[i].Status == RecordStatus.Delete) {
          if (strB.Length > 0) { strB.Append(", "); }
          strB.Append(workList[i].ModelDeckSegmentId.ToString());
          workList.RemoveAt(i);
        }
      }

      if (strB.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", strB.ToString());
        // dbo.DelimitedSplit turns the id string into rows joined on ModelDeckSegmentId, so the
        // whole batch is one parameterized statement.
        PhdAdoClass.CmdText = @"delete from Model.DeckSegment
          from Model.DeckSegment t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelDeckSegmentId; ";
        PhdAdoClass.ExecuteNonQuery();
      }

    }

    /// <summary>
    /// Single-row delete used by setById; it runs on the connection its caller opened.
    /// </summary>
    private void DeleteMdSegment(ModelDeckSegmentStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inModelDeckSegmentId", 
          struc.ModelDeckSegmentId); ;
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Model.DeckSegment where (ModelDeckSegmentID = @inModelDeckSegmentId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (PhdDbException err) {
        throw new PhdDbException(err.Message);
      }
    }

    /// <summary>
    /// Five inputs followed by the outAutoId output parameter.
    /// </summary>
    private void SetupUpdate(ModelDeckSegmentStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inModelDeckSegmentId", 
          struc.ModelDeckSegmentId);
      phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
      phdAdo.AddInputParameter<int>("inSequence", struc.Sequence);
      phdAdo.AddInputParameter<int>("inLength", struc.Length);
      phdAdo.AddInputParameter<double>("inSegmentValue", struc.SegmentValue);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    //Assumes the adoClass is in a state ready to run the proper stored procedure.
    private int UpsertTable(ref ModelDeckSegmentStruc struc, IPhdAdo phdAdo) {
      // Create the command and set its properties.
      SetupUpdate(struc, phdAdo);

      // The returned id is kept by callers only for inserts.
      int autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckSegment", 
          CommandType.StoredProcedure, 6);
      // Set only after the procedure succeeds, so a failed row stays pending for the next save.
      struc.Status = RecordStatus.Clean;

      return autoId;
    }
    #endregion

    #region Private
    private void PrepRead(ModelDeckSegmentStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"select mds.ModelDeckSegmentId, mds.ModelDeckId, mds.Sequence,
                 mds.Length, mds.SegmentValue, mds.CustomInterest
          from Model.DeckSegment mds
          where (mds.ModelDeckId = @inModelDeckId);";
    }

    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Ordinals follow the select lists in getByPk and PrepRead, starting with ModelDeckSegmentId
    /// at 0.
    /// </summary>
    protected override void fillWorkStruct() {
        workStruct = new ModelDeckSegmentStruc();
        workStruct.ModelDeckSegmentId = PhdAdoClass.GetInt32(0);
        workStruct.ModelDeckId = PhdAdoClass.GetInt32(1);
        workStruct.Sequence = PhdAdoClass.GetInt32(2);
        workStruct.Length = PhdAdoClass.GetInt32(3);
        workStruct.SegmentValue = PhdAdoClass.GetDouble(4);
    }

    /// <summary>
    /// Reports whether this call opened the connection, so CloseConn leaves a connection it did not
    /// open untouched.
    /// </summary>
    private bool OpenConn() {
      bool opened = false;
      if (PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      }
      return opened;
    }

    private void CloseConn(bool opened) {
      if ((opened) && (PhdAdoClass.State == ConnectionState.Open)) {
        PhdAdoClass.closeConnection();
      }
    }

    /// <summary>
    /// Called from both constructors, giving each instance its own table identity, schema and
    /// SequenceGenerator(-1, -1).
    /// </summary>
    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("eeStream");
      TableName = "eeStream";
      buildTableSchema();
      seqGenerator = new PRIVARA.Common.SequenceGenerator(-1, -1);
    }

    #endregion Private

    protected override void ListAddEventHandler(object sender, ModelDeckSegmentStruc data) {
      PhdDbEventArgs<ModelDeckSegmentStruc> evArgs = new PhdDbEventArgs<ModelDeckSegmentStruc>(data, "ModelDeckSegmentList");
      evMgr.Fire<ModelDeckSegmentEvEnum, PhdDbEventArgs<ModelDeckSegmentStruc>>(ModelDeckSegmentEvEnum.ModelDeckSegmentListAdded, this, evArgs);
      workList.ListDirty = true;
    }

    /// <summary>
    /// Records changed to Delete are saved to the deleted list here; setAll's DeleteByPk later
    /// reads that list to build its batch.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, ModelDeckSegmentStruc data) {
      PhdDbEventArgs<ModelDeckSegmentStruc> evArgs = new PhdDbEventArgs<ModelDeckSegmentStruc>(data, "ModelDeckSegmentList");
      evMgr.Fire<ModelDeckSegmentEvEnum, PhdDbEventArgs<ModelDeckSegmentStruc>>(ModelDeckSegmentEvEnum.ModelDeckSegmentListChanged, this, evArgs);
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelDeckSegmentStruc data) {
      PhdDbEventArgs<ModelDeckSegmentStruc> evArgs = new PhdDbEventArgs<ModelDeckSegmentStruc>(data, "ModelDeckSegmentList");
      evMgr.Fire<ModelDeckSegmentEvEnum, PhdDbEventArgs<ModelDeckSegmentStruc>>(ModelDeckSegmentEvEnum.ModelDeckSegmentListDeleted, this, evArgs);
      workList.ListDirty = true;
    }

    /// <summary>
    /// ModelDeckSegmentId is the only column given the extra true argument.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("ModelDeckSegment");
      buildTableSchema("ModelDeckSegmentId", "int", true);
      buildTableSchema("ModelDeckId", "int");
      buildTableSchema("Sequence", "int");
      buildTableSchema("Length", "int");
      buildTableSchema("SegmentValue", "double");
      buildTableSchema("CustomInterest", "double");
      buildTableSchema("RowAction", "int");
    }
  }
}
