/*
 * Keeps an in-memory work list of LabelProjectionBasisStruc records in step with the
 * PhdDefaults.labels.ProjectionBasis table, using the inherited PhdAdoClass command object. A read
 * first sets one of three select statements, then opens a read connection, looks up the column
 * positions by name and appends one struc per row. A save replays the list in status order:
 * deletes, then changes, then inserts. Inserts and changes share a merge statement whose output
 * parameter returns a new identity. Everything that touches the connection runs under lockObj, and
 * the list handlers raise EventManager events and set ListDirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class LabelProjectionBasisClass : phdSqlBaseTable<LabelProjectionBasisStruc> {

    /// <summary>
    /// Monitor owned by this object alone, so the static instance and objects from
    /// LabelProjectionBasisClassNewInstance lock independently.
    /// </summary>
    object lockObj;

    /// <summary>
    /// The static instance is created once from the parameterless constructor. The factory below
    /// never reuses it and builds a new object passing dalLabel to the base table.
    /// </summary>
    public static LabelProjectionBasisClass LabelProjectionBasisClassInstance {
      get { return instance; }
    }

    private static readonly LabelProjectionBasisClass instance 
        = new LabelProjectionBasisClass();

    public static LabelProjectionBasisClass LabelProjectionBasisClassNewInstance(string dalLabel) {
      return new LabelProjectionBasisClass(dalLabel);
    }

    public SequenceGenerator seqGenerator;

    string updateStatment =
        "merge PhdDefaults.labels.ProjectionBasis as target using\r\n" +
        "      (select @inProjectionBasisId, @inDisplayLabel, @inLabel) as \r\n" +
        "      source (ProjectionBasisId, DisplayLabel, Label) on\r\n" +
        "        target.ProjectionBasisId = source.ProjectionBasisId\r\n" +
        "      when matched then \r\n" +
        "       update set\r\n" +
        "         target.DisplayLabel = source.DisplayLabel,\r\n" +
        "        target.Label = source.Label\r\n" +
        "      when not matched then \r\n" +
        "        insert(DisplayLabel, Label)\r\n" +
        "        values(source.DisplayLabel, source.Label); \r\n" +
        "        select @outAutoId = scope_identity(); \r\n" +
        "        if (@outAutoId is null) begin \r\n" +
        "          set @outAutoId = -1;\r\n" +
        "        end; ";


    /// <summary>
    /// setupSqlStatements runs while lockObj is still null, so a lock taken during setup would
    /// throw.
    /// </summary>
    internal LabelProjectionBasisClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal LabelProjectionBasisClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// PrepRead and doTheRead both run under lockObj. doTheRead takes the same lock again, which
    /// does not block because C# monitor locks are reentrant on the owning thread.
    /// </summary>
    public override phdBaseListCl<LabelProjectionBasisStruc> getAll() {

      lock (lockObj) {
        PrepRead();
        doTheRead();
        return workList;
      }
    }

    /// <summary>
    /// Reads by struc.LabelProjectionBasisId alone and returns the workList field. The list holds
    /// no rows when no row has that id.
    /// </summary>
    public override phdBaseListCl<LabelProjectionBasisStruc> getByPk(LabelProjectionBasisStruc struc) {
      lock (lockObj) {
        PrepRead(struc.LabelProjectionBasisId);
        doTheRead();
        return workList;
      }
    }

    /// <summary>
    /// Produces a cleared struc with only the key set, suitable for getByPk.
    /// </summary>
    public LabelProjectionBasisStruc primePkFields(int inLabelProjectionBasisId) {
      LabelProjectionBasisStruc returnLabelProjectionBasisStruc = new LabelProjectionBasisStruc();
      returnLabelProjectionBasisStruc.Clear();
      returnLabelProjectionBasisStruc.LabelProjectionBasisId = inLabelProjectionBasisId;

      return returnLabelProjectionBasisStruc;
    }

    /// <summary>
    /// struc.Label carries the DisplayLabel value loaded by fillWorkStruct, so this compares
    /// against DisplayLabel.
    /// </summary>
    public override phdBaseListCl<LabelProjectionBasisStruc> getByLabel(LabelProjectionBasisStruc struc) {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// Matches on DisplayLabel. PrepRead runs inside the lock.
    /// </summary>
    public virtual phdBaseListCl<LabelProjectionBasisStruc> getByLabel(string inLabel) {
      Boolean connIsOpen = false;

      lock (lockObj) {
        PrepRead(inLabel);

        WorkList.Clear();

        try {
          connIsOpen = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex) {
          // The wrapped exception keeps the original as its inner exception, and CloseConn is
          // called with false if OpenConn never returned.
          throw new Exception("Unable to read the Projection Basis table.", ex);
        }
        finally {

          CloseConn(connIsOpen, false);
        }
      }

      return WorkList;
    }

    /// <summary>
    /// Applies pending edits over one connection opened with true. Every delete goes first, then
    /// every change, then every insert, each in list order, and any other status is ignored. A
    /// failure marks PhdAdoClass.TransactionError and rethrows only the message text, and the
    /// finally block passes true to CloseConn as well.
    /// </summary>
    public override void setAll() {

      LabelProjectionBasisStruc curWorkStruct = new LabelProjectionBasisStruc();
      Boolean connIsOpen = false;

      lock (lockObj) {

        try {

          connIsOpen = OpenConn(true);

          /// Make the deletes
          /// Sequence order matters

          for (int i = 0; i < workList.Count; i++)
          {
            curWorkStruct = workList[i];

            if (curWorkStruct.Status == RecordStatus.Delete)
            {

              SetRow(ref curWorkStruct);

            }

          }

          /// Make the updates
          /// Sequence order matters

          for (int i = 0; i < workList.Count; i++)
          {
            curWorkStruct = workList[i];

            if (curWorkStruct.Status == RecordStatus.Change)
            {

              SetRow(ref curWorkStruct);

            }

          }

          /// Make the adds
          /// Sequence order matters

          for (int i = 0; i < workList.Count; i++)
          {
            curWorkStruct = workList[i];

            if (curWorkStruct.Status == RecordStatus.Insert)
            {

              SetRow(ref curWorkStruct);

            }
          }
        }
        catch (Exception ex) {

          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally {

          CloseConn(connIsOpen, true);
        }
      }
    }

    /// <summary>
    /// Single-record save under the same lock as setAll. The returned struc has a fresh id and
    /// Clean status after an insert, Clean status after a change, and is unchanged after a delete
    /// or an unhandled status.
    /// </summary>
    public LabelProjectionBasisStruc setById(LabelProjectionBasisStruc struc) {

      Boolean connIsOpen = false;

      lock (lockObj) {
        try {
          connIsOpen = OpenConn(true);
          SetRow(ref struc);
        }
        catch (Exception ex) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        }
        finally {
          CloseConn(connIsOpen, true);
        }
      }
      return struc;
    }

    /// <summary>
    /// Both upsert branches execute the same merge. Only Insert writes the result into the id,
    /// because a change would receive -1 back.
    /// </summary>
    private void SetRow(ref LabelProjectionBasisStruc struc) {

      switch (struc.Status) {

        case RecordStatus.Insert:
          /// Read for primary key assignment
          struc.LabelProjectionBasisId = UpsertTable(ref struc, PhdAdoClass);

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
    }

    /// <summary>
    /// Stale parameters from the previous row are cleared before the id parameter is added. Errors
    /// keep only their message, and the caller then sets TransactionError.
    /// </summary>
    private void deleteByPk(LabelProjectionBasisStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter(
        "inLabelProjectionBasisId",
        struc.LabelProjectionBasisId);

      PhdAdoClass.CmdType = CommandType.Text;

      this.PhdAdoClass.CmdText =
        "delete from phdDefaults.Labels.ProjectionBasis " +
        "where (ProjectionBasisId = @inLabelProjectionBasisId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception e) {
        throw new Exception(e.Message);
      }
    }

    /// <summary>
    /// outAutoId must remain the final parameter, because UpsertTable passes Parameters.Count - 1
    /// as the output index. The display column always takes struc.Label. The Label column takes
    /// dbLabel unless it is null or empty, in which case struc.Label is used. Example: Label "P50"
    /// with dbLabel null writes "P50" twice.
    /// </summary>
    private void SetupUpdate(
      LabelProjectionBasisStruc struc,
      IPhdAdo phdAdo) {

      phdAdo.clearParameters();

      // make sure this is called before any other addInputParameter calls
      // do not change the order of the parameters

      phdAdo.AddInputParameter(
        "inProjectionBasisId",
        struc.LabelProjectionBasisId);

      phdAdo.AddInputParameter(
        "inDisplayLabel",
        struc.Label);

      if ((struc.dbLabel == null) ||
          (struc.dbLabel == String.Empty)) {
        phdAdo.AddInputParameter(
          "inLabel",
          struc.Label);
      }
      else {
        phdAdo.AddInputParameter(
          "inLabel",
          struc.dbLabel);
      }
      phdAdo.AddOutputParameter<int>(
        "outAutoId");
    }

    /// <summary>
    /// Status turns Clean only after the merge succeeds, so a record that throws stays pending. The
    /// ref parameter carries the new status back to the caller.
    /// </summary>
    private int UpsertTable(
      ref LabelProjectionBasisStruc struc,
      IPhdAdo phdAdo) {

      SetupUpdate(struc, phdAdo);

      int id = phdAdo.ExecuteNonQueryOut(
        updateStatment,
        CommandType.Text,
        PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return id;
    }

    /// <summary>
    /// Lists every row sorted by DisplayLabel. Like the other two overloads, it resets parameters
    /// and only stages the command for ReadRows.
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select pb.ProjectionBasisId, pb.DisplayLabel, pb.Label\r\n" +
        "          from PhdDefaults.labels.ProjectionBasis pb\r\n" +
        "          order by pb.DisplayLabel";
    }

    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter(
        "inLabel",
        inLabel);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select pb.ProjectionBasisId, pb.DisplayLabel, pb.Label\r\n" +
        "          from PhdDefaults.labels.ProjectionBasis pb\r\n" +
        "          where (pb.DisplayLabel = @inLabel); ";
    }

    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter(
        "inId",
        inId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select pb.ProjectionBasisId, pb.DisplayLabel, pb.Label\r\n" +
        "          from PhdDefaults.labels.ProjectionBasis pb\r\n" +
        "          where (pb.ProjectionBasisId = @inId); ";
    }

    /// <summary>
    /// Opens the reader, primes the column positions from it, then builds and appends one new struc
    /// per row. An empty result adds nothing to the list.
    /// </summary>
    private void ReadRows() {

      PhdAdoClass.ExecuteReader();

      PrimeOrdinals();

      while (PhdAdoClass.Read()) {

        fillWorkStruct();

        workList.Add(workStruct);
      }
    }

    /// <summary>
    /// The struc's Label gets the DisplayLabel column and dbLabel gets the Label column, both
    /// trimmed. SetupUpdate maps them back the other way on save.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new LabelProjectionBasisStruc();

      workStruct.LabelProjectionBasisId =
        PhdAdoClass.GetInt32(LabelProjectionBasisConst.LabelProjectionBasisIdPos);

      workStruct.Label =
        PhdAdoClass.GetString(LabelProjectionBasisConst.DisplayLabelPos).Trim();

      workStruct.dbLabel =
        PhdAdoClass.GetString(LabelProjectionBasisConst.LabelPos).Trim();

    }

    /// <summary>
    /// LabelProjectionBasisConst positions are static, so all instances share them, and each read
    /// overwrites them.
    /// </summary>
    private void PrimeOrdinals() {
      LabelProjectionBasisConst.LabelProjectionBasisIdPos = PhdAdoClass.GetOrdinal("ProjectionBasisId");
      LabelProjectionBasisConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
      LabelProjectionBasisConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
    }

    /// <summary>
    /// Clears the list, then opens with false and reads. Failures are rethrown with the inner
    /// exception attached, and the finally block passes the same false flag to CloseConn.
    /// </summary>
    private void doTheRead() {
      Boolean connIsOpen = false;

      lock (lockObj) {
        WorkList.Clear();

        try {
          connIsOpen = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex) {
          throw new Exception(
            "Unable to read the LabelProjectionBasis table.", ex);
        }
        finally {

          CloseConn(connIsOpen, false);
        }
      }
    }



    /// <summary>
    /// Names the table, builds the DataTable schema and gives this instance its own seqGenerator.
    /// </summary>
    private void setupSqlStatements()
    {
      this.TableName = "ProjectionBasis";

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Each list handler raises its LabelProjectionBasisEvEnum event for
    /// "LabelProjectionBasisList", then marks the list dirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, LabelProjectionBasisStruc data)
    {
      PhdDbEventArgs < LabelProjectionBasisStruc> args =
        new PhdDbEventArgs<LabelProjectionBasisStruc>(data, "LabelProjectionBasisList");

      evMgr.Fire(LabelProjectionBasisEvEnum.LabelProjectionBasisListAdded, this, args);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, LabelProjectionBasisStruc data)
    {
      PhdDbEventArgs < LabelProjectionBasisStruc> args = 
        new PhdDbEventArgs <LabelProjectionBasisStruc>(data, "LabelProjectionBasisList");

      evMgr.Fire(LabelProjectionBasisEvEnum.LabelProjectionBasisListChanged, this, args);

      // A record whose new status is Delete is also saved to the list's deleted store.
      if (data.Status == RecordStatus.Delete)
        WorkList.saveToDeleted(data);

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, LabelProjectionBasisStruc data)
    {
      PhdDbEventArgs < LabelProjectionBasisStruc> args =
        new PhdDbEventArgs<LabelProjectionBasisStruc>(data, "LabelProjectionBasisList");

      evMgr.Fire(LabelProjectionBasisEvEnum.LabelProjectionBasisListDeleted, this, args);

      workList.ListDirty = true;
    }

    #region bottom

    /// <summary>
    /// Builds the in-memory DataTable named LabelProjectionBasis. The id column is the only one
    /// given true as the third argument.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("LabelProjectionBasis");

      buildTableSchema("LabelProjectionBasisId", "int", true);
      buildTableSchema("DisplayLabel", "string");
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }

    #endregion
  }

}
