/*
 * Loads the rows of the Corp.ProductDisplay table into an in-memory work list and writes changes
 * from that list back to the database. getAll prepares the read procedure, clears, opens the
 * connection and fills the list one reader row at a time through fillWorkStruct. getByProduct
 * filters that list, reloading it first when hasBeenLoaded says it is stale or empty. setAll sends
 * one batched delete for removed rows, then upserts each row marked Insert or Change; setById does
 * the same for a single struct without touching the list. The list's add, change and delete events
 * fire matching notifications and mark the list dirty, and every database method runs under the
 * instance's lockObj.
 */
using System;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class CorpProductDisplayClass : phdSqlBaseTable<CorpProductDisplayStruc> {
    #region --- Singleton Pattern ---

    #region --- ctor ---
    /// <summary>
    /// Both constructors register the table name, id and schema before creating lockObj; every
    /// public database method locks on lockObj, so it must exist before any of them runs.
    /// </summary>
    internal CorpProductDisplayClass() : base() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal CorpProductDisplayClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Created once, when the type is initialised, through the parameterless constructor;
    /// CorpProductDisplayClassInstance always hands back this same object.
    /// </summary>
    private static readonly CorpProductDisplayClass instance = new CorpProductDisplayClass();
    #endregion --- ctor ---

    public static CorpProductDisplayClass CorpProductDisplayClassInstance {
      get {
        return instance;
      }
    }

    /// <summary>
    /// Each call builds a separate object with its own lockObj, so calls on it are not serialised
    /// against the shared instance.
    /// </summary>
    public static CorpProductDisplayClass CorpProductDisplayClassNewInstance(string dalLabel) {
      return new CorpProductDisplayClass(dalLabel);
    }

    #endregion --- Singleton Pattern ---

    #region --- Data Member ---
    /// <summary>
    /// Per-instance lock guarding the connection, the command parameters and the work list during
    /// reads and writes.
    /// </summary>
    private object lockObj;
    /// <summary>
    /// Created in setupSqlStatements with both arguments set to -1.
    /// </summary>
    public SequenceGenerator seqGenerator;
    #endregion --- Data Member ---


    #region --- Properties ---
    #endregion --- Properties ---

    /// <summary>
    /// True only when the "corp"/"ProductDisplay" entry reports current and the work list holds at
    /// least one row, so an empty table counts as not loaded and is read again on every
    /// getByProduct call.
    /// </summary>
    public bool hasBeenLoaded() {
      string tableName = "ProductDisplay";
      bool hasBeen = UpdateGuidList.readIsCurrent("corp", tableName);

      if (hasBeen) {
        if (workList == null || workList.Count < 1) {
          hasBeen = false;
        }
      }

      return hasBeen;
    }

    #region --- getAll ---
    /// <summary>
    /// PrepRead sets up the command before Clear and OpenConn run. Only PhdDbException is wrapped
    /// in the new message; any other exception passes through unchanged. The finally block closes
    /// the connection whether or not the read succeeded.
    /// </summary>
    public override phdBaseListCl<CorpProductDisplayStruc> getAll() {
      bool transOpen = false;
      lock (lockObj) {
        PrepRead();
        this.Clear();
        try {
          transOpen = OpenConn(false);
          ReadRows();
        } catch (PRIVARA.PhdSql.Framework.Dal.PhdDbException ex) {
          throw new Exception("Unable to read the Product Display table.", ex);
        } finally {
          CloseConn(transOpen, false);
        }
      }
      return workList;
    }

    #region ___ Get By ___
    /// <summary>
    /// The lock is re-entrant for the same thread, so the nested getAll, which locks lockObj again,
    /// does not block. The scan is linear and collects matches into a new list. For example, rows
    /// with CorpProductId 5, 7 and 5 and productId 5 give a list of two rows; no match gives an
    /// empty list.
    /// </summary>
    public virtual phdBaseListCl<CorpProductDisplayStruc> getByProduct(int productId) {
      phdBaseListCl<CorpProductDisplayStruc> rtn = new phdBaseListCl<CorpProductDisplayStruc>();
      lock (lockObj) {
        if (!hasBeenLoaded()) {
          getAll();
        }

        for (int ii = 0; ii < workList.Count; ii++) {
          if (productId == workList[ii].CorpProductId) {
            rtn.Add(workList[ii]);
          }
        }
      }
      return rtn;
    }
    #endregion --- Get By ---

    #endregion --- getAll ---

    #region --- setAll ---
    /// <summary>
    /// This method will update the database with all the rows in corpProductDisplayList
    /// </summary>
    public override void setAll() {
      CorpProductDisplayStruc corpProductDisplayStruc = new CorpProductDisplayStruc();

      bool transOpen = false;

      lock (lockObj) {
        try {
          // DeleteByPk runs first and removes Delete-marked items from workList, so the loop below
          // only sees rows that remain.
          transOpen = OpenConn(false);
          DeleteByPk();

          for (int ii = 0; ii < workList.Count; ii++) {
            corpProductDisplayStruc = workList[ii];
            switch (corpProductDisplayStruc.Status) {
              case RecordStatus.Insert:
                // For an insert, the id returned by the procedure's output parameter replaces the
                // temporary id.
                corpProductDisplayStruc.CorpProductDisplayId = UpsertTable(ref corpProductDisplayStruc, PhdAdoClass);
                // The struct is a copy, so it is written back to keep the new id and the Clean
                // status set by UpsertTable.
                workList[ii] = corpProductDisplayStruc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref corpProductDisplayStruc, PhdAdoClass);
                workList[ii] = corpProductDisplayStruc;
                break;
              default:
                break;
            }
          }
        } catch (Exception ex) {
          // Any failure flags the transaction as failed and is rethrown with the same message;
          // CloseConn in finally then runs with that flag set.
          this.PhdAdoClass.TransactionError = true;
          throw (new Exception(ex.Message));
        } finally {
          CloseConn(transOpen, false);
        }
      }
    }
    #endregion --- setAll ---

    #region --- Set By ID ---
    #region ___ Delete ___
    /// <summary>
    /// Gathers ids from DeletedList, then from workList items whose status is Delete. It walks
    /// workList backwards so that RemoveAt does not shift items not yet visited. For example,
    /// DeletedList ids 4 and 9 plus a Delete-marked item 12 give "4, 9, 12". All of them are
    /// removed by one statement joined against dbo.DelimitedSplit on ','. When no ids are found, no
    /// command is sent.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder sb = new StringBuilder();
      for (int ii = 0; ii < workList.DeletedList.Count; ii++) {
        if (sb.Length > 0) {
          sb.Append(", ");
        }
        sb.Append(workList.DeletedList[ii].CorpProductDisplayId.ToString());
      }

      for (int ii = (workList.Count - 1); ii >= 0; ii--) {
        if (workList[ii].Status == RecordStatus.Delete) {
          if (sb.Length > 0) {
            sb.Append(", ");
          }
          sb.Append(workList[ii].CorpProductDisplayId.ToString());
          workList.RemoveAt(ii);
        }
      }

      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
        PhdAdoClass.CmdText = @"delete from Corp.ProductDisplay
          from Corp.ProductDisplay t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CorpProductDisplayId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }


    /// <summary>
    /// Deletes a single row by its id; setById uses it for Delete status. It leaves workList
    /// untouched.
    /// </summary>
    private void deleteByPk(CorpProductDisplayStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inCorpProductDisplayId", struc.CorpProductDisplayId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Corp.ProductDisplay where (CorpProductDisplayId = @inCorpProductDisplayId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception ex) {
        throw new Exception(ex.Message);
      }
    }
    #endregion ___ Delete ___

    #region ___ Upsert ___
    /// <summary>
    /// Binds one input per column in table order. Both colors are packed to int with ColorToRBG,
    /// and StreamInterest is narrowed to byte. outAutoId is added last, because UpsertTable locates
    /// it by position.
    /// </summary>
    private void SetupUpdate(CorpProductDisplayStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCorpProductDisplayId", struc.CorpProductDisplayId);
      phdAdo.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);
      phdAdo.AddInputParameter<int>("inCaseProjectionQualifierId", struc.CaseProjectionQualifierId);
      phdAdo.AddInputParameter<int>("inDisplayAttr", struc.DisplayAttr);
      phdAdo.AddInputParameter<int>("inProdType", struc.ProdType);
      phdAdo.AddInputParameter<int>("inProductColor", PRIVARA.Common.ColorConvert.ColorToRBG(struc.ProductColor));
      phdAdo.AddInputParameter<int>("inProductLine", struc.ProductLine);
      phdAdo.AddInputParameter<int>("inPrintColor", PRIVARA.Common.ColorConvert.ColorToRBG(struc.PrintColor));
      phdAdo.AddInputParameter<int>("inProductSymbol", struc.ProductSymbol);
      phdAdo.AddInputParameter<int>("inProductPLine", struc.ProductPLine);
      phdAdo.AddInputParameter<bool>("inHistSym", struc.HistSym);
      phdAdo.AddInputParameter<bool>("inProjSym", struc.ProjSym);
      phdAdo.AddInputParameter<bool>("inProjOverHist", struc.ProjOverHist);
      phdAdo.AddInputParameter<int>("inCorpStreamId", struc.CorpStreamId);
      phdAdo.AddInputParameter<byte>("inStreamInterest", (byte)struc.StreamInterest);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// The last parameter index is Count - 1. SetupUpdate adds 15 inputs and 1 output, so outAutoId
    /// is at index 15. Status is set to Clean through ref, so the caller's copy is updated. For
    /// Change, callers ignore the returned id.
    /// </summary>
    private int UpsertTable(ref CorpProductDisplayStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);
      int nextId = phdAdo.ExecuteNonQueryOut("corp.Upsert_CorpProductDisplay", CommandType.StoredProcedure, (phdAdo.Command.Parameters.Count - 1));
      struc.Status = RecordStatus.Clean;
      return nextId;
    }
    #endregion ___ Upsert ___

    /// <summary>
    /// Works only on the passed struct and returns it with its updated status and, for Insert, its
    /// new id. A Delete leaves the status unchanged. Any other status opens and closes the
    /// connection without issuing a command.
    /// </summary>
    public override CorpProductDisplayStruc setById(CorpProductDisplayStruc struc) {
      bool transOpen = false;
      lock (lockObj) {
        try {
          transOpen = OpenConn(false);
          switch (struc.Status) {
            case RecordStatus.Insert:
                struc.CorpProductDisplayId = UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Change:
                UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              deleteByPk(struc);
              break;
            default:
              break;
          }
        } catch (Exception ex) {
          this.PhdAdoClass.TransactionError = true;
          throw (new Exception(ex.Message));
        } finally {
          CloseConn(transOpen, false);
        }
      }
      return struc;
    }

    #endregion --- Set By ID ---

    #region --- Workers ---
    /// <summary>
    /// getAll uses this overload and passes -1 as inProductId to Corp.readProductDisplay.
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inProductId", -1);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "Corp.readProductDisplay";
    }

    /// <summary>
    /// Same command as the parameterless PrepRead, but with the caller's productId as inProductId.
    /// </summary>
    private void PrepRead(int productId) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter<int>("inProductId", productId);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "Corp.readProductDisplay";
    }

    /// <summary>
    /// Each reader row is turned into a fresh workStruct and added with AddFromRead until Read
    /// returns false.
    /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// 0 - CorpProductDisplayId integer
    /// 1 - CorpProductId integer
    /// 2 - CaseProjectionQualifierId integer
    /// 3 - DisplayAttr integer
    /// 4 - ProdType integer
    /// 5 - ProductColor integer
    /// 6 - ProductLine integer
    /// 7 - PrintColor integer
    /// 8 - ProductSymbol integer
    /// 9 - ProductPLine integer
    /// 10 - HistSym boolean
    /// 11 - ProjSym boolean
    /// 12 - ProjOverHist boolean
    /// 13 - CorpStreamId integer
    /// 14 - StreamInterest byte
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new CorpProductDisplayStruc();
      workStruct.CorpProductDisplayId = this.PhdAdoClass.GetInt32(0);
      workStruct.CorpProductId = this.PhdAdoClass.GetInt32(1);
      workStruct.CaseProjectionQualifierId = this.PhdAdoClass.GetInt32(2);
      workStruct.DisplayAttr = this.PhdAdoClass.GetInt32(3);
      workStruct.ProdType = this.PhdAdoClass.GetInt32(4);
      // Colors come back from int through RBGToColor, the reverse of the ColorToRBG packing in
      // SetupUpdate.
      workStruct.ProductColor = PRIVARA.Common.ColorConvert.RBGToColor(this.PhdAdoClass.GetInt32(5));
      workStruct.ProductLine = this.PhdAdoClass.GetInt32(6);
      workStruct.PrintColor = PRIVARA.Common.ColorConvert.RBGToColor(this.PhdAdoClass.GetInt32(7));
      workStruct.ProductSymbol = this.PhdAdoClass.GetInt32(8);
      workStruct.ProductPLine = this.PhdAdoClass.GetInt32(9);
      workStruct.HistSym = this.PhdAdoClass.GetBoolean(10);
      workStruct.ProjSym = this.PhdAdoClass.GetBoolean(11);
      workStruct.ProjOverHist = this.PhdAdoClass.GetBoolean(12);
      workStruct.CorpStreamId = this.PhdAdoClass.GetInt32(13);
      // The stored byte is cast straight to the enum; no range check is made.
      workStruct.StreamInterest = (Stream_InterestEnum)this.PhdAdoClass.GetByte(14);
    }

    /// <summary>
    /// Called from both constructors; it sets TableId and TableName and builds the column schema.
    /// </summary>
    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("Corp.ProductDisplay");
      TableName = "Corp.ProductDisplay";
      this.buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }
    #endregion --- Workers ---
    #region --- Events - Add, Change and Delete ---
    /// <summary>
    /// Every list add fires CorpProductDisplayListAdded with the row and marks the list dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, CorpProductDisplayStruc data) {
      PhdDbEventArgs<CorpProductDisplayStruc> phdDbEventArgs = new PhdDbEventArgs<CorpProductDisplayStruc>(data, "CorpProductDisplayList");
      evMgr.Fire(CorpProductDisplayEvEnum.CorpProductDisplayListAdded, this, phdDbEventArgs);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, CorpProductDisplayStruc data) {
      PhdDbEventArgs<CorpProductDisplayStruc> phdDbEventArgs = new PhdDbEventArgs<CorpProductDisplayStruc>(data, "CorpProductDisplayList");
      evMgr.Fire(CorpProductDisplayEvEnum.CorpProductDisplayListChanged, this, phdDbEventArgs);
      // A change that sets Delete status also records the row through saveToDeleted; DeleteByPk
      // reads DeletedList when setAll runs.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    /// <summary>
    /// Fires CorpProductDisplayListDeleted and marks the list dirty; it does not record the row
    /// itself.
    /// </summary>
    protected override void ListDeleteEventHandler(object sender, CorpProductDisplayStruc data) {
      PhdDbEventArgs<CorpProductDisplayStruc> phdDbEventArgs = new PhdDbEventArgs<CorpProductDisplayStruc>(data, "CorpProductDisplayList");
      evMgr.Fire(CorpProductDisplayEvEnum.CorpProductDisplayListDeleted, this, phdDbEventArgs);
      workList.ListDirty = true;
    }
    #endregion --- Events - Add, Change and Delete ---

    #region --- Table Schema - CorpProductDisplay v2.0 ---
    /// <summary>
    /// Columns follow the reader ordinals 0 to 14 used in fillWorkStruct. Only the id column gets
    /// the extra true argument. RowAction has no matching field in the struct.
    /// </summary>
    protected void buildTableSchema() {
      base.createDataTable("CorpProductDisplay");
      base.buildTableSchema("CorpProductDisplayId", "int", true);
      base.buildTableSchema("CorpProductId", "int");
      base.buildTableSchema("CaseProjectionQualifierId", "int");
      base.buildTableSchema("DisplayAttr", "int");
      base.buildTableSchema("ProdType", "int");
      base.buildTableSchema("ProductColor", "int");
      base.buildTableSchema("ProductLine", "int");
      base.buildTableSchema("PrintColor", "int");
      base.buildTableSchema("ProductSymbol", "int");
      base.buildTableSchema("ProductPLine", "int");
      base.buildTableSchema("HistSym", "bool");
      base.buildTableSchema("ProjSym", "bool");
      base.buildTableSchema("ProjOverHist", "bool");
      base.buildTableSchema("CorpStreamId", "int");
      base.buildTableSchema("StreamInterest", "byte");
      base.buildTableSchema("RowAction", "int");
    }
    #endregion --- Table Schema ---
  }
}
