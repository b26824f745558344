/*
 * Reads Model.DepreciationGroups rows into the base class's workList and writes changed records
 * back. The constructors build the select and upsert SQL and the in-memory table schema through
 * setupSqlStatements. getAll and getByLabel fill workList in two steps: PrepRead sets the command
 * text, then ReadRows turns each reader row into a struct through fillWorkStruct. setAll and
 * setById save records through SetRow, which picks an upsert or a delete from each record's
 * Status, and they hold lockObj while they do. Each public read or save opens the shared
 * PhdAdoClass connection only if it is closed, and closes only a connection it opened itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Framework;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Tbm {
  public class ModelDepreciationGroupsClass: phdSqlBaseTable<ModelDepreciationGroupsStruc> {
    /// <summary>
    /// Held by setAll and setById so that saves on the same instance run one at a time; the read
    /// methods do not take it.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;

    #region constuctors 
    internal ModelDepreciationGroupsClass() {
      setupSqlStatements();
      lockObj = new object(); 
    }

    internal ModelDepreciationGroupsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object(); 
    }
    #endregion

    #region singleton

    /// <summary>
    /// Shared instance built with the parameterless constructor, so its SQL and schema are set up
    /// when the type initialises; ModelDepreciationGroupsClassNewInstance gives a separate instance
    /// whose base class gets a DAL label.
    /// </summary>
    private static readonly ModelDepreciationGroupsClass instance = new ModelDepreciationGroupsClass();

    public static ModelDepreciationGroupsClass ModelDepreciationGroupsClassInstance {
      get {
        return (instance);
      }
    }

    public static ModelDepreciationGroupsClass ModelDepreciationGroupsClassNewInstance(string dalLabel) {
      return (new ModelDepreciationGroupsClass(dalLabel));
    }

    #endregion

    #region overrides

    /// <summary>
    /// Replaces the cached list with every row. PrepRead with no label selects all rows ordered by
    /// Label, Clear empties workList, and ReadRows appends each row. A read failure is wrapped with
    /// the table name, keeping the original exception as the inner exception.
    /// </summary>
    public override phdBaseListCl<ModelDepreciationGroupsStruc> getAll() {
      bool opened = false;

      PrepRead();
      Clear();
      try {
        opened = OpenConn();

        ReadRows();
      } catch(Exception ex) {
        throw new Exception("Unable to read the Model.DepreciationGroups table.", ex);
      } finally {
        CloseConn(opened);
      }

      return (workList);
    }
    #endregion

    #region select

    public ModelDepreciationGroupsStruc getByLabel(ModelDepreciationGroupsStruc struc) {
      return (getByLabel(struc.Label));
    }

    /// <summary>
    /// Looks in workList first and queries only on a miss. On a miss the matching row is appended
    /// to the existing list without clearing it, so the cache grows one label at a time. An unknown
    /// label returns a cleared record rather than null. An empty label skips the where clause in
    /// PrepRead, so a miss on "" appends every row of the table.
    /// </summary>
    public ModelDepreciationGroupsStruc getByLabel(string inLabel ) {
      ModelDepreciationGroupsStruc rec = new ModelDepreciationGroupsStruc();
      bool opened = false;

      rec.Label = inLabel;

      //See if record is already in memory - only if do not have current hash list!
      int index = workList.BinarySearch(rec);
      if(index >= 0) {
        rec = workList[index];
      } else {
        PrepRead(inLabel);
        try {
          opened = OpenConn();

          ReadRows();
        } catch(Exception ex) {
          throw new Exception("Unable to read the ModelDepreciationGroups table.", ex);
        } finally {
          CloseConn(opened);
        }

        // Sort the data.
        workList.Sort();

        //Now see if we can find it, if not then record does not exist, send back empty struct
        rec.Label = inLabel;
        // ReadRows appends rows at the end of the list, so the Sort above is needed before this
        // BinarySearch can find them.
        index = workList.BinarySearch(rec);
        if(index >= 0) {
          rec = workList[index];
        } else {
          rec.Clear();
        }
      }

      return (rec);
    }
    #endregion

    #region save

    //Save all objects within the array
    public override void setAll() {
      ModelDepreciationGroupsStruc struc = new ModelDepreciationGroupsStruc();
      bool opened = false;

      // Held until finally; the connection is closed before the lock is released.
      Monitor.Enter(lockObj);
      try {
        opened = OpenConn();

        // Each record goes through SetRow in list order, and records whose status is none of
        // Insert, Change or Delete write nothing; the first failure stops the loop.
        for(int i = 0; i < workList.Count; i++) {
          struc = workList[i];
          SetRow(ref struc);
        }
      } catch(Exception ex) {
        // Marks the shared PhdAdoClass as having a failed transaction before rethrowing; the
        // rethrown exception carries only the original message.
        PhdAdoClass.TransactionError = true;
        throw new Exception(ex.Message);
      } finally {
        CloseConn(opened);
        Monitor.Exit(lockObj);
      }
    }

    //Save a Model.DepreciationGroups based off of the table id
    public ModelDepreciationGroupsStruc setById(ModelDepreciationGroupsStruc struc) {
      // Saves one record outside the workList loop and returns it, with the new database id after
      // an insert and with Status set to Clean after an insert or change.
      bool opened = false;

      Monitor.Enter(lockObj);
      try {
        opened = OpenConn();

        SetRow(ref struc);
      } catch(Exception ex) {
        PhdAdoClass.TransactionError = true;
        throw new Exception(ex.Message);
      } finally {
        CloseConn(opened);
        Monitor.Exit(lockObj);
      }

      return (struc);
    }

    #region workers

    /// <summary>
    /// Only Insert keeps the id that UpsertTable returns; Change discards it.
    /// </summary>
    private void SetRow(ref ModelDepreciationGroupsStruc struc) {

      switch (struc.Status) {
        case RecordStatus.Insert:
          struc.ModelDepreciationGroupsId = UpsertTable(ref struc, PhdAdoClass);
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
    /// Deletes one row by its id with a parameterised statement; it relies on the caller having
    /// opened the connection.
    /// </summary>
    private void deleteByPk(ModelDepreciationGroupsStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inModelDepreciationGroupsId", struc.ModelDepreciationGroupsId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "delete from Model.DepreciationGroups where (ModelDepreciationGroupsId = @inModelDepreciationGroupsId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch(Exception ex) {
        throw new Exception(ex.Message);
      }
    }

    /// <summary>
    /// The output parameter must stay the last one added, because UpsertTable reads it by the index
    /// Parameters.Count - 1.
    /// </summary>
    private void SetupUpdate(ModelDepreciationGroupsStruc struc, IPhdAdo phdAdo) {
      // Clear off the parameters.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inModelDepreciationGroupsId", struc.ModelDepreciationGroupsId);
      phdAdo.AddInputParameter("inLabel", struc.Label);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Runs the upsert built in setupSqlStatements and returns outAutoId from the last parameter
    /// slot (index 2 of 3 here). The record is then marked Clean, so a repeated SetRow on it writes
    /// nothing; if the call throws, Status is left unchanged.
    /// </summary>
    private int UpsertTable(ref ModelDepreciationGroupsStruc struc, IPhdAdo phdAdo) {
      int newId;

      SetupUpdate(struc, phdAdo);
      newId = phdAdo.ExecuteNonQueryOut(
                    PhdSqlCode.UpsertStatement,
                    CommandType.Text,
                    phdAdo.Command.Parameters.Count - 1);

      struc.Status = RecordStatus.Clean;

      return (newId);
    }
    #endregion

    #endregion

    #region read base

    /// <summary>
    /// Only sets up the command and does not open the connection; the mdg alias here must match the
    /// alias passed to BuildSelectStatment in setupSqlStatements.
    /// </summary>
    private void PrepRead(string inLabel = "") {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      //see if going after just one label
      if(inLabel != String.Empty) {
        PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (mdg.Label = @inLabel);";
        PhdAdoClass.AddInputParameter("inLabel", inLabel);
      } else {
        PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by mdg.Label;";
      }
    }

    /// <summary>
    /// Appends one struct per reader row; whether workList was cleared first is up to the caller.
    /// </summary>
    private void ReadRows() {
      //Now proceed with data read
      PhdAdoClass.ExecuteReader();
      while(PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    //Copy data to struc
    protected override void fillWorkStruct() {

      // Columns are read by position, so the select must return the id first and the label second;
      // the label has its padding trimmed.
      workStruct = new ModelDepreciationGroupsStruc();

      workStruct.ModelDepreciationGroupsId = PhdAdoClass.GetInt32(0);
      workStruct.Label = PhdAdoClass.GetString(1).Trim();
    }
    #endregion

    #region helpers

    /// <summary>
    /// Returns true only when this call opened the connection, so CloseConn leaves open a
    /// connection that an outer caller already had open.
    /// </summary>
    private bool OpenConn() {
      bool opened = false;

      if(PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      }

      return (opened);
    }

    private void CloseConn(bool opened) {
      if(opened && PhdAdoClass.State == ConnectionState.Open) {
        PhdAdoClass.closeConnection();
      }
    }
    #endregion

    #region sql statments

    /// <summary>
    /// Runs from both constructors; TableName is set first because both statement builders take it,
    /// and build failures are rethrown with only their message.
    /// </summary>
    private void setupSqlStatements() {
      TableName = "DepreciationGroups";

      try {
        PhdSqlCode.BuildSelectStatment(TableName, "model", "mdg");
        PhdSqlCode.BuildUpsertStatment(TableName, "model", "mdg");
      } catch(Exception ex) {
        throw new Exception(ex.Message);
      }

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #endregion

    #region events

    //The overrides of the add, change and delete are for sending events to whom it may concern
    protected override void ListAddEventHandler(object sender, ModelDepreciationGroupsStruc data) {
      PhdDbEventArgs<ModelDepreciationGroupsStruc> te = new PhdDbEventArgs<ModelDepreciationGroupsStruc>(data, "ModelDepreciationGroupsList");
      evMgr.Fire(ModelDepreciationGroupsEvEnum.ModelDepreciationGroupsListAdded, this, te);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ModelDepreciationGroupsStruc data) {
      PhdDbEventArgs<ModelDepreciationGroupsStruc> te = new PhdDbEventArgs<ModelDepreciationGroupsStruc>(data, "ModelDepreciationGroupsList");
      evMgr.Fire(ModelDepreciationGroupsEvEnum.ModelDepreciationGroupsListChanged, this, te);

      if(data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelDepreciationGroupsStruc data) {
      PhdDbEventArgs<ModelDepreciationGroupsStruc> te = new PhdDbEventArgs<ModelDepreciationGroupsStruc>(data, "ModelDepreciationGroupsList");
      evMgr.Fire(ModelDepreciationGroupsEvEnum.ModelDepreciationGroupsListDeleted, this, te);

      workList.ListDirty = true;
    }
    #endregion

    #region structure

    /// <summary>
    /// Defines the DataTable columns in the order shown beside them; RowAction is a third column
    /// that fillWorkStruct does not fill.
    /// </summary>
    protected void buildTableSchema() {
      //Create the table in memory 
      createDataTable("ModelDepreciationGroups");

      buildTableSchema("ModelDepreciationGroupsId", "int", true); // 0 - added true to make Read-only
      buildTableSchema("Label", "string");       // 1
      buildTableSchema("RowAction", "int");          // 2
    }
    #endregion
  
  }
}
