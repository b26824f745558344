/*
 * Reads rows of Model.Deck, joined to corp.linkDate, into the inherited work list, and writes
 * decks back through the dbo.Upsert_ModelDeck stored procedure or a direct delete. Reads take one
 * path: a select on the ADO wrapper, then ReadRows, then fillWorkStruct, then workList. Writes
 * take another: setAll or setById, then SetRow, then UpsertTable or deleteByPk, chosen by each
 * record's Status. Every public read or write opens the shared connection only if it is closed and
 * closes it only if it opened it. A caller that already holds the connection open therefore keeps
 * it open across several calls. Writes on one instance are serialized by a per-instance lock.
 */
using System;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
using System.Data;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables {
  public class ModelDeckClass : phdSqlBaseTable<ModelDeckStruc> {
    /// <summary>
    /// Built once when the type initializes and returned by ModelDeckClassInstance;
    /// ModelDeckClassNewInstance instead builds a separate object bound to the given DAL label,
    /// with its own lock, so the two never block each other.
    /// </summary>
    private static readonly ModelDeckClass instance = new ModelDeckClass();
    private object lockObj;
    public SequenceGenerator seqGenerator;
    
    public static ModelDeckClass ModelDeckClassInstance => instance;

    public static ModelDeckClass ModelDeckClassNewInstance(string dalLabel) => new ModelDeckClass(dalLabel);

#region Instantiation
    internal ModelDeckClass() { 
      setupSqlStatements();
      lockObj = new object();
    }
    internal ModelDeckClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }
#endregion
#region Public
    public void newfunc() {}
    /// <summary>
    /// Column order here is the ordinal contract for fillWorkStruct (0 = ModelDeckId … 14 =
    /// IsEnergy), and getByPk and getByLabel append their where clauses to this text, so reordering
    /// or inserting columns shifts every read.
    /// </summary>
    private string selectCode = @"select md.ModelDeckId, md.IsPublished, 
               md.Action, ld.LinkDate [StartDate], md.CapValue, md.DoNotApplyCap,
               md.CorpQualifierTypeId, md.LinkDateId,
               ld.CaseCaseId, ld.CumVal, ld.LinkSegment, ld.LinkType,
               ld.Offset, ld.ProductId, md.IsEnergy
        from Model.Deck md
        inner join corp.linkDate ld on 
          ld.LinkDateId = md.LinkDateId";

    /// <summary>
    /// Loads every deck with no filter; only PhdDbException is wrapped, and the finally block
    /// closes the connection only when this call opened it.
    /// </summary>
    public override phdBaseListCl<ModelDeckStruc> getAll() {
      bool opened = false;
      PrepRead();
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (PhdDbException err) {
        throw new Exception("Unable to read the Model.Deck table.", err);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    public override phdBaseListCl<ModelDeckStruc> getByPk(ModelDeckStruc struc) {
      bool opened = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      // The key goes in as the @inModelDeckId parameter rather than being spliced into the SQL
      // text.
      PhdAdoClass.CmdText = selectCode +
          " where (md.ModelDeckId = @inModelDeckId);";
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (PhdDbException err) {
        throw new Exception("Unable to read the ModelDeck table, by PK.", err);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    public phdBaseListCl<ModelDeckStruc> getByLabel(string label) {
      ModelDeckStruc struc = new ModelDeckStruc();
      struc.Clear();
      struc.Label = label;
      return getByLabel(struc);
    }

    /// <summary>
    /// Unlike getByPk, any exception here is wrapped, not just PhdDbException.
    /// </summary>
    public override phdBaseListCl<ModelDeckStruc> getByLabel(ModelDeckStruc struc) {
      bool opened = false;
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = selectCode +
          " where (md.label = @inLabel);";
      Clear();
      try {
        opened = OpenConn();
        ReadRows();
      } catch (Exception err) {
        throw new Exception("Unable to read the ModelDeck table, by PK.", err);
      } finally {
        CloseConn(opened);
      }

      return workList;
    }

    /// <summary>
    /// Saves every record in the work list under the lock, each dispatched by its Status through
    /// SetRow. The first failure marks the ADO wrapper's transaction as failed and rethrows a plain
    /// Exception carrying only the message, so later records are not attempted.
    /// </summary>
    public override void setAll() {
      ModelDeckStruc source = new ModelDeckStruc();
      bool opened = false;
      lock (lockObj) {
        try {
          opened = OpenConn();
          for (int i = 0; i < workList.Count; i++) {
            source = workList[i];
            SetRow(ref source);
          }
        } catch (Exception err) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(err.Message);
        } finally {
          CloseConn(opened);
        }
      }

    }

    /// <summary>
    /// Runs setById against a caller-supplied ADO object, for example one already inside a
    /// transaction, by swapping it into PhdAdoClass; the finally block restores the previous object
    /// even when the save throws.
    /// </summary>
    public override ModelDeckStruc setById(ModelDeckStruc struc, IPhdAdo ado) {
      IPhdAdo tmpado = PhdAdoClass;
      PhdAdoClass = ado;
      try {
        return setById(struc);
      } finally {
        PhdAdoClass = tmpado;
      }
    }

    /// <summary>
    /// Returns the record after SetRow has updated it through ref, so an inserted deck comes back
    /// with its new ModelDeckId and Clean status.
    /// </summary>
    public ModelDeckStruc setById(ModelDeckStruc struc) {
      bool opened = false;
      lock (lockObj) {
        try {
          opened = OpenConn();
          SetRow(ref struc);
        } catch (Exception err) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(err.Message);
        } finally {
          CloseConn(opened);
        }
      }
      return struc;
    }


    /// <summary>
    /// Insert keeps the id returned by the upsert; Change discards it because the row already has
    /// an id; Delete removes the row by key; any other status, such as Clean, is left alone.
    /// </summary>
    private void SetRow(ref ModelDeckStruc struc) {
      switch (struc.Status) {
        case RecordStatus.Insert:
          struc.ModelDeckId = UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Delete:
          deleteByPk(struc);
          break;
      }
    }

    /// <summary>
    /// StartDate's link-date fields are flattened into the same parameter set so one procedure call
    /// covers both the deck and its link date. The output parameter must stay last: 17 inputs plus
    /// outAutoId make 18 parameters, and UpsertTable reads index 18 - 1 = 17.
    /// </summary>
    private void SetupUpdate(ModelDeckStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
      phdAdo.AddInputParameter<bool>("inIsPublished", struc.IsPublished);
      phdAdo.AddInputParameter<int>("inAction", (int)struc.Action);
      phdAdo.AddInputParameter<double>("inCapValue", struc.CapValue);
      phdAdo.AddInputParameter<bool>("inDoNotApplyCap", struc.DoNotApplyCap);
      phdAdo.AddInputParameter<int>("inProdStreamDeckId", struc.ProdStreamId);
      phdAdo.AddInputParameter<int>("inLinkDateId", struc.StartDate.LinkDateId);
      phdAdo.AddInputParameter<int>("inCaseCaseId", struc.StartDate.CaseCaseId);
      phdAdo.AddInputParameter<System.DateTime>("inLinkDate", struc.StartDate.LinkDate);
      phdAdo.AddInputParameter<int>("inLinkType", (int)struc.StartDate.LinkType);
      phdAdo.AddInputParameter<int>("inOffset", struc.StartDate.Offset);
      phdAdo.AddInputParameter<int>("inProductId", struc.StartDate.ProductId);
      phdAdo.AddInputParameter<int>("inLinkSegment", struc.StartDate.LinkSegment);
      phdAdo.AddInputParameter<double>("inCumVal", struc.StartDate.CumVal);
      phdAdo.AddInputParameter<bool>("inFixedEscalation", struc.FixedEscalation);
      phdAdo.AddInputParameter<bool>("inUntilMajorCap", struc.UntilMajorCap);
      phdAdo.AddInputParameter<bool>("inIsEnergy", struc.IsEnergy);

      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    //Assumes the adoClass is in a state ready to run the proper stored procedure.
    private int UpsertTable(ref ModelDeckStruc struc, IPhdAdo phdAdo) {
      // Create the command and set its properties.

      SetupUpdate(struc, phdAdo);

      // Passing Parameters.Count - 1 points at outAutoId because SetupUpdate always adds it last.
      int autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeck",
          CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
      // Reached only if the procedure call did not throw, so a failed record keeps its Insert or
      // Change status and is sent again on the next save.
      struc.Status = RecordStatus.Clean;

      return autoId;
    }

    private void deleteByPk(ModelDeckStruc struc) {
      PhdAdoClass.clearParameters();
      // Used for records marked Delete; the id is bound as a parameter and the delete runs on the
      // already open connection.
      PhdAdoClass.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId); ;
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Model.Deck where (ModelDeckId = @inModelDeckId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (PhdDbException err) {
        throw new PhdDbException(err.Message);
      }
    }
#endregion

#region Private

    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = selectCode;
    }

    /// <summary>
    /// ExecuteReader must come first so Read can advance; each row is mapped into a fresh
    /// workStruct and appended with AddFromRead.
    /// </summary>
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Ordinals follow selectCode; column 3 is the aliased ld.LinkDate, which becomes
    /// StartDate.LinkDate.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new ModelDeckStruc();
      workStruct.ModelDeckId = PhdAdoClass.GetInt32(0);
      workStruct.IsPublished = PhdAdoClass.GetBoolean(1);
      workStruct.Action = (Deck_ActionsEnum)PhdAdoClass.GetInt32(2);
      workStruct.StartDate = new CorpLinkDateStruc();
      workStruct.StartDate.LinkDate = PhdAdoClass.GetDateTime(3);
      workStruct.CapValue = PhdAdoClass.GetDouble(4);
      workStruct.DoNotApplyCap = PhdAdoClass.GetBoolean(5);
      workStruct.CorpQualfierTypesId = PhdAdoClass.GetInt32(6);
      workStruct.LinkDateId = PhdAdoClass.GetInt32(7);
      // LinkDateId is copied into StartDate as well because SetupUpdate sends the link-date id
      // from StartDate, not from the deck.
      workStruct.StartDate.LinkDateId = workStruct.LinkDateId;
      workStruct.StartDate.CaseCaseId = PhdAdoClass.GetInt32(8);
      workStruct.StartDate.CumVal = PhdAdoClass.GetDouble(9);
      workStruct.StartDate.LinkSegment = PhdAdoClass.GetInt32(10);
      workStruct.StartDate.LinkType = (Link_DatesEnum)PhdAdoClass.GetInt32(11);
      workStruct.StartDate.Offset = PhdAdoClass.GetInt32(12);
      workStruct.StartDate.ProductId = PhdAdoClass.GetInt32(13);
      workStruct.IsEnergy = PhdAdoClass.GetBoolean(14);
    }

    /// <summary>
    /// Returns true only when this call opened the connection, so a connection someone else opened
    /// is never closed by CloseConn.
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
    /// Runs from both constructors before lockObj is assigned, so every instance gets its table
    /// identity, its schema and its own SequenceGenerator(-1, -1).
    /// </summary>
    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("Stream");
      TableName = "Stream";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

#endregion Private
    /// <summary>
    /// Case-insensitive linear search in which the first match wins; for example "base" matches
    /// "BASE". With no match it returns a new, default ModelDeckStruc rather than null, and an
    /// empty list throws instead of returning that default.
    /// </summary>
    public override ModelDeckStruc findByLabel(ModelDeckStruc idToFind) {
      ModelDeckStruc tmpStruct = new ModelDeckStruc();
      if (workList.Count > 0) {
        for (int i = 0; i < workList.Count; i++) {
          if (String.Compare(workList[i].Label, idToFind.Label, true) == 0) {
            tmpStruct = workList[i];
            break;
          }
        }
      } else {
        throw new PhdDbException("Attempt to locate a record with an empty list. " +
            "Reload the list and try again.");
      }
      return tmpStruct;
    }

    protected override void ListAddEventHandler(object sender, ModelDeckStruc data) {
      PhdDbEventArgs<ModelDeckStruc> evArgs = new PhdDbEventArgs<ModelDeckStruc>(data, "ModelDeckList");
      evMgr.Fire<ModelDeckEvEnum, PhdDbEventArgs<ModelDeckStruc>>(ModelDeckEvEnum.ModelDeckListAdded, this, evArgs);
      workList.ListDirty = true;
    }

    /// <summary>
    /// A change that marks a record Delete also stores it in the work list's deleted list; every
    /// handler ends by flagging the list dirty after firing its event.
    /// </summary>
    protected override void ListChangeEventHandler(object sender, ModelDeckStruc data) {
      PhdDbEventArgs<ModelDeckStruc> evArgs = new PhdDbEventArgs<ModelDeckStruc>(data, "ModelDeckList");
      evMgr.Fire<ModelDeckEvEnum, PhdDbEventArgs<ModelDeckStruc>>(ModelDeckEvEnum.ModelDeckListChanged, this, evArgs);
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelDeckStruc data) {
      PhdDbEventArgs<ModelDeckStruc> evArgs = new PhdDbEventArgs<ModelDeckStruc>(data, "ModelDeckList");
      evMgr.Fire<ModelDeckEvEnum, PhdDbEventArgs<ModelDeckStruc>>(ModelDeckEvEnum.ModelDeckListDeleted, this, evArgs);
      workList.ListDirty = true;
    }

    /// <summary>
    /// ModelDeckId is the only column given the extra true argument.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("ModelDeck");
      buildTableSchema("ModelDeckId", "int", true);
      buildTableSchema("Protection", "bool");
      buildTableSchema("Label", "string");
      buildTableSchema("CorpProductId", "int");
      buildTableSchema("Action", "int");
      buildTableSchema("StartDate", "date");
      buildTableSchema("CapValue", "double");
      buildTableSchema("DoNotApplyCap", "bool");
      buildTableSchema("CorpQualfierTypeId", "int");
      buildTableSchema("RowAction", "int");
    }

  }

  /// <summary>
  /// Plain value pair of a title string and an integer code, with no behavior of its own.
  /// </summary>
  public struct graphTitleDisplayStruc
  {
    public string TitleStr { get; set; }
    public int TitleCode { get; set; }
  }
}
