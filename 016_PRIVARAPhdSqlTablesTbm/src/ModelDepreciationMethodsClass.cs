/*
 * Reads Model.DepreciationMethods rows into the base class's workList and writes changed records
 * back. setupSqlStatements sets a fixed select and a merge statement when the object is built.
 * getAll and getByLabel set the command with PrepRead and fill workList with ReadRows and
 * fillWorkStruct. setAll saves the list under lockObj in three passes: one batched delete of every
 * deleted id, then changed records, then new records. Each upsert updates or inserts depending on
 * whether the id already exists. The ADO connection is opened only when it is closed, and closed
 * only by the call that opened it.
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
  public class ModelDepreciationMethodsClass: phdSqlBaseTable<ModelDepreciationMethodsStruc> {
    /// <summary>
    /// Held by setAll and setById so that saves on the same instance run one at a time; the read
    /// methods do not take it.
    /// </summary>
    private object lockObj;
    public SequenceGenerator seqGenerator;

    #region constuctors 
    internal ModelDepreciationMethodsClass() {
      setupSqlStatements();
      lockObj = new object(); 
    }

    internal ModelDepreciationMethodsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object(); 
    }
    #endregion

    #region singleton

    /// <summary>
    /// Shared instance built with the parameterless constructor;
    /// ModelDepreciationMethodsClassNewInstance gives a separate instance whose base class gets a
    /// DAL label.
    /// </summary>
    private static readonly ModelDepreciationMethodsClass instance = new ModelDepreciationMethodsClass();

    public static ModelDepreciationMethodsClass ModelDepreciationMethodsClassInstance {
      get {
        return (instance);
      }
    }

    public static ModelDepreciationMethodsClass ModelDepreciationMethodsClassNewInstance(string dalLabel) {
      return (new ModelDepreciationMethodsClass(dalLabel));
    }

    #endregion

    #region overrides

    /// <summary>
    /// Clears workList, then fills it with every row ordered by Label; on failure the original
    /// exception is kept as the inner exception of the rethrown one.
    /// </summary>
    public override phdBaseListCl<ModelDepreciationMethodsStruc> getAll() {
      bool opened = false;

      PrepRead();
      Clear();
      try {
        opened = OpenConn();

        ReadRows();
      } catch(Exception ex) {
        throw new Exception("Unable to read the Model Depreciation Methods table.", ex);
      } finally {
        CloseConn(opened);
      }

      return (workList);
    }
    #endregion

    #region select

    /// <summary>
    /// Serves from workList when the label is cached, otherwise queries that label and appends the
    /// result without clearing the list. An unknown label returns a cleared record, and a miss on
    /// "" appends every row because PrepRead then adds no where clause.
    /// </summary>
    public ModelDepreciationMethodsStruc getByLabel(string inLabel ) {
      ModelDepreciationMethodsStruc rec = new ModelDepreciationMethodsStruc();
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
          throw new Exception("Unable to read the ModelDepreciationMethods table.", ex);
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
      ModelDepreciationMethodsStruc struc = new ModelDepreciationMethodsStruc();
      bool opened = false;

      Monitor.Enter(lockObj);
      try {
        opened = OpenConn();

        // Runs first and removes Delete-status records from workList, so neither loop below sees
        // them; through this method, SetRow's Delete branch is never reached, only through
        // setById.
        DeleteByPk();
        //First write out the changed records
        for(int i = 0; i < workList.Count; i++) {
          struc = workList[i];
          // Changed records are upserted in this first pass, before any inserts; records with
          // other statuses wait for their own pass.
          if(struc.Status == RecordStatus.Change) {
            SetRow(ref struc);
          }
        }
        //Next Write out the new records
        for(int i = 0; i < workList.Count; i++) {
          struc = workList[i];
          // New records are upserted in the second pass, and each one gets the identity that the
          // merge returns as its id.
          if(struc.Status == RecordStatus.Insert) {
            SetRow(ref struc);
          }
        }
      } catch(Exception ex) {
        // Marks the shared PhdAdoClass as having a failed transaction before rethrowing; only the
        // original message is kept.
        PhdAdoClass.TransactionError = true;
        throw new Exception(ex.Message);
      } finally {
        CloseConn(opened);
        Monitor.Exit(lockObj);
      }
    }

    //Save a Model.DepreciationMethods based off of the table id
    public ModelDepreciationMethodsStruc setById(ModelDepreciationMethodsStruc struc) {
      // Saves one record and returns it: with the new id after an insert, Clean after an insert or
      // change, and deleted by id when its Status is Delete.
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
    /// Only Insert keeps the id that UpsertTable returns; Change discards it, because the merge
    /// reports -1 for an update.
    /// </summary>
    private void SetRow(ref ModelDepreciationMethodsStruc struc) {

      switch (struc.Status) {
        case RecordStatus.Insert:
          struc.ModelDepreciationMethodsId = UpsertTable(ref struc, PhdAdoClass);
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
    /// Builds one comma-separated id string from DeletedList plus every workList record with Delete
    /// status, then deletes them all with one statement. Example: DeletedList ids 4 and 9 plus a
    /// Delete-status record with id 7 give "4, 9, 7". With nothing to delete, the string stays
    /// empty and no statement runs.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder deleteIds = new StringBuilder();
      for(int i = 0; i < workList.DeletedList.Count; i++) {
        if(deleteIds.Length > 0) {
          deleteIds.Append(", ");
        }
        deleteIds.Append(workList.DeletedList[i].ModelDepreciationMethodsId.ToString());
      }

      // Walks backward so that RemoveAt does not shift records not yet checked; records leave
      // workList before the database delete runs.
      for(int i = workList.Count - 1; i >= 0; i--) {
        if(workList[i].Status == RecordStatus.Delete) {

          if(deleteIds.Length > 0) {
            deleteIds.Append(", ");
          }
          deleteIds.Append(workList[i].ModelDepreciationMethodsId.ToString());

          workList.RemoveAt(i);
        }
      }


      if(deleteIds.Length > 0) {
        PhdAdoClass.clearParameters();

        PhdAdoClass.CmdType = CommandType.Text;
        // The whole id list travels as one string parameter, which dbo.DelimitedSplit splits on
        // commas inside the statement and joins to the table by id.
        PhdAdoClass.AddInputParameter("idStr", deleteIds.ToString());
        PhdAdoClass.CmdText = @"delete from Model.DepreciationMethods
          from Model.DepreciationMethods t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ModelDepreciationMethodsId; ";

        PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Deletes a single row by id for setById; it relies on the caller having opened the
    /// connection.
    /// </summary>
    private void deleteByPk(ModelDepreciationMethodsStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter("inModelDepreciationMethodsId", struc.ModelDepreciationMethodsId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText =
        "delete from Model.DepreciationMethods where (ModelDepreciationMethodsId = @inModelDepreciationMethodsId);";

      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch(Exception ex) {
        throw new Exception(ex.Message);
      }
    }

    private void SetupUpdate(ModelDepreciationMethodsStruc struc, IPhdAdo phdAdo) {
      // Clear off the parameters.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inModelDepreciationMethodsId", struc.ModelDepreciationMethodsId);
      phdAdo.AddInputParameter("inLabel", struc.Label);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Runs the merge and returns outAutoId from the last parameter slot (index 2 of 3). The record
    /// is marked Clean only after the statement succeeds.
    /// </summary>
    private int UpsertTable(ref ModelDepreciationMethodsStruc struc, IPhdAdo phdAdo) {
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
    /// Only sets up the command; the mdm alias here must match the alias declared in BaseSelect.
    /// </summary>
    private void PrepRead(string inLabel = "") {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      //see if going after just one label
      if(inLabel != String.Empty) {
        PhdAdoClass.AddInputParameter("inLabel", inLabel);
        PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (mdm.Label = @inLabel);";
      } else {
        PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by mdm.Label;";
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

      // Reads by position, matching BaseSelect: column 0 is ModelDepreciationMethodsId and column
      // 1 is Label, which is trimmed.
      workStruct = new ModelDepreciationMethodsStruc();

      workStruct.ModelDepreciationMethodsId = PhdAdoClass.GetInt32(0);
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

    private void setupSqlStatements() {
      TableId = TableIdCl.TableId("DepreciationMethods");
      TableName = "DepreciationMethods";

      // Carries no where or order clause; PrepRead appends one or the other.
      PhdSqlCode.BaseSelect =
      @"select mdm.ModelDepreciationMethodsId, mdm.Label from model.[DepreciationMethods] mdm";

      // Matches on id: an existing id updates only Label, and otherwise a row is inserted with
      // Label alone, its id not supplied. scope_identity is null when nothing was inserted, so an
      // update yields -1 and an insert yields the new id.
      PhdSqlCode.UpsertStatement =
      @"merge model.DepreciationMethods as target using 
        (select @inModelDepreciationMethodsId, @inLabel) as 
         source(ModelDepreciationMethodsId, Label) on 
           target.ModelDepreciationMethodsId = source.ModelDepreciationMethodsId 
         when matched then 
           update set 
             target.Label = source.Label 
          when not matched then 
          insert(Label) 
          values(source.Label); 
          set @outAutoId = scope_identity();
          if (@outAutoId is null) or (@outAutoId <= 0) begin 
            set @outAutoId = -1;
          end; ";

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #endregion

    #region events

    //The overrides of the add, change and delete are for sending events to whom it may concern
    protected override void ListAddEventHandler(object sender, ModelDepreciationMethodsStruc data) {
      PhdDbEventArgs<ModelDepreciationMethodsStruc> te = new PhdDbEventArgs<ModelDepreciationMethodsStruc>(data, "ModelDepreciationMethodsList");
      evMgr.Fire(ModelDepreciationMethodsEvEnum.ModelDepreciationMethodsListAdded, this, te);

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(object sender, ModelDepreciationMethodsStruc data) {
      PhdDbEventArgs<ModelDepreciationMethodsStruc> te = new PhdDbEventArgs<ModelDepreciationMethodsStruc>(data, "ModelDepreciationMethodsList");
      evMgr.Fire(ModelDepreciationMethodsEvEnum.ModelDepreciationMethodsListChanged, this, te);

      if(data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(object sender, ModelDepreciationMethodsStruc data) {
      PhdDbEventArgs<ModelDepreciationMethodsStruc> te = new PhdDbEventArgs<ModelDepreciationMethodsStruc>(data, "ModelDepreciationMethodsList");
      evMgr.Fire(ModelDepreciationMethodsEvEnum.ModelDepreciationMethodsListDeleted, this, te);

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
      createDataTable("ModelDepreciationMethods");

      buildTableSchema("ModelDepreciationMethodsId", "int", true); // 0 - added true to make Read-only
      buildTableSchema("Label", "string");       // 1
      buildTableSchema("RowAction", "int");          // 2
    }
    #endregion
  
  }
}
