/*
 * Reads and writes rows of the PhdDefaults.labels.HistoryBasis table through the inherited
 * PhdAdoClass command object and a work list of LabelHistoryBasisStruc records. A PrepRead
 * overload sets the query text first. A read then opens a connection, looks up the column
 * positions and fills the work list row by row. Writes walk the list by record status, and one
 * merge statement serves both inserts and changes, returning the new identity. Every path that
 * opens a connection does so under the per-instance lockObj, and the list event handlers fire
 * EventManager events and mark the list dirty.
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
  public class LabelHistoryBasisClass : phdSqlBaseTable<LabelHistoryBasisStruc> {

    /// <summary>
    /// Per-instance monitor for the open, execute and close sequence. The shared singleton and each
    /// object from LabelHistoryBasisClassNewInstance have separate monitors, so they do not block
    /// one another.
    /// </summary>
    object lockObj;

    /// <summary>
    /// The shared instance is built once by the parameterless constructor.
    /// LabelHistoryBasisClassNewInstance instead returns a new object built with the given dalLabel
    /// on every call, and nothing caches it.
    /// </summary>
    public static LabelHistoryBasisClass LabelHistoryBasisClassInstance {
      get { return instance; }
    }

    private static readonly LabelHistoryBasisClass instance 
        = new LabelHistoryBasisClass();

    public static LabelHistoryBasisClass LabelHistoryBasisClassNewInstance(string dalLabel) {
      return new LabelHistoryBasisClass(dalLabel);
    }

    public SequenceGenerator seqGenerator;

    string updateStatment =
        "merge PhdDefaults.labels.HistoryBasis as target using\r\n" +
        "        (select @inHistoryBasisId, @inDisplayLabel, @inLabel) as \r\n" +
        "        source (HistoryBasisId, DisplayLabel, Label) on\r\n" +
        "          target.HistoryBasisId = source.HistoryBasisId\r\n" +
        "        when matched then \r\n" +
        "         update set\r\n" +
        "           target.DisplayLabel = source.DisplayLabel,\r\n" +
        "       \t  target.Label = source.Label\r\n" +
        "        when not matched then \r\n" +
        "          insert(DisplayLabel, Label)\r\n" +
        "          values(source.DisplayLabel, source.Label);\r\n" +
        "        select @outAutoId = scope_identity(); \r\n" +
        "        if (@outAutoId is null) begin \r\n" +
        "          set @outAutoId = -1;\r\n" +
        "        end; ";


    /// <summary>
    /// Both constructors call setupSqlStatements before lockObj is assigned, so nothing reached
    /// from that setup can lock on lockObj.
    /// </summary>
    internal LabelHistoryBasisClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal LabelHistoryBasisClass(string dalLabel)
      : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Reads every row ordered by DisplayLabel. It returns the workList field itself, the same list
    /// that doTheRead refills, not a copy.
    /// </summary>
    public override phdBaseListCl<LabelHistoryBasisStruc> getAll() {

      PrepRead();
      doTheRead();
      return workList;
    }

    /// <summary>
    /// Only struc.LabelHistoryBasisId is used. The list comes back empty when no row has that id,
    /// and primePkFields builds a key-only struc for this purpose.
    /// </summary>
    public override phdBaseListCl<LabelHistoryBasisStruc> getByPk(LabelHistoryBasisStruc struc) {
      PrepRead(struc.LabelHistoryBasisId);
      doTheRead();
      return workList;
    }

    /// <summary>
    /// Clear runs before the id is set, so every other field keeps its cleared value and only the
    /// key is filled in.
    /// </summary>
    public LabelHistoryBasisStruc primePkFields(int inLabelHistoryBasisId) {
      LabelHistoryBasisStruc returnLabelHistoryBasisStruc = new LabelHistoryBasisStruc();
      returnLabelHistoryBasisStruc.Clear();
      returnLabelHistoryBasisStruc.LabelHistoryBasisId = inLabelHistoryBasisId;

      return returnLabelHistoryBasisStruc;
    }

    /// <summary>
    /// After a read, struc.Label holds the DisplayLabel column, so this lookup matches
    /// DisplayLabel, not the Label column.
    /// </summary>
    public override phdBaseListCl<LabelHistoryBasisStruc> getByLabel(LabelHistoryBasisStruc struc) {
      return getByLabel(struc.Label);
    }

    /// <summary>
    /// The query and its parameter are set before the lock is taken. Only the list clear, the open,
    /// the read and the close happen under it.
    /// </summary>
    public virtual phdBaseListCl<LabelHistoryBasisStruc> getByLabel(string inLabel) {
      Boolean connIsOpen = false;

      PrepRead(inLabel);

      WorkList.Clear();

      lock (lockObj) {
        try {
          connIsOpen = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex) {
          // The original exception is kept as the inner exception. CloseConn receives whatever
          // OpenConn returned, or false if the open itself threw.
          throw new Exception("Unable to read the dbo.LabelHistoryBasis table.", ex);
        }
        finally {

          CloseConn(connIsOpen, false);
        }
      }

      return WorkList;
    }

    /// <summary>
    /// Sends pending work-list changes in three passes over one connection opened with true:
    /// deletes, then changes, then inserts, each pass in list order. Records with any other status
    /// are skipped. On failure TransactionError is set on PhdAdoClass before a new exception
    /// carrying only the message is thrown, and the finally block passes the same true flag to
    /// CloseConn.
    /// </summary>
    public override void setAll() {

      LabelHistoryBasisStruc curWorkStruct = new LabelHistoryBasisStruc();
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
    /// Writes one record with the same lock and connection pattern as setAll, then returns it.
    /// After an insert it carries the new id and Clean status, after a change only Clean, and after
    /// a delete it is as passed in. A record with any other status opens and closes the connection
    /// without writing.
    /// </summary>
    public LabelHistoryBasisStruc setById(LabelHistoryBasisStruc struc) {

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
    /// Insert and change both run the merge, but only the insert stores the returned value as the
    /// id; for a change the merge would return -1.
    /// </summary>
    private void SetRow(ref LabelHistoryBasisStruc struc) {

      switch (struc.Status) {

        case RecordStatus.Insert:
          /// Read for primary key assignment
          struc.LabelHistoryBasisId = UpsertTable(ref struc, PhdAdoClass);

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
    /// Parameters are cleared first because the shared command object still holds those of the
    /// previous row. A failure is rethrown with its message only, and the caller's catch sets
    /// TransactionError.
    /// </summary>
    private void deleteByPk(LabelHistoryBasisStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter(
        "inLabelHistoryBasisId",
        struc.LabelHistoryBasisId);

      PhdAdoClass.CmdType = CommandType.Text;

      this.PhdAdoClass.CmdText =
        "delete from PhdDefaults.Labels.HistoryBasis " +
        "where (HistoryBasisId = @inLabelHistoryBasisId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception e) {
        throw new Exception(e.Message);
      }
    }

    /// <summary>
    /// The order of the parameters matters. UpsertTable reads the output at index Parameters.Count
    /// - 1, so outAutoId has to be added last. DisplayLabel always receives struc.Label, and Label
    /// falls back to struc.Label when dbLabel is null or empty. Example: Label "Net" with dbLabel
    /// "" sends "Net" to both columns, while dbLabel "NET_V" would be sent as is.
    /// </summary>
    private void SetupUpdate(
      LabelHistoryBasisStruc struc,
      IPhdAdo phdAdo) {

      phdAdo.clearParameters();

      // make sure this is called before any other addInputParameter calls
      // do not change the order of the parameters

      phdAdo.AddInputParameter(
        "inHistoryBasisId",
        struc.LabelHistoryBasisId);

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
    /// Status becomes Clean only after ExecuteNonQueryOut returns, so a record whose write throws
    /// keeps its pending status. Because struc is passed by ref, the caller's variable sees the
    /// change.
    /// </summary>
    private int UpsertTable(
      ref LabelHistoryBasisStruc struc,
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
    /// Each PrepRead overload drops leftover parameters and replaces the command text, and nothing
    /// runs until ReadRows. All three select the same three columns, which PrimeOrdinals then finds
    /// by name.
    /// </summary>
    private void PrepRead() {
      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select hb.HistoryBasisId, hb.DisplayLabel, hb.Label\r\n" +
        "          from PhdDefaults.labels.HistoryBasis hb\r\n" +
        "          order by hb.DisplayLabel";
    }

    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter(
        "inLabel",
        inLabel);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select hb.HistoryBasisId, hb.DisplayLabel, hb.Label\r\n" +
        "          from PhdDefaults.labels.HistoryBasis hb\r\n" +
        "          where (hb.DisplayLabel = @inLabel)";
    }

    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();

      PhdAdoClass.AddInputParameter(
        "inId",
        inId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "select hb.HistoryBasisId, hb.DisplayLabel, hb.Label\r\n" +
        "          from PhdDefaults.labels.HistoryBasis hb\r\n" +
        "          where (hb.HistoryBasisId = @inId)";
    }

    /// <summary>
    /// The reader is opened before PrimeOrdinals because the positions come from it. A new struc is
    /// built and appended for each row, and an empty result adds nothing.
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
    /// Label receives the trimmed DisplayLabel column and dbLabel the trimmed Label column, the
    /// reverse of the mapping SetupUpdate uses on write.
    /// </summary>
    protected override void fillWorkStruct() {
      workStruct = new LabelHistoryBasisStruc();

      workStruct.LabelHistoryBasisId =
        PhdAdoClass.GetInt32(LabelHistoryConst.LabelHistoryBasisIdPos);

      workStruct.Label =
        PhdAdoClass.GetString(LabelHistoryConst.DisplayLabelPos).Trim();

      workStruct.dbLabel =
        PhdAdoClass.GetString(LabelHistoryConst.LabelPos).Trim();

    }

    /// <summary>
    /// These positions are static LabelHistoryConst fields, shared by every instance and rewritten
    /// at the start of each read.
    /// </summary>
    private void PrimeOrdinals() {
      LabelHistoryConst.LabelHistoryBasisIdPos = PhdAdoClass.GetOrdinal("HistoryBasisId");
      LabelHistoryConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
      LabelHistoryConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
    }

    /// <summary>
    /// Read body shared by getAll and getByPk. It clears the list, opens with false and reads under
    /// the lock, and the finally block passes the same false flag to CloseConn.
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
            "Unable to read the LabelHistoryBasis table.", ex);
        }
        finally {

          CloseConn(connIsOpen, false);
        }
      }
    }



    /// <summary>
    /// Sets the table name and builds the in-memory schema. A new seqGenerator is created for each
    /// instance.
    /// </summary>
    private void setupSqlStatements()
    {
      this.TableName = "HistoryBasis";

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    /// <summary>
    /// Each list handler fires its LabelHistoryBasisEvEnum event with the list name
    /// "LabelHistoryBasisList", then sets ListDirty.
    /// </summary>
    protected override void ListAddEventHandler(object sender, LabelHistoryBasisStruc data)
    {
      PhdDbEventArgs < LabelHistoryBasisStruc> args =
        new PhdDbEventArgs<LabelHistoryBasisStruc>(data, "LabelHistoryBasisList");

      evMgr.Fire(LabelHistoryBasisEvEnum.LabelHistoryBasisListAdded, this, args);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, LabelHistoryBasisStruc data)
    {
      PhdDbEventArgs < LabelHistoryBasisStruc> args = 
        new PhdDbEventArgs <LabelHistoryBasisStruc>(data, "LabelHistoryBasisList");

      evMgr.Fire(LabelHistoryBasisEvEnum.LabelHistoryBasisListChanged, this, args);

      // Only a change to Delete status also copies the record into the list's deleted store, after
      // the event has fired.
      if (data.Status == RecordStatus.Delete)
        WorkList.saveToDeleted(data);

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, LabelHistoryBasisStruc data)
    {
      PhdDbEventArgs < LabelHistoryBasisStruc> args =
        new PhdDbEventArgs<LabelHistoryBasisStruc>(data, "LabelHistoryBasisList");

      evMgr.Fire(LabelHistoryBasisEvEnum.LabelHistoryBasisListDeleted, this, args);

      workList.ListDirty = true;
    }

    #region bottom

    /// <summary>
    /// Builds the in-memory DataTable named LabelHistoryBasis. Only the id column passes true as
    /// the third argument, and RowAction sits beside the two label columns.
    /// </summary>
    protected void buildTableSchema()
    {
      createDataTable("LabelHistoryBasis");

      buildTableSchema("LabelHistoryBasisId", "int", true);
      buildTableSchema("DisplayLabel", "string");
      buildTableSchema("Label", "string");
      buildTableSchema("RowAction", "int");
    }

    #endregion
  }

}
