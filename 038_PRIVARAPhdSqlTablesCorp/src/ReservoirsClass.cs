/*
 * Reads and writes Corp.Reservoirs rows through the base table's PhdAdoClass and collects the
 * results in a work list. Each read first loads the command text and parameters, either with a
 * PrepRead overload or inline. Then doTheRead or getByLabel clears the list, opens a connection
 * and fills the list row by row through PrimeOrdinals and fillWorkStruct. Writes go through
 * SetRow, which sends each record, according to its Status, to a merge upsert or to a delete.
 * Reads and writes on one instance are serialized by a single lock object, and list events from
 * the base raise ReservoirsEvEnum events and mark the list dirty.
 */
using System;
using System.Data;
using System.Text;

using EcoIface.EcoGlobalVariables;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class ReservoirsClass : phdSqlBaseTable<ReservoirsStruc> {
    /// <summary>
    /// The parameterless constructor builds this shared instance; ReservoirsClassNewInstance
    /// instead returns a separate object that passes dalLabel to the base constructor.
    /// </summary>
    private static readonly ReservoirsClass instance = new ReservoirsClass();
    public static ReservoirsClass ReservoirsClassInstance {
      get { return instance; }
    }
    public static ReservoirsClass ReservoirsClassNewInstance(string dalLabel) {
      return new ReservoirsClass(dalLabel);
    } // ReservoirsClassNewInstance

    private object lockObj;
    public SequenceGenerator seqGenerator;

    internal ReservoirsClass() {
      setupSqlStatements();
      lockObj = new object();
    } // ReservoirsClass

    internal ReservoirsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    } // ReservoirsClass

    /// <summary>
    /// Returns every reservoir, ordered by FieldId and then by Label.
    /// </summary>
    public override phdBaseListCl<ReservoirsStruc> getAll() {
      PrepRead();
      doTheRead();
      return workList;
    }

    public override phdBaseListCl<ReservoirsStruc> getByPk(ReservoirsStruc struc) {
      // Filters on the record's ReservoirId through the int PrepRead overload, so the list ends up
      // with the matching row or with nothing.
      PrepRead(struc.ReservoirId);
      doTheRead();
      return workList;
    }

    public ReservoirsStruc primePkFields(int inReservoirId) {
      // Clear runs before the key is set, so the returned struct differs from a freshly cleared
      // one only in its id, which is what getByPk reads.
      ReservoirsStruc wStruct = new ReservoirsStruc();
      wStruct.Clear();
      wStruct.ReservoirId = inReservoirId;
      return wStruct;
    } // primePkFields

    public virtual phdBaseListCl<ReservoirsStruc> getByFk(ReservoirsStruc struc) {
      // The query is set up inline rather than through a PrepRead overload; only the argument's
      // FieldId is read, and rows come back ordered by label.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inFieldId", struc.FieldId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + @" where (res.FieldId = @inFieldId) 
             order by res.Label;";
      doTheRead();
      return workList;
    } // getByFk

    public virtual phdBaseListCl<ReservoirsStruc> getByField(string fldLabel) {
      ReservoirsStruc wRS;
      FieldsClass wFC = FieldsClass.FieldsClassInstance;

      // A null label skips the field lookup and returns the emptied list.
      if (fldLabel == null) {
        workList.Clear(); 
        return workList; 
      }

      // Looks the label up on the FieldsClass singleton; when several fields match, only the first
      // one's FieldId is used, and when none match this list is left empty.
      phdBaseListCl<FieldsStruc> wLs = wFC.getByLabel(fldLabel, false);
      if (wLs.Count > 0) {
        wRS = new ReservoirsStruc();
        wRS.FieldId = wLs[0].FieldId;
        getByFk(wRS);
      } else { 
        workList.Clear(); 
      }
      return workList;
    } // getByField

    public override phdBaseListCl<ReservoirsStruc> getByLabel(ReservoirsStruc struc) {
      return getByLabel(struc.Label);
    } // getByLabel

    public virtual phdBaseListCl<ReservoirsStruc> getByLabel(string inLabel) {
      bool ownConn = false;
      // The SQL uses an exact match on res.Label; the list is cleared before the lock is taken and
      // the read starts.
      PrepRead(inLabel);
      WorkList.Clear();

      lock (lockObj) {
        try {
          // The flag that OpenConn returns is passed back to CloseConn in finally, so the close
          // step runs on both success and failure; reads pass false here, and writes pass true.
          ownConn = OpenConn(false);
          ReadRows();
        } catch (Exception exc) {
          throw new Exception("Unable to read the Reservoirs table.", exc);
        } finally {
          CloseConn(ownConn, false);
        }
      } // lock

      return WorkList;
    } // getByLabel

    public override void setAll() {
      ReservoirsStruc wS = new ReservoirsStruc();
      bool ownConn = false;

      // All three passes share one OpenConn(true)/CloseConn(true) pair and run in a fixed order:
      // every Delete record first, then every Change record, then every Insert record.
      lock (lockObj) {
        try {
          ownConn = OpenConn(true);

          for (int x = 0; x < workList.Count; x++) {
            wS = workList[x];
            if (wS.Status == RecordStatus.Delete) {
              SetRow(ref wS);
            }
          }

          for (int x = 0; x < workList.Count; x++) {
            wS = workList[x];
            if (wS.Status == RecordStatus.Change) {
              SetRow(ref wS);
            }
          }

          for (int x = 0; x < workList.Count; x++) {
            wS = workList[x];
            if (wS.Status == RecordStatus.Insert) {
              SetRow(ref wS);
            }
          }
        } catch (Exception exc) {
          // Marks the ADO object before rethrowing; the finally block still calls CloseConn with
          // true.
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        } finally {
          CloseConn(ownConn, true);
        }
      } // lock
    } // setAll

    /// <summary>
    /// Writes a single record according to its Status and returns it; an inserted record comes back
    /// carrying the id that UpsertTable produced.
    /// </summary>
    public override ReservoirsStruc setById(ReservoirsStruc struc) {
      bool ownConn = false;

      lock (lockObj) {
        try {
          ownConn = OpenConn(true);
          SetRow(ref struc);
        } catch (Exception exc) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        } finally {
          CloseConn(ownConn, true);
        }
      } // lock

      return struc;
    } // setById

    private void SetRow(ref ReservoirsStruc struc) {
      // A record whose status is not Insert, Change or Delete falls through this switch without
      // any database call.
      switch (struc.Status) {
        case RecordStatus.Insert:
          // Only inserts keep the returned identity, which is -1 when the merge produced none; a
          // changed record keeps its own id.
          struc.ReservoirId = UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Change:
          UpsertTable(ref struc, PhdAdoClass);
          break;
        case RecordStatus.Delete:
          // A deleted record keeps its Delete status, because only the upsert path resets the
          // status to Clean.
          deleteByPk(struc);
          break;
      }
    } // SetRow

    private void DeleteByPk() {
      StringBuilder sb = new StringBuilder();
      for (int x = 0; x < workList.DeletedList.Count; x++) {
        if (sb.Length > 0) { sb.Append(", "); }
        sb.Append(workList.DeletedList[x].ReservoirId.ToString());
      }
      for (int x = workList.Count - 1; x >= 0; x--) {
        if (workList[x].Status == RecordStatus.Delete) {
          if (sb.Length > 0) { sb.Append(", "); }
          sb.Append(workList[x].ReservoirId.ToString());
          workList.RemoveAt(x);
        }
      }

      if (sb.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("idStr", sb.ToString());
        PhdAdoClass.CmdText = @"delete from Corp.Reservoirs
          from Corp.Reservoirs t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ReservoirsId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    } // DeleteByPk

    /// <summary>
    /// Removes only the row whose ReservoirId equals the record's id.
    /// </summary>
    private void deleteByPk(ReservoirsStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inReservoirId", struc.ReservoirId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"delete from Corp.Reservoirs where (ReservoirId = @inReservoirId);";
      try {
        PhdAdoClass.ExecuteNonQuery();
      } catch (Exception exc) {
        throw new Exception(exc.Message);
      }
    } // deleteByPk

    private void SetupUpdate(ReservoirsStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inReservoirId", struc.ReservoirId);
      phdAdo.AddInputParameter<int>("inFieldId", struc.FieldId);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      // A null description is sent to the database as an empty string.
      if (struc.Description == null ) {
        phdAdo.AddInputParameter<string>("inDescription", string.Empty);
      }
      else {
        phdAdo.AddInputParameter<string>("inDescription", struc.Description);
      }

      // This parameter has to stay last, because UpsertTable reads the output at index
      // Parameters.Count - 1.
      phdAdo.AddOutputParameter<int>("outAutoId");
    } // SetupUpdate

    private int UpsertTable(ref ReservoirsStruc struc, IPhdAdo phdAdo) {
      // The merge matches on ReservoirId: a matching row has its FieldId, Label and Description
      // updated; otherwise a new row is inserted, and its id is not taken from the record.
      // scope_identity() then supplies the output value, and a null or non-positive result becomes
      // -1; for example, an insert that creates id 57 returns 57, while a result of null returns
      // -1.
      string wSql = @"merge Corp.Reservoirs as target using 
         (select @inReservoirId, @inFieldId, @inLabel, @inDescription) as 
          source(ReservoirId, FieldId, Label, Description) on 
            target.ReservoirId = source.ReservoirId 
          when matched then 
             update set 
             target.FieldId = source.FieldId, 
             target.Label = source.Label, 
             target.Description = source.Description 
          when not matched then 
            insert(FieldId, Label, Description) 
            values(source.FieldId, source.Label, source.Description); 
         set @outAutoId = scope_identity();
         if (@outAutoId is null) or(@outAutoId <= 0) begin 
           set @outAutoId = -1;
         end; ";

      SetupUpdate(struc, phdAdo);
      // The status becomes Clean only after ExecuteNonQueryOut returns without throwing, so a
      // failed write leaves the record's status as it was.
      int outId = phdAdo.ExecuteNonQueryOut(wSql, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);
      struc.Status = RecordStatus.Clean;
      return outId;
    } // UpsertTable

    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" order by res.FieldId, res.Label; ";
    } // PrepRead

    private void PrepRead(string inLabel) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" where (res.Label = @inLabel)";
    } // PrepRead

    private void PrepRead(int inId) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = PhdSqlCode.BaseSelect +
         @" where (res.ReservoirId = @inId)";
    } // PrepRead

    private void ReadRows() {
      // PrimeOrdinals has to run after ExecuteReader, because the column positions come from the
      // open reader and fillWorkStruct reads each column by those positions.
      PhdAdoClass.ExecuteReader();
      PrimeOrdinals();

      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    } // ReadRows

    protected override void fillWorkStruct() {
      workStruct = new ReservoirsStruc();
      workStruct.ReservoirId = PhdAdoClass.GetInt32(ReservoirsConst.ReservoirIdPos);
      workStruct.FieldId = PhdAdoClass.GetInt32(ReservoirsConst.FieldIdPos);
      // Label and Description are trimmed at both ends, so any padding stored in the database is
      // removed.
      workStruct.Label = PhdAdoClass.GetString(ReservoirsConst.LabelPos).Trim();
      workStruct.Description = PhdAdoClass.GetString(ReservoirsConst.DescriptionPos).Trim();
    } // fillWorkStruct

    private void PrimeOrdinals() {
      // The positions are looked up by column name again on every read, so a change in column
      // order does not break fillWorkStruct.
      ReservoirsConst.ReservoirIdPos = PhdAdoClass.GetOrdinal("ReservoirId");
      ReservoirsConst.FieldIdPos = PhdAdoClass.GetOrdinal("FieldId");
      ReservoirsConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      ReservoirsConst.DescriptionPos = PhdAdoClass.GetOrdinal("Description");
    } // PrimeOrdinals

    private void doTheRead() {
      bool ownConn = false;

      lock (lockObj) {
        // The list is cleared inside the lock, before the connection opens, so rows from an
        // earlier read never mix with the new result.
        WorkList.Clear();

        try {
          ownConn = OpenConn(false);
          ReadRows();
        } catch (Exception exc) {
          throw new Exception("Unable to read the Reservoirs table.", exc);
        } finally {
          CloseConn(ownConn, false);
        }
      } // lock
    } // doTheRead

    private void setupSqlStatements() {
      // TableName has to be set before BuildSelectStatment runs; the alias "res" passed here is
      // the prefix that every where and order by fragment in this class relies on.
      TableName = "Reservoirs";
      try {
        PhdSqlCode.BuildSelectStatment(TableName, "Corp", "res");
      } catch (Exception exc) {
        throw new Exception(exc.Message);
      }

      buildTableSchema();

      seqGenerator = new SequenceGenerator(-1, -1);
    } // setupSqlStatements

    // **********************************evnt******************
    protected override void ListAddEventHandler(object sender, ReservoirsStruc data) {
      // Each list handler raises the matching ReservoirsEvEnum event with the record and the
      // "ReservoirsList" name, then sets ListDirty.
      PhdDbEventArgs<ReservoirsStruc> evntArg = new PhdDbEventArgs<ReservoirsStruc>(data, 
        "ReservoirsList");

      evMgr.Fire<ReservoirsEvEnum, PhdDbEventArgs<ReservoirsStruc>>(ReservoirsEvEnum.ReservoirsListAdded,
        this, evntArg);

      workList.ListDirty = true;
    } // ListAddEventHandler

    protected override void ListChangeEventHandler(object sender, ReservoirsStruc data) {
      PhdDbEventArgs<ReservoirsStruc> evntArg = new PhdDbEventArgs<ReservoirsStruc>(data, "ReservoirsList");

      evMgr.Fire(ReservoirsEvEnum.ReservoirsListChanged, this, evntArg);

      // A record changed to Delete is also copied into the list's deleted store through
      // saveToDeleted.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      } // RecordStatus.Delete
      workList.ListDirty = true;
    } // ListChangeEventHandler

    protected override void ListDeleteEventHandler(object sender, ReservoirsStruc data) {
      PhdDbEventArgs<ReservoirsStruc> evntArg = new PhdDbEventArgs<ReservoirsStruc>(data, 
        "ReservoirsList");

      evMgr.Fire<ReservoirsEvEnum, PhdDbEventArgs<ReservoirsStruc>>(ReservoirsEvEnum.ReservoirsListDeleted, 
        this, evntArg);

      workList.ListDirty = true;
    } // ListDeleteEventHandler

    protected void buildTableSchema() {
      createDataTable("Reservoirs");
      // Only the id column passes true as the third argument.
      buildTableSchema("ReservoirId", "int", true);
      buildTableSchema("FieldId", "int");
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
      buildTableSchema("RowAction", "int");
    }
  } // class
} // namespace
